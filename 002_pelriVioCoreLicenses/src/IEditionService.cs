/*
 * Declares edition lookups: an activity check plus edition, name, number and version getters.
 */
namespace pelriVio.Core.Licenses
{
    public interface IEditionService
    {
        bool IsActive(string edition);
        string GetEdition();
        string GetEditionName();
        int GetEditionNumber();
        string GetVersionName();
    }
}
