namespace TORTEZA.Writer
{
    /// <summary>
    /// What the export system calls on a writer: one call per mail message, then Close.
    /// </summary>
    public interface IWriter
    {
        /// <summary>
        /// Writes one mail message given as RFC 5322 text (headers, an empty line, the body).
        /// </summary>
        void WriteMessage(string p_strMessage);

        void Close();
    }
}
