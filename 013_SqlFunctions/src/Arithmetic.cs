/*
 * Gives SQL values typed arithmetic and ordering. Each boxed value is sorted by its exact runtime
 * type into one of eleven SimpleType slots: byte, short, int, long, float, double, string,
 * boolean, date, decimal and general. A static 11×11 matrix holds one shared Operation singleton
 * for each pair of slots. The row is the left operand's slot and the column is the right
 * operand's. CompareValue, Add, CombineAnd and ConvertValue deal with empty operands first, then
 * call the matrix cell, and rethrow any failure with the type names. Divide and GetZeroValue work
 * apart from the matrix, on the boxed value and on DbType codes.
 */
using System;
using System.Data;
using System.Data.CData.Snowflake;
using System.Globalization;

namespace SqlFunctions
{
	/// <summary>
	/// Base for comparable values. The constructor classifies the boxed value once, and GetOrdinal
	/// then gives the position of that value in the matrix. The static helpers accept any
	/// IComparableItem and index the matrix with its GetOrdinal, so that ordinal must be a
	/// SimpleType index from 0 to 10. Any other number makes the array lookup throw
	/// IndexOutOfRangeException.
	/// </summary>
	abstract class Arithmetic : IComparableItem
	{
		// internal representation --- we use here the SimpleType enumeration.
		private SimpleType simpleType;

		// conversion/comparison matrix, indexed by simple type of both operands.
		private static Operation[][] OperationMatrix;

		// data type of the value
		public abstract int GetDataType2();

		// cached value --- we store here the .NET equivalents of the internal value for faster execution.
		private Object value = null;

		// contructor wrapper
		protected Arithmetic(Object a)
		{
			// convert date to DateTime
			if (a is FlexibleDateTime) {
				// A FlexibleDateTime is replaced by its DateTime before classification.
				// GetSimpleType then files the value under Date, which sends comparisons with
				// strings to the date parsing cells. Left wrapped, the value would land in General
				// and reach only ObjectOperation.
				FlexibleDateTime b = (FlexibleDateTime) a;
				a = b.GetDateTime();
			}

			// call the next implementation
			Assign(a);
		}

		// get current type for mapped type
		private static string GetTypeName(IComparableItem a)
		{
			// Maps an ordinal back to a readable name for error messages. The checks use GetIndex,
			// so they follow the declaration order of the SimpleType instances. The General
			// ordinal, or any number other than the ten listed, falls through to the runtime type
			// name of the stored item, for example System.Guid.
			int b = a.GetOrdinal();

			// see conversion/comparison matrix for these constants meaning.
			if (b == SimpleType.Byte.GetIndex()) return "byte";
			if (b == SimpleType.Short.GetIndex()) return "short";
			if (b == SimpleType.Integer.GetIndex()) return "integer";
			if (b == SimpleType.Long.GetIndex()) return "long";
			if (b == SimpleType.Float.GetIndex()) return "float";
			if (b == SimpleType.Double.GetIndex()) return "double";
			if (b == SimpleType.String.GetIndex()) return "string";
			if (b == SimpleType.Boolean.GetIndex()) return "boolean";
			if (b == SimpleType.Date.GetIndex()) return "date";
			if (b == SimpleType.Decimal.GetIndex()) return "decimal";
			return a.GetItem().GetType().ToString();
		}

		// assign value
		private void Assign(Object a)
		{
			// Classification and storage are done together, and only here, so in this class
			// GetOrdinal always describes the value that GetItem returns. Both the constructor and
			// SetRawValue go through this method.
			simpleType = GetSimpleType(a);
			value = a;
		}

		// get type
		public int GetOrdinal()
		{
			int a;
			// The returned index picks the row when this item is the left operand of a matrix
			// lookup and the column when it is the right one. For example, an int value gives 2
			// and a string gives 6.
			a = simpleType.GetIndex();
			return a;
		}

		// get value
		public virtual Object GetItem()
		{
			Object a;
			a = value;
			return a;
		}

		// set value
		public virtual void SetRawValue(Object a)
		{
			// The new value is classified again. An item that held an int and is given a string
			// moves from index 2 to 6, and later lookups use the string row.
			Assign(a);
		}

		// value cast/conversion
		public virtual void SetTag(Object a)
		{
		}

		// hash code
		public override int GetHashCode()
		{
			int a;
			
			// null hashcode is always -1
			a = (IsEmpty() ? -1 : value.GetHashCode());
			return a;
		}

		// equals
		public virtual bool Equals(IComparableItem a)
		{
			bool b;
			
			// Equality goes through the matrix comparison, not through the boxed objects, so
			// values of different types can be equal. For example, int 3 and double 3.0 give
			// IntDoubleOperation a difference of 0. Two empty items compare as 0 and so are equal.
			// Errors from the comparison propagate as exceptions.
			b = CompareValue(a) == 0;
			return b;
		}

		// test for nullness
		public virtual bool IsEmpty()
		{
			bool a;
			
			a = value == null;
			return a;
		}

		// compare two objects
		public virtual int CompareValue(IComparableItem a)
		{
			// Empty values sort before all others. If the other operand is null or empty, the
			// result is 0 when this item is empty too and Int32.MaxValue otherwise. If only this
			// item is empty, the result is -Int32.MaxValue. Only when both hold values is cell
			// [this row][other column] asked to Compare, so no Operation.Compare is reached with
			// an empty operand from here.
			try
			{
				
				// handle nulls
				return (a == null || a.IsEmpty() ? (IsEmpty() ? 0 : Int32.MaxValue) : (IsEmpty() ? -Int32.MaxValue : OperationMatrix[this.GetOrdinal()][a.GetOrdinal()].Compare(this, a)));
			}
			catch (System.Exception b)
			{
				// more accurate error reporting
				string d = GetTypeName(this);
				// Any failure in the lookup or in Compare is rethrown with both type names, and
				// the cause is kept as InnerException. Such failures include an unboxing
				// InvalidCastException, a parse error and the Fail exception of a boolean cell.
				// The message names the other operand's type first and this item's type second.
				string f = GetTypeName(a);
				string l = "Cannot compare data type of " + f + " to " + d + " [" + b.Message + "]";
				
				// rethrow
				throw new System.Exception(l, b);
			}
		}

		// get simple enum type for variable type
		private static SimpleType GetSimpleType(Object a)
		{
			// Classifies by the exact boxed type. A boxed int is not "a long", even though the
			// number would fit, so the chosen slot always matches the type that the matrix cell's
			// casts unbox. Null, and any type not listed here (uint, sbyte, Guid and the like),
			// becomes General. The General row and column send every pair to ObjectOperation.
			SimpleType b;
				
			// null
			if (a == null) {
				b = SimpleType.General;
				}
					
			// number
			else if (a is long) {
				b = SimpleType.Long;
				}
			else if (a is Int32) {
				b = SimpleType.Integer;
				}
			else if (a is double) {
				b = SimpleType.Double;
				}
			else if (a is float) {
				b = SimpleType.Float;
				}
				
			// boolean
			else if (a is bool) {
				b = SimpleType.Boolean;
				}
					
			// string
			else if (a is string) {
				b = SimpleType.String;
				}
					
			// date
			else if (a is DateTime) {
				b = SimpleType.Date;
				}
			else if (a is short) {
				b = SimpleType.Short;
				}
			else if (a is byte) {
				b = SimpleType.Byte;
				}
				
			// decimal
			else if (a is decimal) {
				b = SimpleType.Decimal;
				}
					
			// other
			else {
				b = SimpleType.General;
				}
				
			return b;
		}

		// sum 
		public static IComparableItem Add(IComparableItem a, IComparableItem b)
		{
			// If either operand is empty, the result is a new item that wraps null. Otherwise the
			// boxed result of the cell is wrapped, and its type follows C# numeric promotion. For
			// example, byte 200 plus byte 100 gives int 300, and int 3 plus double 2.5 gives
			// double 5.5. ObjectOperation cells return a null sum, and cells that pair a boolean
			// with a number or a string throw.
			IComparableItem c = (a.IsEmpty() || b.IsEmpty() ? new LiteralValue((object) null) : new LiteralValue(OperationMatrix[a.GetOrdinal()][b.GetOrdinal()].Add(a, b)));
			return c;
		}

