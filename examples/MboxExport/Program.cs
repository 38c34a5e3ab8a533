// Does the export system's part and no more: gets an mbox writer through MboxWriterFactory and writes each message file to it.
using System;
using System.IO;
using TORTEZA.MboxWriter;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace MboxExport
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: MboxExport.exe OUTPUT.mbox MESSAGE.eml...");
                return 1;
            }
            IWriter objWriter = new MboxWriterFactory().CreateInstance(new CreateWriterParams { FilePath = args[0] });
            for (int i = 1; i < args.Length; i++)
                objWriter.WriteMessage(File.ReadAllText(args[i]));
            objWriter.Close();
            Console.WriteLine("Wrote " + (args.Length - 1) + " messages to " + args[0]);
            return 0;
        }
    }
}
