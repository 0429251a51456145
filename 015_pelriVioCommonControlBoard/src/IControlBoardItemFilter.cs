namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Used for hiding a control board item in a ControlBoardSection if it is not applicable (filter-out).
    /// </summary>
    public interface IControlBoardItemFilter
    {
        /// <summary>
        /// False hides the item in every area of the section.
        /// </summary>
        bool Passes(IControlBoardItem item);
        /// <summary>
        /// Raise to make sections re-run Passes on all items.
        /// </summary>
        event EventHandler NotifyChanged;
    }
}
