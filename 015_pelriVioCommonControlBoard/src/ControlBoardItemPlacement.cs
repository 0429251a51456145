/*
 * Where a control board item is shown within a section's lists.
 */
namespace pelriVio.Common.ControlBoard
{
    public enum ControlBoardItemPlacement
    {
        Header = 0,
        Scroll = 1,
        Maximized = 2,
        Footer = 3
    }
}
