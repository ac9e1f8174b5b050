using System;
using System.Runtime.InteropServices;

namespace Avi.Conversion
{
    internal class AviNative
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
            ref AviStreamInfo psi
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
            ref AviCompressOptions pco,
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
            ref BitmapHeader lpFormat,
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
            AviCompressOptions** lpPtrOptions	// address of LPAVICOMPRESSOPTIONS[]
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
    }
}
