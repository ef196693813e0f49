/*
 * Evaluates one comparison between two values. Evaluate dispatches on the comparison type to
 * private static helpers. Most helpers first classify the pair with GetValueKind: text or other,
 * integer or boolean, floating, or date. They then convert both sides through the shared converter
 * field before comparing. The kind decides whether the values are compared as strings, longs,
 * doubles or date ticks. A null right operand makes AreEqual return false, so NOT_EQUAL turns it
 * into true.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Holds no instance state; its only field is the static converter, so every instance shares
    /// it.
    /// </summary>
    internal class ComparisonEvaluator
    {
		/// <summary>
		/// Compares to values using the comparison type specified
		/// </summary>
		/// <param name="left">First value to compare</param>
		/// <param name="right">Second value to compare</param>
		/// <param name="comparison">Type of comparison to execute</param>
		/// <returns>True if the comparison is true as per the comparison type specified</returns>
		public bool Evaluate(object left, object right, ComparisonType comparison)
		{
			bool result;
			ComparisonType type = comparison;
			switch (type)
			{
			// NOT_EQUAL is the exact negation of AreEqual, so any pair AreEqual rejects counts as
			// not equal, including a null right side or a date that fails to convert.
			case ComparisonType.EQUAL:
				result = AreEqual(left, right);
				break;
			case ComparisonType.NOT_EQUAL:
				result = !AreEqual(left, right);
				break;
			// The bool argument selects the inclusive form, so BIGGER_EQUAL is one call to
			// IsGreater with orEqual true and needs no separate AreEqual check.
			case ComparisonType.BIGGER:
				result = IsGreater(left, right, false);
				break;
			case ComparisonType.BIGGER_EQUAL:
				result = IsGreater(left, right, true);
				break;
			case ComparisonType.SMALLER:
				result = IsLess(left, right, false);
				break;
			case ComparisonType.SMALLER_EQUAL:
				result = IsLess(left, right, true);
				break;
			// NOT_IN negates IsIn, so a right operand that is not an object array makes IN false
			// and NOT_IN true.
			case ComparisonType.IN:
				result = IsIn(left, right);
				break;
			case ComparisonType.NOT_IN:
				result = !IsIn(left, right);
				break;
			case ComparisonType.CONTAINS:
				result = ContainsText(left, right);
				break;
			case ComparisonType.LIKE:
				result = IsLike(left, right);
				break;
			// IS and IS_NOT only distinguish null and boolean right operands; see IsSame.
			case ComparisonType.IS:
				result = IsSame(left, right);
				break;
			case ComparisonType.IS_NOT:
				result = !IsSame(left, right);
				break;
			// Comparison types not listed here evaluate to false instead of throwing.
			default:
				result = false;
				break;
			}
			return result;
		}

		/// <summary>
		/// Picks one kind for the pair by precedence: a boolean on either side gives 2, otherwise a
		/// date gives 4, otherwise float, double or decimal gives 3, otherwise an integer type
		/// gives 2, and anything else gives 1. Only one side needs the type, so int 5 against
		/// double 5.0 yields 3 and both are compared as doubles.
		/// </summary>
		private static int GetValueKind(object left, object right)
		{
			int kind;
			// Booleans are tested first and share kind 2 with integers, so a bool paired with a
			// double goes to the long branch, not the double one.
			bool flag = !IsBoolean(left) && !IsBoolean(right);
			if (!flag)
			{
				kind = 2;
			}
			else {
				flag = !IsDate(left) && !IsDate(right);
				if (!flag)
				{
					kind = 4;
				}
				else {
					flag = !IsFloating(left) && !IsFloating(right);
					if (!flag)
					{
						kind = 3;
					}
					else {
						flag = !IsInteger(left) && !IsInteger(right);
						if (!flag)
						{
							kind = 2;
						}
						else {
							kind = 1;
						}
					}
				}
			}
			return kind;
		}

		private static bool IsInteger(object value)
		{
			// Lists the eight built-in integer types; char is not among them, so a char falls
			// through to kind 1 unless the other side decides the kind.
			bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
			return result;
		}

		private static bool IsFloating(object value)
		{
			// Decimal counts as floating, so decimals are compared after conversion to double.
			bool result = value is float || value is double || value is decimal;
			return result;
		}

		private static bool IsDate(object value)
		{
			bool result = value is FlexibleDateTime;
			return result;
		}

		private static bool IsBoolean(object value)
		{
			bool result = value is bool;
			return result;
		}

		/// <summary>
		/// Converts both sides to the representation chosen by GetValueKind and compares them; in
		/// every kind a null right operand yields false before any conversion.
		/// </summary>
		private static bool AreEqual(object left, object right)
		{
			int kind = GetValueKind(left, right);
			string leftText, rightText;
			long leftLong, rightLong;
			double leftDouble, rightDouble;
			FlexibleDateTime leftDate, rightDate;
			long leftTicks, rightTicks;
			bool result;
			bool flag = !(kind == 1);
			if (!flag)
			{
				flag = !(right == null);
				if (!flag)
				{
					result = false;
				}
				else {
					// Kind 1 covers strings and every type not classified above; both sides are
					// turned into text and compared with StringUtil.st.
					leftText = converter.GetValueAsString(left, "");
					rightText = converter.GetValueAsString(right, "");
					result = StringUtil.st(leftText, rightText);
				}
			}
			else {
				flag = !(kind == 2);
				if (!flag)
				{
					flag = !(right == null);
					if (!flag)
					{
						result = false;
					}
					else {
						leftLong = converter.GetValueAsLong(left, 0L);
						rightLong = converter.GetValueAsLong(right, 0L);
						result = leftLong == rightLong;
					}
				}
				else {
					flag = !(kind == 3);
					if (!flag)
					{
						flag = !(right == null);
						if (!flag)
						{
							result = false;
						}
						else {
							// Example: 2 (int) and 2.0 (double) both become 2.0 here and compare
							// equal; exact double equality means 0.1 + 0.2 and 0.3 do not.
							leftDouble = converter.GetValueAsDouble(left, 0d);
							rightDouble = converter.GetValueAsDouble(right, 0d);
							result = leftDouble == rightDouble;
						}
					}
					else {
						flag = !(kind == 4);
						if (!flag)
						{
							flag = !(right == null);
							if (!flag)
							{
								result = false;
							}
							else {
								// Dates are compared by ticks; if either side cannot be converted
								// to FlexibleDateTime the result is false, not an exception.
								leftDate = converter.GetValueAsMIRORELDateTime(left, null);
								rightDate = converter.GetValueAsMIRORELDateTime(right, null);
								flag = !(leftDate == null || rightDate == null);
								if (!flag)
								{
									result = false;
								}
								else {
									leftTicks = leftDate.GetTicks();
									rightTicks = rightDate.GetTicks();
									result = leftTicks == rightTicks;
								}
							}
						}
						else {
							result = left == right;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same kind dispatch as AreEqual; orEqual switches between &gt; and &gt;=.
		/// Returns false for a null right operand in the text, integer and floating branches, and
		/// for a date pair where either side fails to convert.
		/// </summary>
		private static bool IsGreater(object left, object right, bool orEqual)
		{
			int kind = GetValueKind(left, right);
			string leftText, rightText;
			long leftLong, rightLong;
			double leftDouble, rightDouble;
			FlexibleDateTime leftDate, rightDate;
			long leftTicks, rightTicks;
			bool result;
			bool flag = !(kind == 1);
			if (!flag)
			{
				flag = !(right == null);
				if (!flag)
				{
					result = false;
				}
				else {
					leftText = converter.GetValueAsString(left, "");
					rightText = converter.GetValueAsString(right, "");
					// String.CompareTo is culture-sensitive, so text ordering follows the current
					// culture rather than ordinal character codes.
					result = orEqual ? leftText.CompareTo(rightText) >= 0 : leftText.CompareTo(rightText) > 0;
				}
			}
			else {
				flag = !(kind == 2);
				if (!flag)
				{
					flag = !(right == null);
					if (!flag)
					{
						result = false;
					}
					else {
						leftLong = converter.GetValueAsLong(left, 0L);
						rightLong = converter.GetValueAsLong(right, 0L);
						result = orEqual ? leftLong >= rightLong : leftLong > rightLong;
					}
				}
				else {
					flag = !(kind == 3);
					if (!flag)
					{
						flag = !(right == null);
						if (!flag)
						{
							result = false;
						}
						else {
							leftDouble = converter.GetValueAsDouble(left, 0d);
							rightDouble = converter.GetValueAsDouble(right, 0d);
							result = orEqual ? leftDouble >= rightDouble : leftDouble > rightDouble;
						}
					}
					else {
						flag = !(kind == 4);
						if (!flag)
						{
							leftDate = converter.GetValueAsMIRORELDateTime(left, null);
							rightDate = converter.GetValueAsMIRORELDateTime(right, null);
							flag = !(leftDate == null || rightDate == null);
							if (!flag)
							{
								result = false;
							}
							else {
								leftTicks = leftDate.GetTicks();
								rightTicks = rightDate.GetTicks();
								result = orEqual ? leftTicks >= rightTicks : leftTicks > rightTicks;
							}
						}
						else {
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Mirrors IsGreater with &lt; and &lt;=. The two are not negations of each other, because
		/// both return false for null or unconvertible operands.
		/// </summary>
		private static bool IsLess(object left, object right, bool orEqual)
		{
			int kind = GetValueKind(left, right);
			string leftText, rightText;
			long leftLong, rightLong;
			double leftDouble, rightDouble;
			FlexibleDateTime leftDate, rightDate;
			long leftTicks, rightTicks;
			bool result;
			bool flag = !(kind == 1);
			if (!flag)
			{
				flag = !(right == null);
				if (!flag)
				{
					result = false;
				}
				else {
					leftText = converter.GetValueAsString(left, "");
					rightText = converter.GetValueAsString(right, "");
					result = orEqual ? leftText.CompareTo(rightText) <= 0 : leftText.CompareTo(rightText) < 0;
				}
			}
			else {
				flag = !(kind == 2);
				if (!flag)
				{
					flag = !(right == null);
					if (!flag)
					{
						result = false;
					}
					else {
						leftLong = converter.GetValueAsLong(left, 0L);
						rightLong = converter.GetValueAsLong(right, 0L);
						result = orEqual ? leftLong <= rightLong : leftLong < rightLong;
					}
				}
				else {
					flag = !(kind == 3);
					if (!flag)
					{
						flag = !(right == null);
						if (!flag)
						{
							result = false;
						}
						else {
							leftDouble = converter.GetValueAsDouble(left, 0d);
							rightDouble = converter.GetValueAsDouble(right, 0d);
							result = orEqual ? leftDouble <= rightDouble : leftDouble < rightDouble;
						}
					}
					else {
						flag = !(kind == 4);
						if (!flag)
						{
							leftDate = converter.GetValueAsMIRORELDateTime(left, null);
							rightDate = converter.GetValueAsMIRORELDateTime(right, null);
							flag = !(leftDate == null || rightDate == null);
							if (!flag)
							{
								result = false;
							}
							else {
								leftTicks = leftDate.GetTicks();
								rightTicks = rightDate.GetTicks();
								result = orEqual ? leftTicks <= rightTicks : leftTicks < rightTicks;
							}
						}
						else {
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only kind 1 pairs can match, so an integer on either side gives false even if its digits
		/// appear in the other text. String.Contains does an ordinal, case-sensitive search.
		/// </summary>
		private static bool ContainsText(object left, object right)
		{
			int kind = GetValueKind(left, right);
			string leftText, rightText;
			bool result;
			bool flag = !(kind == 1);
			if (!flag)
			{
				leftText = converter.GetValueAsString(left, "");
				rightText = converter.GetValueAsString(right, "");
				result = leftText.Contains(rightText);
			}
			else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Like ContainsText, only kind 1 pairs are tested; the right value passes through
		/// StringUtil.XA before WildcardMatcher checks the left text against it.
		/// </summary>
		private static bool IsLike(object left, object right)
		{
			int kind = GetValueKind(left, right);
			string leftText, rightText;
			bool result;
			bool flag = !(kind == 1);
			if (!flag)
			{
				leftText = converter.GetValueAsString(left, "");
				rightText = converter.GetValueAsString(right, "");
				result = WildcardMatcher.IsWildcardMatch(leftText, StringUtil.XA(rightText));
			}
			else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true at the first element that AreEqual accepts, so each element gets its own
		/// kind classification against left. An empty array or a non-array right operand gives
		/// false.
		/// </summary>
		private static bool IsIn(object left, object right)
		{
			object value;
			bool flag = !(right is object[]);
			if (!flag)
			{
				object[] values = (object[])right;
				for (int index = 0; index < values.Length; index++)
				{
					value = values[index];
					flag = !AreEqual(left, value);
					if (!flag)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A null right side matches only a null left. A bool right side compares both sides
		/// converted to boolean with false as default. Any other right value gives false.
		/// </summary>
		private static bool IsSame(object left, object right)
		{
			bool leftValue, rightValue, result;
			bool flag = !(right == null);
			if (!flag)
			{
				result = left == null;
			}
			else {
				flag = !(right is bool);
				if (!flag)
				{
					leftValue = converter.GetValueAsBoolean(left, false);
					rightValue = converter.GetValueAsBoolean(right, false);
					result = leftValue == rightValue;
				}
				else {
					result = false;
				}
			}
			return result;
		}
        /// <summary>
        /// Static, so every instance and all the static helpers share it.
        /// </summary>
        private static ValueConverter converter = new ValueConverter();
    }
}
