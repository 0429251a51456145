/*
 * Separator entry for a section's lists, with no title or content, a help id of zero and a default
 * placement of Scroll.
 */
namespace pelriVio.Common.ControlBoard
{
    public class ControlBoardSeparatorItem : System.Waf.Foundation.Model, IControlBoardItem
    {
        /// <summary>
        /// Each read creates a new instance rather than returning a shared one.
        /// </summary>
        public static ControlBoardSeparatorItem Default => new ControlBoardSeparatorItem();

        /// <inheritdoc />
        public Guid Guid { get; set; }
        /// <inheritdoc />
        public uint HelpId => default;
        /// <inheritdoc />
        public Core.Licenses.Feature FeatureName { get; set; }
        /// <inheritdoc />
        public ControlBoardItemPlacement Placement { get; set; } = ControlBoardItemPlacement.Scroll;
    }
}
