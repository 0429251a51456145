namespace pelriVio.Common.ControlBoard
{
    public class ControlBoardStaticViewItem : System.Waf.Foundation.Model, IControlBoardStaticViewItem
    {
        private readonly Lazy<object> lazyContent_;

        /// <param name="lazyContentFactory">A factory returning an object (like WPF UserControl) of this control board item.</param>
        public ControlBoardStaticViewItem(Guid guid, Func<object> lazyContentFactory) : this(guid, new Lazy<object>(lazyContentFactory)) { }

        /// <inheritdoc />
        public ControlBoardItemPlacement Placement { get; set; } = ControlBoardItemPlacement.Scroll;

        /// <param name="lazyContent">An object (like WPF UserControl) of this control board item.</param>
        public ControlBoardStaticViewItem(Guid guid, Lazy<object> lazyContent)
        {
            Guid = guid;
            lazyContent_ = lazyContent;
        }

        /// <inheritdoc />
        public Guid Guid { get; }

        /// <inheritdoc />
        public object Content => lazyContent_.Value;
        /// <inheritdoc />
        public uint HelpId { get; set; }

        // <inheritdoc />
        public Core.Licenses.Feature FeatureName { get; set; }
    }
}
