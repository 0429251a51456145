namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Can be added to a section like an item, but visually can be either collapsed or expanded.
    /// </summary>
    public interface IControlBoardExpandableViewItem : IControlBoardViewItem, IControlBoardActionItem
    {
        /// <summary>
        /// When <value>false</value> then the item is rendered collapsed.
        /// When <value>true</value> then the item is expanded and the ContentProperty is shown.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// If true, the item can be in a maximized view.
        /// </summary>
        bool IsMaximizable { get; }
    }
}
