using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

// The BCF 2.1 data classes (markup.xsd, visinfo.xsd, version.xsd, project.xsd), for XmlSerializer.
namespace pelriVio.BCF
{
	/// <summary>
	/// Reads and writes snapshot images; handed in by the caller of MarkupContainer.
	/// </summary>
	public interface IBitmapSerializer
	{
		object ReadBitmap(Stream stream);
		void WriteBitmap(object bitmap, Stream stream);
	}

	[XmlRoot("Markup", IsNullable = false)]
	public class Markup
	{
		[XmlArray("Header")]
		[XmlArrayItem("File")]
		public HeaderFile[] Header { get; set; }

		public Topic Topic { get; set; }

		[XmlElement("Comment")]
		public Comment[] Comment { get; set; }

		[XmlElement("Viewpoints")]
		public ViewPoint[] Viewpoints { get; set; }
	}

	public class HeaderFile
	{
		[XmlAttribute]
		public string IfcProject { get; set; }

		[XmlAttribute]
		public string IfcSpatialStructureElement { get; set; }

		[XmlAttribute("isExternal")]
		public bool IsExternal { get; set; } = true;

		public string Filename { get; set; }

		public DateTime Date { get; set; }

		[XmlIgnore]
		public bool DateSpecified { get; set; }

		public string Reference { get; set; }
	}

	public class Topic
	{
		[XmlAttribute]
		public string Guid { get; set; }

		[XmlAttribute]
		public string TopicType { get; set; }

		[XmlAttribute]
		public string TopicStatus { get; set; }

		[XmlElement("ReferenceLink")]
		public string[] ReferenceLink { get; set; }

		public string Title { get; set; }

		public string Priority { get; set; }

		public int Index { get; set; }

		[XmlIgnore]
		public bool IndexSpecified { get; set; }

		[XmlElement("Labels")]
		public string[] Labels { get; set; }

		public DateTime CreationDate { get; set; }

		public string CreationAuthor { get; set; }

		public DateTime ModifiedDate { get; set; }

		[XmlIgnore]
		public bool ModifiedDateSpecified { get; set; }

		public string ModifiedAuthor { get; set; }

		public DateTime DueDate { get; set; }

		[XmlIgnore]
		public bool DueDateSpecified { get; set; }

		public string AssignedTo { get; set; }

		public string Stage { get; set; }

		public string Description { get; set; }

		public BimSnippet BimSnippet { get; set; }

		[XmlElement("DocumentReference")]
		public DocumentReference[] DocumentReference { get; set; }

		[XmlElement("RelatedTopic")]
		public RelatedTopic[] RelatedTopic { get; set; }
	}

	public class BimSnippet
	{
		[XmlAttribute]
		public string SnippetType { get; set; }

		[XmlAttribute]
		public bool isExternal { get; set; }

		public string Reference { get; set; }

		public string ReferenceSchema { get; set; }

		/// <summary>
		/// The snippet file of an internal snippet, read through the caller's type map; not part of the schema.
		/// </summary>
		[XmlIgnore]
		public object InternalSerializableSnippet { get; set; }
	}

	public class DocumentReference
	{
		[XmlAttribute]
		public string Guid { get; set; }

		[XmlAttribute("isExternal")]
		public bool IsExternal { get; set; }

		public string ReferencedDocument { get; set; }

		public string Description { get; set; }
	}

	public class RelatedTopic
	{
		[XmlAttribute]
		public string Guid { get; set; }
	}

	public class Comment
	{
		[XmlAttribute]
		public string Guid { get; set; }

		public DateTime Date { get; set; }

		public string Author { get; set; }

		[XmlElement("Comment")]
		public string Text { get; set; }

		public CommentViewpoint Viewpoint { get; set; }

		public DateTime ModifiedDate { get; set; }

		[XmlIgnore]
		public bool ModifiedDateSpecified { get; set; }

		public string ModifiedAuthor { get; set; }
	}

	public class CommentViewpoint
	{
		[XmlAttribute]
		public string Guid { get; set; }
	}

	public class ViewPoint
	{
		[XmlAttribute]
		public string Guid { get; set; }

		/// <summary>
		/// The file name of the viewpoint in the topic's folder.
		/// </summary>
		public string Viewpoint { get; set; }

		/// <summary>
		/// The file name of the snapshot in the topic's folder.
		/// </summary>
		public string Snapshot { get; set; }

		public int Index { get; set; }

		[XmlIgnore]
		public bool IndexSpecified { get; set; }

		[XmlIgnore]
		public VisualizationInfo VisualizationInfo { get; set; }

		/// <summary>
		/// The snapshot as the bitmap serializer reads it; not part of the schema.
		/// </summary>
		[XmlIgnore]
		public object SnapshotImage { get; set; }

		[XmlIgnore]
		public long SnapshotImageCompressedSizeBytes { get; set; }
	}

	/// <summary>
	/// A viewpoint file (visinfo.xsd); its components, cameras, lines, clipping planes and bitmaps
	/// are carried as they were read.
	/// </summary>
	[XmlRoot("VisualizationInfo", IsNullable = false)]
	public class VisualizationInfo
	{
		[XmlAttribute]
		public string Guid { get; set; }

		[XmlAnyElement]
		public XmlElement[] Content { get; set; }
	}

	[XmlRoot("Version", IsNullable = false)]
	public class Version
	{
		[XmlAttribute]
		public string VersionId { get; set; }

		public string DetailedVersion { get; set; }
	}

	/// <summary>
	/// project.bcfp (project.xsd); its project and extension schema are carried as they were read.
	/// </summary>
	[XmlRoot("ProjectExtension", IsNullable = false)]
	public class ProjectExtension
	{
		[XmlAnyElement]
		public XmlElement[] Content { get; set; }
	}
}
