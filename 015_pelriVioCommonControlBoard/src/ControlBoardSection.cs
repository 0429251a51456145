/*
 * Keeps all items of one control board section in a single observable list and exposes filtered
 * header, scroll and footer views of it. An item appears in a view when its Placement matches and
 * the optional filter accepts it, and maximized items show with the scroll items. Placement
 * changes of listed items keep MaximizedItem on the one maximized item. Filter and license changes
 * first demote a maximized item the filter rejects, then refresh all three views.
 */
using System.Collections;
using System.Windows.Data;
using pelriVio.Core.Common.Collections;
using pelriVio.Core.Licenses;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Contains the content (items) for one section of a ControlBoard.
    /// </summary>
    public class ControlBoardSection : System.Waf.Foundation.Model
    {
        protected readonly ILicenseManager LicenseManager;
        private object imageSource_;
        private IControlBoardItem maximizedItem_;
        private string title_;
        private string toolTip_;

        /// <summary>
        /// Each CollectionViewSource wraps allItems_, so the three views share the same items and
        /// differ only in their Filter predicate.
        /// </summary>
        private readonly CollectionViewSource visibleHeaderItems_;
        private readonly CollectionViewSource visibleScrollItems_;
        private readonly CollectionViewSource visibleFooterItems_;
        private readonly ObservableItemList<IControlBoardItem> allItems_ = new();

        private readonly IControlBoardItemFilter itemFilter_;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemFilter">Can filter some items out of visibility, if the feature is not available.</param>
        public ControlBoardSection(ILicenseManager licenseManager, IControlBoardItemFilter itemFilter = null)
        {
            LicenseManager = licenseManager;
            itemFilter_ = itemFilter;

            // Subscribed through a weak event manager, so the filter does not keep this section
            // alive. With no filter, every item passes.
            if (itemFilter_ != null)
                System.Windows.WeakEventManager<IControlBoardItemFilter, EventArgs>.AddHandler(itemFilter_, nameof(itemFilter.NotifyChanged), OnItemFilterChanged);


            visibleHeaderItems_ = new CollectionViewSource { Source = allItems_ };
            visibleHeaderItems_.Filter += (s, e) => e.Accepted = PassesHeader(e.Item as IControlBoardItem, ControlBoardItemPlacement.Header);

            visibleScrollItems_ = new CollectionViewSource { Source = allItems_ };
            visibleScrollItems_.Filter += (s, e) => e.Accepted = PassesHeader(e.Item as IControlBoardItem, ControlBoardItemPlacement.Scroll) ||
                                                            PassesHeader(e.Item as IControlBoardItem, ControlBoardItemPlacement.Maximized); // maximized items should always be visible

            visibleFooterItems_ = new CollectionViewSource { Source = allItems_ };
            visibleFooterItems_.Filter += (s, e) => e.Accepted = PassesHeader(e.Item as IControlBoardItem, ControlBoardItemPlacement.Footer);

            // Item property changes are also watched weakly, and only Placement changes are acted
            // on, in OnItemPropertyChanged.
            System.Windows.WeakEventManager<ObservableItemList<IControlBoardItem>, ItemPropertyChangedEventArgs<IControlBoardItem>>.AddHandler(allItems_, nameof(allItems_.ItemPropertyChanged), OnItemPropertyChanged);
            // Unlike the filter, LicensesChanged uses a plain event subscription and leads to the
            // same refresh logic.
            LicenseManager.LicensesChanged += OnItemFilterChanged;
        }

        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<IControlBoardItem> e)
        {
            if (e.PropertyName is nameof(IControlBoardItem.Placement))
            {
                // An item leaving Maximized clears MaximizedItem only if it is the tracked one.
                // Any item entering Maximized becomes the tracked one, and through the setter this
                // demotes the previous one.
                if (e.Item == MaximizedItem && e.Item.Placement != ControlBoardItemPlacement.Maximized)
                    MaximizedItem = null;
                else if (e.Item.Placement == ControlBoardItemPlacement.Maximized)
                    MaximizedItem = e.Item;
            }
        }

        /// <summary>
        /// The currently maximized ControlBoard item, or <c>null</c>.
        /// <para>Makes sure only one item is maximized at one time.</para>
        /// </summary>
        public IControlBoardItem MaximizedItem
        {
            get => maximizedItem_;
            set
            {
                // A newly maximized item moves the one maximized before it back to Scroll.
                if (value != null && maximizedItem_ != null && maximizedItem_ != value && maximizedItem_.Placement == ControlBoardItemPlacement.Maximized)
                    maximizedItem_.Placement = ControlBoardItemPlacement.Scroll;
                // Example: with A maximized, setting B first moves A to Scroll and then stores B.
                // Setting null stores null without touching any item's Placement.
                SetProperty(ref maximizedItem_, value);
            }
        }

        public object ImageSource
        {
            get => imageSource_;
            set => SetProperty(ref imageSource_, value);
        }

        public string Title
        {
            get => title_;
            set => SetProperty(ref title_, value);
        }

        public Guid Guid { get; set; }

        public string ToolTip
        {
            // Unlike the items, the section uses its title as tooltip whenever none is set,
            // whatever its length.
            get => toolTip_ ?? title_;
            set => SetProperty(ref toolTip_, value);
        }

        private bool isEnabled_ = true;
        public bool IsEnabled
        {
            get => isEnabled_;
            set => SetProperty(ref isEnabled_, value);
        }

        public uint HelpId { get; set; }

        public IEnumerable HeaderItems => visibleHeaderItems_?.View;
        public IEnumerable ScrollableItems => visibleScrollItems_?.View;
        public IEnumerable FooterItems => visibleFooterItems_?.View;

        public void AddItem(IControlBoardItem item)
        {
            allItems_.Add(item);
            // An item added while already maximized becomes MaximizedItem at once, which demotes
            // any earlier one.
            if (item.Placement == ControlBoardItemPlacement.Maximized)
                MaximizedItem = item;
        }

        public void RemoveItem(IControlBoardItem item)
        {
            allItems_.Remove(item);
            // Removing an item whose Placement is Maximized clears MaximizedItem, whether or not
            // that item was the tracked one.
            if (item.Placement == ControlBoardItemPlacement.Maximized)
                MaximizedItem = null;
            
        }

        /// <summary>
        /// MaximizedItem is cleared as well.
        /// </summary>
        public void RemoveAllItems()
        {
            allItems_.Clear();
            MaximizedItem = null;
        }

        private void OnItemFilterChanged(object sender, EventArgs e)
        {
            if (MaximizedItem != null && !(itemFilter_?.Passes(MaximizedItem) ?? true)) // MaximizedItem must be visible, otherwise the whole board gets invisible
                MaximizedItem.Placement = ControlBoardItemPlacement.Scroll;

            // The views do not re-run their filters by themselves, so each one is refreshed here.
            visibleHeaderItems_.View.Refresh();
            visibleScrollItems_.View.Refresh();
            visibleFooterItems_.View.Refresh();
        }

        /// <summary>
        /// True when the item's Placement equals the requested one and the filter, if any, accepts
        /// it. A null filter accepts everything.
        /// </summary>
        private bool PassesHeader(IControlBoardItem item, ControlBoardItemPlacement placement) => item.Placement == placement && (itemFilter_?.Passes(item) ?? true);
    }
}
