namespace RWK151Tool
{
    /// <summary>
    /// One entry of the signal, meter or control catalogue; only names, type and Locx are used.
    /// </summary>
    class DotProperty : ParaProperty
    {
        public DotProperty(string cnParaName, string enParaName, string ruParaName, byte paraType, byte byAttrib, byte locx)
            : base(cnParaName, enParaName, ruParaName, paraType, byAttrib, 0, 0, 0, 0, "", locx)
        {
        }
    }
}
