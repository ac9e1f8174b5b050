using System;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace ImageProcessing
{
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EncoderConfig
	{
		public uint EncoderSetting01;
		public uint EncoderSetting02;
		public uint EncoderSetting03;
		public uint EncoderSetting04;
		public ushort EncoderSetting05;
		public ushort EncoderSetting06;
		public uint EncoderSetting07;
		public uint EncoderSetting08;
		public uint EncoderSetting09;
		public uint EncoderSetting10;
		public uint EncoderSetting11;
		public uint EncoderSetting12;
		public uint EncoderSetting13;
		public uint EncoderSetting14;
		public uint EncoderSetting15;
		public uint EncoderSetting16;
		public uint EncoderSetting17;
		public uint EncoderSetting18;
		public uint EncoderSetting19;
		public uint EncoderSetting20;
		public ushort EncoderSetting21;
		public ushort EncoderSetting22;
		public ushort EncoderSetting23;
		public ushort EncoderSetting24;
		public ushort EncoderSetting25;
		public ushort EncoderSetting26;
		public ushort EncoderSetting27;
		public ushort EncoderSetting28;
		public ushort EncoderSetting29;
		public ushort EncoderSetting30;
		public ushort EncoderSetting31;
		public ushort EncoderSetting32;
		public ushort EncoderSetting33;
		public ushort EncoderSetting34;
		public ushort EncoderSetting35;
		public ushort EncoderSetting36;
		public ushort EncoderSetting37;
		public ushort EncoderSetting38;
		public ushort EncoderSetting39;
		public ushort EncoderSetting40;
		public ushort EncoderSetting41;
		public ushort EncoderSetting42;
		public ushort EncoderSetting43;
		public ushort EncoderSetting44;
		public ushort EncoderSetting45;
		public ushort EncoderSetting46;
		public ushort EncoderSetting47;
		public ushort EncoderSetting48;
		public ushort EncoderSetting49;
		public ushort EncoderSetting50;
		public ushort EncoderSetting51;
		public ushort EncoderSetting52;
		public ushort EncoderSetting53;
		public ushort EncoderSetting54;
		public ushort EncoderSetting55;
		public ushort EncoderSetting56;
		public ushort EncoderSetting57;
		public ushort EncoderSetting58;
		public ushort EncoderSetting59;
		public ushort EncoderSetting60;
		public ushort EncoderSetting61;
		public ushort EncoderSetting62;
		public ushort EncoderSetting63;
		public ushort EncoderSetting64;
		public ushort EncoderSetting65;
		public ushort EncoderSetting66;
		public ushort EncoderSetting67;
		public ushort EncoderSetting68;
		public ushort EncoderSetting69;
		public ushort EncoderSetting70;
		public ushort EncoderSetting71;
		public ushort EncoderSetting72;
		public ushort EncoderSetting73;
		public ushort EncoderSetting74;
		public ushort EncoderSetting75;
		public ushort EncoderSetting76;
		public ushort EncoderSetting77;
		public ushort EncoderSetting78;
		public ushort EncoderSetting79;
		public ushort EncoderSetting80;
		public ushort EncoderSetting81;
		public ushort EncoderSetting82;
		public ushort EncoderSetting83;
		public ushort EncoderSetting84;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct SessionParams
	{
		public uint SessionParam01;
		public uint SessionParam02;
		public uint SessionParam03;
		public uint SessionParam04;
		public uint SessionParam05;
		public uint SessionParam06;
		public IntPtr SessionParam07;
		public uint SessionParam08;
		public IntPtr SessionParam09;
		public uint SessionParam10;
		public uint SessionParam11;
	}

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

	internal enum OpenMode
	{
		Normal,
		Alternate,
		Extended = 4096,
		ExtendedAlternate = 4097 
	}
}
