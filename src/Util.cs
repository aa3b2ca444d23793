/*
 * Declares an internal class Util whose only member is an empty constructor.
 */
namespace SELRATO
{
	internal class Util
	{
		public Util()
		{
		}
	}
}
