using System;


namespace SqlFunctions
{
	/// <summary> Holds a string value.
	/// </summary>
	internal sealed class TextHolder2
	{
		/// <summary>
		/// </summary>
		internal TextHolder2():this("")
		{
		}

        private string text = "";
		internal TextHolder2(System.String s)
		{
			text = s;
		}
	}
}
