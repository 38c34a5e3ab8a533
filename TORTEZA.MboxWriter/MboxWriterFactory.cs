/*
 * Supplies a writer factory whose only job is to build an mbox writer execution from the given
 * creation parameters.
 */
using System.Runtime.CompilerServices;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.MboxWriter
{
    public class MboxWriterFactory : IWriterFactory
    {
        /// <summary>
        /// The JIT never inlines this method, so it always keeps its own call frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IWriter CreateInstance(CreateWriterParams p_objCreateParam)
        {
            return new MboxWriterExecution(p_objCreateParam);
        }
    }
}
