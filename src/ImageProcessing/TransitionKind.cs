/*
 * Declares nine transition kinds and a shared static string-to-integer lookup table.
 */
using System.Collections.Generic;
using ImageProcessing;

namespace ImageProcessing
{
	public enum TransitionKind
	{
		VerticalDown,
		VerticalUp,
		HorizontalLeft,
		HorizontalRight,
		SlideUp,
		SlideDown,
		SlideRight,
		SlideLeft,
		Spiral
	}
}
class KeyIndexTable 
{
	/// <summary>
	/// Stays null until assigned, since nothing here initializes it.
	/// </summary>
	internal static Dictionary<string,int> keyIndexes;
}
