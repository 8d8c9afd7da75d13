/*
 * Declares an empty test class with only a default constructor.
 */
namespace DaldaVex.Test
{
	public class MatrixTest
	{
		public MatrixTest()
		{
		}
	}
}
