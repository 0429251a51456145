/*
 * Reads and writes BCF issue archives (zip files) to and from a collection of Markup objects. Open
 * reads bcf.version and project.bcfp, then takes each entry folder whose name parses as a GUID and
 * loads its markup.bcf, viewpoints, snapshots and, given a type map, internal snippets. Save
 * updates the archive in place: it writes version and extension, deletes GUID folders of issues no
 * longer held, then renumbers topics and viewpoints and rewrites their files. The extension
 * methods at the end handle the per-mode entry lookup and the lower-case or upper-case GUID folder
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace pelriVio.BCF
{
	public class MarkupContainer
	{
		/// <summary>
		/// The only writable store of issues; the Issues property is a read-only view of it, so
		/// callers see changes made by Open, Add, Remove and Clear.
		/// </summary>
		readonly ObservableCollection<Markup> issues_;
		/// <summary>
		/// May be null; then snapshots are neither decoded on open nor written on save.
		/// </summary>
		readonly IBitmapSerializer bitmapSerializer_;

		public MarkupContainer(IEnumerable<Markup> issues, IBitmapSerializer bitmapSerializer = null)
		{
			Version = new Version { VersionId = "2.1", DetailedVersion = "2.1" };
			// A null sequence gives an empty collection; otherwise the items are copied, so later
			// changes to the caller's sequence are not seen.
			issues_ = issues == null ? new ObservableCollection<Markup>() : new ObservableCollection<Markup>(issues);
			Issues = new ReadOnlyObservableCollection<Markup>(issues_);
			this.bitmapSerializer_ = bitmapSerializer;
		}

		public MarkupContainer(IBitmapSerializer bitmapSerializer = null) : this((IEnumerable<Markup>)null, bitmapSerializer)
		{
		}

		/// <summary>
		/// No snippet map is passed, so internal snippets are not deserialized by this constructor.
		/// </summary>
		public MarkupContainer(string path, IBitmapSerializer bitmapSerializer = null) : this(bitmapSerializer)
		{
			Open(path, null);
		}

		public void Open(Stream streamIn, IDictionary<string, Type> snippetTypeMap = null, bool merge = false)
		{
			// Clearing happens before the archive is read, so without merge the collection is
			// empty even if opening then throws.
			if (!merge)
				issues_.Clear();

			try
			{
				using (var archive = new ZipArchive(streamIn, ZipArchiveMode.Read))
				{
					// Without a bcf.version entry, Version keeps its previous value, which is
					// "2.1" after construction.
					using (var versionStream = archive.GetEntry("bcf.version")?.Open())
						if (versionStream != null)
							Version = new XmlSerializer(typeof(Version)).Deserialize(versionStream) as Version;
					using (var piStream = archive.GetEntry("project.bcfp")?.Open())
						if (piStream != null)
							ProjectExtension = new XmlSerializer(typeof(ProjectExtension)).Deserialize(piStream) as ProjectExtension;

					// Each file in a folder yields the same directory name, and upper-case and
					// lower-case GUID names parse to the same Guid, so the set holds each issue
					// folder once. Root entries give an empty name, which fails to parse and stays
					// Guid.Empty.
					var directories = new HashSet<Guid>();
					foreach (var directory in archive.Entries.Select(entry => Path.GetDirectoryName(entry.FullName)))
					{
						var directoryAsGuid = new Guid();
						Guid.TryParse(directory, out directoryAsGuid);
						if (directoryAsGuid != Guid.Empty)
							directories.Add(directoryAsGuid);
					}

					foreach (var directoryId in directories)
					{
						var issue = default(Markup);
						using (var issueStream = archive.GetIssueStream(directoryId, "markup.bcf"))
						{
							if (issueStream == null)
								continue;
							issue = new XmlSerializer(typeof(Markup)).Deserialize(issueStream) as Markup;
							if (issue == null)
								continue;
						}

						// Assumes the standard file names so an issue whose markup lists no
						// viewpoint can still have viewpoint.bcfv and snapshot.png read.
						if (issue.Viewpoints == null || !issue.Viewpoints.Any()) // NOTE: add default view if none exist
							issue.Viewpoints = new[] { new ViewPoint {
								Viewpoint = "viewpoint.bcfv",
								Snapshot = "snapshot.png"			} };

						foreach (var viewPoint in issue.Viewpoints)
						{
							using (var viewpointStream = archive.GetIssueStream(directoryId, viewPoint.Viewpoint))
							{
								if (viewpointStream != null)
									viewPoint.VisualizationInfo = new XmlSerializer(typeof(VisualizationInfo)).Deserialize(viewpointStream) as VisualizationInfo;
							}
							// cache copies the snapshot into a MemoryStream, so Length is readable
							// below; a zip entry stream opened for reading cannot report its
							// length. A viewpoint may list no snapshot, which BCF 2.1 allows.
							using (var shotStream = viewPoint.Snapshot == null ? null : archive.GetIssueStream(directoryId, viewPoint.Snapshot, cache: true))
							{
								if (shotStream != null)
								{
									viewPoint.SnapshotImage = bitmapSerializer_?.ReadBitmap(shotStream);
									viewPoint.SnapshotImageCompressedSizeBytes = shotStream.Length;
								}
							}
						}

						var vpoint = issue.Viewpoints.FirstOrDefault();
						// If the first viewpoint has no Guid and neither of its files loaded, all
						// viewpoints are dropped; this removes the default added above when its
						// files were absent.
						if (vpoint != null && string.IsNullOrEmpty(vpoint.Guid) && vpoint.VisualizationInfo == null && vpoint.SnapshotImage == null)
							issue.Viewpoints = null;

						if (snippetTypeMap != null && issue.Topic.BimSnippet != null)
						{
							var type = default(Type);
							var snippet = issue.Topic.BimSnippet;
							// Only non-external snippets whose SnippetType is a key in the map are
							// read, and the mapped type is the XmlSerializer target.
							if (!snippet.isExternal && snippetTypeMap.TryGetValue(snippet.SnippetType, out type))
							{
								// Any failure while reading the snippet is ignored;
								// InternalSerializableSnippet stays unset and the issue is still
								// added.
								try
								{
									using (var snippetStream = archive.GetIssueStream(directoryId, snippet.Reference))
									{
										// An internal snippet whose file is absent is left unread;
										// the issue is still added.
										if (snippetStream != null)
											snippet.InternalSerializableSnippet = new XmlSerializer(type).Deserialize(snippetStream);
									}
								}
								catch (Exception)
								{
								}
							}
						}



						// With merge, no Guid comparison is made against issues already held, so
						// reading the same archive twice gives two copies of each issue.
						issues_.Add(issue);
					}
				}
			}
			catch
			{
				throw;
			}
		}

		public void Open(string path, IDictionary<string, Type> snippetTypeMap = null, bool merge = false)
		{
			CheckPath(path);

			if (!File.Exists(path))
				throw new FileNotFoundException("BCF file not found", path);

			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				Open(stream, snippetTypeMap, merge);
		}

		public void Save(Stream streamOut)
		{
			try
			{
				// Update mode needs a readable, seekable stream; leaveOpen true keeps streamOut
				// open after the archive is disposed, and entry names are encoded through
				// UnixPathZipEncoder.
				using (var archive = new ZipArchive(streamOut, ZipArchiveMode.Update, true, new UnixPathZipEncoder()))
				{
					if (Version != null)
					{
						using (var versionStream = archive.GetCreateEntry("bcf.version")?.Open())
							if (versionStream != null)
								new XmlSerializer(typeof(Version)).Serialize(versionStream, Version);
					}

					if (ProjectExtension != null)
					{
						using (var extensionStream = archive.GetCreateEntry("project.bcfp")?.Open())
							if (extensionStream != null)
								new XmlSerializer(typeof(ProjectExtension)).Serialize(extensionStream, ProjectExtension);
					}

					// Purging runs first so folders of removed issues are gone before current
					// issues are rewritten.
					PurgeDeletedIssues(archive);

					var issueCounter = 0;
					foreach (var issue in Issues)
					{
						if (issue == null) continue;
						// Topic.Index follows position in Issues.
						issue.Topic.Index = issueCounter++;
						issue.Topic.IndexSpecified = true;

						var issueGuid = new Guid();
						if (!Guid.TryParse(issue.Topic.Guid, out issueGuid))
							continue;

						var viewpointCounter = 0;
						if (issue.Viewpoints != null)
							foreach (var viewPoint in issue.Viewpoints)
							{
								viewPoint.Index = viewpointCounter++;
								viewPoint.IndexSpecified = true;
								// Names come from the index and replace those read in: index 0
								// gives viewpoint.bcfv, index 2 gives viewpoint2.bcfv.
								viewPoint.Viewpoint = $"viewpoint{(viewPoint.Index == 0 ? "" : viewPoint.Index.ToString())}.bcfv";
								using (var viewpointStream = archive.GetIssueStream(issueGuid, viewPoint.Viewpoint))
								{
									if (viewpointStream == null)
										continue;
									new XmlSerializer(typeof(VisualizationInfo)).Serialize(viewpointStream, viewPoint.VisualizationInfo);
								}

								// Without a serializer or an image, Snapshot is set empty, so
								// markup.bcf names no snapshot even if one was loaded.
								if (viewPoint.SnapshotImage != null && this.bitmapSerializer_ != null)
								{
									viewPoint.Snapshot = $"snapshot{(viewPoint.Index == 0 ? "" : viewPoint.Index.ToString())}.png";
									using (var shotStream = archive.GetIssueStream(issueGuid, viewPoint.Snapshot))
									{
										if (shotStream == null)
											continue;
										this.bitmapSerializer_?.WriteBitmap(viewPoint.SnapshotImage, shotStream);
									}
								}
								else
								{
									viewPoint.Snapshot = string.Empty;
								}
							}
						// Markup is written after the viewpoints so the names and indices it
						// serializes match the files just written.
						using (var issueStream = archive.GetIssueStream(issueGuid, "markup.bcf"))
						{
							if (issueStream == null) continue;
							new XmlSerializer(typeof(Markup)).Serialize(issueStream, issue);
						}

						var serSnippet = issue.Topic.BimSnippet?.InternalSerializableSnippet;
						if (serSnippet != null)
						{
							try
							{
								using (var bimTopicStream = archive.GetIssueStream(issueGuid, issue.Topic.BimSnippet.Reference))
									if (bimTopicStream != null)
										new XmlSerializer(serSnippet.GetType()).Serialize(bimTopicStream, serSnippet);
							}
							catch (Exception)
							{
								// Unlike in Open, a snippet that fails to serialize ends Save with
								// the exception.
								throw;
							}
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		public void Save(string path)
		{
			CheckPath(path);

			// OpenOrCreate opens read-write without truncating, so an existing archive is updated
			// in place and entries not rewritten or purged remain.
			using (var stream = new FileStream(path, FileMode.OpenOrCreate))
				Save(stream);
		}

		public void Add(Markup issue)
		{
			if (issue == null)
				throw new ArgumentNullException(nameof(issue));
			issues_.Add(issue);
		}

		public void Remove(Markup issue)
		{
			if (issue == null)
				throw new ArgumentNullException(nameof(issue));
			issues_.Remove(issue);
		}

		public void Clear() => issues_.Clear();

		void CheckPath(string path)
		{
			if (string.IsNullOrEmpty(path)) throw new ArgumentException("path to BCF file may not be null or empty", nameof(path));
		}

		void PurgeDeletedIssues(ZipArchive archive)
		{
			// Keys are Topic.Guid strings; two issues whose Guids differ only in case make
			// ToDictionary throw.
			var issuesDict = Issues.ToDictionary(i => i.Topic.Guid, i => i, StringComparer.OrdinalIgnoreCase);
			// A copy is enumerated because deleting entries changes archive.Entries.
			var entriesToDelete = archive.Entries.ToList();
			foreach (var entry in entriesToDelete)
			{
				var dirName = Path.GetDirectoryName(entry.FullName);
				var guid = new Guid();
				// Keys are compared as strings, ignoring case, so a folder name that differs only
				// in case from Topic.Guid is kept.
				if (string.IsNullOrEmpty(dirName) || !Guid.TryParse(dirName, out guid) || issuesDict.ContainsKey(dirName))
					continue;
				// Only entries directly inside a GUID-named folder with no matching issue are
				// deleted; root entries and deeper subfolders, whose directory name does not
				// parse, stay.
				entry.Delete();
			}
		}

		#region Properties

		public Version Version { get; private set; }
		public ProjectExtension ProjectExtension { get; private set; }
		public ReadOnlyObservableCollection<Markup> Issues { get; }

		#endregion
	}

	static class ZipArchiveExtensions
	{
		// NOTE: Any @path to a file in BCF should be in Unix format, with / separator.
		// NOTE: On Windows (when running with CLR) it does not really matter.

		internal static ZipArchiveEntry GetCreateEntry(this ZipArchive za, string path)
		{
			// Picks how to obtain the entry from the archive mode; only Read can return null here.
			if (za.Mode == ZipArchiveMode.Create) // NOTE: always create
				return za.CreateEntry(path);
			else if (za.Mode == ZipArchiveMode.Read) // NOTE: never create
				return za.GetEntry(path);
			else if (za.Mode == ZipArchiveMode.Update) // NOTE: re-create (can't overwrite, so remove, then create)
			{
				// An entry can't be overwritten in Update mode, so any existing one is deleted and
				// a new empty one created.
				za.GetEntry(path)?.Delete();
				return za.CreateEntry(path);
			}
			return za.GetEntry(path) ?? za.CreateEntry(path);
		}

		internal static Stream GetIssueStream(this ZipArchive za, Guid issueGuid, string path, bool cache = false)
		{
			// HACK: Since other BCF developers has slightly different takes on interpretation of directory structure,
			//       we will simply assume that they have both lower and upper invariant folder contents as a hint to where to look.

			var stream = GetCreateEntry(za, Path.Combine(issueGuid.ToString(), path).Replace("\\", "/"))?.Open();

			// The upper-case folder is only tried when the first lookup gave nothing, which
			// happens only in Read mode.
			if (stream == null)
				stream = GetCreateEntry(za, Path.Combine(issueGuid.ToString().ToUpperInvariant(), path).Replace("\\", "/"))?.Open();

			// Unless reading with cache, the caller receives the entry stream itself and must
			// dispose it.
			if (za.Mode != ZipArchiveMode.Read || !cache) // NOTE: if we don't need caching and create or update, then we return stream
				return stream;

			try
			{
				if (stream == null)
					return null;

				// The entry is copied into memory and rewound, so the returned stream has a
				// readable Length and is owned by the caller; the entry stream is closed in
				// finally.
				var result = new MemoryStream();
				stream.CopyTo(result);
				result.Position = 0;
				return result;
			}
			catch
			{
				throw;
			}
			finally
			{
				stream?.Dispose(); // NOTE: close the original stream
			}
		}
	}

	class UnixPathZipEncoder : UTF8Encoding
	{
		/// <summary>
		/// Turns backslash separators into '/' in encoded strings, giving Unix-style entry paths.
		/// </summary>
		public override byte[] GetBytes(string s) => base.GetBytes(s.Replace("\\", "/"));
	}
}
