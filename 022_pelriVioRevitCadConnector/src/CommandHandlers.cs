/*
 * Handles requests that arrive as ProNode trees and answers each with a ProNode. Register binds
 * command names to the static handlers, and CmdHandler later dispatches each request to one of
 * them through callWrapper. Some handlers ask the user to pick elements or points and report ids,
 * distances or product data. Others change the model inside transactions: they delete an instance,
 * stamp a project id, or write shared parameters and EED. ProcessCommandBatch runs nested requests
 * through the same dispatcher inside one transaction group and marks the shared CommandBatchInfo
 * state while it runs. UpdateHandleMap turns numeric element ids in a drawing's handle map into
 * unique ids when the project matches.
 */
using Autodesk.Revit.UI;
using pelriVio.Revit.Common.UIFramework;
using pelriVio.Revit.Common;
using pelriVio.Core.Common.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using pelriVio.Revit.Common.TransactionHandling;
using pelriVio.Revit.Common.GUI;
using pelriVio.Core.Common.Serialization.TreeItems;
using System.Windows;
using pelriVio.Revit.Common.DataStorage.SharedParameters;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using static pelriVio.Revit.Common.TransactionHandling.TransactionManager;
using pelriVio.Revit.Common.DataStorage;
using pelriVio.Common.Enums;
using pelriVio.Core.Localization;

namespace pelriVio.Revit.CadConnector
{
    internal class CommandHandlers
    {
        /// <summary>
        /// The message boxes of the commands that change the model, apart from them, so that WPF is
        /// loaded only when a message is shown.
        /// </summary>
        private static void ShowWarning(string text)
            => System.Windows.MessageBox.Show(text, "pelriVio.Revit.CadConnector", MessageBoxButton.OK, MessageBoxImage.Warning);

        /// <summary>
        /// Shows a plain message box with no title or icon; it reports a failed EED write.
        /// </summary>
        private static void ShowMessage(string text) => System.Windows.MessageBox.Show(text);

