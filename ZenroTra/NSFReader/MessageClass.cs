namespace TORTEZA.NSFReader
{
    public static class MessageClass
    {
        /// <summary>
        /// The program's name, as the windows' titles show it.
        /// </summary>
        public const string strAppName = "PrinoVex Lotus Notes to MBOX Converter";
    }
}
