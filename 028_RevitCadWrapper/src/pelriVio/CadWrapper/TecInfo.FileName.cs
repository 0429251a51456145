namespace pelriVio.CadWrapper
{
    public partial class TecInfo
    {
        /// <summary>
        /// The discipline key of the file the technical information comes from.
        /// </summary>
        public unsafe string FileName
        {
            get
            {
                var result = new string(Module1.NetEquipment_FileName((global::NativeRecord8B*)m_pImpl));
                GC.KeepAlive(this);
                return result;
            }
        }
    }
}
