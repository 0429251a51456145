/*
 * Declares license checks by number, feature or date, named string and integer lookups with
 * defaults, and a change event with a method to raise it.
 */
using System;

namespace pelriVio.Core.Licenses
{
    public interface ILicenseManager
    {
        event EventHandler<EventArgs> LicensesChanged;

        bool IsLicensed(int licenseNumber);

        bool IsFeatured(Feature feature);

        bool IsSubscribed(string date);

        string GetStringValue(string name, string defaultValue = null);

        long GetIntValue(string name, long defaultValue = 0);

        void RaiseLicensesChanged();
    }
}
