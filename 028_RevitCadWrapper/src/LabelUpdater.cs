/*
 * Reports the fixed identity Revit reads from an updater: an id built from the add-in id and a
 * constant GUID, a name, extra information text and the annotations change priority.
 */
#define DEBUG

using System;

using Autodesk.Revit.DB;

/// <summary>
/// A class that inherits IUpdater for event handling.
/// </summary>
internal partial class LabelUpdater : IUpdater
{

    /// <summary>
    /// Both are static, so constructing another instance replaces the ids that every instance
    /// returns.
    /// </summary>
    static AddInId m_appId;
    static UpdaterId m_updaterId;

    public LabelUpdater(AddInId id)
    {
        m_appId = id;
        m_updaterId = new UpdaterId(id, new Guid("E36CE1C1-D63B-4AC6-84AC-7BE03AEB8907"));
    }

    #region IUpdater Members

    public string GetAdditionalInformation()
    {
        return "Northwind Engineering";
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.Annotations;
    }

    public UpdaterId GetUpdaterId()
    {
        return m_updaterId;
    }

    public string GetUpdaterName()
    {
        return "LabelObserver";
    }

    #endregion
}
