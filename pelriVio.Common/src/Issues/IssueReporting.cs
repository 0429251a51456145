namespace pelriVio.Common.Issues;

/// <summary>
/// Reports the issues an analysis finds, in groups per analysis.
/// </summary>
public interface IIssueReporter
{
    event EventHandler<IssuesInvalidatedEventArgs> IssuesInvalidated;
    event EventHandler<IssuesReportedEventArgs> IssuesReported;
    event EventHandler<IssueGroupRegisteredEventArgs> IssueGroupRegistered;
}

public class IssueGroupRegisteredEventArgs : EventArgs
{
    public Guid GroupId { get; set; }
    public string GroupDisplayName { get; set; }
    public string[] Disciplines { get; set; }
}

/// <summary>
/// The issues of a group that are no longer valid: those that pass the filters that are set.
/// </summary>
public class IssuesInvalidatedEventArgs : EventArgs
{
    public Guid GroupId { get; set; }
    public string[] FilterLabels { get; set; }
    public IssueState[] FilterIssueStates { get; set; }
    public IssueType[] FilterIssueTypes { get; set; }
}

public class IssuesReportedEventArgs : EventArgs
{
    public Guid GroupId { get; set; }
    public List<IssueReport> Issues { get; set; }
}

public class IssueReport
{
}

public enum IssueState
{
}

public enum IssueType
{
}
