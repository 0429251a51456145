/*
 * Exercises the BCF markup container end to end. Zip packages are built in memory from (path,
 * text) pairs, opened into issues with their comments, viewpoints, snapshots and snippets, saved
 * to a file, reopened, and merged with other containers. IssueMerge's modification rules are also
 * checked directly. Package writes the entries, MarkupXml supplies one topic's markup, and
 * BytesSerializer keeps snapshots as raw bytes so they can be compared as text.
 */
using System.IO.Compression;
using System.Text;
using pelriVio.BCF;
using Xunit;

namespace pelriVio.Tests.Bcf;

public class BcfTests
{
    /// <summary>
    /// Each topic Guid is also the name of that topic's folder in the packages, so its markup,
    /// viewpoint and snapshot entries are placed under it.
    /// </summary>
    private const string TopicA = "0f4a7c42-1b6e-4d3f-9a5e-1d2c3b4a5f60";
    private const string TopicB = "1a2b3c4d-5e6f-4a1b-8c9d-0e1f2a3b4c5d";
    private const string ViewpointGuid = "7b0c5e2a-9d31-4f8e-a6b2-3c4d5e6f7a8b";

    /// <summary>
    /// Snapshots pass through as byte arrays. Reading copies the whole entry stream, and writing
    /// puts the array back unchanged, so a snapshot that is saved and reopened still decodes to the
    /// same UTF-8 text.
    /// </summary>
    private sealed class BytesSerializer : IBitmapSerializer
    {
        public object ReadBitmap(Stream stream) { var copy = new MemoryStream(); stream.CopyTo(copy); return copy.ToArray(); }
        public void WriteBitmap(object bitmap, Stream stream) => stream.Write((byte[])bitmap);
    }

    public sealed class Note { public string Text { get; set; } }

    /// <summary>
    /// The extra text lands inside Topic after AssignedTo, which is where the snippet test puts its
    /// BimSnippet. The first comment points at ViewpointGuid and the second at no viewpoint. The
    /// Viewpoints block naming viewpoint.bcfv and snapshot.png is what other tests cut out with
    /// Replace.
    /// </summary>
    private static string MarkupXml(string guid, string title, int index, string extra = "") => $"""
        <?xml version="1.0" encoding="utf-8"?>
        <Markup>
          <Header><File IfcProject="0M6o7Znnv7hxsbWgeu7oQq" isExternal="true"><Filename>model.ifc</Filename><Date>2024-01-02T10:00:00</Date></File></Header>
          <Topic Guid="{guid}" TopicType="Clash" TopicStatus="Open">
            <ReferenceLink>https://example.org/a</ReferenceLink>
            <Title>{title}</Title>
            <Priority>High</Priority>
            <Index>{index}</Index>
            <Labels>Pipe</Labels>
            <CreationDate>2024-01-01T08:00:00</CreationDate>
            <CreationAuthor>a@example.org</CreationAuthor>
            <ModifiedDate>2024-01-03T09:00:00</ModifiedDate>
            <AssignedTo>b@example.org</AssignedTo>
            {extra}
          </Topic>
          <Comment Guid="c1"><Date>2024-01-02T08:00:00</Date><Author>a</Author><Comment>first</Comment><Viewpoint Guid="{ViewpointGuid}"/></Comment>
          <Comment Guid="c2"><Date>2024-01-02T09:00:00</Date><Author>b</Author><Comment>second</Comment></Comment>
          <Viewpoints Guid="{ViewpointGuid}"><Viewpoint>viewpoint.bcfv</Viewpoint><Snapshot>snapshot.png</Snapshot></Viewpoints>
        </Markup>
        """;

    private const string VisInfo = """<VisualizationInfo Guid="7b0c5e2a-9d31-4f8e-a6b2-3c4d5e6f7a8b"><PerspectiveCamera><FieldOfView>60</FieldOfView></PerspectiveCamera></VisualizationInfo>""";