		// subtract 
		public static IComparableItem CombineAnd(IComparableItem a, IComparableItem b)
		{
			// Empty operands are handled the same way as in Add, but the cell's Subtract computes
			// left minus right. For example, long 10 and int 4 go through LongIntOperation and
			// give long 6. ObjectOperation cells give the boxed ordering value of the two raw
			// objects instead of a difference.
			IComparableItem c = (a.IsEmpty() || b.IsEmpty() ? new LiteralValue((object) null) : new LiteralValue(OperationMatrix[a.GetOrdinal()][b.GetOrdinal()].Subtract(a, b)));
			return c;
		}

		// divide
		public static IComparableItem Divide(IComparableItem a, long b)
		{
			// check arguments
			if (a == null || a.IsEmpty() || b == 0) 
				return ConstantOperand.Null;

			// get value for mapped types
			Object c = a.GetItem();
			// Each numeric kind other than decimal is widened to double before the division, so
			// int 7 divided by 2 gives 3.5, not 3. A decimal stays decimal: 7m divided by 2 gives
			// 3.5m. A null or empty item, a zero divisor, or a string, boolean, date or general
			// value returns ConstantOperand.Null instead of throwing.
			if (c is float) return new LiteralValue((double) ((float) c / (double) b)); 
			if (c is double) return new LiteralValue((double) ((double) c / (double) b)); 
			if (c is short) return new LiteralValue((double) ((short) c / (double) b)); 
			if (c is Int32) return new LiteralValue((double) ((Int32) c / (double) b)); 
			if (c is long) return new LiteralValue((double) ((long) c / (double) b)); 
			if (c is byte) return new LiteralValue((double) ((byte) c / (double) b)); 
			if (c is decimal) return new LiteralValue((decimal) c / (decimal) b); 
				
			// otherwise
			return ConstantOperand.Null;
		}

		// zero value for a data type
		public static IComparableItem GetZeroValue(int a)
		{
			// The argument is a DbType code, not a SimpleType index. Each known code maps to a
			// shared ZeroValues item, so every call for Int32 returns the same instance. DateTime,
			// Date and Time all map to Now. Now holds the clock reading taken when ZeroValues was
			// first initialized, not the time of this call. Codes not listed, such as Guid, give
			// the shared null item.
			switch (a) 
			{
				case (int) DbType.Byte:
					return ZeroValues.ByteZero;
				case (int) DbType.String:
					return ZeroValues.EmptyString;
				case (int) DbType.Int32:
					return ZeroValues.IntZero;
				case (int) DbType.Int64:
					return ZeroValues.LongZero;
				case (int) DbType.Int16:
					return ZeroValues.ShortZero;
				case (int) DbType.Boolean:
					return ZeroValues.BooleanFalse;
				case (int) DbType.Single:
					return ZeroValues.FloatZero;
				case (int) DbType.Double:
					return ZeroValues.DoubleZero;
				case (int) DbType.Decimal:
					return ZeroValues.DecimalZero;
				case (int) DbType.DateTime:
					return ZeroValues.Now;
				case (int) DbType.Date:
					return ZeroValues.Now;
				case (int) DbType.Time:
					return ZeroValues.Now;
				default:
					return ZeroValues.Null;
			}
		}

		// convert value to the given simple type
		public static IComparableItem ConvertValue(IComparableItem a, int b, int d)
		{
			// check argument
			if (a == null || a.IsEmpty()) 
				return a;
					
			// invoke converter function
			try
			{
				// The row is the value's current slot and b picks the target column as a
				// SimpleType index. d is only passed on as a data type: the string-to-date cell is
				// the only one that reads it, and it parses a time when d equals DbType.Time. For
				// example, int 5 with b = 3 reaches IntLongOperation and comes back as a new long
				// 5 item. Null or empty input is returned as it came.
				return OperationMatrix[a.GetOrdinal()][b].ConvertTo(a, d);
			}
			catch (System.Exception f)
			{
				// A failed conversion is rethrown with the source type name, and the cause is kept
				// as InnerException. An example is the string '12x' sent to the int column.
				string l = GetTypeName(a);
				string n = "Cannot convert value of type " + l + " [" + f.Message + "]";
				
				// rethrow
				throw new System.Exception(n, f);
			}
		}

		// build the conversion/comparison matrix
		static Arithmetic()
		{
			// Rows follow the left operand's SimpleType index and columns the right operand's,
			// both in the order Byte, Short, Integer, Long, Float, Double, String, Boolean, Date,
			// Decimal, General. A new SimpleType therefore needs a row here and a column in every
			// row, at its index. Each cell is a shared singleton, so Operation classes must keep
			// no per-call state. Date is paired only with String. Every other date cell, the whole
			// General row and column, and Boolean with Boolean use ObjectOperation.
			OperationMatrix = new Operation[][]
			{
				// byte
				new Operation[]
				{
					ByteByteOperation.Instance, ByteShortOperation.Instance, ByteIntOperation.Instance, ByteLongOperation.Instance,
					ByteFloatOperation.Instance, ByteDoubleOperation.Instance, ByteStringOperation.Instance, ByteBooleanOperation.Instance,
					ObjectOperation.Instance, ByteDecimalOperation.Instance, ObjectOperation.Instance
				},
				// short
				new Operation[]
				{
					ShortByteOperation.Instance, ShortShortOperation.Instance, ShortIntOperation.Instance, ShortLongOperation.Instance,
					ShortFloatOperation.Instance, ShortDoubleOperation.Instance, ShortStringOperation.Instance, ShortBooleanOperation.Instance,
					ObjectOperation.Instance, ShortDecimalOperation.Instance, ObjectOperation.Instance
				},
				// int
				new Operation[]
				{
					IntByteOperation.Instance, IntShortOperation.Instance, IntIntOperation.Instance, IntLongOperation.Instance,
					IntFloatOperation.Instance, IntDoubleOperation.Instance, IntStringOperation.Instance, IntBooleanOperation.Instance,
					ObjectOperation.Instance, IntDecimalOperation.Instance, ObjectOperation.Instance
				},
				// long
				new Operation[]
				{
					LongByteOperation.Instance, LongShortOperation.Instance, LongIntOperation.Instance, LongLongOperation.Instance,
					LongFloatOperation.Instance, LongDoubleOperation.Instance, LongStringOperation.Instance, LongBooleanOperation.Instance,
					ObjectOperation.Instance, LongDecimalOperation.Instance, ObjectOperation.Instance
				},
				// float
				new Operation[]
				{
					FloatByteOperation.Instance, FloatShortOperation.Instance, FloatIntOperation.Instance, FloatLongOperation.Instance,
					FloatFloatOperation.Instance, FloatDoubleOperation.Instance, FloatStringOperation.Instance, FloatBooleanOperation.Instance,
					ObjectOperation.Instance, FloatDecimalOperation.Instance, ObjectOperation.Instance
				},
				// double
				new Operation[]
				{
					DoubleByteOperation.Instance, DoubleShortOperation.Instance, DoubleIntOperation.Instance, DoubleLongOperation.Instance,
					DoubleFloatOperation.Instance, DoubleDoubleOperation.Instance, DoubleStringOperation.Instance, DoubleBooleanOperation.Instance,
					ObjectOperation.Instance, DoubleDecimalOperation.Instance, ObjectOperation.Instance
				},
				// string
				new Operation[]
				{
					StringByteOperation.Instance, StringShortOperation.Instance, StringIntOperation.Instance, StringLongOperation.Instance,
					StringFloatOperation.Instance, StringDoubleOperation.Instance, StringStringOperation.Instance, StringBooleanOperation.Instance,
					StringDateOperation.Instance, StringDecimalOperation.Instance, ObjectOperation.Instance
				},
				// boolean
				new Operation[]
				{
					BooleanByteOperation.Instance, BooleanShortOperation.Instance, BooleanIntOperation.Instance, BooleanLongOperation.Instance,
					BooleanFloatOperation.Instance, BooleanDoubleOperation.Instance, BooleanStringOperation.Instance, ObjectOperation.Instance,
					ObjectOperation.Instance, BooleanDecimalOperation.Instance, ObjectOperation.Instance
				},
				// date
				new Operation[]
				{
					ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
					ObjectOperation.Instance, ObjectOperation.Instance, DateStringOperation.Instance, ObjectOperation.Instance,
					ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance
				},
				// decimal
				new Operation[]
				{
					DecimalByteOperation.Instance, DecimalShortOperation.Instance, DecimalIntOperation.Instance, DecimalLongOperation.Instance,
					DecimalFloatOperation.Instance, DecimalDoubleOperation.Instance, DecimalStringOperation.Instance, DecimalBooleanOperation.Instance,
					ObjectOperation.Instance, DecimalDecimalOperation.Instance, ObjectOperation.Instance
				},
				// general
				new Operation[]
				{
					ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
					ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
					ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance
				}
			};
		}

