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
		int		aviFile;	// AVIファイル
		ArrayList streams = new ArrayList();	// ストリーム
		
		public ImageDocument(string path, bool mode)
		{
			NativeMethods.AVIFileInit();

			int res = NativeMethods.AVIFileOpenW( ref aviFile, path, mode ? 2 : (int)OpenMode.CreateWrite, 0);
			if(res != 0)
				throw new Exception("ファイルを開けませんでした．" + res.ToString());
		}

		/// <summary>
		/// AVIファイルからの生成の場合
		/// </summary>
		/// <param name="path">AVIファイルのハンドル</param>
		private ImageDocument(int path)
		{
			aviFile = path;
		}

		/// <summary>
		/// AVIファイルからストリームを一つ取得する
		/// </summary>
		/// <returns>取得されたストリーム</returns>
		public Frame AddFrame()
		{
			int urnval;
			IntPtr	ps;
			urnval = NativeMethods.AVIFileGetStream( aviFile, out ps, NativeMethods.StreamTypeVideo, 0);
			if(urnval != 0)
				throw new Exception("ストリームを生成できませんでした．:" + urnval.ToString());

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
			int urnval;
			IntPtr	ps;
			urnval = NativeMethods.AVIFileGetStream( aviFile, out ps, NativeMethods.StreamTypeAudio, 0);
			if(urnval != 0)
				throw new Exception("ストリームを生成できませんでした．:" + urnval.ToString());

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
			return ((Frame)streams[i]);
		}

        public Frame CreateFrame(bool mode, double rr, int w, int h, int stride, PixelFormat p)
        {
            Frame s = new Frame(aviFile, mode, rr, w, h, stride, p);
			int i = streams.Add(s);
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
		private IntPtr PadBuffer(int length, IntPtr buffer, int format, ref EncoderConfig info)
		{
			int datasize = (int)(length * info.dwSampleSize);
			byte[] data = new byte[datasize];
			int size = datasize + format;
			IntPtr tmp = Marshal.AllocHGlobal( size);
			Marshal.Copy( data, 0, tmp, datasize);

			byte[] tmp2 = new byte[format];
			Marshal.Copy( buffer, tmp2, 0, format);
			IntPtr p4 = new IntPtr( tmp.ToInt64() + datasize);
			Marshal.Copy( tmp2, 0, p4, format);

			info.dwLength = (uint)size;

			return tmp;
		}

		public void WriteFrame(CaptureStream stream, int rate)
		{
			EncoderConfig buffer = new EncoderConfig();
			NativeMethods.ColorInfo form = new NativeMethods.ColorInfo();

			int left = 0;
			IntPtr pt = stream.AllocateBuffer( ref buffer, ref form, ref left);
			
			IntPtr data = pt;

			if( rate > 0)
			{
				double rr = this.AddFrame().Rate;
				int num = (int)(stream.BufferLength * (rate / rr));

				data = PadBuffer( num - 1, data, left, ref buffer);
				left = (int)buffer.dwLength;
				Marshal.FreeHGlobal( pt);
			}

			IntPtr tmp;
			int res;

			res = NativeMethods.AVIFileCreateStream( aviFile, out tmp, ref buffer);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamSetFormat( tmp, 0, ref form, Marshal.SizeOf(form));
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamWrite( tmp, 0, left, data, left, 16, 0, 0);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamRelease( tmp);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());

			Marshal.FreeHGlobal( data);
		}

		public void WriteFrame(IntPtr buffer, EncoderConfig format, NativeMethods.ColorInfo info, int left)
		{
			IntPtr tmp;
			int res;
			res = NativeMethods.AVIFileCreateStream( aviFile, out tmp, ref format);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamSetFormat( tmp, 0, ref info, Marshal.SizeOf(info));
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamWrite( tmp, 0, left, buffer, left, 16, 0, 0);
			if(res != 0)
				throw new Exception("ストリームを生成できませんでした．" + res.ToString());
			res = NativeMethods.AVIStreamRelease( tmp);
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
			ImageDocument s = new ImageDocument(path2, false);

			try
			{
				Frame a2 = this.AddFrame();

                int i, w = (int)(a2.Rate * x);
                int h = (int)(a2.Rate * y);

                a2.OpenFrames();
                Bitmap view = a2.GetBitmap(w);

                Frame o = s.CreateFrame( false, a2.Rate, view);

                for( i = w + 1; i <= h; i++)
                {
                    view = a2.GetBitmap( i);
                    o.AddBitmap( view);
                }
                a2.CloseFrames();
                CaptureStream audio = this.AddPixelBuffer();
				EncoderConfig info	= new EncoderConfig();
				NativeMethods.ColorInfo buffer= new NativeMethods.ColorInfo();
				int left =0;

				IntPtr pt = audio.AllocateBuffer( ref info, ref buffer, ref left);
                int size = (int)(x * (audio.BufferLength * buffer.nChannels * audio.DeviceCount) / 8f);
                int size2 = (int)(y * (audio.BufferLength * buffer.nChannels * audio.DeviceCount) / 8f);

                IntPtr pt2 = new IntPtr(pt.ToInt64() + size);
                byte[] data = new byte[size2-size];
                Marshal.Copy(pt2, data, 0, data.Length);
                Marshal.FreeHGlobal(pt);

				info.dwLength	= (uint)data.Length;
				info.dwStart	= 0;

				IntPtr pt1 = Marshal.AllocHGlobal(data.Length);
				Marshal.Copy( data, 0, pt1, data.Length);
				s.WriteFrame( pt1, info, buffer, data.Length);
				Marshal.FreeHGlobal(pt1);

			}
			catch( Exception e)
			{
				s.Close();
				throw e;
			}

			return s;
		}

		public void Close()
		{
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
			IntPtr pa = stream.Buffer;

			SessionParams la = new SessionParams();
			la.fccType	= (uint)NativeMethods.StreamTypeVideo;
			la.lpFormat	= IntPtr.Zero;
			la.lpParms	= IntPtr.Zero;

			if( NativeMethods.AVISaveOptions( IntPtr.Zero, (uint)3, 1, ref pa, ref la) == 1)
				NativeMethods.AVISaveV(path, 0, 0, 1, ref pa, ref la);

			NativeMethods.AVISaveOptionsFree( 1, ref la);

		}

	}

}
