/*
 * Wraps an AVI file handle and the streams read from or created in it, so video frames and audio
 * samples can be copied between files. The constructor initializes the AVIFile library and opens
 * the handle. AddFrame and AddPixelBuffer wrap the file's first video or audio stream, CreateFrame
 * adds new video streams, and all of these go into one list. WriteFrame copies an audio buffer
 * into a new stream, optionally after zero-filled padding, and CropFile uses these pieces to write
 * a time range into a second file. Close must come last, to close each tracked stream and release
 * the handle.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace Avi.Conversion
{
	public class ImageDocument
	{
		/// <summary>
		/// Set by the constructor and passed to every stream call; released in Close.
		/// </summary>
		int		aviFile;	// AVIファイル
		/// <summary>
		/// Holds every stream this instance obtained or created, in the order added, so GetFrame
		/// can index them and Close can close each.
		/// </summary>
		ArrayList streams = new ArrayList();	// ストリーム
		
		public ImageDocument(string path, bool mode)
		{
			// Paired with the AVIFileExit call in Close.
			NativeMethods.AVIFileInit();

			int res = NativeMethods.AVIFileOpenW( ref aviFile, path, mode ? 2 : (int)OpenMode.CreateWrite, 0);
			if(res != 0)
				throw new Exception("ファイルを開けませんでした．" + res.ToString());
		}

		/// <summary>
		/// AVIファイルからの生成の場合
		/// </summary>
		/// <param name="file">AVIファイルのハンドル</param>
		private ImageDocument(int file)
		{
			// Wraps an existing handle without calling AVIFileInit.
			aviFile = file;
		}

		/// <summary>
		/// AVIファイルからストリームを一つ取得する
		/// </summary>
		/// <returns>取得されたストリーム</returns>
		public Frame AddFrame()
		{
			int result;
			IntPtr	ps;
			// Index 0 selects the first video stream; each call wraps it anew and adds another
			// entry to streams.
			result = NativeMethods.AVIFileGetStream( aviFile, out ps, NativeMethods.StreamTypeVideo, 0);
			if(result != 0)
				throw new Exception("ストリームを生成できませんでした．:" + result.ToString());

			Frame res = new Frame(aviFile, ps);
			streams.Add(res);
			return res;
		}

		/// <summary>
		/// AVIファイルからストリームを一つ取得する
		/// </summary>
		/// <returns>取得されたストリーム</returns>
		public CaptureStream AddPixelBuffer()
		{
			int result;
			IntPtr	ps;
			result = NativeMethods.AVIFileGetStream( aviFile, out ps, NativeMethods.StreamTypeAudio, 0);
			if(result != 0)
				throw new Exception("ストリームを生成できませんでした．:" + result.ToString());

			CaptureStream res = new CaptureStream(aviFile, ps);
			streams.Add(res);
			return res;
		}

		/// <summary>
		/// ストリームを取り出す
		/// </summary>
		/// <param name="i">取り出すストリームのインデックス</param>
		/// <returns>取り出されたストリーム</returns>
		public Frame GetFrame(int i)
		{
			// The cast requires that entry i was added as a Frame; entries from AddPixelBuffer are
			// CaptureStream.
			return ((Frame)streams[i]);
		}

        public Frame CreateFrame(bool mode, double rr, int w, int h, int stride, PixelFormat p)
        {
            Frame s = new Frame(aviFile, mode, rr, w, h, stride, p);
			streams.Add(s);
            return s;
        }

        public Frame CreateFrame(SessionParams mode, double rr, Bitmap frame)
        {
            Frame s = new Frame(aviFile, mode, rr, frame);
			streams.Add(s);
            return s;
        }

        public Frame CreateFrame(bool mode, double rr, Bitmap frame)
        {
            Frame s = new Frame(aviFile, mode, rr, frame);
			streams.Add(s);
            return s;
        }

		public void WriteFrame(string file, int rate)
		{
			// Opens the source file with mode true and copies its first audio stream into this
			// file; the finally closes the source even if the copy throws.
			ImageDocument source = new ImageDocument(file, true);
			try
			{
				CaptureStream s = source.AddPixelBuffer();

				WriteFrame( s, rate);
			}
			finally
			{
				source.Close();
			}
		}
		private IntPtr PadBuffer(int length, IntPtr buffer, int bufferLength, ref EncoderConfig info)
		{
			// Builds one block of length samples of zero bytes followed by the bufferLength bytes
			// of buffer; e.g. length 3, dwSampleSize 4 and bufferLength 100 give 12 zero bytes,
			// then the data, and a total of 112. The caller owns the returned block, and buffer is
			// left allocated.
			int datasize = (int)(length * info.dwSampleSize);
			byte[] data = new byte[datasize];
			int size = datasize + bufferLength;
			IntPtr padded = Marshal.AllocHGlobal( size);
			Marshal.Copy( data, 0, padded, datasize);

			byte[] samples = new byte[bufferLength];
			Marshal.Copy( buffer, samples, 0, bufferLength);
			IntPtr end = new IntPtr( padded.ToInt64() + datasize);
			Marshal.Copy( samples, 0, end, bufferLength);

			// dwLength receives the byte total, which the caller then uses as the write length.
			info.dwLength = (uint)size;

			return padded;
		}

		public void WriteFrame(CaptureStream stream, int rate)
		{
			EncoderConfig info = new EncoderConfig();
			NativeMethods.ColorInfo format = new NativeMethods.ColorInfo();

			int length = 0;
			// AllocateBuffer fills info, format and length and returns an unmanaged block that
			// this method must free.
			IntPtr pt = stream.AllocateBuffer( ref info, ref format, ref length);
			
			IntPtr data = pt;

			if( rate > 0)
			{
				// The padding size depends on this file's video rate; AddFrame also adds another
				// entry to streams on each call.
				double frameRate = this.AddFrame().Rate;
				// rate / frameRate is a double division; e.g. BufferLength 1000, rate 3 and
				// frameRate 30 give 100.
				int silence = (int)(stream.BufferLength * (rate / frameRate));

				// After padding, data points to the new block and the original pt is freed, so
				// only data is freed at the end.
				data = PadBuffer( silence - 1, data, length, ref info);
				length = (int)info.dwLength;
				Marshal.FreeHGlobal( pt);
			}

			IntPtr audioStream;
			int res;

			res = NativeMethods.AVIFileCreateStream( aviFile, out audioStream, ref info);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamSetFormat( audioStream, 0, ref format, Marshal.SizeOf(format));
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			// The same length is passed as both the sample count and the byte size.
			res = NativeMethods.AVIStreamWrite( audioStream, 0, length, data, length, 16, 0, 0);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamRelease( audioStream);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());

			Marshal.FreeHGlobal( data);
		}

		public void WriteFrame(IntPtr buffer, EncoderConfig info, NativeMethods.ColorInfo format, int length)
		{
			IntPtr audioStream;
			int res;
			// Unlike the overload above, this one leaves buffer for the caller to free.
			res = NativeMethods.AVIFileCreateStream( aviFile, out audioStream, ref info);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamSetFormat( audioStream, 0, ref format, Marshal.SizeOf(format));
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamWrite( audioStream, 0, length, buffer, length, 16, 0, 0);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamRelease( audioStream);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());

		}

		/// <summary>
		/// 指定した区間を切り出した動画ファイルを作成する
		/// </summary>
		/// <param name="path2">出力ファイルパス</param>
		/// <param name="x">開始時間（秒）</param>
		/// <param name="y">終了時間（秒）</param>
		public ImageDocument CropFile(string path2, float x, float y)
		{
			ImageDocument cut = new ImageDocument(path2, false);

			try
			{
				Frame video = this.AddFrame();

                // Frame indices are seconds times rate, truncated; e.g. rate 30, x 1.5 and y 2.0
                // give frames 45 to 60 inclusive, which is 16 frames.
                int i, first = (int)(video.Rate * x);
                int last = (int)(video.Rate * y);

                video.OpenFrames();
                Bitmap view = video.GetBitmap(first);

                // The first frame's bitmap creates the output stream, so the loop starts at first
                // + 1.
                Frame cutVideo = cut.CreateFrame( false, video.Rate, view);

                for( i = first + 1; i <= last; i++)
                {
                    view = video.GetBitmap( i);
                    cutVideo.AddBitmap( view);
                }
                video.CloseFrames();
                CaptureStream audio = this.AddPixelBuffer();
				EncoderConfig info	= new EncoderConfig();
				NativeMethods.ColorInfo format= new NativeMethods.ColorInfo();
				int length =0;

				IntPtr samples = audio.AllocateBuffer( ref info, ref format, ref length);
                // Byte offsets scale the seconds by BufferLength × nChannels × DeviceCount / 8;
                // e.g. 1000 × 2 × 16 / 8 gives 4000 bytes per second, so x 1.5 gives a start of
                // 6000.
                int start = (int)(x * (audio.BufferLength * format.nChannels * audio.DeviceCount) / 8f);
                int end = (int)(y * (audio.BufferLength * format.nChannels * audio.DeviceCount) / 8f);

                IntPtr sectionStart = new IntPtr(samples.ToInt64() + start);
                byte[] data = new byte[end-start];
                Marshal.Copy(sectionStart, data, 0, data.Length);
                Marshal.FreeHGlobal(samples);

				// The output stream header describes only the copied section, starting at 0.
				info.dwLength	= (uint)data.Length;
				info.dwStart	= 0;

				IntPtr section = Marshal.AllocHGlobal(data.Length);
				Marshal.Copy( data, 0, section, data.Length);
				// That overload does not free section, so it is freed right after.
				cut.WriteFrame( section, info, format, data.Length);
				Marshal.FreeHGlobal(section);

			}
			catch( Exception e)
			{
				// On failure, the partly written output file is closed before rethrowing; on
				// success, the caller must Close the returned document.
				cut.Close();
				throw e;
			}

			return cut;
		}

		public void Close()
		{
			// Every entry is cast to CaptureSource, so all tracked streams must derive from it.
			foreach( CaptureSource stream in streams)
				stream.Close();
			NativeMethods.AVIFileRelease(aviFile);
			NativeMethods.AVIFileExit();
		}
	
		/// <summary>
		/// 圧縮オプションを指定してストリームをファイルに保存する
		/// </summary>
		/// <param name="path">保存先ファイルパス</param>
		/// <param name="stream">保存するストリーム</param>
		public static void RestrictAccess( string path, CaptureSource stream)
		{
			IntPtr ps = stream.AviStream;

			SessionParams options = new SessionParams();
			options.fccType	= NativeMethods.StreamTypeVideo;
			options.lpFormat	= IntPtr.Zero;
			options.lpParms	= IntPtr.Zero;

			// Shows the save options for one stream of video type; the file is written with those
			// options only when AVISaveOptions returns 1.
			if( NativeMethods.AVISaveOptions( IntPtr.Zero, 3, 1, ref ps, ref options) == 1)
				NativeMethods.AVISaveV(path, 0, 0, 1, ref ps, ref options);

			// The options are freed whether or not the file was saved.
			NativeMethods.AVISaveOptionsFree( 1, ref options);

		}

	}

}
