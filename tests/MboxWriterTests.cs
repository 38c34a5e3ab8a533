/*
 * Writes two messages through the factory's writer into a temp file that already has content. It
 * checks overwriting, CRLF handling, From quoting, UTC separator times, the fallback sender and
 * time, and the absence of a byte-order mark.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using TORTEZA.MboxWriter;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace Tests
{
    public class MboxWriterTests
    {
        [Fact]
        public void WritesMessagesAsMboxrd()
        {
            string strPath = Path.GetTempFileName();
            // This content must be gone after the export.
            File.WriteAllText(strPath, "an older export");
            IWriter objWriter = new MboxWriterFactory().CreateInstance(new CreateWriterParams { FilePath = strPath });
            objWriter.WriteMessage("From: Ann <ann@example.org>\r\nDate: Mon, 14 Dec 2026 09:00:00 +0100 (CET)\r\nSubject: Hi\r\n\r\nFrom here\r\n>From there\r\nnot From\r\n");
            // With no From or Date header, the separator uses MAILER-DAEMON and the current time,
            // and ">>From x" gains one more '>'.
            objWriter.WriteMessage("Subject: Ärger\n\n>>From x");
            objWriter.Close();

            string strWritten = File.ReadAllText(strPath, new UTF8Encoding(false));
            string strSecond = "From MAILER-DAEMON ";
            Assert.StartsWith("From ann@example.org Mon Dec 14 08:00:00 2026\nFrom: Ann <ann@example.org>\nDate: Mon, 14 Dec 2026 09:00:00 +0100 (CET)\nSubject: Hi\n\n>From here\n>>From there\nnot From\n\n" + strSecond, strWritten);
            Assert.EndsWith("\nSubject: Ärger\n\n>>>From x\n\n", strWritten);
            // Element 9 is the second separator: the first entry fills elements 0 to 7 and its
            // closing blank line is element 8.
            DateTime objWhen = DateTime.ParseExact(strWritten.Split('\n')[9].Substring(strSecond.Length), "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture);
            Assert.InRange(objWhen, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            // A first byte of 'F' shows that there is no byte-order mark and none of the old
            // content.
            Assert.Equal((byte)'F', File.ReadAllBytes(strPath)[0]);
        }
    }
}
