using System.Windows.Controls;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// A maximizable content part of a ControlBoard.
    /// <para>A maximized item will be always the uppermost visible item, meaning that other items in the
    /// same ControlBoard section are not visible anymore.</para>
    /// </summary>
    public class ControlBoardMaximizableViewItem : ControlBoardExpandableViewItem
    {
        /// <summary>
        /// -1 means no height has been captured yet; restore skips non-positive values.
        /// </summary>
        private double restoreHeight_ = -1;
        private bool restoreExpanded_;
        private ControlBoardItemPlacement restorePlacement_ = ControlBoardItemPlacement.Scroll;

        /// <param name="lazyContent">An object (like WPF UserControl) for the CollapsibleViewItem.</param>
        public ControlBoardMaximizableViewItem(Guid guid, Lazy<object> lazyContent) : base(guid, lazyContent)
        {
            Command = new System.Waf.Applications.DelegateCommand(ToggleMaximize);
            // Weak subscription to the item's own IsExpanded changes, so collapsing a maximized
            // item also restores it.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(this, OnIsExpandedChanged, nameof(IsExpanded));
        }

        /// <inheritdoc />
        public override bool IsMaximizable => true;

        /// <summary>
        /// The maximized state of this view.
        /// </summary>
        public bool IsMaximized
        {
            get => Placement == ControlBoardItemPlacement.Maximized;
            set
            {
                if (value != IsMaximized)
                {
                    if (value)
                    {
                        // Remembers the expand state so restoring returns to it, then expands so
                        // the content exists before its height is changed.
                        restoreExpanded_ = IsExpanded;
                        IsExpanded = true;

                        var ucViewElement = Content as UserControl;
                        // Placement and MaxHeight are captured before they are overwritten.
                        restorePlacement_ = Placement;
                        if (ucViewElement != null) restoreHeight_ = ucViewElement.MaxHeight;

                        // Setting Placement raises the change the section uses to track
                        // MaximizedItem.
                        Placement = ControlBoardItemPlacement.Maximized;
                        if (ucViewElement != null) ucViewElement.MaxHeight = double.MaxValue; // or MaxHeight="{x:Static sys:Double.MaxValue}"
                    }
                    else
                    {
                        var ucViewElement = Content as UserControl;
                        // Placement is restored first so the IsExpanded handler no longer sees the
                        // item as maximized and does not recurse.
                        Placement = restorePlacement_;
                        IsExpanded = restoreExpanded_;
                        if (ucViewElement != null && restoreHeight_ > 0)
                        {
                            ucViewElement.MaxHeight = restoreHeight_;
                        }
                    }
                }
            }
        }

        private void OnIsExpandedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Any expand change while maximized restores the item and collapses it.
            if (IsMaximized)
            {
                IsMaximized = false;
                IsExpanded = false;
            }
        }

        private void ToggleMaximize()
        {
            IsMaximized = !IsMaximized;
        }
    }
}
