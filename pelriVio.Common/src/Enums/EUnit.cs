namespace pelriVio.Common.Enums;

/// <summary>
/// The unit a value is written in.
/// </summary>
public enum EUnit
{
    eText,
}
