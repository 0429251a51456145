/*
 * Model for a clickable control board entry that carries a title, tooltip, image and command. The
 * Title, ToolTip, ImageSource and Command setters raise change notifications through SetProperty.
 * Placement, HelpId and FeatureName are plain auto-properties, and Placement starts as Scroll.
 */
using System.Windows.Input;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// General purpose implementation for action items.
    /// </summary>
    public class ControlBoardActionItem : System.Waf.Foundation.Model, IControlBoardActionItem
    {
        private object imageSource_;
        private string title_;
        private string toolTip_;
        private ICommand command_;

        /// <inheritdoc />
        public ControlBoardItemPlacement Placement { get; set; } = ControlBoardItemPlacement.Scroll;

        /// <param name="action">If the action does not provide a command, then specify an action directly.</param>
        public ControlBoardActionItem(Guid guid, Action? action = null)
        {
            Guid = guid;
            // A given action is wrapped in a DelegateCommand. Without one, Command stays null
            // until it is set.
            if (action != null)
                command_ = new System.Waf.Applications.DelegateCommand(action);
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
            // Without an explicit tooltip, the title serves as tooltip only when it is longer than
            // 25 characters. A 30-character title is returned, while a 10-character title gives
            // null.
            get => toolTip_ ?? (title_?.Length > 25 ? title_ : null);
            set => SetProperty(ref toolTip_, value);
        }

        /// <inheritdoc />
        public ICommand Command
        {
            get => command_;
            set => SetProperty(ref command_, value);
        }

        /// <inheritdoc />
        public uint HelpId { get; set; }

        // <inheritdoc />
        public Core.Licenses.Feature FeatureName { get; set; }
    }
}
