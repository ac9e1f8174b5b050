/*
 * Declares the structures passed by reference to the native AVI calls, plus the open-mode flags.
 * Sequential layout with Pack=1 keeps the fields in declaration order without added padding, so
 * the order and types here must not change.
 */
using System;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace ImageProcessing
{
	/// <summary>
	/// Stream information, where dwRate / dwScale gives frames per second. With Pack=1 the layout
	/// comes to 204 bytes, the size Marshal.SizeOf gives when stream info is read.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EncoderConfig
	{
		public uint fccType;
		public uint fccHandler;
		public uint dwFlags;
		public uint dwCaps;
		public ushort wPriority;
		public ushort wLanguage;
		public uint dwScale;
		public uint dwRate;
		public uint dwStart;
		public uint dwLength;
		public uint dwInitialFrames;
		public uint dwSuggestedBufferSize;
		public uint dwQuality;
		public uint dwSampleSize;
		public uint rcFrameLeft;
		public uint rcFrameTop;
		public uint rcFrameRight;
		public uint rcFrameBottom;
		public uint dwEditCount;
		public uint dwFormatChangeCount;
		/// <summary>
		/// These 64 ushort fields form a 64-character UTF-16 name buffer written out as separate
		/// fields. Removing or reordering any of them would shift the layout.
		/// </summary>
		public ushort szName00;
		public ushort szName01;
		public ushort szName02;
		public ushort szName03;
		public ushort szName04;
		public ushort szName05;
		public ushort szName06;
		public ushort szName07;
		public ushort szName08;
		public ushort szName09;
		public ushort szName10;
		public ushort szName11;
		public ushort szName12;
		public ushort szName13;
		public ushort szName14;
		public ushort szName15;
		public ushort szName16;
		public ushort szName17;
		public ushort szName18;
		public ushort szName19;
		public ushort szName20;
		public ushort szName21;
		public ushort szName22;
		public ushort szName23;
		public ushort szName24;
		public ushort szName25;
		public ushort szName26;
		public ushort szName27;
		public ushort szName28;
		public ushort szName29;
		public ushort szName30;
		public ushort szName31;
		public ushort szName32;
		public ushort szName33;
		public ushort szName34;
		public ushort szName35;
		public ushort szName36;
		public ushort szName37;
		public ushort szName38;
		public ushort szName39;
		public ushort szName40;
		public ushort szName41;
		public ushort szName42;
		public ushort szName43;
		public ushort szName44;
		public ushort szName45;
		public ushort szName46;
		public ushort szName47;
		public ushort szName48;
		public ushort szName49;
		public ushort szName50;
		public ushort szName51;
		public ushort szName52;
		public ushort szName53;
		public ushort szName54;
		public ushort szName55;
		public ushort szName56;
		public ushort szName57;
		public ushort szName58;
		public ushort szName59;
		public ushort szName60;
		public ushort szName61;
		public ushort szName62;
		public ushort szName63;
	}

	/// <summary>
	/// Compression options. Zero lpFormat and lpParms pass no format or parameter data.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct SessionParams
	{
		public uint fccType;
		public uint fccHandler;
		public uint dwKeyFrameEvery;
		public uint dwQuality;
		public uint dwBytesPerSecond;
		public uint dwFlags;
		public IntPtr lpFormat;
		public uint cbFormat;
		public IntPtr lpParms;
		public uint cbParms;
		public uint dwInterleaveEvery;
	}

	/// <summary>
	/// DIB header of 4+4+4+2+2+6*4 = 40 bytes, the value callers set in biSize. A positive biHeight
	/// means rows are stored bottom-up, which is why frames are flipped.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct BitmapInfoHeader
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public short biPlanes;
		public short biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	/// <summary>
	/// Flags for opening a file: CreateWrite is Create | Write, 4096 + 1.
	/// </summary>
	internal enum OpenMode
	{
		Read,
		Write,
		Create = 4096,
		CreateWrite = 4097 
	}
}
