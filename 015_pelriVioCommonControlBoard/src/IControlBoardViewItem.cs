namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Represents a part of a ControlBoard, visually arranged with other content items like vertically stacked items.
    /// </summary>
    public interface IControlBoardViewItem : IControlBoardItem
    {
        /// <summary>
        /// The content shown as ControlBoard item.
        /// </summary>
        object Content { get; }
    }
}
