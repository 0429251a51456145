/*
 * Holds one absolute tolerance and tests a double's magnitude against it.
 */
namespace pelriVio.Core.Common;

public static class MathUtils
{
    public const double Tolerance = 1e-9;

    public static bool IsAlmostZero(double value)
        => Math.Abs(value) < Tolerance;
}
