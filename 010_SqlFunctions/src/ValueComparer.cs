/*
 * Implements comparison semantics for formula evaluation. Compare dispatches on ComparisonType.
 * For equality and ordering, GetComparisonCategory picks one representation for both values, and
 * both are converted into it through a ValueConverter wrapping the server converter. Category 1
 * compares strings, 2 compares longs (bool included), 3 compares doubles and 4 compares
 * FlexibleDateTime ticks. Nulls are handled differently by each operator: ordering with any null
 * is false, equality is false when the right side is null, and IS tests for null directly.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class ValueComparer : IValueComparer
	{
		private readonly ValueConverter converter;

		public ValueComparer(DataValueConverter serverConverter)
		{
			this.converter = new ValueConverter(serverConverter);
		}

		public bool Compare(object o1, object o2, ComparisonType op)
		{
			switch (op)
			{
				case ComparisonType.EQUAL:
					return this.AreEqual(o1, o2);
				case ComparisonType.NOT_EQUAL:
					return !this.AreEqual(o1, o2);
				case ComparisonType.BIGGER:
					return this.IsGreater(o1, o2, false);
				case ComparisonType.BIGGER_EQUAL:
					return this.IsGreater(o1, o2, true);
				case ComparisonType.SMALLER:
					return this.IsLess(o1, o2, false);
				case ComparisonType.SMALLER_EQUAL:
					return this.IsLess(o1, o2, true);
				case ComparisonType.IN:
					return this.IsIn(o1, o2);
				case ComparisonType.NOT_IN:
					return !this.IsIn(o1, o2);
				case ComparisonType.CONTAINS:
					return this.ContainsValue(o1, o2);
				case ComparisonType.LIKE:
					return this.IsLike(o1, o2);
				default:
					// IS and IS_NOT are handled here, and any other unlisted operator returns
					// false.
					if (op == ComparisonType.IS)
					{
						return this.IsSame(o1, o2);
					}
					return op == ComparisonType.IS_NOT && !this.IsSame(o1, o2);
			}
		}

		/// <summary>
		/// The order of the checks matters: bool, then date-time, then floating point, then
		/// integer. For example, an int 5 against the string "5" is category 2, and bool against
		/// double is category 2 as well, because bool is checked first.
		/// </summary>
		private int GetComparisonCategory(object value1, object value2)
		{
			if (this.IsBoolean(value1) || this.IsBoolean(value2))
			{
				return 2;
			}
			if (this.IsDateTime(value1) || this.IsDateTime(value2))
			{
				return 4;
			}
			if (this.IsFloatingPoint(value1) || this.IsFloatingPoint(value2))
			{
				return 3;
			}
			if (this.IsInteger(value1) || this.IsInteger(value2))
			{
				return 2;
			}
			return 1;
		}

		private bool IsInteger(object value)
		{
			// The checks look at the boxed runtime type, so a string holding digits falls to
			// category 1.
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
		}

		private bool IsFloatingPoint(object value)
		{
			return value is float || value is double || value is decimal;
		}

		private bool IsDateTime(object value)
		{
			return value is FlexibleDateTime;
		}

		private bool IsBoolean(object value)
		{
			return value is bool;
		}

		private bool AreEqual(object o1, object o2)
		{
			// Only a null o2 short-circuits to false. A null o1 is still converted with the
			// defaults and compared.
			int code = this.GetComparisonCategory(o1, o2);
			bool result;
			if (code == 1)
			{
				if (o2 == null)
				{
					result = false;
				}
				else
				{
					string valueAsString = this.converter.GetValueAsString(o1, "");
					string valueAsString2 = this.converter.GetValueAsString(o2, "");
					result = StringUtil.AreEqual(valueAsString, valueAsString2);
				}
			}
			else if (code == 2)
			{
				if (o2 == null)
				{
					result = false;
				}
				else
				{
					long valueAsLong = this.converter.GetValueAsLong(o1, 0L);
					long valueAsLong2 = this.converter.GetValueAsLong(o2, 0L);
					result = (valueAsLong == valueAsLong2);
				}
			}
			else if (code == 3)
			{
				if (o2 == null)
				{
					result = false;
				}
				else
				{
					double valueAsDouble = this.converter.GetValueAsDouble(o1, 0.0);
					double valueAsDouble2 = this.converter.GetValueAsDouble(o2, 0.0);
					result = (valueAsDouble == valueAsDouble2);
				}
			}
			else if (code == 4)
			{
				if (o2 == null)
				{
					result = false;
				}
				else
				{
					FlexibleDateTime valueAsMIRORELDateTime = this.converter.GetValueAsMIRORELDateTime(o1, null);
					FlexibleDateTime valueAsMIRORELDateTime2 = this.converter.GetValueAsMIRORELDateTime(o2, null);
					// A value the converter cannot turn into a date-time gives null, which makes
					// the pair unequal.
					if (valueAsMIRORELDateTime == null || valueAsMIRORELDateTime2 == null)
					{
						result = false;
					}
					else
					{
						long ticks = valueAsMIRORELDateTime.GetTicks();
						long ticks2 = valueAsMIRORELDateTime2.GetTicks();
						result = (ticks == ticks2);
					}
				}
			}
			else
			{
				result = (o1 == o2);
			}
			return result;
		}

		private bool IsGreater(object value1, object value2, bool orEqual)
		{
			bool result;
			// Either value being null gives false even with orEqual, so null >= null is false.
			if (value1 == null || value2 == null)
			{
				result = false;
			}
			else
			{
				int num = this.GetComparisonCategory(value1, value2);
				if (num == 1)
				{
					string valueAsString = this.converter.GetValueAsString(value1, "");
					string valueAsString2 = this.converter.GetValueAsString(value2, "");
					if (orEqual)
					{
						// String.CompareTo is culture-sensitive under the current culture, so the
						// order can differ from a plain character-code order.
						result = (valueAsString.CompareTo(valueAsString2) >= 0);
					}
					else
					{
						result = (valueAsString.CompareTo(valueAsString2) > 0);
					}
				}
				else if (num == 2)
				{
					long valueAsLong = this.converter.GetValueAsLong(value1, 0L);
					long valueAsLong2 = this.converter.GetValueAsLong(value2, 0L);
					if (orEqual)
					{
						result = (valueAsLong >= valueAsLong2);
					}
					else
					{
						result = (valueAsLong > valueAsLong2);
					}
				}
				else if (num == 3)
				{
					double valueAsDouble = this.converter.GetValueAsDouble(value1, 0.0);
					double valueAsDouble2 = this.converter.GetValueAsDouble(value2, 0.0);
					if (orEqual)
					{
						result = (valueAsDouble >= valueAsDouble2);
					}
					else
					{
						result = (valueAsDouble > valueAsDouble2);
					}
				}
				else if (num == 4)
				{
					FlexibleDateTime valueAsMIRORELDateTime = this.converter.GetValueAsMIRORELDateTime(value1, null);
					FlexibleDateTime valueAsMIRORELDateTime2 = this.converter.GetValueAsMIRORELDateTime(value2, null);
					if (valueAsMIRORELDateTime == null || valueAsMIRORELDateTime2 == null)
					{
						result = false;
					}
					else
					{
						long ticks = valueAsMIRORELDateTime.GetTicks();
						long ticks2 = valueAsMIRORELDateTime2.GetTicks();
						if (orEqual)
						{
							result = (ticks >= ticks2);
						}
						else
						{
							result = (ticks > ticks2);
						}
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Mirrors IsGreater with the comparisons reversed, including the same null and category
		/// rules.
		/// </summary>
		private bool IsLess(object value1, object value2, bool orEqual)
		{
			bool result;
			if (value1 == null || value2 == null)
			{
				result = false;
			}
			else
			{
				int num = this.GetComparisonCategory(value1, value2);
				if (num == 1)
				{
					string valueAsString = this.converter.GetValueAsString(value1, "");
					string valueAsString2 = this.converter.GetValueAsString(value2, "");
					if (orEqual)
					{
						result = (valueAsString.CompareTo(valueAsString2) <= 0);
					}
					else
					{
						result = (valueAsString.CompareTo(valueAsString2) < 0);
					}
				}
				else if (num == 2)
				{
					long valueAsLong = this.converter.GetValueAsLong(value1, 0L);
					long valueAsLong2 = this.converter.GetValueAsLong(value2, 0L);
					if (orEqual)
					{
						result = (valueAsLong <= valueAsLong2);
					}
					else
					{
						result = (valueAsLong < valueAsLong2);
					}
				}
				else if (num == 3)
				{
					double valueAsDouble = this.converter.GetValueAsDouble(value1, 0.0);
					double valueAsDouble2 = this.converter.GetValueAsDouble(value2, 0.0);
					if (orEqual)
					{
						result = (valueAsDouble <= valueAsDouble2);
					}
					else
					{
						result = (valueAsDouble < valueAsDouble2);
					}
				}
				else if (num == 4)
				{
					FlexibleDateTime valueAsMIRORELDateTime = this.converter.GetValueAsMIRORELDateTime(value1, null);
					FlexibleDateTime valueAsMIRORELDateTime2 = this.converter.GetValueAsMIRORELDateTime(value2, null);
					if (valueAsMIRORELDateTime == null || valueAsMIRORELDateTime2 == null)
					{
						result = false;
					}
					else
					{
						long ticks = valueAsMIRORELDateTime.GetTicks();
						long ticks2 = valueAsMIRORELDateTime2.GetTicks();
						if (orEqual)
						{
							result = (ticks <= ticks2);
						}
						else
						{
							result = (ticks < ticks2);
						}
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		private bool ContainsValue(object value1, object value2)
		{
			// CONTAINS works only when neither value is bool, date-time or numeric.
			// String.Contains is ordinal and case-sensitive, and an empty second string always
			// matches.
			int num = this.GetComparisonCategory(value1, value2);
			bool result;
			if (num == 1)
			{
				string valueAsString = this.converter.GetValueAsString(value1, "");
				string valueAsString2 = this.converter.GetValueAsString(value2, "");
				result = valueAsString.Contains(valueAsString2);
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool IsLike(object value1, object value2)
		{
			int num = this.GetComparisonCategory(value1, value2);
			bool result;
			if (num == 1)
			{
				string valueAsString = this.converter.GetValueAsString(value1, "");
				string valueAsString2 = this.converter.GetValueAsString(value2, "");
				// The SQL LIKE pattern is rewritten into the wildcard syntax WildcardMatcher
				// expects before matching.
				valueAsString2 = StringUtil.LikeToWildcardPattern(valueAsString2);
				result = WildcardMatcher.IsWildcardMatch(valueAsString, valueAsString2);
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool IsIn(object o1, object o2)
		{
			// Only an object[] right side is searched, item by item with AreEqual. Any other right
			// side gives false, which makes NOT_IN true.
			if (o2 is object[])
			{
				foreach (object obj in (object[])o2)
				{
					if (this.AreEqual(o1, obj))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		private bool IsSame(object value1, object value2)
		{
			// With a null right side, IS is true only for a null left side. Otherwise only a bool
			// right side can match, with the left side converted to bool using false as its
			// default, and any other right side gives false.
			if (value2 == null)
			{
				return value1 == null;
			}
			return value2 is bool && this.converter.GetValueAsBoolean(value1, false) == this.converter.GetValueAsBoolean(value2, false);
		}
	}
}
