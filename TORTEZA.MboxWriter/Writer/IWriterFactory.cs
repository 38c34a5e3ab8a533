using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    /// <summary>
    /// What the export system obtains a writer from.
    /// </summary>
    public abstract class IWriterFactory
    {
        public abstract IWriter CreateInstance(CreateWriterParams p_objCreateParam);
    }
}
