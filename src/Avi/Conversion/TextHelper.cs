/*
 * Supplies fixed multi-line text blocks and extracts the part of an entry string after its last
 * "]", which BuildVideo uses in split output file names.
 */
using System;
using System.Drawing.Drawing2D;
using System.Media;
using System.Drawing.Imaging;
using System.IO;

namespace Avi.Conversion
{
    internal class TextHelper
    {
        /// <summary>
        /// Returns a constant bracketed block whose lines are joined with CRLF. Nothing in it
        /// depends on input.
        /// </summary>
        public string BuildLongName()
        {
            string text = "";
            text = "[Resource Interchange File Format, Audio Video Interleave File";
            text += "\r\n   RIFF (little-endian) data, AVI";
            text += "\r\n   8bit";
            text += "\r\n   colors=1";
            text += "\r\n   resolution=7.01x7.01 dpcm, cbSize=20, bit_cnt=8, clr_used=1]";
            text += "\r\n   odml dmlh";
            text += "\r\n   IDIT";
            text += "\r\n   Tue Aug 12 16:43:16 2008";
            text += "\r\nINAM";
            text += "\r\n";
            text += "[Windows Media (ASF data, v9.1 (>=4 segments))]";
            return text;
        }
        public string BuildShortName()
        {
            string text = "";
            text = "[Flash Video (FLV)]";
            text += "\r\n   Created by, Make2Avi";
            text += "\r\n";
            text += "[Shockwave Flash (uncompressed SWF data, version 9 [actionscript 3.0], 720x404, 61 fps, 157840 frames)]";
            return text;
        }
        /// <summary>
        /// Keeps everything after the last "]". For "a]b.png" the index is 1, giving Substring(2,
        /// 5) = "b.png". A path without "]" gives index -1 and comes back whole, and a null path
        /// throws, which the catch rethrows.
        /// </summary>
        public string GetFileName(string path)
        {
            string result = "";
            try
            {
                int index = path.LastIndexOf("]");
                result = path.Substring(index + 1, path.Length - index - 1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
    }
}
