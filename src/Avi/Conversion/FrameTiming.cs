using System;

namespace Avi.Conversion
{
    /// <summary>
    /// FOURCC codes of codecs and stream types.
    /// </summary>
    internal class FrameTiming
    {
        /// <summary>
        /// The uncompressed handler, 'DIB '.
        /// </summary>
        public static readonly uint DefaultCodec = GetCodec("DIB");

        /// <summary>
        /// The FOURCC of the first four characters of name, padded with spaces.
        /// </summary>
        public static uint GetCodec(string name)
        {
            string code = (name + "    ").Substring(0, 4);
            uint result = 0;
            for (int i = 3; i >= 0; i--)
            {
                result = (result << 8) | (byte)code[i];
            }
            return result;
        }
    }
}
