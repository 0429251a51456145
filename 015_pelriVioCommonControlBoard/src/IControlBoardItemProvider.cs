namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Can be implemented by a class to provide ControlBoardItems instead of calling
    /// ControlBoardSection.AddItem/RemoveItem in the hosting control/view model.
    /// <para>Can be used together with ItemFilter in ControlBoardSection.</para>
    /// </summary>
    public interface IControlBoardItemProvider
    {
        /// <summary>
        /// Items to place into a section instead of adding them one by one.
        /// </summary>
        IEnumerable<IControlBoardItem> Items { get; }
    }
}
