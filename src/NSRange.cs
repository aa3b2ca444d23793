using System;
namespace SELRATO
{
	/// <summary>
	/// NSRange stores a position and a length within a string.
	/// </summary>
	public class NSRange
	{
		public Int32	location;
		public Int32	length;
		public NSRange(Int32 location,Int32 length)
		{
			this.location = location;
			this.length = length;
		}
	}
}
