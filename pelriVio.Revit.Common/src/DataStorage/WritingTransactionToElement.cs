using Autodesk.Revit.DB;
using pelriVio.Common.Enums;
using pelriVio.Core.Common.Serialization;

namespace pelriVio.Revit.Common.DataStorage.SharedParameters
{
    /// <summary>
    /// Parameter values to write to elements of a document: gathered, then written by Submit in the
    /// transaction that is open. A parameter the element lacks is added to it: a text definition of
    /// the add-in's own shared parameter file, bound as an instance parameter to the element's
    /// category. While a global writing transaction is in use, every writer of the document is the
    /// same one.
    /// </summary>
    public class WritingTransactionToElement
    {
        private static readonly Dictionary<Document, WritingTransactionToElement> global_ = new();

        private readonly Document document_;
        private readonly List<(ElementId ElementId, string Name, string Value)> values_ = new();

        private WritingTransactionToElement(Document document) => document_ = document;

        /// <summary>
        /// The add-in's shared parameter file, beside the configuration file in the user's application data folder.
        /// </summary>
        private static string SharedParameterFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "pelriVio", "SharedParameters.txt");

        internal static WritingTransactionToElement For(Document document)
            => global_.TryGetValue(document, out var global) ? global : new WritingTransactionToElement(document);

        internal static void BeginGlobal(Document document) => global_.TryAdd(document, new WritingTransactionToElement(document));

        internal static void EndGlobal(Document document) => global_.Remove(document);

        public WritingTransactionToElement AddParam(ElementId elementId, string name, string value, EUnit unit)
        {
            values_.Add((elementId, name, value));
            return this;
        }

        /// <summary>
        /// Each attribute of the node names a parameter; its first value is written.
        /// </summary>
        public WritingTransactionToElement ViaProNode(ProNode attributes, ElementId elementId)
        {
            foreach (var attr in attributes.m_attrs)
                AddParam(elementId, attr.m_strName, attr.m_values.Count > 0 ? Convert.ToString(attr.m_values[0], System.Globalization.CultureInfo.InvariantCulture) : string.Empty, EUnit.eText);
            return this;
        }

        /// <summary>
        /// Writes the gathered values; false when an element is missing, or with throwOnError an exception.
        /// </summary>
        public bool Submit(bool throwOnError = false)
        {
            var success = true;
            foreach (var (elementId, name, value) in values_)
            {
                var element = document_.GetElement(elementId);
                if (element == null)
                {
                    if (throwOnError)
                        throw new ArgumentException($"Element {elementId} does not exist.");
                    success = false;
                    continue;
                }

                (element.LookupParameter(name) ?? AddParameter(element, name)).Set(value);
            }

            values_.Clear();
            return success;
        }

        /// <summary>
        /// Binds the add-in's text parameter of that name to the element's category; Revit's shared
        /// parameter file setting is the user's and is put back afterwards.
        /// </summary>
        private static Parameter AddParameter(Element element, string name)
        {
            var application = element.Document.Application;
            var userFile = application.SharedParametersFilename;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SharedParameterFilePath));
                if (!File.Exists(SharedParameterFilePath))
                    File.WriteAllText(SharedParameterFilePath, string.Empty);
                application.SharedParametersFilename = SharedParameterFilePath;
                var groups = application.OpenSharedParameterFile().Groups;
                var group = groups.get_Item("pelriVio") ?? groups.Create("pelriVio");
                var definition = group.Definitions.get_Item(name)
                    ?? group.Definitions.Create(new ExternalDefinitionCreationOptions(name, SpecTypeId.String.Text));

                var bindings = element.Document.ParameterBindings;
                var binding = bindings.get_Item(definition) as InstanceBinding ?? new InstanceBinding(new CategorySet());
                binding.Categories.Insert(element.Category);
                if (!bindings.ReInsert(definition, binding, GroupTypeId.General))
                    bindings.Insert(definition, binding, GroupTypeId.General);
            }
            finally
            {
                application.SharedParametersFilename = userFile;
            }

            return element.LookupParameter(name);
        }
    }

    public static class DocumentWritingExtensions
    {
        public static WritingTransactionToElement WriteToElements(this Document document) => WritingTransactionToElement.For(document);
    }
}

namespace pelriVio.Revit.Common.DataStorage
{
    using pelriVio.Revit.Common.DataStorage.SharedParameters;

    public static class ElementParameterExtensions
    {
        public static bool TryGetValue(this Element element, string name, out string value)
        {
            value = element.LookupParameter(name)?.AsValueString();
            return value != null;
        }

        public static string GetValueOrDefault(this Element element, string name, string defaultValue)
            => element.TryGetValue(name, out var value) ? value : defaultValue;
    }

    /// <summary>
    /// The extended entity data the CAD program keeps on an element, stored as node text in one
    /// of its parameters.
    /// </summary>
    public static class EedManager
    {
        public const string ParameterName = "pelriVio.EED";

        public static void WriteResBufferData(Element element, ProNode data, bool overwrite)
        {
            if (!overwrite && element.LookupParameter(ParameterName) != null)
                return;
            element.Document.WriteToElements().AddParam(element.Id, ParameterName, data.ToString(false, 0), pelriVio.Common.Enums.EUnit.eText).Submit(true);
        }
    }
}
