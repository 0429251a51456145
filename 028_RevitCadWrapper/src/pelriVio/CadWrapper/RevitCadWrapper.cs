/*
 * Wraps the engine's analysis kinds and technical-info records for managed callers. ModuleType is
 * a closed set of seven kinds, each with a description and a discipline code. NetClassification
 * makes a kind the engine's active module and loads its net classes from the document. The result
 * is a TecInfoCollection whose enumerator walks the native list node by node, producing a TecInfo
 * wrapper per record. TecInfo identity and hashing rest only on the native record pointer it
 * wraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using System.Waf.Applications;
using pelriVio.Revit.Framework;
using pelriVio.Revit.CadWrapper;
using System.Windows;

namespace pelriVio.CadWrapper
{
    /// <summary>
    /// Only the seven static instances exist, since the constructor is private. Equals compares the
    /// kind alone.
    /// </summary>
    public class ModuleType : IEquatable<ModuleType>
    {
        private NativeRecord8F.ModuleKind m_moduleType;
        private string m_description;
        private string m_key;

        private ModuleType(NativeRecord8F.ModuleKind moduleType, string description, string key)
        {
            m_moduleType = moduleType;
            m_description = description;
            m_key = key;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "TW" gives AnalysePotableWater, while "tw" or "X"
        /// gives null.
        /// </summary>
        public static ModuleType TryGetModuleTypeFromDiscipline(string discipline)
        {
            switch (discipline)
            {
                case "H":
                    return AnalyseHeating;
                case "K":
                    return AnalyseCooling;
                case "TW":
                    return AnalysePotableWater;
                case "AW":
                    return AnalyseWasteWater;
                case "L":
                    return AnalyseVentilation;
                case "G":
                    return AnalyseGas;
                case "B":
                    return AnalyseSprinkler;
                default:
                    return null;
            }
        }

        public string Description => m_description;
        /// <summary>
        /// The numeric value of the engine kind. NetClassification casts it back to the kind.
        /// </summary>
        public int Index => (int)m_moduleType;
        public string Key => m_key;

        public static ModuleType AnalyseHeating = new ModuleType(
            NativeRecord8F.ModuleKind.DT_AnalyseHeating, "Analyse Heating", "H");

        public static ModuleType AnalyseCooling = new ModuleType(
            NativeRecord8F.ModuleKind.DT_AnalyseCooling, "Analyse Cooling", "K");

        public static ModuleType AnalysePotableWater = new ModuleType(
            NativeRecord8F.ModuleKind.DT_Analyse_TW, "Analyse Potable Water", "TW");

        public static ModuleType AnalyseWasteWater = new ModuleType(
            NativeRecord8F.ModuleKind.DT_Analyse_AW, "Analyse Waste Water", "AW");

        public static ModuleType AnalyseVentilation = new ModuleType(
            NativeRecord8F.ModuleKind.DT_AnalyseVentilation, "Analyse Ventilation", "L");

        public static ModuleType AnalyseGas = new ModuleType(
            NativeRecord8F.ModuleKind.DT_AnalyseGas, "Analyse Gas", "G");

        public static ModuleType AnalyseSprinkler = new ModuleType(
            NativeRecord8F.ModuleKind.DT_AnalyseSprinkler, "Analyse Sprinkler", "B");

        public virtual bool Equals(ModuleType other)
        {
            return other != null && other.m_moduleType == m_moduleType;
        }
    }

    public class NetClassification
    {
        public NetClassification(ModuleType moduleType)
        {
            // As a side effect, the engine's active module changes on construction, so a later
            // NetClassification for another kind replaces it.
            m_moduleType = (NativeRecord8F.ModuleKind)moduleType.Index;

            Module1.SetActiveModule(m_moduleType);
        }

        public IEnumerable<TecInfo> GetTecInfos()
        {
            // Finds the kind's active classification, loads its net classes from the document and
            // wraps the native list without copying. Records are read only while enumerating.
            Core.Common.TecInfoCollection tecInfos = Module1.ToTecInfoCollection(Module1.LoadDataNetClassesFromDoc(Module1.ActiveNetClassification(m_moduleType)));
            GC.KeepAlive(this);
            return tecInfos;
        }

        private NativeRecord8F.ModuleKind m_moduleType;
    }
    public partial class TecInfo: IEquatable<TecInfo>
    {
        public unsafe TecInfo(global::NativeRecord176B* pImpl)
        {
            m_pImpl = pImpl;
        }

        unsafe global::NativeRecord176B* m_pImpl;

        /// <summary>
        /// The key has the format "#{FileName}:{ID}". For FileName "a.tec" and ID "g1", the key is
        /// "#a.tec:g1".
        /// </summary>
        public string SerializationKey
        {
            get
            {
                var id = ID;
                var fileName = FileName;
                var disciplineKey = fileName;
                var tecInfoGuidString = id;
                var key = string.Format("#{0}:{1}", disciplineKey, tecInfoGuidString);
                GC.KeepAlive(this);
                return key;
            }
        }

        public unsafe string ID
        {
            get
            {
                // Copies the characters the engine returns into a managed string.
                var result = new string(Module1.NetEquipment_GUID((global::NativeRecord8B*)m_pImpl));
                GC.KeepAlive(this);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TecInfo);
        }

        public virtual unsafe bool Equals(TecInfo other)
        {
            // Two wrappers are equal exactly when they wrap the same native record.
            return (object)other != null && other.m_pImpl == m_pImpl;
        }

        public override unsafe int GetHashCode()
        {
            // The pointer value is truncated to 32 bits. Equal pointers give equal hashes, which
            // is all Equals needs.
            return (int)(long)m_pImpl;
        }

        public static bool operator !=(TecInfo a, TecInfo b)
        {
            return !(a == b);
        }

        public static bool operator ==(TecInfo a, TecInfo b)
        {
            // The casts to object avoid calling this operator recursively. Two nulls are equal,
            // and a null is never equal to a wrapper.
            return (object)a != null
                ? a.Equals(b)
                : (object)b == null;
        }
    }
}

namespace pelriVio.Core.Common
{
    /// <summary>
    /// Holds only the native list pointer. Each enumeration starts a fresh enumerator from the list
    /// head.
    /// </summary>
    public class TecInfoCollection : IEnumerable<pelriVio.CadWrapper.TecInfo>
    {
        private unsafe global::NativeRecord56C* m_list;

        public unsafe TecInfoCollection(global::NativeRecord56C* list)
        {
            m_list = list;
        }

        public unsafe IEnumerator<pelriVio.CadWrapper.TecInfo> GetEnumerator()
        {
            return new TecInfoEnumerator(m_list);
        }

        public virtual IEnumerator GetEnumeratorBase()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Routes through the virtual GetEnumeratorBase, so a subclass overriding it changes
        /// non-generic enumeration.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorBase();
        }
    }

    public class TecInfoEnumerator : IEnumerator<pelriVio.CadWrapper.TecInfo>
    {
        private unsafe global::NativeRecord56C* m_list;
        private unsafe global::NativeListNode** m_node;
        private pelriVio.CadWrapper.TecInfo m_current;

        public unsafe TecInfoEnumerator(global::NativeRecord56C* list)
        {
            m_list = list;
            // The head node comes from the engine and is released by FreeNode on Reset or Dispose.
            m_node = (global::NativeListNode**)global::Module1.GetHeadNode(list);
        }

        public unsafe bool MoveNext()
        {
            // GetNextRecord advances m_node. At the end it returns null, Current becomes null and
            // the loop stops.
            var record = global::Module1.GetNextRecord(m_list, m_node);
            m_current = record == null ? null : new pelriVio.CadWrapper.TecInfo(record);
            return record != null;
        }

        public unsafe void Reset()
        {
            // Releases the current node before fetching a new head, so restarting does not keep
            // the old one.
            FreeNode();
            m_node = (global::NativeListNode**)global::Module1.GetHeadNode(m_list);
            m_current = null;
        }

        private unsafe void FreeNode()
        {
            global::Module1.FreeNative((void*)m_node, 8ul);
            GC.KeepAlive(this);
        }

        public virtual pelriVio.CadWrapper.TecInfo Current
        {
            get
            {
                return m_current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the node; a call with false frees nothing.
            if (disposing)
            {
                FreeNode();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
