/*
 * Runs the program's codec options, checks the report files they write, and checks that no
 * temporary AVI files remain.
 */
using System.IO;
using AVIgenerate.Properties;
using Xunit;
using static AviConversion.Tests.Workspace;

namespace AviConversion.Tests
{
    public class CodecTests : Workspace
    {
        [Fact]
        public void ReportNamesOnlyTheUncompressedDefault()
        {
            // The -codecs report holds exactly one codec name followed by a Windows line break.
            Assert.Equal(0, Start("-codecs"));

            Assert.Equal(StringDecoder.DecodeString("JŬɬͤ") + "\r\n", File.ReadAllText(Resources.CodecReportFile));
            Assert.Empty(Directory.GetFiles(".", Resources._Temp_avi + "*"));
        }

        [Fact]
        public void CheckAcceptsDibAndRefusesACodecThatIsNotInstalled()
        {
            Assert.Equal(0, Start("-check", "DIB"));
            Assert.Equal("True", File.ReadAllText(Resources.CodecCheckFile));

            // A codec name that is not installed makes the check exit with 1 and write False.
            Assert.Equal(1, Start("-check", "ABCD"));
            Assert.Equal("False", File.ReadAllText(Resources.CodecCheckFile));
            Assert.Empty(Directory.GetFiles(".", Resources._Temp_avi + "*"));
        }
    }
}
