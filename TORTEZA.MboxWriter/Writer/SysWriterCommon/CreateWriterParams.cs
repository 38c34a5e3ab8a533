namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// What the export system hands a writer factory.
    /// </summary>
    public class CreateWriterParams
    {
        /// <summary>
        /// Path of the file to write.
        /// </summary>
        public string FilePath { get; set; }
    }
}