		// conversion/comparison matrix entry --- we use here the SimpleType enumeration.
		// Operation notation: a `operation` b
		private abstract class Operation
		{
			/// <summary>
			/// Contract for one matrix cell. a is always the left operand and b the right one. Add
			/// and Subtract return boxed results whose type follows C# promotion. Compare returns
			/// an int whose sign orders a against b. ConvertTo turns a toward the column's type,
			/// and its int argument is the data type passed by ConvertValue.
			/// </summary>
			public abstract Object Add(IComparableItem a, IComparableItem b); // a + b
			public abstract Object Subtract(IComparableItem a, IComparableItem b); // a - b
			public abstract int Compare(IComparableItem a, IComparableItem b); // a.compareTo(b)
			public abstract IComparableItem ConvertTo(IComparableItem a, int b); // convert a to the given data type
		}

		// both comparable
		private class ObjectOperation : Operation
		{
			/// <summary>
			/// Fallback cell for any pair that involves General, for a date paired with anything
			/// other than a string, and for boolean with boolean. It is also the base of the
			/// string-pair cells, which inherit the members they do not override.
			/// </summary>
			public static ObjectOperation Instance = new ObjectOperation();

			// sum is not supported --- return null
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// A null sum makes Arithmetic.Add return an item that wraps null rather than
				// throw.
				Object c = null;
				return c;
			}
					
			// subtract
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				// This returns a boxed ordering value that Compare unboxes, not a numeric
				// difference. The two runtime types must be related, with one assignable from the
				// other, or it throws naming both types and the left value. Two DateTime values
				// pass this check, and so do two strings. A string and a DateTime do not.
				Object c = a.GetItem();
				Object d = b.GetItem();
						
				// check comparability for non-mapped types (e.g. IsComparable)
				if (c.GetType().IsAssignableFrom(d.GetType()) == false && d.GetType().IsAssignableFrom(c.GetType()) == false)
				{
					// obtain original type name
					string f = Arithmetic.GetTypeName(a);
					string g = Arithmetic.GetTypeName(b);
						
					// throw exception
					throw new System.Exception("Impossible to cast type of " + f + " to " + g + " for value '" + c.ToString() + "'");
				}
						
				// compare using IComparable when possible
				Object e;
				// IComparable.CompareTo is used when both values support it; for DateTime it gives
				// -1, 0 or 1. Otherwise the difference of the two hash codes serves as the order.
				if (c is System.IComparable && d is System.IComparable)
				{
					e = ((System.IComparable) c).CompareTo(d);
				}
						
				// not comparable -- assume the hashcode value does the correct job
				else
				{
					e = c.GetHashCode() - d.GetHashCode();
				}
				return e;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				// Unboxing as int holds because both branches of Subtract produce a boxed int.
				int c = (int) this.Subtract(a, b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// same storage: return it
				IComparableItem c = a;
				// No conversion happens. The same item comes back whatever target column was asked
				// for.
				return c;
			}
		}

		// date and string
		private sealed class DateStringOperation : StringDateOperation
		{
			/// <summary>
			/// Cell for a date on the left and a string on the right. It reuses the parser of
			/// StringDateOperation, but reads the DateTime from the left operand and parses the
			/// right one.
			/// </summary>
			public static new DateStringOperation Instance = new DateStringOperation();

			// compare
			public override int Compare(IComparableItem b, IComparableItem d)
			{
				System.DateTime f = (System.DateTime) b.GetItem();
				// The date item's own data type decides how the text is read: as a time when it
				// equals DbType.Time, otherwise as a date-time.
				System.DateTime l = this.ParseDate(d, b.GetDataType2());
				
				// set it to the proper date time
				d.SetTag(l);
						
				// The parsed DateTime goes to the string item's SetTag before the comparison, so a
				// date later than the parsed text gives a positive result.
				int n = f.CompareTo(l);
				return n;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem b, int d)
			{
				// same storage: return it
				IComparableItem f = b;
				// Converting a date toward the string column returns the date item itself. No text
				// is produced.
				return f;
			}
		}

		// string and date
		private class StringDateOperation : ObjectOperation
		{
			/// <summary>
			/// Cell for a string on the left and a date on the right. It is also the target when
			/// ConvertValue sends a string to the Date column. Add and Subtract come from
			/// ObjectOperation, so a sum is null. A difference throws, because string and DateTime
			/// fail the assignability check there.
			/// </summary>
			public static new StringDateOperation Instance = new StringDateOperation();

			// compute date value from string value
			protected DateTime ParseDate(IComparableItem a, int b)
			{
				// get string value
				Object c = a.GetItem();
				// Takes the value as text through Convert.ToString and hands it to the converter
				// from QueryExecutionContext.GetConverter(true). The type requested is DbType.Time
				// when b equals DbType.Time and DbType.DateTime for every other value. The result
				// is cast to FlexibleDateTime and unwrapped, so a result of any other type throws
				// InvalidCastException here.
				string d = Convert.ToString(c);
					
				// parse string value
				FlexibleDateTime e = 
					(FlexibleDateTime) QueryExecutionContext.GetConverter(true).K(d, (b == (int) DbType.Time ? (int) DbType.Time : (int) DbType.DateTime), 0);
							
				// return correct content
				DateTime f = e.GetDateTime();
				return f;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				// The string is parsed according to the data type of the date operand. The parsed
				// DateTime goes to the string item's SetTag, then the two dates are compared, so
				// text earlier than the date gives a negative result.
				DateTime c = this.ParseDate(a, b.GetDataType2());
				DateTime d = (DateTime) b.GetItem();
						
				// always update original with date
				a.SetTag(c);
						
				int e = c.CompareTo(d);
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Here b is the data type passed on from ConvertValue, so DbType.Time parses the
				// text as a time. The result is a new item that holds the parsed DateTime.
				IComparableItem c = new LiteralValue(this.ParseDate(a, b));
				return c;
			}
		}

		// string and string
		private sealed class StringStringOperation : ObjectOperation
		{
			/// <summary>
			/// Cell for two strings. Compare is overridden to ignore case through
			/// StringHelper.CompareIgnoreCase. Subtract is inherited from ObjectOperation and
			/// returns the culture-aware result of string.CompareTo, so CombineAnd on two strings
			/// gives that ordering value rather than a difference.
			/// </summary>
			public static new StringStringOperation Instance = new StringStringOperation();

			// add string
			public override Object Add(IComparableItem a, IComparableItem b)
			{
				// Concatenates the two strings: 'ab' plus 'cd' gives 'abcd'. An empty string is
				// not an empty item, so 'ab' plus '' still gives 'ab'.
				Object c = (string) a.GetItem() + (string) b.GetItem();
				return c;
			}

