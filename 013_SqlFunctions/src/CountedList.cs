using System;


namespace SqlFunctions
{

	/// <summary> A list with count and indexed access helpers.</summary>
	internal class CountedList : System.Collections.ArrayList
	{
		public CountedList()
			: base()
		{
			
		}

		public System.Int32 GetCount()
		{
			System.Int32 returnInt32 = Count;
			return returnInt32;
		}

		public System.Object GetAt(System.Int32 x)
		{
            System.Object returnObject = this[x];
			return returnObject;
		}
	}
}
