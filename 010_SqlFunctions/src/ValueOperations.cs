/*
 * Provides typed arithmetic, comparison and conversion for boxed column values by dispatching
 * through a 12 by 12 table of stateless operation objects. The table is indexed by the type codes
 * of the two operands, or of the source value and the target type. Each value's code is recomputed
 * by TypeCodeOf whenever a value is stored. Compare, Add, Subtract and ConvertValue screen out
 * nulls, look up table[leftCode][rightCode] and delegate to that cell. A mixed pair has one class
 * for one operand order, and a Negated subclass covers the mirrored cell by swapping the arguments
 * and negating the result. DefaultValueFor supplies shared default values, and ConvertTo reads
 * their codes to find a target type.
 */
namespace SqlFunctions
{
	using System;
	/// <summary>
	/// Base for column values. It holds the stored object and its type code and sends every
	/// pairwise operation through the static operations table. Subclasses supply GetScale, which
	/// only the date cells read.
	/// </summary>
	internal abstract class ValueOperations : ColumnDescriptor
	{
		/// <summary>
		/// Closed set of type codes. Each instance takes the next ordinal when its static field is
		/// initialised, so declaration order fixes Byte=0, Short=1, Integer=2, Long=3, Single=4,
		/// Double=5, String=6, Boolean=7, Date=8, Decimal=9, Binary=10, Null=11. These ordinals
		/// index the rows and columns of the operations table, so reordering or inserting a field
		/// here shifts every lookup.
		/// </summary>
		public sealed class ValueTypeCode : System.IComparable<ValueTypeCode>
		{
			/// <summary>
			/// Counter shared by all instances. The private constructor reads it and increments it,
			/// so the twelve fields below receive 0 through 11 in declaration order.
			/// </summary>
			private static int nextOrdinal = 0;
			private int ordinal = 0;
			/// <summary>
			/// Private, so the only instances are the twelve static fields below.
			/// </summary>
			private ValueTypeCode()
			{
				ordinal = nextOrdinal++;
			}
			/// <summary>
			/// The ordinal is the number that Compare, Add, Subtract and ConvertValue use as a
			/// table index, and the number TypeName compares against.
			/// </summary>
			public int GetOrdinal()
			{
				int result = ordinal;
				return result;
			}
			/// <summary>
			/// Orders codes by ordinal. Ordinals run from 0 to 11, so the subtraction cannot
			/// overflow. For example, Double (5) against Short (1) gives 4. other must not be null,
			/// because its field is read directly.
			/// </summary>
			public int CompareTo(ValueTypeCode other)
			{
				int result = ordinal - other.ordinal;
				return result;
			}
			public static ValueTypeCode Byte = new ValueTypeCode();
			public static ValueTypeCode Short = new ValueTypeCode();
			public static ValueTypeCode Integer = new ValueTypeCode();
			public static ValueTypeCode Long = new ValueTypeCode();
			public static ValueTypeCode Single = new ValueTypeCode();
			public static ValueTypeCode Double = new ValueTypeCode();
			public static ValueTypeCode String = new ValueTypeCode();
			public static ValueTypeCode Boolean = new ValueTypeCode();
			public static ValueTypeCode Date = new ValueTypeCode();
			public static ValueTypeCode Decimal = new ValueTypeCode();
			public static ValueTypeCode Binary = new ValueTypeCode();
			/// <summary>
			/// Besides null, TypeCodeOf gives this code to values of any unlisted type, such as
			/// char, so a non-null value can carry it.
			/// </summary>
			public static ValueTypeCode Null = new ValueTypeCode();
		}
		/// <summary>
		/// Holds one default value per data type. DefaultValueFor returns these same instances on
		/// every call, so they are shared by all callers.
		/// </summary>
		private sealed class DefaultValues
		{
			public static ColumnDescriptor ZeroByte;
			public static ColumnDescriptor ZeroShort;
			public static ColumnDescriptor ZeroInt;
			public static ColumnDescriptor ZeroLong;
			public static ColumnDescriptor ZeroSingle;
			public static ColumnDescriptor ZeroDouble;
			public static ColumnDescriptor EmptyString;
			public static ColumnDescriptor True;
			public static ColumnDescriptor Now;
			public static ColumnDescriptor ZeroDecimal;
			public static ColumnDescriptor EmptyBytes;
			public static ColumnDescriptor Null;
			/// <summary>
			/// The explicit static constructor runs on first use of DefaultValues. Now records the
			/// clock at that moment and keeps it; later DefaultValueFor calls do not read the time
			/// again.
			/// </summary>
			static DefaultValues()
			{
				ZeroByte = new ValueWrapper((byte)0);
				ZeroShort = new ValueWrapper((short)0);
				ZeroInt = new ValueWrapper(0);
				ZeroLong = new ValueWrapper(0L);
				ZeroSingle = new ValueWrapper(0f);
				ZeroDouble = new ValueWrapper(0d);
				EmptyString = new ValueWrapper("");
				True = new ValueWrapper(true);
				Now = new ValueWrapper(System.DateTime.Now);
				ZeroDecimal = new ValueWrapper(new decimal(0));
				// new byte[1] holds a single zero byte, so EmptyBytes has length 1, not 0.
				byte[] bytes = new byte[1];
				EmptyBytes = new ValueWrapper(bytes);
				// DefaultValueFor falls back to this wrapper of null for any data type it does not
				// list.
				Null = new ValueWrapper(null);
			}
		}
		/// <summary>
		/// Contract for one cell of the operations table. left is the value whose code picks the
		/// row and right is the value whose code picks the column. CastValue turns a value of the
		/// row type toward the column type; among the cells here, only the string-to-date cell
		/// reads dataType.
		/// </summary>
		private abstract class TypeOperation
		{
			public abstract object AddValues(ColumnDescriptor left, ColumnDescriptor right);
			public abstract object SubtractValues(ColumnDescriptor left, ColumnDescriptor right);
			public abstract int CompareValues(ColumnDescriptor left, ColumnDescriptor right);
			public abstract ColumnDescriptor CastValue(ColumnDescriptor value, int dataType);
		}
		/// <summary>
		/// Fallback cell for pairs with no dedicated arithmetic. Addition yields null, subtraction
		/// and comparison go through CompareObjects, and casting returns the input. The one Shared
		/// instance fills most cells of the Date, Binary and Null rows and columns.
		/// </summary>
		private class ObjectOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ObjectOperation Shared = new ValueOperations.ObjectOperation();
			/// <summary>
			/// Returns null, so Add on such a pair, for example a date plus an int, produces a
			/// wrapper of null instead of throwing.
			/// </summary>
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = null;
				return result;
			}
			/// <summary>
			/// Compares two boxed values of possibly unrelated types. Both values are dereferenced,
			/// so callers must exclude nulls first, as Compare does. The runtime types must be
			/// assignable one way or the other. Boxed int and long are not, which is why each
			/// numeric pair has its own class.
			/// </summary>
			public int CompareObjects(ColumnDescriptor left, ColumnDescriptor right)
			{
				object leftValue = left.GetValue();
				object rightValue = right.GetValue();
				// Checks exact runtime types only. A char against an int fails here even though C#
				// would widen char to int implicitly.
				bool incompatible = ! (leftValue.GetType().IsAssignableFrom(rightValue.GetType()) || rightValue.GetType().IsAssignableFrom(leftValue.GetType()));
				if (incompatible)
				{
					// Produces, for example, "Impossible to cast type of System.Char to integer
					// for value 'a'". A left value whose code is Null gets its runtime type name
					// from TypeName.
					string leftType = ValueOperations.TypeName(left);
					string rightType = ValueOperations.TypeName(right);
					string[] parts = new string[7];
					parts[0] = "Impossible to cast type of ";
					parts[1] = leftType;
					parts[2] = " to ";
					parts[3] = rightType;
					parts[4] = " for value '";
					parts[5] = leftValue.ToString();
					parts[6] = "'";
					throw new System.Exception(string.Concat(parts));
				}
				// When both sides implement IComparable, their own CompareTo decides. Two booleans
				// order false before true, and two strings use string.CompareTo.
				bool comparable = (leftValue is System.IComparable && rightValue is System.IComparable);
				 int result;
				if (comparable)
				{
					result = ((System.IComparable)leftValue).CompareTo(rightValue);
				}
				else
				{
					// When neither side is comparable, the order falls back to the difference of
					// hash codes. Values with equal hashes compare as 0.
					result = leftValue.GetHashCode() - rightValue.GetHashCode();
				}
				return result;
			}
			/// <summary>
			/// Subtraction here returns the comparison result boxed as an int, not a numeric
			/// difference.
			/// </summary>
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.CompareObjects(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.CompareObjects(left, right);
				return result;
			}
			/// <summary>
			/// No conversion takes place: the same descriptor instance is returned, so ConvertValue
			/// on such a pair hands back its input.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Handles DateTime against DateTime in cell [8][8] and supplies the date helpers that the
		/// string/date cells inherit. AddValues and CastValue come from ObjectOperation, so adding
		/// two dates yields null and casting returns the input.
		/// </summary>
		private class DateTimeOperation : ValueOperations.ObjectOperation
		{
			public static ValueOperations.DateTimeOperation Shared23 = new ValueOperations.DateTimeOperation();
			/// <summary>
			/// Converts both sides with ToUniversalTime before DateTime.Compare, which compares
			/// ticks alone and ignores Kind. A Local value and a Utc value for the same instant
			/// therefore compare as 0.
			/// </summary>
			protected int CompareDates(System.DateTime left, System.DateTime right)
			{
				int result = System.DateTime.Compare(left.ToUniversalTime(), right.ToUniversalTime());
				return result;
			}
			/// <summary>
			/// Subtracting two dates returns this comparison's negative, zero or positive int, not
			/// a TimeSpan.
			/// </summary>
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.CompareDates((System.DateTime)left.GetValue(), (System.DateTime)right.GetValue());
				return result;
			}
			/// <summary>
			/// Renders the stored value with Convert.ToString and passes the text to the statement
			/// parser's r member. A dataType of 17 is passed on unchanged and every other value is
			/// replaced by 6. The result is cast to FlexibleDateTime and then turned into a
			/// DateTime.
			/// </summary>
			protected System.DateTime ParseDate(ColumnDescriptor value, int dataType)
			{
				object raw = value.GetValue();
				string text = System.Convert.ToString(raw);
				FlexibleDateTime parsed = (FlexibleDateTime)StatementContext.GetParser(true).r(text, (dataType == 17) ? 17 : 6, 0);
				// A null result is the only failure this method reports itself. Exceptions raised
				// inside the parser call propagate unchanged.
				bool failed = parsed == null;
				if (failed)
				{
					throw new System.Exception("Wrong date/time/timestamp literal.");
				}
				System.DateTime result = parsed.ToDateTime();
				return result;
			}
			/// <summary>
			/// Unboxes both sides as DateTime, so both codes must be Date; the table places this
			/// class only at [8][8].
			/// </summary>
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				System.DateTime leftDate = (System.DateTime)left.GetValue();
				System.DateTime rightDate = (System.DateTime)right.GetValue();
				int result = this.CompareDates(leftDate, rightDate);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][8]: the left operand is a string and the right operand is a DateTime. The
		/// string is parsed using the date side's scale, so how the text is read depends on the
		/// other operand.
		/// </summary>
		private sealed class StringToDateTimeOperation : ValueOperations.DateTimeOperation
		{
			public static ValueOperations.StringToDateTimeOperation Shared30 = new ValueOperations.StringToDateTimeOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// GetScale of the date operand picks the parse mode: a scale of 17 stays 17 and
				// anything else parses as 6.
				System.DateTime leftDate = this.ParseDate(left, right.GetScale());
				System.DateTime rightDate = (System.DateTime)right.GetValue();
				// Hands the parsed date to the string descriptor's CacheConverted hook before
				// comparing. The hook is empty in ValueOperations.
				left.CacheConverted(leftDate);
				int result = this.CompareDates(leftDate, rightDate);
				return result;
			}
			/// <summary>
			/// ConvertTo reaches this method when converting a string to a date type. The caller's
			/// dataType, not a scale, picks the parse mode. Unparseable text throws "Wrong
			/// date/time/timestamp literal.", which ConvertValue then wraps.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper(this.ParseDate(value, dataType));
				return result;
			}
		}
		/// <summary>
		/// Cell [8][6], the mirror of StringToDateTimeOperation: the left operand is the DateTime,
		/// the right operand is the string, and the date side's scale picks the parse mode.
		/// </summary>
		private sealed class DateTimeCastOperation : ValueOperations.DateTimeOperation
		{
			public static ValueOperations.DateTimeCastOperation Shared26 = new ValueOperations.DateTimeCastOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				System.DateTime leftDate = (System.DateTime)left.GetValue();
				System.DateTime rightDate = this.ParseDate(right, left.GetScale());
				// Caches the parsed date on the string operand, which is the right side here.
				right.CacheConverted(rightDate);
				int result = this.CompareDates(leftDate, rightDate);
				return result;
			}
			/// <summary>
			/// A date is not converted to a string; the DateTime descriptor comes back unchanged.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [6][6]. Addition concatenates and comparison goes through
		/// TextUtil.CompareIgnoreCase. SubtractValues is inherited and uses string.CompareTo via
		/// CompareObjects instead of TextUtil.
		/// </summary>
		private sealed class StringOperation : ValueOperations.ObjectOperation
		{
			public static ValueOperations.StringOperation Shared33 = new ValueOperations.StringOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// For example, "ab" + "cd" gives "abcd". Both values must be strings, or the casts
				// throw.
				object result = (string)left.GetValue() + (string)right.GetValue();
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = TextUtil.CompareIgnoreCase((string)left.GetValue(), (string)right.GetValue());
				return result;
			}
			/// <summary>
			/// Converting a string to the string type lowercases it with ToLower under the current
			/// culture, so "ABC" becomes "abc".
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				string text = System.Convert.ToString(value.GetValue());
				string lowered = text.ToLower();
				 ValueWrapper result = new ValueWrapper(lowered);
				return result;
			}
		}
		/// <summary>
		/// Cell [1][4]: short on the left, float on the right. The short is widened to float for
		/// every operation and the results are floats; for example, (short)3 + 1.5f gives 4.5f.
		/// </summary>
		private class ShortSingleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortSingleOperation Shared = new ValueOperations.ShortSingleOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (short)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (short)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			/// <summary>
			/// Uses explicit equality and greater-than tests, so the result is exactly -1, 0 or 1.
			/// If the float is NaN, both tests fail and the result is -1.
			/// </summary>
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (short)left.GetValue();
				float rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			/// <summary>
			/// Converts the short to float when the target code is Single. The conversion is exact,
			/// because every short fits in a float.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((float)(short)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [2][4]: int on the left, float on the right, both evaluated as float. Ints above
		/// 2^24 can round in the conversion: 16777217 becomes 16777216f and then compares equal to
		/// 16777216f.
		/// </summary>
		private class IntSingleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.IntSingleOperation Shared = new ValueOperations.IntSingleOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (int)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (int)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (int)left.GetValue();
				float rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts int to float with the same rounding, so 16777217 is stored as
				 // 16777216f.
				 ValueWrapper result = new ValueWrapper((float)(int)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [1][5]: short on the left, double on the right. The short widens exactly to double,
		/// and sums, differences and comparisons are doubles.
		/// </summary>
		private class ShortDoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortDoubleOperation Shared = new ValueOperations.ShortDoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (short)left.GetValue() - (double)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (short)left.GetValue() + (double)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (short)left.GetValue();
				double rightValue = (double)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((double)(short)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [2][5]: int on the left, double on the right. Every int fits exactly in a double,
		/// so unlike the float cells no rounding occurs; 7 against 7.0 compares as 0.
		/// </summary>
		private class IntDoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.IntDoubleOperation Shared = new ValueOperations.IntDoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (int)left.GetValue() - (double)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (int)left.GetValue() + (double)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (int)left.GetValue();
				double rightValue = (double)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // ConvertTo(int 5, 8) looks up DefaultValueFor(8), a double with code 5, reaches
				 // this cell and returns 5.0.
				 ValueWrapper result = new ValueWrapper((double)(int)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Base for the number/boolean cells. Add and Subtract throw, so arithmetic between a
		/// number and a boolean fails, while comparison and casting are left to the subclasses.
		/// </summary>
		private abstract class UncastableOperation : ValueOperations.TypeOperation
		{
			/// <summary>
			/// Throws on every call. The message names the left type, then the right type, then the
			/// left value, for example "Cannot cast data type of integer to boolean for value '5'".
			/// </summary>
			private void ThrowCastError(ColumnDescriptor left, ColumnDescriptor right)
			{
				string leftType = ValueOperations.TypeName(left);
				string rightType = ValueOperations.TypeName(right);
				string[] parts = new string[7];
				parts[0] = "Cannot cast data type of ";
				parts[1] = leftType;
				parts[2] = " to ";
				parts[3] = rightType;
				parts[4] = " for value '";
				parts[5] = left.GetValue().ToString();
				parts[6] = "'";
				throw new System.Exception(string.Concat(parts));
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// ThrowCastError throws unconditionally, so the null below is never reached; the
				// same holds in SubtractValues.
				this.ThrowCastError(left, right);
				object result = null;
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				this.ThrowCastError(left, right);
				object result = null;
				return result;
			}
		}
		/// <summary>
		/// Cell [1][7]. Comparison treats any nonzero short as 1 and the boolean as 1 or 0. So
		/// (short)5 against true gives 0, and (short)0 against true gives -1.
		/// </summary>
		private class ShortBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.ShortBooleanOperation Shared = new ValueOperations.ShortBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((short)left.GetValue() == 0) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			/// <summary>
			/// Only exactly 1 becomes true; 0, 2 and -1 all become false. CompareValues, in
			/// contrast, counts any nonzero value as true.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((short)value.GetValue() == 1);
				return result;
			}
		}
		/// <summary>
		/// Cell [2][7], with the same rules as the short version but an int on the left.
		/// </summary>
		private class IntBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.IntBooleanOperation Shared = new ValueOperations.IntBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((int)left.GetValue() == 0) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			/// <summary>
			/// True only for exactly 1. ConvertTo(int 2, 3) reaches this cell through the True
			/// default and yields false.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((int)value.GetValue() == 1);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][1]: boolean on the left, short on the right. Comparison swaps the operands for
		/// the base class and negates, so true against (short)0 gives -(0 - 1) = 1. Add and
		/// Subtract are inherited and throw.
		/// </summary>
		private sealed class NegatedShortBooleanOperation : ValueOperations.ShortBooleanOperation
		{
			public static ValueOperations.NegatedShortBooleanOperation Shared25 = new ValueOperations.NegatedShortBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			/// <summary>
			/// A boolean is not converted to a short; the boolean descriptor is returned as is.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [7][2], the mirror of IntBooleanOperation: swaps and negates for comparison and
		/// returns the boolean unconverted.
		/// </summary>
		private sealed class NegatedIntBooleanOperation : ValueOperations.IntBooleanOperation
		{
			public static ValueOperations.NegatedIntBooleanOperation Shared29 = new ValueOperations.NegatedIntBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [3][7]: long on the left, boolean on the right. When comparing, 0L counts as false
		/// and any other long as true.
		/// </summary>
		private class LongBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.LongBooleanOperation Shared = new ValueOperations.LongBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((long)left.GetValue() == 0L) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			/// <summary>
			/// Only 1L converts to true.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((long)value.GetValue() == 1L);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][3]: mirrors LongBooleanOperation by swapping and negating, and leaves a boolean
		/// unconverted.
		/// </summary>
		private sealed class NegatedLongBooleanOperation : ValueOperations.LongBooleanOperation
		{
			public static ValueOperations.NegatedLongBooleanOperation Shared24 = new ValueOperations.NegatedLongBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][7]. A float compares as true whenever it is not exactly 0f, so 0.5f against
		/// true gives 0. NaN is not equal to 0f, so it also counts as true.
		/// </summary>
		private class SingleBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.SingleBooleanOperation Shared = new ValueOperations.SingleBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((float)left.GetValue() == 0f) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			/// <summary>
			/// Converts to true only for exactly 1f, so 0.5f becomes false.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((float)value.GetValue() == 1f);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][4]: boolean on the left, float on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedSingleBooleanOperation : ValueOperations.SingleBooleanOperation
		{
			public static ValueOperations.NegatedSingleBooleanOperation Shared28 = new ValueOperations.NegatedSingleBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][7]. Here 0.0 counts as false, and so does -0.0, because it compares equal to
		/// 0.0.
		/// </summary>
		private class DoubleBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.DoubleBooleanOperation Shared = new ValueOperations.DoubleBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((double)left.GetValue() == 0.0) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			/// <summary>
			/// Converts to true only for exactly 1.0.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((double)value.GetValue() == 1.0);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][5]: boolean on the left, double on the right, handled by swapping and negating;
		/// the boolean is not converted.
		/// </summary>
		private sealed class NegatedDoubleBooleanOperation : ValueOperations.DoubleBooleanOperation
		{
			public static ValueOperations.NegatedDoubleBooleanOperation Shared27 = new ValueOperations.NegatedDoubleBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [6][7]: the string on the left is read as a boolean and compared with the boolean
		/// on the right.
		/// </summary>
		private class StringBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.StringBooleanOperation Shared = new ValueOperations.StringBooleanOperation();
			/// <summary>
			/// Accepts "true", "t" or "1" as true and "false", "f" or "0" as false, matched through
			/// TextUtil.EqualsIgnoreCase. Any other text, such as "yes", reaches
			/// base.SubtractValues, the throwing version from UncastableOperation; that call is
			/// made only for its exception. other is used only for the type name in that message.
			/// </summary>
			private bool ParseBoolean(ColumnDescriptor value, ColumnDescriptor other)
			{
				string text = (string)value.GetValue();
				bool isTrue = TextUtil.EqualsIgnoreCase(text, "true") || TextUtil.EqualsIgnoreCase(text, "t") || TextUtil.EqualsIgnoreCase(text, "1");
				bool result;
				bool recognized = isTrue;
				if (!recognized)
				{
					recognized = (TextUtil.EqualsIgnoreCase(text, "false") || TextUtil.EqualsIgnoreCase(text, "f") || TextUtil.EqualsIgnoreCase(text, "0"));
					if (!recognized)
					{
						// Throws "Cannot cast data type of string to ... for value 'yes'"; nothing
						// after this line runs for unrecognised text.
						base.SubtractValues(value, other);
					}
				}
				// Reaching this line means the text was recognised, so isTrue is the parsed
				// result, false for "false", "f" or "0".
				result = isTrue;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				bool parsed = this.ParseBoolean(left, right);
				// Passes the parsed boolean to the string descriptor's CacheConverted hook before
				// comparing.
				left.CacheConverted(parsed);
				int leftValue = parsed ? 1 : 0;
				// For example, "T" against false gives 1 - 0 = 1.
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Passes the value as both operands, so a failure message names the string type
				 // twice. ConvertTo("yes", 3) throws, while ConvertTo("0", 3) yields false.
				 ValueWrapper result = new ValueWrapper(this.ParseBoolean(value, value));
				return result;
			}
		}
		/// <summary>
		/// Cell [7][6]: boolean on the left, string on the right. Comparison swaps and negates, and
		/// the base call still caches the parsed boolean on the string operand. Add and Subtract
		/// are inherited and throw, naming the boolean type first.
		/// </summary>
		private sealed class NegatedStringBooleanOperation : ValueOperations.StringBooleanOperation
		{
			public static ValueOperations.NegatedStringBooleanOperation Shared31 = new ValueOperations.NegatedStringBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			/// <summary>
			/// A boolean is not turned into a string; the descriptor is returned unchanged.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [1][6]: short on the left, string on the right. The string is parsed as a short for
		/// every operation, so "12" works, but "12.5" or "40000" throw through ParseShort.
		/// </summary>
		private class ShortOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortOperation Shared = new ValueOperations.ShortOperation();
			/// <summary>
			/// Both operands promote to int, so the result cannot overflow. It serves as the
			/// subtraction result and as the comparison result; for example, (short)5 against "8"
			/// gives -3.
			/// </summary>
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (short)left.GetValue() - this.ParseShort(right);
				return result;
			}
			/// <summary>
			/// Parses the value's ToString with short.Parse under the current culture and reports
			/// the result to CacheConverted.
			/// </summary>
			protected short ParseShort(ColumnDescriptor value)
			{
				try
				{
					short parsed = short.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					// Any failure, overflow included, is rethrown as "Error parsing 'x' as short:
					// " followed by the original message. The original exception is not attached
					// as the inner exception.
					object[] parts = new object[4];
					parts[0] = "Error parsing '";
					parts[1] = value.GetValue();
					parts[2] = "' as short: ";
					parts[3] = ex.Message;
					throw new System.Exception(string.Concat(parts));
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// Returns an int, because short plus short promotes to int in C#.
				object result = (short)left.GetValue() + this.ParseShort(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				// A short is not converted to a string; the short descriptor comes back unchanged.
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.Difference(left, right);
				return result;
			}
		}
		/// <summary>
		/// Cell [2][6]: int on the left, string on the right, parsed with int.Parse. Comparison
		/// returns -1, 0 or 1 from explicit tests, while Difference is used only for subtraction.
		/// </summary>
		private class IntOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.IntOperation Shared = new ValueOperations.IntOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (int)left.GetValue() - this.ParseInt(right);
				return result;
			}
			/// <summary>
			/// Same pattern as ParseShort, using int.Parse and the word "integer" in the message.
			/// </summary>
			protected int ParseInt(ColumnDescriptor value)
			{
				try
				{
					int parsed = int.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					object[] parts = new object[4];
					parts[0] = "Error parsing '";
					parts[1] = value.GetValue();
					parts[2] = "' as integer: ";
					parts[3] = ex.Message;
					throw new System.Exception(string.Concat(parts));
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// Adds the int and the parsed int; for example, 5 + "7" gives 12, computed as an
				// int.
				object result = (int)left.GetValue() + this.ParseInt(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = (int)left.GetValue();
				int rightValue = this.ParseInt(right);
				 // For example, 5 against "12" parses 12 and gives -1.
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][1]: string on the left, short on the right. Each operation swaps the operands
		/// for ShortOperation, where the string is the operand that gets parsed.
		/// </summary>
		private sealed class NegatedShortOperation : ValueOperations.ShortOperation
		{
			public static ValueOperations.NegatedShortOperation Shared34 = new ValueOperations.NegatedShortOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// Negates the base comparison of the swapped pair, which in ShortOperation is the
				// exact difference: "10" minus (short)3 gives -(3 - 10) = 7.
				object result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // ConvertTo with data type 10 lands here. The text is parsed, so "42" becomes
				 // (short)42, and text that short.Parse rejects throws.
				 ValueWrapper result = new ValueWrapper(this.ParseShort(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][2]: string on the left, int on the right, delegating to IntOperation with the
		/// operands swapped.
		/// </summary>
		private sealed class NegatedIntOperation : ValueOperations.IntOperation
		{
			public static ValueOperations.NegatedIntOperation Shared40 = new ValueOperations.NegatedIntOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // ConvertTo with data type 11 lands here. The string is parsed with int.Parse, so
				 // "-7" becomes -7.
				 ValueWrapper result = new ValueWrapper(this.ParseInt(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [3][6]: long on the left, string on the right, parsed with long.Parse. Comparison
		/// uses explicit tests and gives -1, 0 or 1.
		/// </summary>
		private class LongOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.LongOperation Shared = new ValueOperations.LongOperation();
			private long Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				long result = (long)left.GetValue() - this.ParseLong(right);
				return result;
			}
			/// <summary>
			/// Same pattern as ParseShort, using long.Parse and the word "long" in the message.
			/// </summary>
			protected long ParseLong(ColumnDescriptor value)
			{
				try
				{
					long parsed = long.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					object[] parts = new object[4];
					parts[0] = "Error parsing '";
					parts[1] = value.GetValue();
					parts[2] = "' as long: ";
					parts[3] = ex.Message;
					throw new System.Exception(string.Concat(parts));
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// Adds the long and the parsed long; for example, 5L + "7" gives 12L.
				object result = (long)left.GetValue() + this.ParseLong(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				long leftValue = (long)left.GetValue();
				long rightValue = this.ParseLong(right);
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][3]: string on the left, long on the right, delegating to LongOperation with the
		/// operands swapped.
		/// </summary>
		private sealed class NegatedLongOperation : ValueOperations.LongOperation
		{
			public static ValueOperations.NegatedLongOperation Shared36 = new ValueOperations.NegatedLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// Negates the swapped long difference, so "10" minus 3L gives -(3 - 10) = 7L.
				object result = -(long)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a string to long for data type 12; text that long.Parse rejects
				 // throws.
				 ValueWrapper result = new ValueWrapper(this.ParseLong(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [4][6]: float on the left, string on the right, parsed with float.Parse. The text
		/// is read with the current culture's decimal separator.
		/// </summary>
		private class SingleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.SingleOperation Shared = new ValueOperations.SingleOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (float)left.GetValue() - this.ParseSingle(right);
				return result;
			}
			/// <summary>
			/// Same pattern as ParseShort, using float.Parse and the word "float" in the message.
			/// </summary>
			protected float ParseSingle(ColumnDescriptor value)
			{
				try
				{
					float parsed = float.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					object[] parts = new object[4];
					parts[0] = "Error parsing '";
					parts[1] = value.GetValue();
					parts[2] = "' as float: ";
					parts[3] = ex.Message;
					throw new System.Exception(string.Concat(parts));
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (float)left.GetValue() + this.ParseSingle(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (float)left.GetValue();
				float rightValue = this.ParseSingle(right);
				 // NaN on either side fails both tests, so the result is -1.
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][4]: string on the left, float on the right. Subtraction negates the swapped
		/// float difference, so "4" minus 1.5f gives 2.5f.
		/// </summary>
		private sealed class NegatedSingleOperation : ValueOperations.SingleOperation
		{
			public static ValueOperations.NegatedSingleOperation Shared32 = new ValueOperations.NegatedSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(float)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a string to float for data type 15 by parsing the text.
				 ValueWrapper result = new ValueWrapper(this.ParseSingle(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [5][6]: double on the left, string on the right, parsed with double.Parse. It has
		/// the same shape as the float version, with double arithmetic.
		/// </summary>
		private class DoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.DoubleOperation Shared = new ValueOperations.DoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (double)left.GetValue() - this.ParseDouble(right);
				return result;
			}
			/// <summary>
			/// Same pattern as ParseShort, using double.Parse and the word "double" in the message.
			/// </summary>
			protected double ParseDouble(ColumnDescriptor value)
			{
				try
				{
					double parsed = double.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					object[] parts = new object[4];
					parts[0] = "Error parsing '";
					parts[1] = value.GetValue();
					parts[2] = "' as double: ";
					parts[3] = ex.Message;
					throw new System.Exception(string.Concat(parts));
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (double)left.GetValue() + this.ParseDouble(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (double)left.GetValue();
				double rightValue = this.ParseDouble(right);
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][5]: string on the left, double on the right, delegating to DoubleOperation with
		/// the operands swapped and negating subtraction and comparison.
		/// </summary>
		private sealed class NegatedDoubleOperation : ValueOperations.DoubleOperation
		{
			public static ValueOperations.NegatedDoubleOperation Shared42 = new ValueOperations.NegatedDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a string to double for data type 8 by parsing the text with
				 // double.Parse.
				 ValueWrapper result = new ValueWrapper(this.ParseDouble(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [3][4]: long on the left, float on the right, evaluated in float. Longs beyond 2^24
		/// lose precision, so 16777217L compares equal to 16777216f.
		/// </summary>
		private class LongSingleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.LongSingleOperation Shared = new ValueOperations.LongSingleOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (long)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (long)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (long)left.GetValue();
				float rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a long to float with the same rounding as the comparison.
				 ValueWrapper result = new ValueWrapper((float)(long)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [3][5]: long on the left, double on the right, evaluated in double. Longs beyond
		/// 2^53 can round, so 9007199254740993L compares equal to 9007199254740992.0.
		/// </summary>
		private class LongDoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.LongDoubleOperation Shared = new ValueOperations.LongDoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (long)left.GetValue() - (double)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (long)left.GetValue() + (double)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (long)left.GetValue();
				double rightValue = (double)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((double)(long)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [1][1]. Both shorts promote to int, so the plain difference is a usable comparison
		/// result and the sum is an int: 30000 + 30000 gives 60000 instead of wrapping to a
		/// negative short.
		/// </summary>
		private sealed class ShortSameOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortSameOperation Shared = new ValueOperations.ShortSameOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (short)left.GetValue() - (short)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (short)left.GetValue() + (short)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [2][2]. Comparison uses explicit tests, so int.MinValue against 1 gives -1 where
		/// the subtraction would overflow.
		/// </summary>
		private sealed class IntSameOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.IntSameOperation Shared = new ValueOperations.IntSameOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (int)left.GetValue() - (int)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// The sum is computed as an int and is not widened to long.
				object result = (int)left.GetValue() + (int)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = (int)left.GetValue();
				int rightValue = (int)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [1][2]: the short on the left is widened to int for every operation.
		/// </summary>
		private class ShortIntOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortIntOperation Shared = new ValueOperations.ShortIntOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (short)left.GetValue() - (int)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (short)left.GetValue() + (int)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = (short)left.GetValue();
				int rightValue = (int)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Widens a short to int; for example, (short)-3 becomes -3.
				 ValueWrapper result = new ValueWrapper((int)(short)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [1][3]: the short on the left is widened to long for every operation, and the
		/// results are longs.
		/// </summary>
		private class ShortLongOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ShortLongOperation Shared = new ValueOperations.ShortLongOperation();
			private long Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				long result = (short)left.GetValue() - (long)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (short)left.GetValue() + (long)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				long leftValue = (short)left.GetValue();
				long rightValue = (long)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((long)(short)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [2][1]: int on the left, short on the right. Each member swaps the operands for
		/// ShortIntOperation and negates subtraction and comparison: 10 minus (short)3 gives -(3 -
		/// 10) = 7.
		/// </summary>
		private sealed class NegatedShortIntOperation : ValueOperations.ShortIntOperation
		{
			public static ValueOperations.NegatedShortIntOperation Shared38 = new ValueOperations.NegatedShortIntOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(int)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			/// <summary>
			/// This cell does not convert an int to a short; the int comes back unchanged.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [2][3]: the int is widened to long. 5 against 7L gives -1, and 5 + 7L gives 12L.
		/// </summary>
		private class IntLongOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.IntLongOperation Shared = new ValueOperations.IntLongOperation();
			private long Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				long result = (int)left.GetValue() - (long)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (int)left.GetValue() + (long)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				long leftValue = (int)left.GetValue();
				long rightValue = (long)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((long)(int)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [3][1]: long on the left, short on the right, handled by ShortLongOperation with
		/// the operands swapped. A long is not narrowed on cast.
		/// </summary>
		private sealed class NegatedShortLongOperation : ValueOperations.ShortLongOperation
		{
			public static ValueOperations.NegatedShortLongOperation Shared46 = new ValueOperations.NegatedShortLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(long)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [3][2]: long on the left, int on the right, handled by IntLongOperation with the
		/// operands swapped. A long is not narrowed on cast.
		/// </summary>
		private sealed class NegatedIntLongOperation : ValueOperations.IntLongOperation
		{
			public static ValueOperations.NegatedIntLongOperation Shared37 = new ValueOperations.NegatedIntLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(long)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [3][3]. Comparison uses explicit tests, since the long difference does not fit the
		/// int result.
		/// </summary>
		private sealed class LongSameOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.LongSameOperation Shared = new ValueOperations.LongSameOperation();
			private long Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				long result = (long)left.GetValue() - (long)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (long)left.GetValue() + (long)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				long leftValue = (long)left.GetValue();
				long rightValue = (long)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][1]: float on the left, short on the right, handled by ShortSingleOperation with
		/// the operands swapped. A float is not converted to short.
		/// </summary>
		private sealed class NegatedShortSingleOperation : ValueOperations.ShortSingleOperation
		{
			public static ValueOperations.NegatedShortSingleOperation Shared44 = new ValueOperations.NegatedShortSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(float)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][2]: float on the left, int on the right, handled by IntSingleOperation with the
		/// operands swapped, so the int is still rounded to float.
		/// </summary>
		private sealed class NegatedIntSingleOperation : ValueOperations.IntSingleOperation
		{
			public static ValueOperations.NegatedIntSingleOperation Shared45 = new ValueOperations.NegatedIntSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(float)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][1]: double on the left, short on the right, handled by ShortDoubleOperation
		/// with the operands swapped.
		/// </summary>
		private sealed class NegatedShortDoubleOperation : ValueOperations.ShortDoubleOperation
		{
			public static ValueOperations.NegatedShortDoubleOperation Shared43 = new ValueOperations.NegatedShortDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][2]: double on the left, int on the right, handled by IntDoubleOperation with
		/// the operands swapped.
		/// </summary>
		private sealed class NegatedIntDoubleOperation : ValueOperations.IntDoubleOperation
		{
			public static ValueOperations.NegatedIntDoubleOperation Shared41 = new ValueOperations.NegatedIntDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][3]: float on the left, long on the right, handled by LongSingleOperation with
		/// the operands swapped and the same float rounding.
		/// </summary>
		private sealed class NegatedLongSingleOperation : ValueOperations.LongSingleOperation
		{
			public static ValueOperations.NegatedLongSingleOperation Shared47 = new ValueOperations.NegatedLongSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(float)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][3]: double on the left, long on the right, handled by LongDoubleOperation with
		/// the operands swapped.
		/// </summary>
		private sealed class NegatedLongDoubleOperation : ValueOperations.LongDoubleOperation
		{
			public static ValueOperations.NegatedLongDoubleOperation Shared39 = new ValueOperations.NegatedLongDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][4]. Two NaN values compare as -1, not 0, because NaN is not equal to itself, so
		/// Equals on them is false.
		/// </summary>
		private sealed class SingleSameOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.SingleSameOperation Shared = new ValueOperations.SingleSameOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (float)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (float)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (float)left.GetValue();
				float rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][4]: the left operand is the double and the right operand is the float, which
		/// widens exactly to double.
		/// </summary>
		private class SingleDoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.SingleDoubleOperation Shared = new ValueOperations.SingleDoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (double)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (double)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (double)left.GetValue();
				double rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][5]: float on the left, double on the right, handled by SingleDoubleOperation
		/// with the operands swapped.
		/// </summary>
		private sealed class NegatedSingleDoubleOperation : ValueOperations.SingleDoubleOperation
		{
			/// <summary>
			/// Redeclared with new, hiding the base field, so the table's reference to
			/// NegatedSingleDoubleOperation.Shared reaches this class and not the base instance.
			/// </summary>
			public static new ValueOperations.NegatedSingleDoubleOperation Shared = new ValueOperations.NegatedSingleDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Widens the float to double exactly; 0.1f becomes 0.100000001490116..., not 0.1.
				 ValueWrapper result = new ValueWrapper((double)(float)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [5][5]. Comparison uses explicit tests, so NaN against anything gives -1.
		/// </summary>
		private sealed class DoubleSameOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.DoubleSameOperation Shared = new ValueOperations.DoubleSameOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (double)left.GetValue() - (double)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (double)left.GetValue() + (double)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (double)left.GetValue();
				double rightValue = (double)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [9][9] and base of the decimal cells: decimal arithmetic and decimal.CompareTo. A
		/// sum or difference beyond the decimal range throws OverflowException, because decimal
		/// arithmetic is checked in any context.
		/// </summary>
		private class DecimalOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.DecimalOperation Shared = new ValueOperations.DecimalOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (decimal)left.GetValue() + (decimal)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (decimal)left.GetValue() - (decimal)right.GetValue();
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				decimal leftValue = (decimal)left.GetValue();
				decimal rightValue = (decimal)right.GetValue();
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [9][3]: decimal on the left, long on the right, converted exactly with new
		/// decimal(long).
		/// </summary>
		private class DecimalLongOperation : ValueOperations.DecimalOperation
		{
			/// <summary>
			/// Redeclared with new, so the table's DecimalLongOperation.Shared is this class and
			/// not a plain DecimalOperation.
			/// </summary>
			public static new ValueOperations.DecimalLongOperation Shared = new ValueOperations.DecimalLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((long)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((long)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((long)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [3][9]: long on the left, decimal on the right, handled by DecimalLongOperation
		/// with the operands swapped.
		/// </summary>
		private sealed class NegatedDecimalLongOperation : ValueOperations.DecimalLongOperation
		{
			public static ValueOperations.NegatedDecimalLongOperation Shared10 = new ValueOperations.NegatedDecimalLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Builds a decimal from the long, so 5L becomes 5m. This is the path for
				 // ConvertTo with data type 7 or 21.
				 decimal converted = new decimal((long)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][1]: decimal on the left, short on the right. The short is passed through int to
		/// the decimal(int) constructor.
		/// </summary>
		private class DecimalShortOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.DecimalShortOperation Shared14 = new ValueOperations.DecimalShortOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((int)(short)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((int)(short)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((int)(short)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][2]: decimal on the left, int on the right, converted exactly.
		/// </summary>
		private class DecimalIntOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.DecimalIntOperation Shared4 = new ValueOperations.DecimalIntOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((int)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((int)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((int)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [1][9]: short on the left, decimal on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedDecimalShortOperation : ValueOperations.DecimalShortOperation
		{
			public static ValueOperations.NegatedDecimalShortOperation Shared15 = new ValueOperations.NegatedDecimalShortOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a short to decimal exactly; for example, (short)-4 becomes -4m.
				 decimal converted = new decimal((int)(short)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [2][9]: int on the left, decimal on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedDecimalIntOperation : ValueOperations.DecimalIntOperation
		{
			public static ValueOperations.NegatedDecimalIntOperation Shared5 = new ValueOperations.NegatedDecimalIntOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 decimal converted = new decimal((int)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][4]: decimal on the left, float on the right. The float goes through
		/// decimal(float), which keeps at most seven significant digits and throws
		/// OverflowException for NaN, infinities or values beyond the decimal range.
		/// </summary>
		private class DecimalSingleOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.DecimalSingleOperation Shared9 = new ValueOperations.DecimalSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((float)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((float)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((float)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [4][9]: float on the left, decimal on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedDecimalSingleOperation : ValueOperations.DecimalSingleOperation
		{
			public static ValueOperations.NegatedDecimalSingleOperation Shared12 = new ValueOperations.NegatedDecimalSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a float with the same seven-digit rounding, so 1.1f becomes 1.1m and
				 // not the float's exact binary value.
				 decimal converted = new decimal((float)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][5]: decimal on the left, double on the right. decimal(double) keeps at most
		/// fifteen significant digits and throws for NaN or infinity.
		/// </summary>
		private class DecimalDoubleOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.DecimalDoubleOperation Shared6 = new ValueOperations.DecimalDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((double)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((double)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((double)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [5][9]: double on the left, decimal on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedDecimalDoubleOperation : ValueOperations.DecimalDoubleOperation
		{
			public static ValueOperations.NegatedDecimalDoubleOperation Shared7 = new ValueOperations.NegatedDecimalDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 decimal converted = new decimal((double)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][6]: decimal on the left, string on the right, parsed with decimal.Parse.
		/// </summary>
		private class DecimalStringOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.DecimalStringOperation Shared3 = new ValueOperations.DecimalStringOperation();
			/// <summary>
			/// Parses the ToString of the value with decimal.Parse under the current culture and
			/// reports the result to CacheConverted.
			/// </summary>
			protected decimal ParseDecimal(ColumnDescriptor value)
			{
				try
				{
					decimal parsed = decimal.Parse(value.GetValue().ToString());
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					// The rethrown message holds "Parsing error " plus the original message,
					// without the value text or the inner exception.
					throw new System.Exception("Parsing error " + ex.Message);
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + this.ParseDecimal(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - this.ParseDecimal(right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = this.ParseDecimal(right);
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [6][9]: string on the left, decimal on the right, delegating to
		/// DecimalStringOperation with the operands swapped.
		/// </summary>
		private sealed class NegatedDecimalStringOperation : ValueOperations.DecimalStringOperation
		{
			public static ValueOperations.NegatedDecimalStringOperation Shared13 = new ValueOperations.NegatedDecimalStringOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a string to decimal for data types 7 and 21. Parse failures surface as
				 // "Parsing error ...".
				 decimal converted = this.ParseDecimal(value);
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [9][7]: decimal on the left, boolean on the right. The boolean becomes 1 or 0, so
		/// 2.5m against true gives 1 and 0m against false gives 0.
		/// </summary>
		private class DecimalBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.DecimalBooleanOperation Shared = new ValueOperations.DecimalBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				decimal leftValue = (decimal)left.GetValue();
				decimal rightValue = (bool)right.GetValue() ? new decimal(1) : new decimal(0);
				 int result = leftValue.CompareTo(rightValue);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				// Only a value equal to 1, including 1.00m, converts to true.
				bool isOne = decimal.Compare((decimal)value.GetValue(), new decimal(1)) == 0;
				 ValueWrapper result = new ValueWrapper(isOne);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][9]: boolean on the left, decimal on the right, handled by swapping and
		/// negating; the boolean is not converted.
		/// </summary>
		private sealed class NegatedDecimalBooleanOperation : ValueOperations.DecimalBooleanOperation
		{
			public static ValueOperations.NegatedDecimalBooleanOperation Shared2 = new ValueOperations.NegatedDecimalBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [0][0]. Bytes promote to int, so the plain difference serves as the comparison and
		/// the sum does not wrap: 200 + 100 gives 300.
		/// </summary>
		private sealed class ByteOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteOperation Shared = new ValueOperations.ByteOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (byte)left.GetValue() - (byte)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (byte)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [0][1]: byte on the left, short on the right, both promoted to int.
		/// </summary>
		private class ByteShortOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteShortOperation Shared = new ValueOperations.ByteShortOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (byte)left.GetValue() - (short)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (short)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Widens a byte to short; 255 stays 255.
				 ValueWrapper result = new ValueWrapper((short)(byte)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [0][2]: byte on the left, int on the right. Comparison uses explicit tests, because
		/// the int side can be far away.
		/// </summary>
		private class ByteIntOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteIntOperation Shared = new ValueOperations.ByteIntOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (byte)left.GetValue() - (int)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (int)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = (byte)left.GetValue();
				int rightValue = (int)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((int)(byte)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [0][3]: the byte is widened to long for every operation.
		/// </summary>
		private class ByteLongOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteLongOperation Shared = new ValueOperations.ByteLongOperation();
			private long Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				long result = (byte)left.GetValue() - (long)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (long)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				long leftValue = (byte)left.GetValue();
				long rightValue = (long)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((long)(byte)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [0][4]: the byte is widened to float, which is exact for 0 to 255.
		/// </summary>
		private class ByteSingleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteSingleOperation Shared = new ValueOperations.ByteSingleOperation();
			private float Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				float result = (byte)left.GetValue() - (float)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (float)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				float leftValue = (byte)left.GetValue();
				float rightValue = (float)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((float)(byte)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [0][5]: the byte is widened to double for every operation.
		/// </summary>
		private class ByteDoubleOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.ByteDoubleOperation Shared = new ValueOperations.ByteDoubleOperation();
			private double Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				double result = (byte)left.GetValue() - (double)right.GetValue();
				return result;
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + (double)right.GetValue();
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				double leftValue = (byte)left.GetValue();
				double rightValue = (double)right.GetValue();
				 int result = (leftValue == rightValue) ? 0 : ((leftValue > rightValue) ? 1 : -1);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 ValueWrapper result = new ValueWrapper((double)(byte)value.GetValue());
				return result;
			}
		}
		/// <summary>
		/// Cell [1][0]: short on the left, byte on the right. Subtraction negates the swapped
		/// difference, so (short)10 minus (byte)3 gives -(3 - 10) = 7.
		/// </summary>
		private sealed class NegatedByteShortOperation : ValueOperations.ByteShortOperation
		{
			public static ValueOperations.NegatedByteShortOperation Shared8 = new ValueOperations.NegatedByteShortOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(int)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [2][0]: int on the left, byte on the right, handled by ByteIntOperation with the
		/// operands swapped.
		/// </summary>
		private sealed class NegatedByteIntOperation : ValueOperations.ByteIntOperation
		{
			public static ValueOperations.NegatedByteIntOperation Shared11 = new ValueOperations.NegatedByteIntOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(int)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [3][0]: long on the left, byte on the right, handled by ByteLongOperation with the
		/// operands swapped.
		/// </summary>
		private sealed class NegatedByteLongOperation : ValueOperations.ByteLongOperation
		{
			public static ValueOperations.NegatedByteLongOperation Shared16 = new ValueOperations.NegatedByteLongOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(long)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [4][0]: float on the left, byte on the right, handled by ByteSingleOperation with
		/// the operands swapped.
		/// </summary>
		private sealed class NegatedByteSingleOperation : ValueOperations.ByteSingleOperation
		{
			public static ValueOperations.NegatedByteSingleOperation Shared19 = new ValueOperations.NegatedByteSingleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(float)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [5][0]: double on the left, byte on the right, handled by ByteDoubleOperation with
		/// the operands swapped.
		/// </summary>
		private sealed class NegatedByteDoubleOperation : ValueOperations.ByteDoubleOperation
		{
			public static ValueOperations.NegatedByteDoubleOperation Shared20 = new ValueOperations.NegatedByteDoubleOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(double)base.SubtractValues(right, left);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [9][0]: decimal on the left, byte on the right. The byte reaches decimal(int)
		/// through an int cast.
		/// </summary>
		private class ByteDecimalOperation : ValueOperations.DecimalOperation
		{
			public static ValueOperations.ByteDecimalOperation Shared17 = new ValueOperations.ByteDecimalOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() + new decimal((int)(byte)right.GetValue());
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal result = (decimal)left.GetValue() - new decimal((int)(byte)right.GetValue());
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				 decimal leftValue = (decimal)left.GetValue();
				 decimal rightValue = new decimal((int)(byte)right.GetValue());
				int result = leftValue.CompareTo(rightValue);
				return result;
			}
		}
		/// <summary>
		/// Cell [0][9]: byte on the left, decimal on the right, handled by swapping and negating.
		/// </summary>
		private sealed class NegatedByteDecimalOperation : ValueOperations.ByteDecimalOperation
		{
			public static ValueOperations.NegatedByteDecimalOperation Shared21 = new ValueOperations.NegatedByteDecimalOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(decimal)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a byte to decimal exactly; 255 becomes 255m.
				 decimal converted = new decimal((int)(byte)value.GetValue());
				 ValueWrapper result = new ValueWrapper(converted);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [0][6]: the byte is on the left and the string on the right is parsed as a byte.
		/// </summary>
		private class StringByteOperation : ValueOperations.TypeOperation
		{
			public static ValueOperations.StringByteOperation Shared = new ValueOperations.StringByteOperation();
			private int Difference(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = (byte)left.GetValue() - this.ParseByte(right);
				return result;
			}
			/// <summary>
			/// NumberStyles.Integer admits leading and trailing white space and a leading sign, so
			/// " 7 " parses as 7. Values outside 0 to 255, such as "-1" or "300", throw
			/// OverflowException, which is rethrown as "Parsing error " plus the message.
			/// </summary>
			protected byte ParseByte(ColumnDescriptor value)
			{
				try
				{
					byte parsed = byte.Parse(value.GetValue().ToString(), System.Globalization.NumberStyles.Integer);
					value.CacheConverted(parsed);
					return parsed;
				}
				catch (System.Exception ex)
				{
					throw new System.Exception("Parsing error " + ex.Message);
				}
			}
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = (byte)left.GetValue() + this.ParseByte(right);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.Difference(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = this.Difference(left, right);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [6][0]: string on the left, byte on the right, handled by StringByteOperation with
		/// the operands swapped.
		/// </summary>
		private sealed class NegatedStringByteOperation : ValueOperations.StringByteOperation
		{
			public static ValueOperations.NegatedStringByteOperation Shared22 = new ValueOperations.NegatedStringByteOperation();
			public override object AddValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = base.AddValues(right, left);
				return result;
			}
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = -(int)base.SubtractValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Converts a string to byte for data type 2; " 7 " becomes 7.
				 ValueWrapper result = new ValueWrapper(this.ParseByte(value));
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
		}
		/// <summary>
		/// Cell [0][7]: byte on the left, boolean on the right. When comparing, any nonzero byte
		/// counts as 1.
		/// </summary>
		private class ByteBooleanOperation : ValueOperations.UncastableOperation
		{
			public static ValueOperations.ByteBooleanOperation Shared = new ValueOperations.ByteBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int leftValue = ((byte)left.GetValue() == 0) ? 0 : 1;
				int rightValue = (bool)right.GetValue() ? 1 : 0;
				 int result = leftValue - rightValue;
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				 // Any nonzero byte becomes true, so 2 converts to true, whereas the other
				 // numeric-to-boolean cells require exactly 1.
				 ValueWrapper result = new ValueWrapper((byte)value.GetValue() != 0);
				return result;
			}
		}
		/// <summary>
		/// Cell [7][0]: boolean on the left, byte on the right, handled by swapping and negating;
		/// the boolean is not converted.
		/// </summary>
		private sealed class NegatedByteBooleanOperation : ValueOperations.ByteBooleanOperation
		{
			public static ValueOperations.NegatedByteBooleanOperation Shared35 = new ValueOperations.NegatedByteBooleanOperation();
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				int result = -base.CompareValues(right, left);
				return result;
			}
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				ColumnDescriptor result = value;
				return result;
			}
		}
		/// <summary>
		/// Cell [10][10]. Byte arrays are ordered first by length, then by the first differing
		/// byte.
		/// </summary>
		private sealed class ByteArrayOperation : ValueOperations.ObjectOperation
		{
			public static ValueOperations.ByteArrayOperation Shared18 = new ValueOperations.ByteArrayOperation();
			public override object SubtractValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				object result = this.CompareValues(left, right);
				return result;
			}
			public override int CompareValues(ColumnDescriptor left, ColumnDescriptor right)
			{
				// For example, {1,2,3} against {1,2} gives 3 - 2 = 1. {1,5} against {1,9} stops at
				// index 1 with 5 - 9 = -4. Equal arrays give 0.
				byte[] leftBytes = (byte[])left.GetValue();
				byte[] rightBytes = (byte[])right.GetValue();
				int leftLength = leftBytes.Length;
				int rightLength = rightBytes.Length;
				 int result;
				bool differentLength = leftLength != rightLength;
				if (differentLength)
				{
					result = leftLength - rightLength;
				}
				else
				{
					result = 0;
					int index = 0;
					while (result == 0 && index < leftLength)
					{
						result = leftBytes[index] - rightBytes[index];
						index++;
					}
				}
				return result;
			}
			/// <summary>
			/// Produces an int, not a byte array. Starting from 1, each byte sets hash = 31 * hash
			/// + byte, so {1,2} gives 31 * 1 + 1 = 32 and then 31 * 32 + 2 = 994.
			/// DefaultValueFor(1) is a byte array, so ConvertTo(bytes, 1) lands here.
			/// </summary>
			public override ColumnDescriptor CastValue(ColumnDescriptor value, int dataType)
			{
				byte[] bytes = (byte[])value.GetValue();
				int hash = 1;
				foreach (byte item in bytes)
				{
					hash = 31 * hash + item;
				}
				 ValueWrapper result = new ValueWrapper(hash);
				return result;
			}
		}
		/// <summary>
		/// The 12 by 12 table, indexed [left or source code][right or target code]. It is filled
		/// once by the static constructor and read by Compare, Add, Subtract and ConvertValue.
		/// </summary>
		private static ValueOperations.TypeOperation[][] operations;
		/// <summary>
		/// Kept in step with storedValue by Assign. The constructor calls Assign, so a code exists
		/// from construction on.
		/// </summary>
		private ValueOperations.ValueTypeCode typeCode = null;
		private object storedValue = null;
		/// <summary>
		/// Supplied by subclasses and read only by the date cells, which use it to pick the parse
		/// mode for the string on the other side.
		/// </summary>
		public abstract int GetScale();
		/// <summary>
		/// Converts a FlexibleDateTime to DateTime before storing, so such input carries the Date
		/// code; other values are stored as given.
		/// </summary>
		protected ValueOperations(object initialValue)
		{
			bool notDateTime = !(initialValue is FlexibleDateTime);
			if (!notDateTime)
			{
				FlexibleDateTime dateTime = (FlexibleDateTime)initialValue;
				initialValue = dateTime.ToDateTime();
			}
			this.Assign(initialValue);
		}
		/// <summary>
		/// Maps a descriptor's code to the lowercase name used in error messages. The Null code and
		/// any unmatched code fall back to the value's runtime type name, which needs a non-null
		/// value.
		/// </summary>
		private static string TypeName(ColumnDescriptor value)
		{
			int code = value.GetTypeCode();
			string name;
			bool matches = code == ValueOperations.ValueTypeCode.Byte.GetOrdinal();
			if (matches)
			{
				name = "byte";
			}
			else
			{
				matches = (code == ValueOperations.ValueTypeCode.Short.GetOrdinal());
				if (matches)
				{
					name = "short";
				}
				else
				{
					matches = (code == ValueOperations.ValueTypeCode.Integer.GetOrdinal());
					if (matches)
					{
						name = "integer";
					}
					else
					{
						matches = (code == ValueOperations.ValueTypeCode.Long.GetOrdinal());
						if (matches)
						{
							name = "long";
						}
						else
						{
							matches = (code == ValueOperations.ValueTypeCode.Single.GetOrdinal());
							if (matches)
							{
								name = "float";
							}
							else
							{
								matches = (code == ValueOperations.ValueTypeCode.Double.GetOrdinal());
								if (matches)
								{
									name = "double";
								}
								else
								{
									matches = (code == ValueOperations.ValueTypeCode.String.GetOrdinal());
									if (matches)
									{
										name = "string";
									}
									else
									{
										matches = (code == ValueOperations.ValueTypeCode.Boolean.GetOrdinal());
										if (matches)
										{
											name = "boolean";
										}
										else
										{
											matches = (code == ValueOperations.ValueTypeCode.Date.GetOrdinal());
											if (matches)
											{
												name = "date";
											}
											else
											{
												matches = (code == ValueOperations.ValueTypeCode.Decimal.GetOrdinal());
												if (matches)
												{
													name = "decimal";
												}
												else
												{
													matches = (code == ValueOperations.ValueTypeCode.Binary.GetOrdinal());
													if (matches)
													{
														name = "binary";
													}
													else
													{
														name = value.GetValue().GetType().ToString();
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return name;
		}
		/// <summary>
		/// storedValue is assigned only here, so the code and the value always change together.
		/// </summary>
		private void Assign(object newValue)
		{
			this.typeCode = ValueOperations.TypeCodeOf(newValue);
			this.storedValue = newValue;
		}
		public int GetTypeCode()
		{
			int result = this.typeCode.GetOrdinal();
			return result;
		}
		/// <summary>
		/// Every table cell reads its operands through this virtual method. The cells' unboxing
		/// casts require it to return a value of exactly the type its code names.
		/// </summary>
		public virtual object GetValue()
		{
			object result = this.storedValue;
			return result;
		}
		/// <summary>
		/// Recomputes the code through Assign. Unlike the constructor, it stores a FlexibleDateTime
		/// unchanged, and TypeCodeOf gives that the Null code.
		/// </summary>
		public virtual void SetValue(object newValue)
		{
			this.Assign(newValue);
		}
		/// <summary>
		/// Hook that the parse helpers call with the value parsed from a string operand; it does
		/// nothing here and is virtual.
		/// </summary>
		public virtual void CacheConverted(object converted)
		{
		}
		/// <summary>
		/// A null value hashes to -1; any other value uses the stored object's own hash.
		/// </summary>
		public override int GetHashCode()
		{
			 int result = this.IsNull() ? -1 : this.storedValue.GetHashCode();
			return result;
		}
		/// <summary>
		/// An overload taking ColumnDescriptor, not an override of object.Equals. It is true
		/// whenever Compare gives 0, so int 5 equals the string "5" through cell [2][6], and two
		/// null values are equal.
		/// </summary>
		public virtual bool Equals(ColumnDescriptor other)
		{
			 bool result = this.Compare(other) == 0;
			return result;
		}
		public virtual bool IsNull()
		{
			 bool result = this.storedValue == null;
			return result;
		}
		/// <summary>
		/// Nulls are ordered first. A null other gives 0 if this is also null, and int.MaxValue
		/// otherwise. A null this against a non-null other gives -int.MaxValue. Only then is the
		/// table consulted, with this as the left operand.
		/// </summary>
		public virtual int Compare(ColumnDescriptor other)
		{
			try
			{
				// For example, this = (short)3 and other = 7L select table[1][3],
				// ShortLongOperation, which gives -1.
				int result = (other == null || other.IsNull()) ? (this.IsNull() ? 0 : 2147483647) : (this.IsNull() ? -2147483647 : ValueOperations.operations[this.GetTypeCode()][other.GetTypeCode()].CompareValues(this, other));
				return result;
			}
			catch (System.Exception e)
			{
				// Wraps any failure, such as a parse error, naming the other type first: "Cannot
				// compare data type of string to integer [Error parsing 'x' as integer: ...]". The
				// inner exception is kept.
				string thisType = ValueOperations.TypeName(this);
				string otherType = ValueOperations.TypeName(other);
				string[] parts = new string[7];
				parts[0] = "Cannot compare data type of ";
				parts[1] = otherType;
				parts[2] = " to ";
				parts[3] = thisType;
				parts[4] = " [";
				parts[5] = e.Message;
				parts[6] = "]";
				string message = string.Concat(parts);
				throw new System.Exception(message, e);
			}
		}
		/// <summary>
		/// Maps a runtime value to its code by exact boxed type. Unlisted types such as char, uint
		/// or Guid fall through to Null, so a value can have the Null code while IsNull is false.
		/// </summary>
		private static ValueOperations.ValueTypeCode TypeCodeOf(object value)
		{
			ValueOperations.ValueTypeCode code;
			bool matches = value == null;
			if (matches)
			{
				code = ValueOperations.ValueTypeCode.Null;
			}
			else
			{
				matches = (value is long);
				if (matches)
				{
					code = ValueOperations.ValueTypeCode.Long;
				}
				else
				{
					matches = (value is int);
					if (matches)
					{
						code = ValueOperations.ValueTypeCode.Integer;
					}
					else
					{
						matches = (value is double);
						if (matches)
						{
							code = ValueOperations.ValueTypeCode.Double;
						}
						else
						{
							matches = (value is float);
							if (matches)
							{
								code = ValueOperations.ValueTypeCode.Single;
							}
							else
							{
								matches = (value is bool);
								if (matches)
								{
									code = ValueOperations.ValueTypeCode.Boolean;
								}
								else
								{
									matches = (value is string);
									if (matches)
									{
										code = ValueOperations.ValueTypeCode.String;
									}
									else
									{
										matches = (value is System.DateTime);
										if (matches)
										{
											code = ValueOperations.ValueTypeCode.Date;
										}
										else
										{
											matches = (value is short);
											if (matches)
											{
												code = ValueOperations.ValueTypeCode.Short;
											}
											else
											{
												matches = (value is byte);
												if (matches)
												{
													code = ValueOperations.ValueTypeCode.Byte;
												}
												else
												{
													matches = (value is decimal);
													if (matches)
													{
														code = ValueOperations.ValueTypeCode.Decimal;
													}
													else
													{
														matches = (value is byte[]);
														if (matches)
														{
															code = ValueOperations.ValueTypeCode.Binary;
														}
														else
														{
															code = ValueOperations.ValueTypeCode.Null;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return code;
		}
		/// <summary>
		/// Either null value gives a new wrapper of null; otherwise the cell's AddValues result is
		/// wrapped. For example, (byte)200 + (short)100 goes through table[0][1] and yields int
		/// 300. Both descriptors must be non-null references, because IsNull is called on each.
		/// </summary>
		public static ColumnDescriptor Add(ColumnDescriptor left, ColumnDescriptor right)
		{
			 ColumnDescriptor result = (left.IsNull() || right.IsNull()) ? new ValueWrapper(null) : new ValueWrapper(ValueOperations.operations[left.GetTypeCode()][right.GetTypeCode()].AddValues(left, right));
			return result;
		}
		/// <summary>
		/// Uses the same dispatch with SubtractValues. For dates, byte arrays and the
		/// ObjectOperation cells, the wrapped result is a comparison int rather than a difference.
		/// </summary>
		public static ColumnDescriptor Subtract(ColumnDescriptor left, ColumnDescriptor right)
		{
			 ColumnDescriptor result = (left.IsNull() || right.IsNull()) ? new ValueWrapper(null) : new ValueWrapper(ValueOperations.operations[left.GetTypeCode()][right.GetTypeCode()].SubtractValues(left, right));
			return result;
		}
		/// <summary>
		/// A null descriptor, a null value or a zero divisor gives LiteralValue.NullValue. Integral
		/// and floating values divide as double, so int 7 / 2 gives 3.5. A decimal divides as
		/// decimal, so 7m / 2 gives 3.5m. Strings, booleans, dates and byte arrays also give
		/// NullValue.
		/// </summary>
		public static ColumnDescriptor Divide(ColumnDescriptor value, long divisor)
		{
			 ColumnDescriptor result;
			bool matches = value != null && !value.IsNull() && divisor != 0L;
			if (!matches)
			{
				result = LiteralValue.NullValue;
			}
			else
			{
				object raw = value.GetValue();
				matches = (raw is float);
				if (matches)
				{
					 ColumnDescriptor quotient = new ValueWrapper((double)(float)raw / (double)divisor);
					result = quotient;
				}
				else
				{
					matches = (raw is double);
					if (matches)
					{
						 ColumnDescriptor quotient2 = new ValueWrapper((double)raw / divisor);
						result = quotient2;
					}
					else
					{
						matches = (raw is short);
						if (matches)
						{
							 ColumnDescriptor quotient3 = new ValueWrapper((double)((short)raw) / (double)divisor);
							result = quotient3;
						}
						else
						{
							matches = (raw is int);
							if (matches)
							{
								 ColumnDescriptor quotient4 = new ValueWrapper((double)((int)raw) / (double)divisor);
								result = quotient4;
							}
							else
							{
								matches = (raw is long);
								if (matches)
								{
									 ColumnDescriptor quotient5 = new ValueWrapper((double)((long)raw) / (double)divisor);
									result = quotient5;
								}
								else
								{
									matches = (raw is byte);
									if (matches)
									{
										 ColumnDescriptor quotient6 = new ValueWrapper((double)((byte)raw) / (double)divisor);
										result = quotient6;
									}
									else
									{
										matches = (raw is decimal);
										if (matches)
										{
											 // The long divisor converts implicitly to decimal, so
											 // the quotient keeps decimal precision.
											 ColumnDescriptor quotient7 = new ValueWrapper((decimal)raw / divisor);
											result = quotient7;
										}
										else
										{
											result = LiteralValue.NullValue;
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Maps a dataType number to one of the shared DefaultValues instances. ConvertTo also
		/// reads its result to learn the target type code. Both 7 and 21 map to decimal zero; 6, 5
		/// and 17 all map to the captured Now; 3 maps to true; any unlisted number maps to the null
		/// value.
		/// </summary>
		public static ColumnDescriptor DefaultValueFor(int dataType)
		{
			ColumnDescriptor result;
			int type = dataType;
			switch (type)
			{
			case 2:
				result = ValueOperations.DefaultValues.ZeroByte;
				break;
			case 16:
				result = ValueOperations.DefaultValues.EmptyString;
				break;
			case 11:
				result = ValueOperations.DefaultValues.ZeroInt;
				break;
			case 12:
				result = ValueOperations.DefaultValues.ZeroLong;
				break;
			case 10:
				result = ValueOperations.DefaultValues.ZeroShort;
				break;
			case 3:
				result = ValueOperations.DefaultValues.True;
				break;
			case 15:
				result = ValueOperations.DefaultValues.ZeroSingle;
				break;
			case 8:
				result = ValueOperations.DefaultValues.ZeroDouble;
				break;
			case 7:
			case 21:
				result = ValueOperations.DefaultValues.ZeroDecimal;
				break;
			case 6:
				result = ValueOperations.DefaultValues.Now;
				break;
			case 5:
				result = ValueOperations.DefaultValues.Now;
				break;
			case 17:
				result = ValueOperations.DefaultValues.Now;
				break;
			case 1:
				result = ValueOperations.DefaultValues.EmptyBytes;
				break;
			default:
				result = ValueOperations.DefaultValues.Null;
				break;
			}
			return result;
		}
		/// <summary>
		/// Null descriptors and null values pass through untouched; otherwise table[value
		/// code][targetCode].CastValue does the work. Many cells return the same descriptor
		/// unconverted, so callers cannot assume the result has the target type.
		/// </summary>
		public static ColumnDescriptor ConvertValue(ColumnDescriptor value, int targetCode, int dataType)
		{
			try
			{
				ColumnDescriptor result = (value == null || value.IsNull()) ? value : ValueOperations.operations[value.GetTypeCode()][targetCode].CastValue(value, dataType);
				return result;
			}
			catch (System.Exception e)
			{
				// Wraps the cell's error as "Cannot convert value of type <name> [message]" and
				// keeps the inner exception.
				string typeName = ValueOperations.TypeName(value);
				string[] parts = new string[5];
				parts[0] = "Cannot convert value of type ";
				parts[1] = typeName;
				parts[2] = " [";
				parts[3] = e.Message;
				parts[4] = "]";
				string message = string.Concat(parts);
				throw new System.Exception(message, e);
			}
		}
		/// <summary>
		/// Takes the target code from the default value for dataType. For example, ConvertTo("42",
		/// 11) takes the code of ZeroInt, Integer = 2, reaches table[6][2], NegatedIntOperation,
		/// and returns 42 as an int.
		/// </summary>
		public static ColumnDescriptor ConvertTo(ColumnDescriptor value, int dataType)
		{
			 ColumnDescriptor result = ValueOperations.ConvertValue(value, ValueOperations.DefaultValueFor(dataType).GetTypeCode(), dataType);
			return result;
		}
		/// <summary>
		/// Builds the dispatch table once. Rows and columns follow ValueTypeCode ordinal order:
		/// Byte, Short, Integer, Long, Single, Double, String, Boolean, Date, Decimal, Binary,
		/// Null. For a mixed numeric pair, one cell holds a pair class and the mirrored cell holds
		/// its Negated subclass.
		/// </summary>
		static ValueOperations()
		{
			ValueOperations.TypeOperation[][] table = new ValueOperations.TypeOperation[12][];
			// Row 0, byte on the left. The string column uses StringByteOperation, whose left
			// operand is the byte. The decimal column uses the negated decimal/byte class, so the
			// decimal arrives as its base class's left operand.
			table[0] = new ValueOperations.TypeOperation[]{
				ValueOperations.ByteOperation.Shared,
				ValueOperations.ByteShortOperation.Shared,
				ValueOperations.ByteIntOperation.Shared,
				ValueOperations.ByteLongOperation.Shared,
				ValueOperations.ByteSingleOperation.Shared,
				ValueOperations.ByteDoubleOperation.Shared,
				ValueOperations.StringByteOperation.Shared,
				ValueOperations.ByteBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedByteDecimalOperation.Shared21,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 1, short on the left. A byte on the right needs the negated byte/short class,
			// and the string column parses the string as a short.
			table[1] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteShortOperation.Shared8,
				ValueOperations.ShortSameOperation.Shared,
				ValueOperations.ShortIntOperation.Shared,
				ValueOperations.ShortLongOperation.Shared,
				ValueOperations.ShortSingleOperation.Shared,
				ValueOperations.ShortDoubleOperation.Shared,
				ValueOperations.ShortOperation.Shared,
				ValueOperations.ShortBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalShortOperation.Shared15,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 2, int on the left. The date, binary and null columns fall back to
			// ObjectOperation, whose type check throws when comparing these pairs.
			table[2] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteIntOperation.Shared11,
				ValueOperations.NegatedShortIntOperation.Shared38,
				ValueOperations.IntSameOperation.Shared,
				ValueOperations.IntLongOperation.Shared,
				ValueOperations.IntSingleOperation.Shared,
				ValueOperations.IntDoubleOperation.Shared,
				ValueOperations.IntOperation.Shared,
				ValueOperations.IntBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalIntOperation.Shared5,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 3, long on the left. The narrower integer columns use Negated classes, because
			// each of those pair classes takes the narrower operand on the left.
			table[3] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteLongOperation.Shared16,
				ValueOperations.NegatedShortLongOperation.Shared46,
				ValueOperations.NegatedIntLongOperation.Shared37,
				ValueOperations.LongSameOperation.Shared,
				ValueOperations.LongSingleOperation.Shared,
				ValueOperations.LongDoubleOperation.Shared,
				ValueOperations.LongOperation.Shared,
				ValueOperations.LongBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalLongOperation.Shared10,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 4, float on the left. The double column uses
			// NegatedSingleDoubleOperation.Shared, the redeclared field.
			table[4] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteSingleOperation.Shared19,
				ValueOperations.NegatedShortSingleOperation.Shared44,
				ValueOperations.NegatedIntSingleOperation.Shared45,
				ValueOperations.NegatedLongSingleOperation.Shared47,
				ValueOperations.SingleSameOperation.Shared,
				ValueOperations.NegatedSingleDoubleOperation.Shared,
				ValueOperations.SingleOperation.Shared,
				ValueOperations.SingleBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalSingleOperation.Shared12,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 5, double on the left. The float column uses SingleDoubleOperation directly,
			// since that class already takes the double on the left.
			table[5] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteDoubleOperation.Shared20,
				ValueOperations.NegatedShortDoubleOperation.Shared43,
				ValueOperations.NegatedIntDoubleOperation.Shared41,
				ValueOperations.NegatedLongDoubleOperation.Shared39,
				ValueOperations.SingleDoubleOperation.Shared,
				ValueOperations.DoubleSameOperation.Shared,
				ValueOperations.DoubleOperation.Shared,
				ValueOperations.DoubleBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalDoubleOperation.Shared7,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 6, string on the left. The numeric columns use Negated classes, so the string is
			// parsed as the right operand's type. The date column parses it as a date, and the
			// string column lowercases it on cast.
			table[6] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedStringByteOperation.Shared22,
				ValueOperations.NegatedShortOperation.Shared34,
				ValueOperations.NegatedIntOperation.Shared40,
				ValueOperations.NegatedLongOperation.Shared36,
				ValueOperations.NegatedSingleOperation.Shared32,
				ValueOperations.NegatedDoubleOperation.Shared42,
				ValueOperations.StringOperation.Shared33,
				ValueOperations.StringBooleanOperation.Shared,
				ValueOperations.StringToDateTimeOperation.Shared30,
				ValueOperations.NegatedDecimalStringOperation.Shared13,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 7, boolean on the left. Boolean against boolean uses ObjectOperation, where
			// bool's IComparable puts false before true.
			table[7] = new ValueOperations.TypeOperation[]{
				ValueOperations.NegatedByteBooleanOperation.Shared35,
				ValueOperations.NegatedShortBooleanOperation.Shared25,
				ValueOperations.NegatedIntBooleanOperation.Shared29,
				ValueOperations.NegatedLongBooleanOperation.Shared24,
				ValueOperations.NegatedSingleBooleanOperation.Shared28,
				ValueOperations.NegatedDoubleBooleanOperation.Shared27,
				ValueOperations.NegatedStringBooleanOperation.Shared31,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.NegatedDecimalBooleanOperation.Shared2,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 8, date on the left. Only the string and date columns have date handling; the
			// rest throw on comparison and yield null on addition.
			table[8] = new ValueOperations.TypeOperation[]{
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.DateTimeCastOperation.Shared26,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.DateTimeOperation.Shared23,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 9, decimal on the left. Each numeric column and the string column convert the
			// right operand to decimal.
			table[9] = new ValueOperations.TypeOperation[]{
				ValueOperations.ByteDecimalOperation.Shared17,
				ValueOperations.DecimalShortOperation.Shared14,
				ValueOperations.DecimalIntOperation.Shared4,
				ValueOperations.DecimalLongOperation.Shared,
				ValueOperations.DecimalSingleOperation.Shared9,
				ValueOperations.DecimalDoubleOperation.Shared6,
				ValueOperations.DecimalStringOperation.Shared3,
				ValueOperations.DecimalBooleanOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.DecimalOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 10, byte arrays. Only binary against binary has its own ordering.
			table[10] = new ValueOperations.TypeOperation[]{
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ByteArrayOperation.Shared18,
				ValueOperations.ObjectOperation.Shared
			};
			// Row 11, values whose code is Null. Every cell is ObjectOperation, so two values of
			// the same unlisted type, such as two chars, compare through their IComparable.
			table[11] = new ValueOperations.TypeOperation[]{
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared,
				ValueOperations.ObjectOperation.Shared
			};
			// The field is assigned only after every row exists.
			ValueOperations.operations = table;
		}
	}
}
