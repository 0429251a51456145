using System.Windows.Input;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Base interface for command items.
    /// </summary>
    public interface IControlBoardActionItem : IControlBoardItem
    {
        string Title { get; }

        string ToolTip { get; }

        object ImageSource { get; }

        /// <summary>
        /// Null when the item has no action to run.
        /// </summary>
        ICommand? Command { get; }
    }
}
