namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// A view item whose content is always shown.
    /// </summary>
    public interface IControlBoardStaticViewItem : IControlBoardViewItem
    {
    }
}
