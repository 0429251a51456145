using System.ComponentModel;

namespace pelriVio.Common.ControlBoard
{
    /// <summary>
    /// Base interface for control board items.
    /// </summary>
    public interface IControlBoardItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Guid of the current item.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Help ID of the item.
        /// </summary>
        uint HelpId { get; }

        /// <summary>
        /// Placement of the item in the control board section.
        /// </summary>
        ControlBoardItemPlacement Placement { get; set; }

        /// <summary>
        /// Licence feature associated with the item.
        /// </summary>
        Core.Licenses.Feature FeatureName { get; }
    }
}
