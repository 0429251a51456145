using System.Windows.Input;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Collapsible item whose content is created lazily, at the first expand or on the first run of
    /// its command.
    /// </summary>
    public class ControlBoardExpandableViewItem : System.Waf.Foundation.Model, IControlBoardExpandableViewItem
    {
        private readonly Lazy<object> lazyContent_;
        private object imageSource_;
        private string title_;
        private string toolTip_;
        private bool isExpanded_;

        /// <param name="lazyContentFactory">A factory returning an object (like WPF UserControl) for the CollapsibleViewItem.</param>
        public ControlBoardExpandableViewItem(Guid guid, Func<object> lazyContentFactory) : this(guid, new Lazy<object>(lazyContentFactory)) { }

        /// <param name="lazyContent">An object (like WPF UserControl) for the CollapsibleViewItem.</param>
        public ControlBoardExpandableViewItem(Guid guid, Lazy<object> lazyContent) : this(guid, lazyContent, null) { }

        /// <param name="lazyContentFactory">A factory returning an object, the command parameter of the CommandViewItem.</param>
        /// <param name="action">The action that is executed when the command of the CommandViewItem gets executed.</param>
        public ControlBoardExpandableViewItem(Guid guid, Func<object> lazyContentFactory, Action<object> action) : this(guid, new Lazy<object>(lazyContentFactory), action) { }

        /// <param name="lazyContent">An object, the command parameter of the CommandViewItem.</param>
        /// <param name="action">The action that is executed when the command of the CommandViewItem gets executed.</param>
        public ControlBoardExpandableViewItem(Guid guid, Lazy<object> lazyContent, Action<object> action)
        {
            Guid = guid;
            lazyContent_ = lazyContent;
            // The command passes the lazily created content to the action, which forces its
            // creation on the first run.
            if (action != null)
                Command = new System.Waf.Applications.DelegateCommand(() => action.Invoke(lazyContent_.Value));
        }

        /// <inheritdoc />
        public Guid Guid { get; }

        /// <inheritdoc />
        public object ImageSource
        {
            get => imageSource_;
            set => SetProperty(ref imageSource_, value);
        }

        /// <inheritdoc />
        public string Title
        {
            get => title_;
            set => SetProperty(ref title_, value);
        }

        /// <inheritdoc />
        public string ToolTip
        {
            // Same tooltip fallback as action items: the title is used only when it is longer than
            // 25 characters.
            get => toolTip_ ?? (title_?.Length > 25 ? title_ : null);
            set => SetProperty(ref toolTip_, value);
        }

        /// <inheritdoc />
        public ICommand Command { get; protected set; }

        /// <inheritdoc />
        public object Content => IsExpanded || lazyContent_.IsValueCreated ? lazyContent_.Value : null;

        /// <inheritdoc />
        public virtual bool IsMaximizable => false;

        /// <inheritdoc />
        public bool IsExpanded
        {
            get => isExpanded_;
            set
            {
                // Content depends on IsExpanded, so bindings to Content must be told it changed
                // too.
                SetProperty(ref isExpanded_, value);
                this.RaisePropertyChanged(nameof(Content));
            }
        }

        /// <inheritdoc />
        public uint HelpId { get; set; }

        /// <inheritdoc />
        public ControlBoardItemPlacement Placement
        {
            get => placement_;
            set => SetProperty(ref placement_, value);
        }

        // <inheritdoc />
        public Core.Licenses.Feature FeatureName { get; set; }
        /// <summary>
        /// Backing field for Placement; items start in the scroll area.
        /// </summary>
        private ControlBoardItemPlacement placement_ = ControlBoardItemPlacement.Scroll;
    }
}