			// compare string
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = StringHelper.CompareIgnoreCase((string) a.GetItem(), (string) b.GetItem());
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Converting a string to the string column returns a new item with the text
				// lowered by ToLower, which follows the current culture. For example, 'ABC'
				// becomes 'abc'.
				string c = Convert.ToString(a.GetItem());
				IComparableItem d = new LiteralValue(c.ToLower());
				return d;
			}
		}

		// short and float
		private sealed class ShortFloatOperation : Operation
		{
			/// <summary>
			/// Cells for two different numeric types compute in the wider type under C# promotion.
			/// Short minus float is a float, so Compare unboxes the result of Subtract as a float
			/// and maps it to -1, 0 or 1. For example, short 3 against float 2.5 gives 0.5 and then
			/// 1.
			/// </summary>
			public static ShortFloatOperation Instance = new ShortFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b)
			{
				Object c = (short) a.GetItem() + (float) b.GetItem();
				return c;
			}

			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b)
			{
				Object c = (short) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Widens the short into a new float item, the target of ConvertValue's float
				// column; short 7 becomes 7.0f.
				IComparableItem c = new LiteralValue((float) (short) a.GetItem());
				return c;
			}
		}

		// int and float
		private sealed class IntFloatOperation : Operation
		{
			/// <summary>
			/// Same pattern as the short and float cell, with an int on the left. Int minus float
			/// is a float, and Compare reduces it to its sign, so int 2 against float 2.0f gives 0.
			/// </summary>
			public static IntFloatOperation Instance = new IntFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b)
			{
				Object c = (int) a.GetItem() + (float) b.GetItem();
				return c;
			}

			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b)
			{
				Object c = (int) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((float) (int) a.GetItem());
				return c;
			}
		}

		// short and double
		private sealed class ShortDoubleOperation : Operation
		{
			/// <summary>
			/// Short and double promote to double, so Compare unboxes a double. For example, short
			/// 2 against double 2.5 gives -0.5 and so -1.
			/// </summary>
			public static ShortDoubleOperation Instance = new ShortDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b)
			{
				Object c = (short) a.GetItem() + (double) b.GetItem();
				return c;
			}

			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b)
			{
				Object c = (short) a.GetItem() - (double) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((double) (short) a.GetItem());
				return c;
			}
		}

		// int and double
		private sealed class IntDoubleOperation : Operation
		{
			/// <summary>
			/// Int 3 against double 2.5 gives 0.5 and so 1. ConvertTo widens the int into a new
			/// double item.
			/// </summary>
			public static IntDoubleOperation Instance = new IntDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b)
			{
				Object c = (int) a.GetItem() + (double) b.GetItem();
				return c;
			}

			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b)
			{
				Object c = (int) a.GetItem() - (double) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((double) (int) a.GetItem());
				return c;
			}
		}

		// boolean and numeric
		private abstract class BooleanOperation : Operation
		{
			// arithmetic is not supported --- just throw exception
			private void Fail(IComparableItem a, IComparableItem b)
			{
				// Base for cells that pair a boolean with a number or a string. In this class and
				// every subclass shown, Add and Subtract end in this call, which throws with both
				// type names and the left value. Sums and differences involving a boolean are
				// therefore rejected, while each subclass supplies its own Compare and ConvertTo.
				string c = Arithmetic.GetTypeName(a);
				string d = Arithmetic.GetTypeName(b);
				string e = "Cannot cast data type of " + c + " to " + d + " for value '" + a.GetItem().ToString() +
				           "'";
						
				// rethrow
				throw new System.Exception(e);
			}

			// sum
			public override object Add(IComparableItem a, IComparableItem b)
			{
				this.Fail(a, b);
				// Fail always throws, so this null is never returned; it exists only because the
				// method must return a value.
				object c = null;
				return c;
			}

			// difference
			public override object Subtract(IComparableItem a, IComparableItem b)
			{
				this.Fail(a, b);
				object c = null;
				return c;
			}
		}

		// short and boolean
		private class ShortBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Compares a short with a boolean read as 1 for true and 0 for false.
			/// </summary>
			public static ShortBooleanOperation Instance = new ShortBooleanOperation();

			// override default algorithm (just check trueness for a)
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				short c = (short) a.GetItem();
				short d = (bool) b.GetItem() ? (short) 1 : (short) 0;
						
				// The raw difference is returned without reduction to -1, 0 or 1. For example,
				// short 5 against true gives 4, and short 0 against true gives -1.
				int e = c - d;
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Only the value 1 converts to true; 0, 2 and -1 all give false.
				IComparableItem c = new LiteralValue((short) a.GetItem() == 1);
				return c;
			}
		}

		// int and boolean
		private class IntBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Compares an int with a boolean read as 1 or 0, in the same way as the short cell.
			/// </summary>
			public static IntBooleanOperation Instance = new IntBooleanOperation();

			// override default algorithm (just check trueness for a)
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) a.GetItem();
				int d = (bool) b.GetItem() ? 1 : 0;
						
				// The difference stays as it is: int 3 against false gives 3, and int 1 against
				// true gives 0.
				int e = c - d;
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Only exactly 1 becomes true.
				IComparableItem c = new LiteralValue((int) a.GetItem() == 1);
				return c;
			}
		}

		// boolean and short
		private sealed class BooleanShortOperation : ShortBooleanOperation
		{
			/// <summary>
			/// Cell for a boolean on the left and a short on the right. Compare swaps the operands
			/// into ShortBooleanOperation.Compare and negates the result, so true against short 5
			/// gives -(5 - 1) = -4. Add and Subtract still throw through BooleanOperation.
			/// ConvertTo hands back the boolean item unchanged.
			/// </summary>
			public static new BooleanShortOperation Instance = new BooleanShortOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = -base.Compare(b, a);
				return c;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// boolean and int
		private sealed class BooleanIntOperation : IntBooleanOperation
		{
			/// <summary>
			/// Mirror of IntBooleanOperation: false against int 2 gives -(2 - 0) = -2, and the
			/// boolean item is returned by ConvertTo as it is.
			/// </summary>
			public static new BooleanIntOperation Instance = new BooleanIntOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = -base.Compare(b, a);
				return c;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and boolean
		private class FloatBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Compares a float with a boolean read as 1 or 0.
			/// </summary>
			public static FloatBooleanOperation Instance = new FloatBooleanOperation();

			// override default algorithm (just check trueness for a)
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) a.GetItem();
				float d = (bool) b.GetItem() ? 1 : 0;
						
				// The float difference is cut toward zero by the int cast, so float 3.7 against
				// true gives (int) 2.7 = 2.
				int e = (int) (c - d);
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Exact equality with 1.0f decides: 1.0f becomes true and 0.9f false.
				IComparableItem c = new LiteralValue((float) a.GetItem() == 1);
				return c;
			}
		}

		// boolean and float
		private sealed class BooleanFloatOperation : FloatBooleanOperation
		{
			/// <summary>
			/// Mirror of FloatBooleanOperation: true against float 3.7 gives -(int) 2.7 = -2.
			/// </summary>
			public static new BooleanFloatOperation Instance = new BooleanFloatOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = -base.Compare(b, a);
				return c;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}
			
		// long and boolean
		private class LongBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Compares a long with a boolean read as 1 or 0.
			/// </summary>
			public static LongBooleanOperation Instance = new LongBooleanOperation();

			// override default algorithm (just check trueness for a)
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) a.GetItem();
				long d = (bool) b.GetItem() ? 1 : 0;
						
				// The long difference is cast to int: long 9 against true gives 8.
				int e = (int) (c - d);
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Only long 1 becomes true.
				IComparableItem c = new LiteralValue((long) a.GetItem() == 1);
				return c;
			}
		}

		// boolean and long
		private sealed class BooleanLongOperation : LongBooleanOperation
		{
			public static new BooleanLongOperation Instance = new BooleanLongOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = -base.Compare(b, a);
				return c;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and boolean
		private class DoubleBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Compares a double with a boolean read as 1 or 0.
			/// </summary>
			public static DoubleBooleanOperation Instance = new DoubleBooleanOperation();

			// override default algorithm (just check trueness for a)
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) a.GetItem();
				double d = (bool) b.GetItem() ? 1 : 0;
						
				// The double difference is cut toward zero by the int cast: double 2.5 against
				// false gives 2.
				int e = (int) (c - d);
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Exact equality with 1.0 decides the boolean.
				IComparableItem c = new LiteralValue((double) a.GetItem() == 1);
				return c;
			}
		}

		// boolean and double
		private sealed class BooleanDoubleOperation : DoubleBooleanOperation
		{
			/// <summary>
			/// Mirror of DoubleBooleanOperation: the operands are swapped and the result is
			/// negated.
			/// </summary>
			public static new BooleanDoubleOperation Instance = new BooleanDoubleOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = -base.Compare(b, a);
				return c;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and boolean
		private class StringBooleanOperation : BooleanOperation
		{
			/// <summary>
			/// Cell for a string on the left and a boolean on the right. The string is read as a
			/// boolean before any comparison or conversion.
			/// </summary>
			public static StringBooleanOperation Instance = new StringBooleanOperation();

			// parse the string value as boolean
			private bool ParseBoolean(IComparableItem a, IComparableItem b)
			{
				string f = (string) a.GetItem();
				// 'true' or '1' gives true, as matched by StringHelper.EqualsIgnoreCase. 'false'
				// or '0' gives false, by the check below.
				bool l = StringHelper.EqualsIgnoreCase(f, "true") || StringHelper.EqualsIgnoreCase(f, "1");

				// neither true nor false: report the cast error
				if (!l && !(StringHelper.EqualsIgnoreCase(f, "false") || StringHelper.EqualsIgnoreCase(f, "0")))
				{
					// Any other text, such as 'yes', is rejected by calling base.Subtract. That is
					// BooleanOperation.Subtract, which throws through Fail with both type names,
					// so the return is reached only for the four accepted spellings.
					base.Subtract(a, b);
				}
				return l;
			}

			// compare string with boolean value
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				bool c = ParseBoolean(a, b);
				bool d = (bool) b.GetItem();
						
				// always update a original value
				a.SetTag(c);
						
				// Boolean.GetHashCode is 1 for true and 0 for false, so the difference is -1, 0 or
				// 1. For example, 'TRUE' against false gives 1, and '0' against true gives -1. The
				// parsed boolean reaches the string item's SetTag before this step.
				int e = c.GetHashCode() - d.GetHashCode();
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Passing a as both arguments means that a rejected string reports its own type
				// twice in the error message.
				IComparableItem f = new LiteralValue(ParseBoolean(a, a));
				return f;
			}
		}

		// boolean and string
		private sealed class BooleanStringOperation : StringBooleanOperation
		{
			/// <summary>
			/// Mirror for a boolean on the left. Compare swaps the operands into the string-first
			/// comparison and negates, so true against '0' gives -(0 - 1) = 1. ConvertTo returns
			/// the boolean item unchanged.
			/// </summary>
			public static new BooleanStringOperation Instance = new BooleanStringOperation();

			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int f = -base.Compare(b, a);
				return f;
			}

			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem f = a;
				return f;
			}
		}

		// short and short
		private class ShortShortOperation : Operation
		{
			/// <summary>
			/// C# arithmetic on shorts promotes to int, so Add and Subtract box an int, not a
			/// short. For example, short 30000 plus 30000 gives int 60000. Compare relies on this
			/// when it unboxes the difference as an int.
			/// </summary>
			public static ShortShortOperation Instance = new ShortShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() - (short) b.GetItem();
				return c;
			}
					
			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = c == 0 ? 0 : (c > 0 ? 1 : -1);
				return d;
			}
					
			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// short and string
		private class ShortStringOperation : ShortShortOperation
		{
			/// <summary>
			/// Cell for a short on the left and a string on the right. Compare is inherited from
			/// ShortShortOperation, and its virtual call to this.Subtract reaches the override
			/// below. The string is therefore parsed on every comparison: short 10 against '7'
			/// gives 3 and then 1.
			/// </summary>
			public static new ShortStringOperation Instance = new ShortStringOperation();

			// parse the string value and return short value
			protected short ParseShort(IComparableItem a)
			{
				try
				{
					// Parses the text with short.Parse under the current culture and hands the
					// parsed short to the string item's SetTag. Text that is out of range, such as
					// '40000', or that is not numeric throws. The exception is replaced by one
					// that quotes the text and the parser's message.
					short b = short.Parse(a.GetItem().ToString());
					
					// update original value
					a.SetTag(b);
					
					// done
					return b;
				}
				catch (System.Exception ac)
				{
					throw new System.Exception("Error parsing '" + a.GetItem() + "' as short: " + ac.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// The sum is an int, for example short 5 plus '7' gives int 12.
				Object c = (short) a.GetItem() + this.ParseShort(b);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() - this.ParseShort(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Converting a short toward the string column returns the short item unchanged.
				IComparableItem c = a;
				return c;
			}
		}

		// int and int
		private class IntIntOperation : Operation
		{
			/// <summary>
			/// Cell for two ints. Compare reduces the int difference to -1, 0 or 1.
			/// IntStringOperation and StringIntOperation inherit this Compare and reach their own
			/// Subtract through its virtual call.
			/// </summary>
			public static IntIntOperation Instance = new IntIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() + (int) b.GetItem();
				return c;
			}

			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = c == 0 ? 0 : (c > 0 ? 1 : -1);
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// int and string
		private class IntStringOperation : IntIntOperation
		{
			/// <summary>
			/// Cell for an int on the left and a string on the right. The string is parsed as an
			/// int on each Add, Subtract and Compare.
			/// </summary>
			public static new IntStringOperation Instance = new IntStringOperation();

			// parse the string value and return int value
			protected int ParseInt(IComparableItem a)
			{
				try
				{
					// int.Parse uses the current culture. Text such as '2147483648' or '12a'
					// throws and is reported as an integer parsing error that quotes the text.
					int b = int.Parse(a.GetItem().ToString());
					
					// update original value
					a.SetTag(b);
					
					// done
					return b;
				}
				catch (System.Exception ac)
				{
					throw new System.Exception("Error parsing '" + a.GetItem() + "' as integer: " + ac.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// For example, int 10 plus '5' gives 15, and the parsed 5 is passed to the string
				// item's SetTag.
				Object c = (int) a.GetItem() + this.ParseInt(b);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() - this.ParseInt(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and short
		private sealed class StringShortOperation : ShortStringOperation
		{
			/// <summary>
			/// Cell for a string on the left and a short on the right, built by swapping the
			/// operands into ShortStringOperation. Add reuses its sum, since addition is
			/// commutative. Subtract negates the reversed difference: for '9' minus short 4 the
			/// base computes 4 - 9 = -5, and the result is 5. The negation unboxes an int because
			/// the base returns one.
			/// </summary>
			public static new StringShortOperation Instance = new StringShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(int) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// always update original
				short c = this.ParseShort(a);
						
				// The string is parsed into a short, handed to SetTag as well, and returned in a
				// new item; '12' becomes short 12.
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}
			
		// string and int
		private sealed class StringIntOperation : IntStringOperation
		{
			/// <summary>
			/// Same swap as StringShortOperation: '20' minus int 30 computes 30 - 20 = 10 in the
			/// base and returns -10.
			/// </summary>
			public static new StringIntOperation Instance = new StringIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(int) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// always update original
				int c = this.ParseInt(a);
						
				// Parsing goes through ParseInt, so '42' becomes int 42 in a new item, and
				// unparseable text throws the integer parsing error.
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// long and long
		private class LongLongOperation : Operation
		{
			/// <summary>
			/// Cell for two longs. Compare unboxes Subtract's boxed long and reduces it to its
			/// sign; LongStringOperation and StringLongOperation inherit this Compare.
			/// </summary>
			public static LongLongOperation Instance = new LongLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// long and string
		private class LongStringOperation : LongLongOperation
		{
			/// <summary>
			/// Cell for a long on the left and a string on the right. The string is parsed as a
			/// long on each call.
			/// </summary>
			public static new LongStringOperation Instance = new LongStringOperation();

			// parse the string value and return long value
			protected long ParseLong(IComparableItem a)
			{
				try
				{
					// long.Parse uses the current culture; a failure is reported as a long parsing
					// error that quotes the text.
					long b = long.Parse(a.GetItem().ToString());
					
					// update original value
					a.SetTag(b);
					
					// done
					return b;
				}
				catch (System.Exception ac)
				{
					throw new System.Exception("Error parsing '" + a.GetItem() + "' as long: " + ac.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + this.ParseLong(b);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - this.ParseLong(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and long
		private sealed class StringLongOperation : LongStringOperation
		{
			/// <summary>
			/// Swapped form of LongStringOperation: '100' minus long 1 gives -(1 - 100) = 99.
			/// </summary>
			public static new StringLongOperation Instance = new StringLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(long) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// always update original
				long c = this.ParseLong(a);
						
				// The parsed long is also passed to SetTag; '7' becomes long 7 in a new item.
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// float and float
		private class FloatFloatOperation : Operation
		{
			/// <summary>
			/// Cell for two floats; Compare maps the float difference to -1, 0 or 1.
			/// </summary>
			public static FloatFloatOperation Instance = new FloatFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + (float) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}
			
		// double and short
		private sealed class DoubleShortOperation : Operation
		{
			/// <summary>
			/// Double on the left and short on the right, written out directly rather than derived
			/// from a mirror class. For example, double 1.5 against short 2 gives -0.5 and so -1.
			/// </summary>
			public static DoubleShortOperation Instance = new DoubleShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and int
		private sealed class DoubleIntOperation : Operation
		{
			/// <summary>
			/// Double minus int is a double: double 4.0 against int 4 gives 0.
			/// </summary>
			public static DoubleIntOperation Instance = new DoubleIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and long
		private sealed class FloatLongOperation : Operation
		{
			/// <summary>
			/// Float minus long promotes to float, so Compare unboxes a float: float 2.5 against
			/// long 2 gives 1.
			/// </summary>
			public static FloatLongOperation Instance = new FloatLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and long
		private sealed class DoubleLongOperation : Operation
		{
			/// <summary>
			/// Double minus long is a double: double 1.5 against long 3 gives -1.5 and so -1.
			/// </summary>
			public static DoubleLongOperation Instance = new DoubleLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and float
		private sealed class DoubleFloatOperation : Operation
		{
			/// <summary>
			/// The float widens to double before the arithmetic, so the Compare result is the sign
			/// of a double difference.
			/// </summary>
			public static DoubleFloatOperation Instance = new DoubleFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() + (float) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and double
		private sealed class FloatDoubleOperation : Operation
		{
			/// <summary>
			/// Float minus double promotes to double, which is why Compare unboxes a double here.
			/// </summary>
			public static FloatDoubleOperation Instance = new FloatDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + (double) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - (double) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Widening float to double keeps the binary value exactly, so 0.1f becomes
				// 0.100000001490116... rather than 0.1.
				IComparableItem c = new LiteralValue((double) (float) a.GetItem());
				return c;
			}
		}
			
		// double and string
		private class DoubleStringOperation : DoubleDoubleOperation
		{
			/// <summary>
			/// Cell for a double on the left and a string on the right. It derives from
			/// DoubleDoubleOperation, so the inherited Compare calls the parsing Subtract below:
			/// double 2.5 against '3' gives -0.5 and so -1.
			/// </summary>
			public new static DoubleStringOperation Instance = 
				new DoubleStringOperation();

			// parse the string value and return double value
			protected double ParseDouble(IComparableItem a)
			{
				try
				{
					// double.Parse follows the current culture, so whether '1.5' or '1,5' is
					// accepted depends on it. A failure is rethrown as a double parsing error that
					// quotes the text.
					double b = double.Parse(a.GetItem().ToString());
					
					// update original value
					a.SetTag(b);
					
					// done
					return b;
				}
				catch (System.Exception ac)
				{
					throw new System.Exception("Error parsing '" + a.GetItem() + "' as double: " + ac.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() + this.ParseDouble(b);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (double) a.GetItem() - this.ParseDouble(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}
			
		// string and double
		private sealed class StringDoubleOperation : DoubleStringOperation
		{
			/// <summary>
			/// Swapped form of DoubleStringOperation: '4.5' minus double 1 gives -(1 - 4.5) = 3.5.
			/// </summary>
			public static new StringDoubleOperation Instance = 
				new StringDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(double) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// always update original
				double c = this.ParseDouble(a);
						
				// The parsed double is also passed to SetTag and returned in a new item; '2.5'
				// becomes 2.5.
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// long and float
		private sealed class LongFloatOperation : Operation
		{
			/// <summary>
			/// Long minus float promotes to float: long 3 against float 2.5f gives 0.5 and so 1.
			/// </summary>
			public static LongFloatOperation Instance = new LongFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + (float) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((float) (long) a.GetItem());
				return c;
			}
		}

		// long and double
		private sealed class LongDoubleOperation : Operation
		{
			/// <summary>
			/// Long minus double is a double, and ConvertTo widens the long into a new double item.
			/// </summary>
			public static LongDoubleOperation Instance = new LongDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + (double) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - (double) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((double) (long) a.GetItem());
				return c;
			}
		}

		// short and int
		private sealed class ShortIntOperation : Operation
		{
			/// <summary>
			/// Short promotes to int: short 3 against int 5 gives -2 and so -1. ConvertTo widens
			/// the short into a new int item.
			/// </summary>
			public static ShortIntOperation Instance = new ShortIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((int) (short) a.GetItem());
				return c;
			}
		}

		// short and long
		private sealed class ShortLongOperation : Operation
		{
			/// <summary>
			/// Short minus long is a long, so Compare unboxes a long. ConvertTo widens the short
			/// into a new long item.
			/// </summary>
			public static ShortLongOperation Instance = new ShortLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (short) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((long) (short) a.GetItem());
				return c;
			}
		}

		// int and short
		private sealed class IntShortOperation : Operation
		{
			/// <summary>
			/// Int minus short is an int: int 7 against short 7 gives 0. ConvertTo returns the int
			/// item itself.
			/// </summary>
			public static IntShortOperation Instance = new IntShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// int and long
		private sealed class IntLongOperation : Operation
		{
			/// <summary>
			/// Int minus long promotes to long: int 5 against long 7 gives -2 and so -1. ConvertTo
			/// widens the int into a new long item.
			/// </summary>
			public static IntLongOperation Instance = new IntLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (int) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((long) (int) a.GetItem());
				return c;
			}
		}

		// long and short
		private sealed class LongShortOperation : Operation
		{
			/// <summary>
			/// Long minus short is a long, and Compare reduces it to its sign. ConvertTo returns
			/// the long item itself.
			/// </summary>
			public static LongShortOperation Instance = new LongShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// long and int
		private sealed class LongIntOperation : Operation
		{
			/// <summary>
			/// Long minus int is a long: long 10 against int 4 gives 6 and so 1.
			/// </summary>
			public static LongIntOperation Instance = new LongIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (long) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and short
		private sealed class FloatShortOperation : Operation
		{
			/// <summary>
			/// Float minus short is a float: float 1.5f against short 1 gives 0.5 and so 1.
			/// </summary>
			public static FloatShortOperation Instance = new FloatShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and int
		private sealed class FloatIntOperation : Operation
		{
			/// <summary>
			/// Float minus int is a float, and Compare reduces it to its sign. ConvertTo returns
			/// the float item itself.
			/// </summary>
			public static FloatIntOperation Instance = new FloatIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}
			
		// float and string
		private class FloatStringOperation : FloatFloatOperation
		{
			/// <summary>
			/// Cell for a float on the left and a string on the right. The inherited
			/// FloatFloatOperation.Compare reaches the parsing Subtract below.
			/// </summary>
			public new static FloatStringOperation Instance = 
				new FloatStringOperation();

			// parse the string value and return float value
			protected float ParseFloat(IComparableItem a)
			{
				try
				{
					// float.Parse follows the current culture; a failure is rethrown as a float
					// parsing error that quotes the text.
					float b = float.Parse(a.GetItem().ToString());
					
					// update original value
					a.SetTag(b);
					
					// done
					return b;
				}
				catch (System.Exception ac)
				{
					throw new System.Exception("Error parsing '" + a.GetItem() + "' as float: " + ac.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() + this.ParseFloat(b);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (float) a.GetItem() - this.ParseFloat(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and float
		private sealed class StringFloatOperation : FloatStringOperation
		{
			/// <summary>
			/// Swapped form of FloatStringOperation: '2.5' minus float 1 gives -(1 - 2.5) = 1.5.
			/// </summary>
			public static new StringFloatOperation Instance = new StringFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(float) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// always update original
				float c = this.ParseFloat(a);
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// double and double
		private class DoubleDoubleOperation : Operation
		{
			/// <summary>
			/// Cell for two doubles and base of the double-and-string cells. Its Compare's call to
			/// this.Subtract is virtual, and this is how DoubleStringOperation and
			/// StringDoubleOperation get comparisons that parse the string.
			/// </summary>
			public static DoubleDoubleOperation Instance = new DoubleDoubleOperation();

			// sum
			public override Object Add(IComparableItem b, IComparableItem d) 
			{
				Object f = (double) b.GetItem() + (double) d.GetItem();
				return f;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem b, IComparableItem d) 
			{
				Object f = (double) b.GetItem() - (double) d.GetItem();
				return f;
			}

			// compare
			public override int Compare(IComparableItem b, IComparableItem d)
			{
				double f = (double) this.Subtract(b, d);
				int l = (f == 0 ? 0 : (f > 0 ? 1 : -1));
				return l;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem b, int d)
			{
				IComparableItem f = b;
				return f;
			}
		}

		// decimal and decimal
		private class DecimalDecimalOperation : Operation
		{
			// instance
			public static DecimalDecimalOperation Instance = new DecimalDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Base of every decimal cell except the boolean ones, which supply their own
				// Compare. Decimal arithmetic is always checked, so a sum or difference beyond
				// decimal's range throws OverflowException instead of wrapping, and CompareValue
				// rewraps it with both type names.
				Object c = (decimal) a.GetItem() + (decimal) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - (decimal) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				decimal c = (decimal) this.Subtract(a, b);
				// The tests run in a different order from the other cells, but the result is the
				// same sign reduction: 1.5m against 2m gives -0.5m and so -1.
				int d = (c > 0 ? 1 : (c < 0 ? -1 : 0));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// decimal and long
		private class DecimalLongOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalLongOperation Instance = new DecimalLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Long converts implicitly to decimal, so decimal 2.5m plus long 3 gives 5.5m.
				// Compare comes from DecimalDecimalOperation and reaches this Subtract.
				Object c = (decimal) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// long and decimal
		private sealed class LongDecimalOperation : DecimalLongOperation
		{
			// instance
			public static new LongDecimalOperation Instance = new LongDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Long on the left and decimal on the right. Long 3 minus 0.5m computes 0.5m - 3 =
				// -2.5m in the base and returns 2.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Widens the long exactly into a new decimal item; long 7 becomes 7m.
				decimal c = (long) a.GetItem();
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// decimal and short
		private class DecimalShortOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalShortOperation Instance = new DecimalShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Short converts implicitly to decimal: decimal 1.5m minus short 2 gives -0.5m.
				Object c = (decimal) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// decimal and int
		private class DecimalIntOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalIntOperation Instance = new DecimalIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Int converts implicitly to decimal: decimal 10m minus int 4 gives 6m, and the
				// inherited Compare then gives 1.
				Object c = (decimal) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// short and decimal
		private sealed class ShortDecimalOperation : DecimalShortOperation
		{
			// instance
			public static new ShortDecimalOperation Instance = new ShortDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalShortOperation: short 2 minus 0.5m gives -(0.5m - 2) =
				// 1.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				decimal c = (short) a.GetItem();
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// int and decimal
		private sealed class IntDecimalOperation : DecimalIntOperation
		{
			// instance
			public static new IntDecimalOperation Instance = new IntDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalIntOperation: int 1 minus 2.5m gives -(2.5m - 1) = -1.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				decimal c = (int) a.GetItem();
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// decimal and float
		private class DecimalFloatOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalFloatOperation Instance = new DecimalFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// The float goes through the decimal constructor. It throws OverflowException for
				// NaN, infinity or magnitudes beyond decimal's range, and for finite values keeps
				// at most seven significant digits, so 0.1f becomes 0.1m.
				Object c = (decimal) a.GetItem() + new decimal((float) b.GetItem());
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - new decimal((float) b.GetItem());
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and decimal
		private sealed class FloatDecimalOperation : DecimalFloatOperation
		{
			// instance
			public static new FloatDecimalOperation Instance = new FloatDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalFloatOperation: the float is converted in the base, and
				// the reversed difference is negated.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// ConvertTo uses the same decimal constructor on the float, so its overflow and
				// rounding behaviour carries over.
				decimal c = new decimal((float) a.GetItem());
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// decimal and double
		private class DecimalDoubleOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalDoubleOperation Instance = new DecimalDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// The double goes through the decimal constructor, which keeps at most fifteen
				// significant digits and throws OverflowException for NaN, infinity or values
				// beyond decimal's range.
				Object c = (decimal) a.GetItem() + new decimal((double) b.GetItem());
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - new decimal((double) b.GetItem());
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and decimal
		private sealed class DoubleDecimalOperation : DecimalDoubleOperation
		{
			// instance
			public static new DoubleDecimalOperation Instance = new DoubleDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalDoubleOperation: double 3.0 minus 0.5m gives -(0.5m - 3)
				// = 2.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// A new decimal item is built from the double through the same constructor, so a
				// NaN value throws here.
				decimal c = new decimal((double) a.GetItem());
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// decimal and string
		private class DecimalStringOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalStringOperation Instance = new DecimalStringOperation();

			// parse a string value and return decimal value
			protected Decimal ParseDecimal(IComparableItem a)
			{
				try
				{
					// decimal.Parse follows the current culture. A failure is rethrown with
					// 'Parsing error' and the inner message, and the text itself is not quoted.
					Decimal c = decimal.Parse(a.GetItem().ToString());
					
					// set it
					a.SetTag(c);
					
					// return it
					return c;
				}
				catch (System.Exception d)
				{
					throw new System.Exception("Parsing error " + d.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// For example, decimal 1.5m plus '2' gives 3.5m, and the parsed 2m is passed to
				// the string item's SetTag.
				Object c = (decimal) a.GetItem() + this.ParseDecimal(b);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - this.ParseDecimal(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and decimal
		private sealed class StringDecimalOperation : DecimalStringOperation
		{
			// instance
			public static new StringDecimalOperation Instance = new StringDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalStringOperation: '10' minus 2.5m gives -(2.5m - 10) =
				// 7.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// subtract 
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// The parsed decimal is also passed to SetTag and returned in a new item.
				Decimal c = this.ParseDecimal(a);
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// decimal and boolean
		private class DecimalBooleanOperation : BooleanOperation
		{
			// instance
			public static DecimalBooleanOperation Instance = new DecimalBooleanOperation();

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				decimal c = (decimal) a.GetItem();
				decimal d = (bool) b.GetItem() ? 1 : 0;
						
				// The decimal difference is cut to int, so 2.9m against true gives (int) 1.9m = 1.
				// A difference outside int's range throws OverflowException, because
				// decimal-to-int conversion is checked.
				int e = (int) (c - d);
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// The comparison is by value against 1, so 1m and 1.00m both become true, and any
				// other value gives false.
				bool c = decimal.Compare((decimal) a.GetItem(), 1) == 0;
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// boolean and decimal
		private sealed class BooleanDecimalOperation : DecimalBooleanOperation
		{
			// instance
			public static new BooleanDecimalOperation Instance = new BooleanDecimalOperation();

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				// Mirror of DecimalBooleanOperation: true against 3m gives -(int)(3m - 1) = -2.
				int c = -base.Compare(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// byte and byte
		private class ByteByteOperation : Operation
		{
			// instance
			public static ByteByteOperation Instance = 
				new ByteByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// C# arithmetic on bytes promotes to int, so 10 minus 20 gives int -10 instead of
				// wrapping as a byte, and Compare unboxes an int.
				Object c = (byte) a.GetItem() + (byte) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (byte) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// byte and short
		private class ByteShortOperation : Operation
		{
			// instance
			public static ByteShortOperation Instance = 
				new ByteShortOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte plus short is an int. ConvertTo widens the byte into a new short item.
				Object c = (byte) a.GetItem() + (short) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (short) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((short) (byte) a.GetItem());
				return c;
			}
		}

		// byte and int
		private class ByteIntOperation : Operation
		{
			// instance
			public static ByteIntOperation Instance = new ByteIntOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte plus int is an int: byte 3 against int 5 gives -2 and so -1. ConvertTo
				// widens the byte into a new int item.
				Object c = (byte) a.GetItem() + (int) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (int) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				int c = (int) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((int) (byte) a.GetItem());
				return c;
			}
		}

		// byte and long
		private class ByteLongOperation : Operation
		{
			// instance
			public static ByteLongOperation Instance = new ByteLongOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte minus long is a long, so Compare unboxes a long. ConvertTo widens the byte
				// into a new long item.
				Object c = (byte) a.GetItem() + (long) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (long) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				long c = (long) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((long) (byte) a.GetItem());
				return c;
			}
		}

		// byte and float
		private class ByteFloatOperation : Operation
		{
			// instance
			public static ByteFloatOperation Instance = new ByteFloatOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte minus float is a float, which Compare reduces to its sign. ConvertTo widens
				// the byte into a new float item.
				Object c = (byte) a.GetItem() + (float) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (float) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				float c = (float) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((float) (byte) a.GetItem());
				return c;
			}
		}

		// byte and double
		private class ByteDoubleOperation : Operation
		{
			// instance
			public static ByteDoubleOperation Instance = new ByteDoubleOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte minus double is a double. ConvertTo widens the byte into a new double item.
				Object c = (byte) a.GetItem() + (double) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - (double) b.GetItem();
				return c;
			}

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				double c = (double) this.Subtract(a, b);
				int d = (c == 0 ? 0 : (c > 0 ? 1 : -1));
				return d;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = new LiteralValue((double) (byte) a.GetItem());
				return c;
			}
		}

		// short and byte
		private sealed class ShortByteOperation : ByteShortOperation
		{
			// instance
			public static new ShortByteOperation Instance = new ShortByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Reuses ByteShortOperation with swapped operands: short 300 minus byte 1 computes
				// 1 - 300 = -299 and returns 299. The Compare inherited from ByteShortOperation
				// reaches this Subtract.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(int) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// int and byte
		private sealed class IntByteOperation : ByteIntOperation
		{
			// instance
			public static new IntByteOperation Instance = 
				new IntByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of ByteIntOperation: int 2 minus byte 5 computes 5 - 2 = 3 and
				// returns -3.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(int) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// long and byte
		private sealed class LongByteOperation : ByteLongOperation
		{
			// instance
			public static new LongByteOperation Instance = new LongByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of ByteLongOperation. The base returns a long, which is why the
				// negation unboxes a long.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(long) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// float and byte
		private sealed class FloatByteOperation : ByteFloatOperation
		{
			// instance
			public static new FloatByteOperation Instance = new FloatByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of ByteFloatOperation. The base returns a float, which is why the
				// negation unboxes a float.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(float) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// double and byte
		private sealed class DoubleByteOperation : ByteDoubleOperation
		{
			// instance
			public static new DoubleByteOperation Instance = new DoubleByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of ByteDoubleOperation: double 1.5 minus byte 1 gives -(1 - 1.5) =
				// 0.5.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(double) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// decimal and byte
		private class DecimalByteOperation : DecimalDecimalOperation
		{
			// instance
			public static new DecimalByteOperation Instance = new DecimalByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte converts implicitly to decimal: decimal 2.5m plus byte 1 gives 3.5m.
				Object c = (decimal) a.GetItem() + (byte) b.GetItem();
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (decimal) a.GetItem() - (byte) b.GetItem();
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// byte and decimal
		private sealed class ByteDecimalOperation : DecimalByteOperation
		{
			// instance
			public static new ByteDecimalOperation Instance = new ByteDecimalOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of DecimalByteOperation: byte 4 minus 0.5m gives -(0.5m - 4) =
				// 3.5m.
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = -(decimal) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				decimal c = (byte) a.GetItem();
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// byte and string
		private class ByteStringOperation : ByteByteOperation
		{
			// instance
			public static new ByteStringOperation Instance = new ByteStringOperation();

			// parse the string value and return byte value
			protected byte ParseByte(IComparableItem a)
			{
				try
				{
					// NumberStyles.Integer allows surrounding white space and a leading sign, but
					// the range is 0 to 255. So ' 42 ' parses, while '-1' and '256' throw and are
					// reported as a parsing error.
					Byte b = byte.Parse(a.GetItem().ToString(), NumberStyles.Integer);
					
					// set it
					a.SetTag(b);
									
					// return it
					return b;
				}
				catch (System.Exception c)
				{
					throw new System.Exception("Parsing error " + c.Message);
				}
			}

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				// Byte plus byte promotes to int: byte 10 plus '5' gives int 15.
				Object c = (byte) a.GetItem() + this.ParseByte(b);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				Object c = (byte) a.GetItem() - this.ParseByte(b);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// string and byte
		private sealed class StringByteOperation : ByteStringOperation
		{
			// instance
			public static new StringByteOperation Instance = new StringByteOperation();

			// sum
			public override Object Add(IComparableItem a, IComparableItem b) 
			{
				Object c = base.Add(b, a);
				return c;
			}
					
			// difference
			public override Object Subtract(IComparableItem a, IComparableItem b) 
			{
				// Swapped form of ByteStringOperation: '9' minus byte 4 gives -(4 - 9) = 5.
				Object c = -(int) base.Subtract(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				byte c = this.ParseByte(a);
						
				IComparableItem d = new LiteralValue(c);
				return d;
			}
		}

		// byte and boolean
		private class ByteBooleanOperation : BooleanOperation
		{
			// instance
			public static ByteBooleanOperation Instance = new ByteBooleanOperation();

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				// A byte against a boolean read as 1 or 0, with an unreduced difference: byte 3
				// against true gives 2.
				byte c = (byte) a.GetItem();
				byte d = (bool) b.GetItem() ? (byte) 1 : (byte) 0;
						
				int e = c - d;
				return e;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				// Any nonzero byte becomes true, so 2 gives true and 0 gives false.
				IComparableItem c = new LiteralValue((byte) a.GetItem() != 0);
				return c;
			}
		}

		// boolean and byte
		private sealed class BooleanByteOperation : ByteBooleanOperation
		{
			// instance
			public static new BooleanByteOperation Instance = new BooleanByteOperation();

			// compare
			public override int Compare(IComparableItem a, IComparableItem b)
			{
				// Mirror of ByteBooleanOperation: false against byte 3 gives -(3 - 0) = -3.
				int c = -base.Compare(b, a);
				return c;
			}

			// conversion
			public override IComparableItem ConvertTo(IComparableItem a, int b)
			{
				IComparableItem c = a;
				return c;
			}
		}

		// simple type enumerator
		public sealed class SimpleType : System.IComparable<SimpleType>
		{
			/// <summary>
			/// nextIndex must stay declared before the instances. Static initializers run in text
			/// order, so each constructor call below takes the next number, from Byte 0 to General
			/// 10, and those numbers are the matrix positions and the keys of GetTypeName.
			/// Reordering these fields changes the indices and so which matrix row each type reads.
			/// </summary>
			private static int nextIndex = 0;
			public static SimpleType Byte = new SimpleType();
			public static SimpleType Short = new SimpleType();
			public static SimpleType Integer = new SimpleType();
			public static SimpleType Long = new SimpleType();
			public static SimpleType Float = new SimpleType();
			public static SimpleType Double = new SimpleType();
			public static SimpleType String = new SimpleType();
			public static SimpleType Boolean = new SimpleType();
			public static SimpleType Date = new SimpleType();
			public static SimpleType Decimal = new SimpleType();
			public static SimpleType General = new SimpleType();
			private int index = 0;

			private SimpleType()
			{
				// The post-increment gives the first instance created 0 and the next one 1.
				index = nextIndex++;
			}

			public int GetIndex()
			{
				int a;
				
				a = index;
				return a;
			}

			public int CompareTo(SimpleType a)
			{
				int b;
						
				// Orders by declaration position: Byte against General gives 0 - 10 = -10.
				b = index - a.index;
				return b;
			}
		}

		// zero values per data type
		private sealed class ZeroValues
		{
			/// <summary>
			/// Shared items created once, when this class is first used. GetZeroValue returns these
			/// same instances on every call.
			/// </summary>
			public static IComparableItem ByteZero = new LiteralValue((byte) 0);
			public static IComparableItem ShortZero = new LiteralValue((short) 0);
			public static IComparableItem IntZero = new LiteralValue(0);
			public static IComparableItem LongZero = new LiteralValue(0L);
			public static IComparableItem FloatZero = new LiteralValue(0.0f);
			public static IComparableItem DoubleZero = new LiteralValue(0.0d);
			public static IComparableItem EmptyString = new LiteralValue("");
			/// <summary>
			/// The boolean default is false.
			/// </summary>
			public static IComparableItem BooleanFalse = new LiteralValue(false);
			/// <summary>
			/// Captured once, when ZeroValues is initialized, so every later date, date-time or
			/// time zero reports that same moment.
			/// </summary>
			public static IComparableItem Now = new LiteralValue(DateTime.Now);
			public static IComparableItem DecimalZero = new LiteralValue(new decimal(0));
			/// <summary>
			/// Wraps null and is returned for DbType codes that have no zero defined.
			/// </summary>
			public static IComparableItem Null = new LiteralValue((object) null);
		}
	}
}
