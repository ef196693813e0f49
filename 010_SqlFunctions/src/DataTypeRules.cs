/*
 * Ranks data type codes in a fixed order that formula nodes use to decide which of two result
 * types wins when they merge.
 */
namespace SqlFunctions
{
	internal sealed class DataTypeRules
	{
		/// <summary>
		/// Scans precedenceOrder and returns true when b appears before a. For example, a = 12 and
		/// b = 8 returns true because 8 comes first, so the caller takes b. It returns false when a
		/// == b, when a comes first, or when neither code is listed.
		/// </summary>
		public static bool HasHigherPrecedence(int a, int b)
		{
			for (int i = 0; i < DataTypeRules.precedenceOrder.Length; i++)
			{
				int num = DataTypeRules.precedenceOrder[i];
				if (num == a)
				{
					return false;
				}
				if (num == b)
				{
					return true;
				}
			}
			return false;
		}

		private static readonly int[] precedenceOrder = new int[]
		{
			5,
			17,
			8,
			15,
			7,
			21,
			12,
			11,
			10,
			2,
			3,
			16,
			6,
			1,
			1,
			1,
			1,
			9
		};
	}
}