        /// <summary>
        /// Expects an "id" attribute whose first sub-string is an id or handle; linked documents
        /// are searched as well, but only an element of the active document is deleted. Always
        /// returns an empty node, and failures are shown only in a message box.
        /// </summary>
        internal static ProNode DeleteInstance(UIApplication uiApp, ProNode request)
        {
            string strGuid = "";

            ProNodeAttr attr = request.findAttr("id");
            // The sub-string cursor is reset before reading, so only the first sub-string of the
            // id attribute is taken.
            attr.getSubStringReset();
            attr.getSubString(ref strGuid);

            var elem = uiApp.ActiveUIDocument.Document.GetElementWithAnyIdOrHandleAlsoFromLinkedDocs(strGuid);
            // An element found only in a linked document gives a null id here. It is then reported
            // as not found rather than deleted.
            ElementId id = elem != null && elem.Document.Equals(uiApp.ActiveUIDocument.Document) ? elem.Id : null;

            if (id != null)
            {
                try
                {
                    // The transaction name carries the requested id as received, followed by a
                    // space.
                    using (ITransaction t = TransactionManager.StartTransaction(uiApp.ActiveUIDocument.Document, $"Deleting Element {strGuid} "))
                    {
                        // Delete returns the ids of every element it removed, which can include
                        // dependent elements. An empty set is treated as a failed deletion.
                        var ids = uiApp.ActiveUIDocument.Document.Delete(id);
                        if (ids.Count == 0)
                        {
                            ShowWarning($"Löschen von Instanz {strGuid} fehlgeschlagen");
                            t.RollBack();
                        }

                        t.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from starting the transaction or from deleting are caught and
                    // shown, so the caller still receives the empty node.
                    var m = ex.Message;
                    ShowWarning($"Löschen von Instanz {strGuid} fehlgeschlagen - Ausnahme: {m}");
                }
            }
            else
            {
                ShowWarning($"Löschen von Instanz {strGuid} fehlgeschlagen - Element nicht gefunden");
            }

            return new ProNode("");
        }

        /// <summary>
        /// Reports whether any attribute named placementMode has the string "separate" as its first
        /// value. A first value that is not a string counts as not separate. GatherMaterial leaves
        /// such accessories out.
        /// </summary>
        private static bool IsSeparate(ProNode proNode)
        {
            foreach (var attr in proNode.m_attrs)
            {
                if (attr.m_strName == "placementMode")
                {
                    if (attr.m_values[0] as string == "separate")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lets the user pick product instances. Returns one Product child for each usable product
        /// and one for each of its non-separate accessories, plus the number of picked elements.
        /// </summary>
        internal static ProNode GatherMaterial(UIApplication uiApp, ProNode par)
        {
            ProNode proNode = new ProNode("GatherMaterialResult");

            Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;
            // The filter admits only family instances that carry a ProductData value on their type
            // or on the instance itself. The out variable is reused by the second check.
            DelegateSelectionFilter filter = new DelegateSelectionFilter((e) => 
                (e is FamilyInstance famInst && 
                (famInst.Symbol.TryGetValue("ProductData", out string data ) ||
                famInst.TryGetValue("ProductData", out data)))
                );

            var pickedElems = uiApp.ActiveUIDocument.PickElements(i18n._TR("Wählen Sie die gewünschten Produkte aus"), filter);
            // A null pick result returns the node with no children and without the
            // NbrOfSelectedItems attribute.
            if (pickedElems == null)
                return proNode;
            foreach (var pickedElem in pickedElems.OfType<FamilyInstance>())
            {
                // The instance value is preferred. The type value is used only when the instance
                // has none or an empty one.
                string strProdData = pickedElem.GetValueOrDefault("ProductData", default(string));
                if( string.IsNullOrEmpty(strProdData) && pickedElem != null )
                    strProdData = pickedElem.Symbol.GetValueOrDefault("ProductData", default(string));

                if (string.IsNullOrEmpty(strProdData))
                    continue;

                ProNode subNode = new ProNode("");
                // The product data is a serialized ProNode. Its attributes describe the main
                // product, and its Accessories child lists further products.
                subNode.readFromString(strProdData);

                string artNbr = "";
                string hstName = "";
                string kurzText = "";
                string langText = "";
                string mmdKzl = "";
                string katalogKzl = "";
                string menge = "";
                string mengeneinheit = "";
                string verpackungseinheit = "";
                string gewerk = "";
                string titel = "";
                // When an attribute name occurs more than once, the last one wins. A first value
                // that is not a string becomes null through the as cast, and an attribute without
                // values gives an empty string.
                foreach (var attr in subNode.m_attrs)
                {
                    if ( attr.m_strName == "Artikelnummer")
                        artNbr = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "HstName")
                        hstName = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Kurztext")
                        kurzText = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Langtext")
                        langText = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "MmdKzl")
                        mmdKzl = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "KatalogKzl")
                        katalogKzl = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Menge")
                        menge = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Mengeneinheit")
                        mengeneinheit = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Verpackungseinheit")
                        verpackungseinheit = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Gewerk")
                        gewerk = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                    else
                    if (attr.m_strName == "Titel")
                        titel = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                }
                    // Ignore product if its quantity is zero or it has no article number
                if ( ( menge == "0.0" || menge == "0" ) || artNbr == "")
                    continue;
                // Only the main product gets a default quantity, so a missing Menge becomes "1"
                // while an accessory keeps an empty quantity. The zero test compares text: "0" and
                // "0.0" are dropped, but "0.00" is kept.
                if (menge == "")
                    menge = "1";

                // Every Product node carries the same eleven attributes in a fixed order, plus
                // MengeModus GLIEDER and a scaling factor of 1.
                ProNode node = new ProNode("Product");
                node.addAttr(new ProNodeAttr("MmdKzl", mmdKzl));
                node.addAttr(new ProNodeAttr("KatalogKzl", katalogKzl));
                node.addAttr(new ProNodeAttr("HstName", hstName));
                node.addAttr(new ProNodeAttr("Artikelnummer", artNbr));
                node.addAttr(new ProNodeAttr("Kurztext", kurzText));
                node.addAttr(new ProNodeAttr("Langtext", langText));
                node.addAttr(new ProNodeAttr("Menge", menge));
                node.addAttr(new ProNodeAttr("Mengeneinheit", mengeneinheit));
                node.addAttr(new ProNodeAttr("Verpackungseinheit", verpackungseinheit));
                node.addAttr(new ProNodeAttr("Gewerk", gewerk));
                node.addAttr(new ProNodeAttr("Titel", titel));
                node.addAttr(new ProNodeAttr("MengeModus", "GLIEDER"));
                node.addAttr(new ProNodeAttr("Skalierung", 1));  // Default-Skalierungsfaktor
                proNode.addChild(node);

                // Accessories are appended right after their main product, so the result lists
                // each product followed by its own accessories.
                ProNode accessoriesNode = subNode.findChild("Accessories");
                if (accessoriesNode != null)
                {
                    foreach (var childNode in accessoriesNode.m_children)
                    {
                        // Accessories marked for separate placement are skipped.
                        if (IsSeparate(childNode))
                            continue;
                        string cartNbr = "";
                        string chstName = "";
                        string ckurzText = "";
                        string clangText = "";
                        string cmmdKzl = "";
                        string ckatalogKzl = "";
                        string cmenge = "";
                        string cmengeneinheit = "";
                        string cverpackungseinheit = "";
                        string cgewerk = "";
                        string ctitel = "";
                        foreach (var attr in childNode.m_attrs)
                        {
                            if (attr.m_strName == "Artikelnummer")
                                cartNbr = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "HstName")
                                chstName = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Kurztext")
                                ckurzText = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Langtext")
                                clangText = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "MmdKzl")
                                cmmdKzl = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "KatalogKzl")
                                ckatalogKzl = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Menge")
                                cmenge = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Mengeneinheit")
                                cmengeneinheit = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Verpackungseinheit")
                                cverpackungseinheit = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Gewerk")
                                cgewerk = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                            else
                            if (attr.m_strName == "Titel")
                                ctitel = attr.m_values.Count > 0 ? attr.m_values[0] as string : "";
                        }

                        // Ignore product if its quantity is zero or it has no article number
                        if ((cmenge == "0.0" || cmenge == "0") || cartNbr == "")
                            continue;

                        // The node variable is reused. The earlier node is already attached to the
                        // result, so reassigning it loses nothing.
                        node = new ProNode("Product");
                        node.addAttr(new ProNodeAttr("MmdKzl", cmmdKzl));
                        node.addAttr(new ProNodeAttr("KatalogKzl", ckatalogKzl));
                        node.addAttr(new ProNodeAttr("HstName", chstName));
                        node.addAttr(new ProNodeAttr("Artikelnummer", cartNbr));
                        node.addAttr(new ProNodeAttr("Kurztext", ckurzText));
                        node.addAttr(new ProNodeAttr("Langtext", clangText));
                        node.addAttr(new ProNodeAttr("Menge", cmenge));
                        node.addAttr(new ProNodeAttr("Mengeneinheit", cmengeneinheit));
                        node.addAttr(new ProNodeAttr("Verpackungseinheit", cverpackungseinheit));
                        node.addAttr(new ProNodeAttr("Gewerk", cgewerk));
                        node.addAttr(new ProNodeAttr("Titel", ctitel));
                        node.addAttr(new ProNodeAttr("MengeModus", "GLIEDER"));
                        node.addAttr(new ProNodeAttr("Skalierung", 1));  // Default-Skalierungsfaktor
                        proNode.addChild(node);
                    }
                }
            }
            // The count covers all picked elements, including those skipped for missing data, zero
            // quantity or no article number. It can therefore exceed the number of products.
            proNode.addAttr(new ProNodeAttr("NbrOfSelectedItems", pickedElems.Count));
            return proNode;
        }

        internal static ProNode GetDesktopSettings(UIApplication uiApp, ProNode e)
        {
            // The request is not read; every call answers with the same two attributes.
            ProNode proNode = new ProNode("");
            ProNodeAttr attr = new ProNodeAttr("MASSSTAB");
            proNode.addAttr(attr);
            attr.setValue("0");
            attr = new ProNodeAttr("ZEICHNUNGSEINHEIT");
            proNode.addAttr(attr);
            attr.setValue("1");

            return proNode;
        }

        internal static ProNode GetDistance(UIApplication uiApp, ProNode par)
        {
            try
            {
                // The first attribute must hold at least two values. They are used in order as the
                // prompts for the two point picks.
                ProNodeAttr attr = par.getFirstAttr();
                String type = attr.m_values[0].ToString();
                Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;
                Reference obj = sel.PickObject(ObjectType.PointOnElement, type);
                XYZ ptFirst = obj.GlobalPoint;

                type = attr.m_values[1].ToString();
                double dist = 0.0;
                obj = sel.PickObject(ObjectType.PointOnElement, type);
                // GlobalPoint is in Revit's internal length unit, feet, so the distance is
                // converted to meters; points 10 feet apart give 3.048. The accumulator starts at
                // zero and is added to once.
                dist += UnitUtils.ConvertFromInternalUnits(obj.GlobalPoint.DistanceTo(ptFirst), UnitTypeId.Meters);

                ProNode proNode = new ProNode("");
                ProNodeAttr resultAttr = new ProNodeAttr("RetCode");
                proNode.addAttr(resultAttr);
                // The number is formatted with the current culture, so the decimal separator can
                // be a comma.
                resultAttr.setValue(dist.ToString());
                return proNode;
            }
            catch (Exception ex)
            {
                // Any exception, including the one Revit throws when the user cancels a pick,
                // shows its message, and the method then returns null.
                System.Windows.MessageBox.Show(ex.Message);
            }
            return null;
        }
        internal static ProNode GetEprops(UIApplication uiApp, ProNode par)
        {
            // Reads neither the request nor the model; it always answers RetCode eOk.
            ProNode proNode = new ProNode("");
            ProNodeAttr attr = new ProNodeAttr("RetCode");
            proNode.addAttr(attr);
            attr.setValue("eOk");
            return proNode;
        }

        internal static ProNode InitPelrivioProjectId(UIApplication uiApp, ProNode e)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            ElementId projId = uiApp.ActiveUIDocument.Document.ProjectInformation.Id;
            // Each call writes a newly generated GUID as text into the LIN_PROJECT_ID parameter of
            // the project information element, within one transaction.
            using (ITransaction t = doc.StartTransaction(i18n._TR("pelriVio Projekt-ID festsetzen")))
            {
                // The parameter write is submitted before Commit, so it becomes part of this
                // transaction.
                doc.WriteToElements()
                .AddParam(
                        elementId: projId,
                        name: "LIN_PROJECT_ID",
                        value: System.Guid.NewGuid().ToString(),
                        unit: EUnit.eText)
                .Submit();

                t.Commit();
            }

            return new ProNode("");
        }

        /// <summary>
        /// Expects a request whose children are named after registered commands and whose
        /// grandchildren are the requests for them. For example, a child DeleteInstance with two
        /// children runs DeleteInstance twice, and both results are appended in order.
        /// </summary>
        internal static ProNode ProcessCommandBatch(UIApplication uiApp, ProNode request)
        {
            // The batch id is raised before any work, so even a batch that fails at once gets its
            // own id.
            ++CommandBatchInfo.CurrentId;
            ProNode proNode = new ProNode("Success");
            try
            {
                // Processing stays true for the whole batch and is cleared in finally, also when
                // an exception escapes.
                CommandBatchInfo.Processing = true;

                Document doc = uiApp.ActiveUIDocument.Document;
                using (ITransactionGroup tg = doc.StartTransactionGroup(request.m_strName))
                {
                    // The nesting order is a group, then the global writing scope, then one
                    // transaction. Nested handlers run inside that transaction, and the
                    // transaction commits before the group is assimilated.
                    using( var useGW = doc.UseGlobalWritingTransaction(true))
                    {
                        using (ITransaction t = doc.StartTransaction(request.m_strName))
                        {
                            foreach (ProNode child in request.children)
                            {
                                string key = child.m_strName;
                                // A command child with no requests adds nothing to the result.
                                if (child.children.Count == 0)
                                    continue;
                                foreach (ProNode c in child.children)
                                {
                                    try
                                    {
                                        ProNode result;
                                        CmdHandler.callWrapper(uiApp, key, c, out result);
                                        proNode.addChild(result);
                                    }
                                    catch
                                    {
                                        // A failing request does not stop the batch. The Failure
                                        // child keeps result positions aligned with the requests,
                                        // the root is renamed Failure, and the transaction still
                                        // commits the other changes.
                                        proNode.m_strName = "Failure";
                                        proNode.addChild(new ProNode("Failure"));
                                    }
                                }
                            }

                            t.Commit();
                        }
                        tg.Assimilate();
                    }
                }
            }
            catch
            {
                // An exception outside a single request, such as from starting the group or
                // committing, marks the whole result as Failure. Any children added so far are
                // kept.
                proNode.m_strName = "Failure";
            }
            finally
            {
                CommandBatchInfo.Processing = false;
            }
            return proNode;
        }

        /// <summary>
        /// Returns the UniqueId of a picked element in RetCode. Returns null when nothing usable
        /// was picked or any exception occurred, cancellation included.
        /// </summary>
        public static ProNode SelectElement(UIApplication uiApp, ProNode par)
        {
            try
            {
                ProNode proNode = new ProNode("");
                Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;
                var pck = sel.PickObject(ObjectType.Element);
                var elemId = pck?.ElementId;
                if (elemId != null && elemId != ElementId.InvalidElementId)
                {
                    Element obj = uiApp.ActiveUIDocument.Document.GetElement(elemId);
                    // Picking a link instance starts a second pick inside the link. The element is
                    // then looked up in the linked document, so the returned UniqueId belongs to
                    // that document.
                    if (obj is RevitLinkInstance)
                    {
                        pck = sel.PickObject(ObjectType.LinkedElement);
                        elemId = (pck?.LinkedElementId);
                        Document link = (obj as RevitLinkInstance).GetLinkDocument();
                        obj = link?.GetElement(elemId);
                    }

                    if (obj != null)
                    {
                        ProNodeAttr attr = new ProNodeAttr("RetCode");
                        proNode.addAttr(attr);
                        attr.setValue(obj.UniqueId);
                        return proNode;
                    }
                }
            }
            catch { };
            // The empty catch swallows every exception, so callers only ever see null on failure.
            return null;
        }

        internal static ProNode UpdateHandleMap(UIApplication uiApp, ProNode par)
        {

            // Returns a copy of the handle map whose values are rewritten from numeric element ids
            // to unique ids. Returns a Failure node when the request is not a DwgHdlMap, its first
            // attribute is not Drawing, or the project does not match.
            Document doc = uiApp?.ActiveUIDocument?.Document;

            // Return failure if there is no project information or the request is no handle map
            if (doc?.ProjectInformation == null || par.m_strName != "DwgHdlMap")
                return new ProNode("Failure");


            // Helper to find Element by ID in revit document or linked docs
            var allDocs = doc.EnumerateAllDocuments().ToList();
            // Ids that are not integers give null. Otherwise the same numeric id is tried in each
            // document from EnumerateAllDocuments in turn, and the first hit wins.
            Func<string, Element> GetElementById = (string sid) =>
            {
                if (!int.TryParse(sid, out int id))
                    return null;
                ElementId eid = new ElementId(id);
                Element elem = null;

                foreach (var d in allDocs)
                {
                    elem = d.Document.GetElement(eid);
                    if (elem != null)
                        return elem;
                }
                return null;
            };

            // Check if passed project id matches
            string matId = null;
            string projId = null;

            // Retrieve drawing A-number
            ProNodeAttr dwgAttr = par.getFirstAttr();
            if (dwgAttr.m_strName != "Drawing")
                return new ProNode("Failure");
            dwgAttr.getSubStringReset();
            // The Drawing attribute holds the drawing id first and the project id second. The
            // project id must equal the UniqueId of this project's information element.
            dwgAttr.getSubString(ref matId);
            dwgAttr.getSubString(ref projId);
            if (projId != doc.ProjectInformation.UniqueId)
                return new ProNode("Failure");

            // Matchers to convert handle to unique id
            Regex h3DMatcher = new Regex(@"(?:(\d+)?([#]?[\w]+)?)(?:[|](\d+)-(\d*)-(\d+))");
            // The fallback form has no bar part: material id digits and an optional pattern.
            Regex h2DMatcher = new Regex(@"(?:(\d+)([#]?[\w]+)?)");


            // Begin response
            ProNode handleMap = new ProNode("DwgHdlMap");
            ProNodeAttr outDwgAttr = new ProNodeAttr("Drawing");
            outDwgAttr.setValue(matId);
            outDwgAttr.setValue(projId);
            // The response's Drawing attribute repeats both ids and adds the value 1 as a third
            // sub-string.
            outDwgAttr.setValue(1);
            handleMap.addAttr(outDwgAttr);

            // Go through each handle of the sent map
            while ((dwgAttr = par.getNextAttr()) != null)
            {
                string handle = null;
                string value = null;
                dwgAttr.getSubStringReset();
                dwgAttr.getSubString(ref handle);
                dwgAttr.getSubString(ref value);
                // Entries without a value are left out of the response; this also guarantees a
                // non-empty value for the last-character check below.
                if (string.IsNullOrEmpty(value))
                    continue;

                // Add new attribute to response
                outDwgAttr = new ProNodeAttr(dwgAttr.m_strName);
                // The response attribute keeps the request attribute's name, and its first
                // sub-string is the original handle.
                outDwgAttr.setValue(handle);

                // Single value can be resolved plainly
                Element e = null;
                string newValue = null;
                if ((e = GetElementById(value)) != null)
                {
                    // Materials are answered with their numeric id as text, and any other element
                    // with its UniqueId.
                    newValue = !(e is Material) ? e?.UniqueId : e.Id.ToString();
                }
                // Additional treatment for 2D hatch
                else if (dwgAttr.m_strName == "EH2D")
                {
                    // Handle '|' as separator
                    bool inv = value[value.Length - 1] == 'i';
                    // A trailing i is removed before splitting and added back afterwards.
                    // Even-indexed parts are resolved as element ids, and odd-indexed parts are
                    // kept as they are. So 12|abc|34i becomes the unique id of 12, then abc, then
                    // the unique id of 34 followed by i.
                    if (inv)
                        value = value.Substring(0, value.Length - 1);
                    string[] vals = value.Split('|');
                    for (int i = 0; i != vals.Length; ++i)
                    {
                        if (i % 2 == 0)
                            vals[i] = GetElementById(vals[i])?.UniqueId;
                    }

                    // Revert back to original string if element is unresolved
                    if (!vals.Contains(null))
                        newValue = string.Join("|", vals) + (inv ? "i" : "");
                }
                // Additional treatment for 3D hatch
                else if (dwgAttr.m_strName == "EH3D")
                {
                    Match m = null;
                    if ((m = h3DMatcher.Match(value)).Success)
                    {
                        // An unresolved material becomes empty, which is accepted only with the
                        // pattern #UNKNOWN. The top id must resolve to a spatial element, while an
                        // unresolved bottom leaves an empty middle part. The example above yields
                        // the unique id of 12 with #HATCH, a bar, then the unique ids of 34 and 56
                        // and the offset 7, joined by equals signs.
                        string mat = GetElementById(m.Groups[1].Value)?.UniqueId ?? "";
                        string pat = m.Groups[2].Value ?? "";
                        var top = GetElementById(m.Groups[3].Value) as SpatialElement;
                        string tId = top?.UniqueId;
                        var bot = GetElementById(m.Groups[4].Value) as SpatialElement;
                        string bId = bot?.UniqueId;
                        string off = m.Groups[5].Value;
                        // Use '=' as separator
                        if ((mat != "" || pat == "#UNKNOWN") && tId != null)
                            newValue = $"{mat}{pat}|{tId}={bId}={off}";
                    }
                    else if ((m = h2DMatcher.Match(value)).Success)
                    {
                        // Here the material must resolve, and the pattern text is appended
                        // unchanged.
                        string mat = GetElementById(m.Groups[1].Value)?.UniqueId;
                        if (mat != null)
                            newValue = mat + m.Groups[2].Value;
                    }
                }
                else
                {
                    // Check for unlinked values or those that need extra treatment
                    outDwgAttr = dwgAttr;
                }
                // Add new value if it was successfully obtained
                if (newValue == null)
                    continue;
                // The translated value follows the handle, so each response attribute holds the
                // handle first and then the new value.
                outDwgAttr.setValue(newValue);
                handleMap.addAttr(outDwgAttr);
            }

            // Return simplified handle map, so that A-number can be updated (if consistency check was successful, including checks for currently active document)
            return handleMap;
        }

        internal static ProNode WriteMetaDataToElem(UIApplication uiApp, ProNode par)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            // A MetadataBatch writes each child through the private overload inside one
            // transaction group. It reports Success unless an exception escapes, and the
            // children's own Failure results are not passed on. Any other request is written as a
            // single node, and that result is returned.
            if (par.m_strName == "MetadataBatch")
            {
                try
                {
                    using (ITransactionGroup tg = doc.StartTransactionGroup("pelriVio Building Update"))
                    {
                        foreach (ProNode node in par.children)
                            WriteMetaDataToElem(doc, node);
                        tg.Assimilate();
                        return new ProNode("Success");
                    }
                }
                catch (Exception)
                {
                    return new ProNode("Failure");
                }
            }

            return WriteMetaDataToElem(doc, par);
        }

        private static ProNode WriteMetaDataToElem(Document doc, ProNode par)
        {
            // Each call opens its own transaction and commits it only after parameters and EED are
            // written. Every failure path returns Failure before Commit.
            using (ITransaction t = doc.StartTransaction("pelriVio Building Update"))
            {
                // Retrieve target element to write to
                ProNodeAttr a = par.findAttr("elementId");
                if (a == null)
                {
                    return new ProNode("Failure");
                }

                string s = a.m_values[0] as string;
                // The elementId value is resolved by id or handle in this document; if no element
                // is found, the result is Failure.
                ElementId id = doc.GetElementWithAnyIdOrHandle(s)?.Id;
                if (id == null)
                {
                    return new ProNode("Failure");
                }

                ProNode attrs = par.findChild("Attributes");

                // Write shared parameters...
                if (attrs != null)
                {
                    try
                    {
                        // Parameters are written before EED, so a failed parameter write returns
                        // before any EED is written.
                        doc.WriteToElements().ViaProNode(attrs, id).Submit(true);
                    }
                    catch (Exception )
                    {
                        return new ProNode("Failure");
                    }
                }

                // Write EED...
                ProNode eedData = par.findChild("EED");
                Element e = doc.GetElement(id);
                if (eedData != null && e != null)
                {
                    try
                    {
                        // EED is written only when the request has an EED child. A failure here is
                        // shown in a message box, unlike a failed parameter write.
                        EedManager.WriteResBufferData(e, eedData, true);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("Schreiben der EED fehlgeschlagen: " + ex.Message);
                        return new ProNode("Failure");
                    }
                }

                t.Commit();
                return new ProNode("Success");
            }
        }

        internal static void Register()
        {
            // Binds the command names used in requests to the handlers; several names differ from
            // the method names, for example GTechGetDistance calls GetDistance. This must run
            // before CmdHandler can dispatch these commands, including those nested in a
            // ProcessCommandBatch request.
            CmdHandler.defWrapperCallback("InitPelrivioProjectId", new CmdHandler.WrapperCallback(InitPelrivioProjectId));
            CmdHandler.defWrapperCallback("DeleteInstance", new CmdHandler.WrapperCallback(DeleteInstance));
            CmdHandler.defWrapperCallback("GatherMaterial", new CmdHandler.WrapperCallback(GatherMaterial));
            CmdHandler.defWrapperCallback("ProcessCommandBatch", new CmdHandler.WrapperCallback(ProcessCommandBatch));
            CmdHandler.defWrapperCallback("GTechGetDistance", new CmdHandler.WrapperCallback(GetDistance));
            CmdHandler.defWrapperCallback("WriteMetaDataToElem", new CmdHandler.WrapperCallback(WriteMetaDataToElem));
            CmdHandler.defWrapperCallback("GTechSelectElement", new CmdHandler.WrapperCallback(SelectElement));
            CmdHandler.defWrapperCallback("UpdateHandleMap", new CmdHandler.WrapperCallback(UpdateHandleMap));
            CmdHandler.defWrapperCallback("GTechGetEprops", new CmdHandler.WrapperCallback(GetEprops));
            CmdHandler.defWrapperCallback("GetDesktopSettings", new CmdHandler.WrapperCallback(GetDesktopSettings));
            
        }
    }
}
