/*
 * Declares an empty internal class with no members in the ImageProcessing namespace.
 */
namespace ImageProcessing
{
	internal class ProcessorBase
	{
	}
}
