using System.Globalization;

namespace pelriVio.Core.Common;

public static class FloatUtils
{
    /// <summary>
    /// Parses text written with the invariant culture, whatever the current culture is.
    /// </summary>
    public static float Parse(string value)
        => float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
}
