/*
 * Declares the entry points of the Windows AVIFile library (avifil32.dll), two stream-type
 * constants and an audio format struct, for use without any instance state. AVIFileInit comes
 * before the other calls and AVIFileExit after them. AVIFileOpenW fills an int file handle.
 * AVIFileGetStream and AVIFileCreateStream take that handle and give IntPtr streams, and
 * AVIStreamRelease and then AVIFileRelease free them. Several entry points are declared more than
 * once with different parameter types: AVIStreamReadFormat and AVIStreamSetFormat take either a
 * BitmapInfoHeader for video or a ColorInfo for audio, and AVISaveOptions has a pointer form and a
 * ref form. Frame reading goes through AVIStreamGetFrameOpen, then AVIStreamGetFrame for each
 * position, then AVIStreamGetFrameClose.
 */
using System;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace Avi.Conversion
{
    /// <summary>
    /// Every member is static or a constant, so callers use the class name and never need an
    /// instance. EncoderConfig fills the stream-info parameters and SessionParams the
    /// compress-option parameters, both passed by reference so that the native side can read or
    /// fill them.
    /// </summary>
    public class NativeMethods
    {
        /// <summary>
        /// AVIFile初期設定
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIFileInit")]
        public static extern void AVIFileInit() ;


        /// <summary>
        /// AVIファイルをnameの指定するモードで開く。
        /// </summary>
        /// <param name="ppfile">
        /// AVIファイルへのポインタの配置場所のアドレスを指定する。
        /// </param>
        /// <param name="szFile">AVIファイルを開くためのパスを指定。</param>
        /// <param name="mode">
        /// ファイルIOを行うモードを指定する。
        /// OF_WRITE:ファイルを書き込み用に開く。
        /// OF_CREATE:ファイルを作成して書き込み用に開く
        /// </param>
        /// <param name="handler">ハンドラを指定する。</param>
        /// <returns>エラー値またはAVIERR_OK値</returns>
        [DllImport("avifil32.dll", EntryPoint="AVIFileOpenW")]
        public static extern int  AVIFileOpenW(
            ref int ppfile,
            [MarshalAs(UnmanagedType.LPWStr)]string szFile,
            int mode,
            int handler
        ) ;


        /// <summary>
        /// モード、fccTypeによって、既存のAVIファイルに
        /// ストリームを追加するか、新しく作成したAVIファイルに
        /// ストリームを追加します。
        /// </summary>
        /// <param name="pfile"></param>
        /// <param name="pavi_out"></param>
        /// <param name="psi"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIFileCreateStream")]
        public static extern int AVIFileCreateStream(
            int pfile,
            out IntPtr pavi_out,
            ref EncoderConfig psi
        ) ;


        /// <summary>
        /// 圧縮オプションを指定して圧縮ストリームを作成します。
        /// </summary>
        /// <param name="pavi_out"></param>
        /// <param name="pavi_in"></param>
        /// <param name="pco"></param>
        /// <param name="reserved"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIMakeCompressedStream")]
        public static extern int AVIMakeCompressedStream(
            out IntPtr pavi_out,
            IntPtr pavi_in,
            ref SessionParams pco,
            int reserved
        ) ;


        /// <summary>
        /// ストリームフォーマットを書く
        /// </summary>
        /// <param name="pavi"></param>
        /// <param name="lPos"></param>
        /// <param name="lpFormat"></param>
        /// <param name="cbFormat"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamSetFormat")]
        public static extern int AVIStreamSetFormat(
            IntPtr pavi,
            int lPos,
            ref BitmapInfoHeader lpFormat,
            int cbFormat
        ) ;


        /// <summary>
        /// 圧縮オプションダイアログボックスの表示
        /// ・ストリーム総数をnStreams、ストリームを識別するハンドル（カウント）値をaviStreams
        /// 、現在選択されている圧縮オプションをlpOptions に指定して呼び出し、ストリームに適用する圧縮オプションをlpOptions で返します。
        /// 圧縮オプション選択後には作成したオプションをlpOptionsに記録しておきましょう。
        /// 圧縮オプションのリファレンス:AVICOMPRESSOPTIONS
        /// </summary>
        /// <param name="nStreams"></param>
        /// <param name="uiFlags"></param>
        /// <param name="aviStreams"></param>
        /// <param name="lpPtrNum"></param>
        /// <param name="lpPtrOptions"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVISaveOptions")]
        public static extern unsafe int AVISaveOptions(
            int nStreams,
            uint uiFlags,
            int aviStreams,	// address of IntPtr
            IntPtr* lpPtrNum,		// address of LPAVISTREAMINFO[]
            SessionParams** lpPtrOptions	// address of LPAVICOMPRESSOPTIONS[]
        ) ;


        /// <summary>
        /// ストリームに対するサンプルの書き出し
        /// </summary>
        /// <param name="pavi"></param>
        /// <param name="lStart"></param>
        /// <param name="lSamples"></param>
        /// <param name="lpBuffer"></param>
        /// <param name="cbBuffer"></param>
        /// <param name="dwFlags"></param>
        /// <param name="plSampWritten"></param>
        /// <param name="plBytesWritten"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamWrite")]
        public static extern int AVIStreamWrite(
            IntPtr pavi,
            int lStart,
            int lSamples,
            IntPtr lpBuffer,
            int cbBuffer,
            int dwFlags,
            int plSampWritten,
            int plBytesWritten
        ) ;


        /// <summary>
        /// ストリームを解放する。
        /// </summary>
        /// <param name="pavi"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamRelease")]
        public static extern int AVIStreamRelease(IntPtr pavi) ;


        /// <summary>
        /// AVIファイルを閉じて、それに割り当てられていたリソースを解放する。
        /// </summary>
        /// <param name="pfile"></param>
        /// <returns></returns>
        [DllImport("avifil32.dll", EntryPoint="AVIFileRelease")]
        public static extern int AVIFileRelease(int pfile) ;


        /// <summary>
        /// AVIライブラリの終了
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIFileExit")]
        public static extern void AVIFileExit() ;

        /// <summary>
        /// ストリーム種別 'vids' と 'auds'
        /// </summary>
        public const int StreamTypeVideo = 0x73646976 ;
        /// <summary>
        /// A FOURCC is stored with its first character in the low byte, so 0x73647561 holds the
        /// bytes 61 75 64 73, which are 'a', 'u', 'd', 's' in file order. FrameTiming.GetCodec
        /// packs characters the same way, so GetCodec("auds") gives the same bits as an unsigned
        /// value.
        /// </summary>
        public const int StreamTypeAudio = 0x73647561 ;


        /// <summary>
        /// 音声フォーマット（WAVEFORMATEX）
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=2)]
        public struct ColorInfo
        {
            /// <summary>
            /// Pack=2 keeps the layout at the 18 bytes of WAVEFORMATEX (2+2+4+4+2+2+2) with no
            /// padding before cbSize or after it, so lengths passed as cbFormat match the native
            /// struct. A tag of 1 means PCM, and the test WAV files write that value.
            /// </summary>
            public short wFormatTag;
            /// <summary>
            /// 1 for mono, 2 for stereo; nBlockAlign depends on it.
            /// </summary>
            public short nChannels;
            /// <summary>
            /// Samples per second for each channel, for example 44100.
            /// </summary>
            public int nSamplesPerSec;
            /// <summary>
            /// Equals nSamplesPerSec times nBlockAlign, so mono 16-bit at 44100 gives 88200.
            /// </summary>
            public int nAvgBytesPerSec;
            /// <summary>
            /// Bytes in one sample frame across all channels: nChannels times wBitsPerSample
            /// divided by 8, so 1 × 16 / 8 = 2 for mono 16-bit.
            /// </summary>
            public short nBlockAlign;
            /// <summary>
            /// Bits in one sample of one channel, such as 8 or 16.
            /// </summary>
            public short wBitsPerSample;
            /// <summary>
            /// Count of extra format bytes that follow the struct; it is 0 for plain PCM.
            /// </summary>
            public short cbSize;
        }


        /// <summary>
        /// AVIファイルからfccTypeのlParam番目のストリームを取得する。
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIFileGetStream")]
        public static extern int AVIFileGetStream(int pfile, out IntPtr ppavi, int fccType, int lParam) ;


        /// <summary>
        /// ストリーム情報を取得する。
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamInfoW")]
        public static extern int AVIStreamInfo(IntPtr pavi, ref EncoderConfig psi, int lSize) ;


        /// <summary>
        /// ストリームフォーマットを読む（音声・映像）
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamReadFormat")]
        public static extern int AVIStreamReadFormat(IntPtr pavi, int lPos, ref ColorInfo lpFormat, ref int lpcbFormat) ;

        /// <summary>
        /// A video overload of the same native call. On entry lpcbFormat holds the size of the
        /// buffer behind lpFormat, and on return it holds the size of the stream's format.
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamReadFormat")]
        public static extern int AVIStreamReadFormat(IntPtr pavi, int lPos, ref BitmapInfoHeader lpFormat, ref int lpcbFormat) ;


        /// <summary>
        /// 音声ストリームフォーマットを書く
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamSetFormat")]
        public static extern int AVIStreamSetFormat(IntPtr pavi, int lPos, ref ColorInfo lpFormat, int cbFormat) ;


        /// <summary>
        /// ストリームの長さ（サンプル数）
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamLength")]
        public static extern int AVIStreamLength(int pavi) ;


        /// <summary>
        /// ストリームからサンプルを読む
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamRead")]
        public static extern int AVIStreamRead(IntPtr pavi, int lStart, int lSamples, IntPtr lpBuffer, int cbBuffer, int plBytes, int plSamples) ;


        /// <summary>
        /// ストリームをファイルに保存する
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVISaveVW")]
        public static extern int AVISaveV([MarshalAs(UnmanagedType.LPWStr)]string szFile, int pclsidHandler, int lpfnCallback, int nStreams, ref IntPtr ppavi, ref SessionParams plpOptions) ;


        /// <summary>
        /// 圧縮オプションダイアログボックスの表示
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVISaveOptions")]
        public static extern int AVISaveOptions(IntPtr hwnd, uint uiFlags, int nStreams, ref IntPtr ppavi, ref SessionParams plpOptions) ;


        /// <summary>
        /// 圧縮オプションを解放する
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVISaveOptionsFree")]
        public static extern int AVISaveOptionsFree(int nStreams, ref SessionParams plpOptions) ;


        /// <summary>
        /// フレーム取り出しの準備・取り出し・終了（パックDIB）
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamGetFrameOpen")]
        public static extern IntPtr AVIStreamGetFrameOpen(IntPtr pavi, IntPtr lpbiWanted) ;

        /// <summary>
        /// Returns a pointer to a packed DIB, a BITMAPINFOHEADER followed by its pixels, for sample
        /// position lPos, or a null pointer if decoding fails. The memory belongs to the get-frame
        /// object pg, and the next call or AVIStreamGetFrameClose can overwrite or free it, so copy
        /// the frame before moving on.
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamGetFrame")]
        public static extern IntPtr AVIStreamGetFrame(IntPtr pg, int lPos) ;

        /// <summary>
        /// Frees the object that AVIStreamGetFrameOpen returned. Once this returns, no pointer from
        /// AVIStreamGetFrame on that object may be read, so call it only after all frames have been
        /// copied and before the stream is released.
        /// </summary>
        [DllImport("avifil32.dll", EntryPoint="AVIStreamGetFrameClose")]
        public static extern int AVIStreamGetFrameClose(IntPtr pg) ;
    }
}
