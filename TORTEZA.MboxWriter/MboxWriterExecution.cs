/*
 * Writes each message given to WriteMessage as one mboxrd entry in a single UTF-8 file. An entry
 * is a From separator line built from the message's From and Date headers, then the message lines
 * with From-lines quoted, then a blank line. GetHeader reads those two values from the header
 * block only. Close must come last, because the StreamWriter buffers what it writes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.MboxWriter
{
    /// <summary>
    /// Writes mail messages to one mbox file, quoting From lines as mboxrd does.
    /// </summary>
    public class MboxWriterExecution : IWriter
    {
        private readonly StreamWriter m_objWriter;

        public MboxWriterExecution(CreateWriterParams p_objCreateParam)
        {
            // Passing false overwrites an existing file instead of appending to it, and
            // UTF8Encoding(false) writes no byte-order mark, so the file starts with the first
            // separator line.
            m_objWriter = new StreamWriter(p_objCreateParam.FilePath, false, new UTF8Encoding(false));
            m_objWriter.NewLine = "\n";
        }

        public void WriteMessage(string p_strMessage)
        {
            // Dropping one trailing newline keeps Split from giving an empty last element:
            // "a\nb\n" gives ["a","b"], not an extra blank line.
            string strText = p_strMessage.Replace("\r\n", "\n");
            if (strText.EndsWith("\n"))
                strText = strText.Substring(0, strText.Length - 1);
            string[] arrLines = strText.Split('\n');

            string strSender = GetHeader(arrLines, "From");
            if (string.IsNullOrEmpty(strSender))
                strSender = "MAILER-DAEMON";
            else if (strSender.Contains("<"))
                strSender = Regex.Match(strSender, "<([^>]*)>").Groups[1].Value;

            DateTimeOffset objDate;
            // Parenthesized comments such as "(CET)" are removed before parsing, and a missing or
            // unparsable Date falls back to the current time.
            string strDate = Regex.Replace(GetHeader(arrLines, "Date") ?? "", @"\([^)]*\)", "");
            if (!DateTimeOffset.TryParse(strDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out objDate))
                objDate = DateTimeOffset.UtcNow;

            // The separator shows the time in UTC: "Mon, 14 Dec 2026 09:00:00 +0100" becomes "Mon
            // Dec 14 08:00:00 2026".
            m_objWriter.WriteLine("From " + strSender + " " + objDate.UtcDateTime.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            // Any line made of zero or more '>' and then "From " gets one more '>': "From x"
            // becomes ">From x" and ">From x" becomes ">>From x". "From:" headers stay as they
            // are, because the regex needs a space after From.
            foreach (string strLine in arrLines)
                m_objWriter.WriteLine(Regex.IsMatch(strLine, "^>*From ") ? ">" + strLine : strLine);
            // The blank line ends the entry before the next separator.
            m_objWriter.WriteLine();
        }

        public void Close()
        {
            m_objWriter.Close();
        }

        /// <summary>
        /// Value of the named header, continuation lines joined, or null when the message has none.
        /// </summary>
        private static string GetHeader(string[] p_arrLines, string p_strName)
        {
            string strValue = null;
            foreach (string strLine in p_arrLines)
            {
                if (strLine.Length == 0)
                    break;
                // Once the header is found, each following line that starts with a space or tab is
                // appended with its whitespace kept. The next other line ends the value, so only
                // the first matching header counts.
                if (strValue != null && (strLine[0] == ' ' || strLine[0] == '\t'))
                    strValue += strLine;
                else if (strValue != null)
                    break;
                else if (strLine.StartsWith(p_strName + ":", StringComparison.OrdinalIgnoreCase))
                    strValue = strLine.Substring(p_strName.Length + 1);
            }
            return strValue?.Trim();
        }
    }
}