    private static MemoryStream Package(params (string Path, string Text)[] entries)
    {
        var stream = new MemoryStream();
        // leaveOpen is true, so disposing the archive finishes the zip without closing the
        // MemoryStream that is returned.
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (path, text) in entries)
            {
                // UTF8Encoding(false) writes no byte order mark, so an entry holds exactly the
                // bytes of its text; the snapshot entry is the seven bytes of PNGDATA.
                using var writer = new StreamWriter(archive.CreateEntry(path).Open(), new UTF8Encoding(false));
                // Trimming strips the whitespace around the raw strings, so the XML declaration is
                // the first text of the entry, as XML requires.
                writer.Write(text.Trim());
            }
        }

        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// TopicA has its markup, viewpoint file and snapshot. TopicB's markup still lists
    /// viewpoint.bcfv, but neither that file nor a snapshot is packed. The notes folder has no
    /// markup.bcf and must not become an issue.
    /// </summary>
    private static MemoryStream TwoTopicPackage() => Package(
        ("bcf.version", """<Version VersionId="2.1"><DetailedVersion>2.1.0</DetailedVersion></Version>"""),
        ("project.bcfp", """<ProjectExtension><Project ProjectId="p1"><Name>Plant</Name></Project></ProjectExtension>"""),
        ($"{TopicA}/markup.bcf", MarkupXml(TopicA, "Clash A", 4)),
        ($"{TopicA}/viewpoint.bcfv", VisInfo),
        ($"{TopicA}/snapshot.png", "PNGDATA"),
        ($"{TopicB}/markup.bcf", MarkupXml(TopicB, "Clash B", 9).Replace("<Snapshot>snapshot.png</Snapshot>", "")),
        ("notes/readme.txt", "not an issue"));

    [Fact]
    public void OpenReadsTopicsCommentsViewpointsAndSnapshots()
    {
        var container = new MarkupContainer(new BytesSerializer());
        container.Open(TwoTopicPackage());

        Assert.Equal("2.1.0", container.Version.DetailedVersion);
        Assert.NotNull(container.ProjectExtension.Content);
        Assert.Equal(2, container.Issues.Count);
        var a = container.Issues.Single(i => i.Topic.Guid == TopicA);
        Assert.Equal("Clash A", a.Topic.Title);
        Assert.True(a.Topic.ModifiedDateSpecified);
        Assert.False(a.Topic.DueDateSpecified);
        Assert.Equal(new[] { "first", "second" }, a.Comment.Select(c => c.Text));
        Assert.Equal(ViewpointGuid, a.Comment[0].Viewpoint.Guid);
        Assert.Null(a.Comment[1].Viewpoint);
        Assert.Equal("0M6o7Znnv7hxsbWgeu7oQq", a.Header[0].IfcProject);
        var viewpoint = Assert.Single(a.Viewpoints);
        Assert.Equal(ViewpointGuid, viewpoint.VisualizationInfo.Guid);
        Assert.Equal("PNGDATA", Encoding.UTF8.GetString((byte[])viewpoint.SnapshotImage));
        Assert.Equal(7, viewpoint.SnapshotImageCompressedSizeBytes);
        var b = container.Issues.Single(i => i.Topic.Guid == TopicB);
        // TopicB keeps its listed viewpoint entry even though viewpoint.bcfv is absent from its
        // folder; only the visualization info is null.
        Assert.Null(b.Viewpoints[0].VisualizationInfo);
    }

    [Fact]
    public void DefaultViewpointFilesAreReadWhenNoneIsListedAndDroppedWhenMissing()
    {
        // With the Viewpoints block removed, TopicA can only get a viewpoint from the
        // viewpoint.bcfv file packed in its folder. TopicB, which has no such file, ends with a
        // null array.
        var markup = MarkupXml(TopicA, "A", 0).Replace($"""<Viewpoints Guid="{ViewpointGuid}"><Viewpoint>viewpoint.bcfv</Viewpoint><Snapshot>snapshot.png</Snapshot></Viewpoints>""", "");
        var container = new MarkupContainer();
        container.Open(Package(($"{TopicA}/markup.bcf", markup), ($"{TopicA}/viewpoint.bcfv", VisInfo),
            ($"{TopicB}/markup.bcf", markup.Replace(TopicA, TopicB))));

        Assert.Equal("viewpoint.bcfv", container.Issues.Single(i => i.Topic.Guid == TopicA).Viewpoints.Single().Viewpoint);
        Assert.Null(container.Issues.Single(i => i.Topic.Guid == TopicB).Viewpoints);
    }

    [Fact]
    public void InternalSnippetIsReadThroughTheTypeMapAndAMissingOneKeepsTheIssue()
    {
        // Setting isExternal to false with a Reference makes note.xml be read from the topic's own
        // folder, as the type that the map gives for SnippetType Note.
        var snippet = """<BimSnippet SnippetType="Note" isExternal="false"><Reference>note.xml</Reference><ReferenceSchema>note.xsd</ReferenceSchema></BimSnippet>""";
        var container = new MarkupContainer();
        container.Open(Package(
            ($"{TopicA}/markup.bcf", MarkupXml(TopicA, "A", 0, snippet)),
            ($"{TopicA}/note.xml", "<Note><Text>hello</Text></Note>"),
            ($"{TopicB}/markup.bcf", MarkupXml(TopicB, "B", 1, snippet))),
            new Dictionary<string, Type> { ["Note"] = typeof(Note) });

        Assert.Equal(2, container.Issues.Count);
        Assert.Equal("hello", ((Note)container.Issues.Single(i => i.Topic.Guid == TopicA).Topic.BimSnippet.InternalSerializableSnippet).Text);
        // TopicB's folder has no note.xml, yet the issue stays; only the snippet object is null.
        Assert.Null(container.Issues.Single(i => i.Topic.Guid == TopicB).Topic.BimSnippet.InternalSerializableSnippet);
    }

    [Fact]
    public void SaveThenOpenKeepsTheIssuesIndexedByPositionAndPurgesRemovedOnes()
    {
        var path = Path.Combine(AddIn.AppData, $"{Guid.NewGuid()}.bcfzip");
        var serializer = new BytesSerializer();
        var container = new MarkupContainer(serializer);
        container.Open(TwoTopicPackage());
        container.Save(path);

        var reopened = new MarkupContainer(path, serializer);
        Assert.Equal(container.Issues.Select(i => (i.Topic.Guid, i.Topic.Title)), reopened.Issues.Select(i => (i.Topic.Guid, i.Topic.Title)));
        // The Index values 4 and 9 from the markup are rewritten on save as the issues' positions,
        // 0 and 1.
        Assert.Equal(new[] { 0, 1 }, reopened.Issues.Select(i => i.Topic.Index).OrderBy(i => i));
        var a = reopened.Issues.Single(i => i.Topic.Guid == TopicA);
        Assert.Equal("snapshot.png", a.Viewpoints[0].Snapshot);
        Assert.Equal("PNGDATA", Encoding.UTF8.GetString((byte[])a.Viewpoints[0].SnapshotImage));
        Assert.Equal(2, a.Comment.Length);

        reopened.Remove(a);
        reopened.Save(path);
        using (var archive = ZipFile.OpenRead(path))
            Assert.DoesNotContain(archive.Entries, e => e.FullName.StartsWith(TopicA));
        Assert.Equal(TopicB, Assert.Single(new MarkupContainer(path).Issues).Topic.Guid);

        // An empty entry is added to TopicB's lower-case folder, and then the Guid is set to upper
        // case before saving. The entry surviving shows that a Guid differing only in case still
        // matches its folder.
        using (var archive = ZipFile.Open(path, ZipArchiveMode.Update))
            archive.CreateEntry($"{TopicB}/note.xml");
        var upperCase = new MarkupContainer(path);
        upperCase.Issues.Single().Topic.Guid = TopicB.ToUpperInvariant();
        upperCase.Save(path);
        using (var archive = ZipFile.OpenRead(path))
            Assert.Contains(archive.Entries, e => e.FullName == $"{TopicB}/note.xml");
    }

    /// <summary>
    /// Builds a bare issue with only a Topic. ModifiedDateSpecified is set so that the given date
    /// takes part in the merge and modification checks.
    /// </summary>
    private static Markup Issue(string guid, DateTime modified, string title = "T") => new()
    {
        Topic = new Topic { Guid = guid, Title = title, ModifiedDate = modified, ModifiedDateSpecified = true },
    };

    [Fact]
    public void MergeAddsNewTopicsAndTakesNewerCriticalFieldsAndComments()
    {
        var old = new DateTime(2024, 1, 1);
        var newer = new DateTime(2024, 2, 1);
        var a = Issue(TopicA, old, "old title");
        a.Comment = new[] { new Comment { Guid = "c1", Text = "old", Date = old, ModifiedDate = old, ModifiedDateSpecified = true } };
        a.Viewpoints = new[] { new ViewPoint { Guid = "v1", Viewpoint = "viewpoint.bcfv" } };
        var b = Issue(TopicA, newer, "new title");
        b.Topic.Priority = "High";
        b.Comment = new[]
        {
            new Comment { Guid = "c1", Text = "edited", Date = old, ModifiedDate = newer, ModifiedDateSpecified = true },
            new Comment { Guid = "c0", Text = "earlier", Date = old.AddDays(-1) },
        };
        b.Viewpoints = new[] { new ViewPoint { Guid = "v1", Viewpoint = "b.bcfv" }, new ViewPoint { Guid = "v2", Viewpoint = "viewpoint2.bcfv" } };
        var containerA = new MarkupContainer(new[] { a });

        // Merge changes containerA's issue objects in place, so the assertions read a directly.
        // Because b is newer, its title and priority replace a's.
        containerA.Merge(new MarkupContainer(new[] { b, Issue(TopicB, old) }));

        Assert.Equal(new[] { TopicA, TopicB }, containerA.Issues.Select(i => i.Topic.Guid));
        Assert.Equal("new title", a.Topic.Title);
        Assert.Equal("High", a.Topic.Priority);
        // c1 is replaced by b's copy, whose ModifiedDate is newer, and c0 is added. The list is in
        // Date order because c0's date is a day before c1's.
        Assert.Equal(new[] { "earlier", "edited" }, a.Comment.Select(c => c.Text));
        // For v1, which exists on both sides, a's viewpoint file is kept over b.bcfv; only the new
        // v2 is taken from b.
        Assert.Equal(new[] { "viewpoint.bcfv", "viewpoint2.bcfv" }, a.Viewpoints.Select(v => v.Viewpoint));
        Assert.True(a.Topic.ModifiedDate > newer);
    }

    [Fact]
    public void OlderBKeepsCriticalFieldsAndMergeCleansNullEntries()
    {
        var a = Issue(TopicA, new DateTime(2024, 2, 1), "mine");
        a.Header = new[] { new HeaderFile { IfcProject = "p" }, new HeaderFile() };
        a.Viewpoints = new[] { new ViewPoint { Guid = null, Viewpoint = "x" } };
        var containerA = new MarkupContainer(new[] { a });

        // Here a is the newer issue, so its title stays. The merge still removes a's empty
        // HeaderFile and its viewpoint without a Guid, which leaves Viewpoints null.
        containerA.Merge(new MarkupContainer(new[] { Issue(TopicA, new DateTime(2024, 1, 1), "theirs") }));

        Assert.Equal("mine", a.Topic.Title);
        Assert.Equal("p", Assert.Single(a.Header).IfcProject);
        Assert.Null(a.Viewpoints);
    }

    [Fact]
    public void ModificationRules()
    {
        var date = new DateTime(2024, 1, 1);
        // For IssueModified, a non-null a against a null b counts as a change, and two nulls do
        // not. A title difference alone at the same date does not count, but a later date or an
        // added comment on b does.
        Assert.False(IssueMerge.IssueModified(null, null));
        Assert.True(IssueMerge.IssueModified(Issue(TopicA, date), null));
        Assert.False(IssueMerge.IssueModified(Issue(TopicA, date, "a"), Issue(TopicA, date, "b")));
        Assert.True(IssueMerge.IssueModified(Issue(TopicA, date), Issue(TopicA, date.AddDays(1))));
        var withComment = Issue(TopicA, date);
        withComment.Comment = new[] { new Comment { Guid = "c" } };
        Assert.True(IssueMerge.IssueModified(Issue(TopicA, date), withComment));

        // For IssueCriticallyModified, a later date with the same title is not critical, a
        // different title at the same date is, and a null b is not.
        Assert.False(IssueMerge.IssueCriticallyModified(Issue(TopicA, date), null));
        Assert.False(IssueMerge.IssueCriticallyModified(Issue(TopicA, date, "a"), Issue(TopicA, date.AddDays(1), "a")));
        Assert.True(IssueMerge.IssueCriticallyModified(Issue(TopicA, date, "a"), Issue(TopicA, date, "b")));
    }
}
