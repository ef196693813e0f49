/*
 * Renders an ElementNode tree as extended JSON text: Serialize clears a shared TextBuffer, Write
 * recurses through objects and arrays, and WriteScalar formats each value. The quoteNames flag
 * picks between wrapper objects such as { "$oid": ... } and constructor calls such as
 * ObjectId("..."). The second constructor flag, kept in indent, changes only how dates are
 * written. GetResult returns the text of the latest Serialize, or null before the first.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;

#endregion

namespace MongoDbProvider
{
	internal sealed class ExtendedJsonWriter : ISink
	{
		readonly bool quoteNames;
		String json = null;
		readonly TextBuffer writeBuffer;
		private Boolean indent = false;

		public ExtendedJsonWriter(bool quoteNames, bool supportISODate)
		{
			this.quoteNames = quoteNames;
			this.indent = supportISODate;
			writeBuffer = new TextBuffer();
		}

		public void Serialize(ElementNode element)
		{
			// Reusing one buffer means each call replaces the previous result rather than adding
			// to it.
			writeBuffer.SetLength(0);
			Write(writeBuffer, element, false);

			json = writeBuffer.ToString();
		}

		public object GetResult()
		{
			object result = json;
			return result;
		}

		private void WriteNamed(TextBuffer b, ElementNode element)
		{
			if (null != element)
			{
				// Write out the name if this is wrapped in a map element
				if (element.Name != null)
				{
					// Names are quoted whether or not quoteNames is set.
					b.Append("\"").Append(element.Name).Append("\"").Append(": ");
				}

				Write(b, element, true);
			}
		}

		public static void WriteObjectId(TextBuffer b, String s)
		{
			b.Append("{ \"$oid\": \"").Append(s).Append("\" }");
		}

		public static void WriteNumberLong(TextBuffer b, long l)
		{
			b.Append("{ \"$numberLong\": \"").Append((object)l).Append("\" }");
		}

		public static void WriteNumberDecimal(TextBuffer b, Object bdm)
		{
			b.Append("{ \"$numberDecimal\": \"").Append(bdm).Append("\" }");
		}

		public static void WriteDate(TextBuffer b, object d)
		{
			b.Append("{ \"$date\": \"").Append(d).Append("\" }");
		}

		public static void WriteTimestamp(TextBuffer b, int t, int inc)
		{
			b.Append("{ \"$timestamp\": { \"t\": ").Append((object)t).Append(", \"i\": ").Append((object)inc).Append(" } }");
		}

		public static void WriteBinData(TextBuffer b, string base64, int binaryType)
		{
			b.Append("{ \"$binary\": \"").Append(base64).Append("\", \"$type\": \"").Append((object)binaryType).Append("\" }");
		}

		private void Write(TextBuffer b, ElementNode element, Boolean isSimple)
		{
			// The low byte chooses the case, yet WriteScalar gets the full Type: 65535 masks to
			// 255 here and then takes WriteScalar's string-or-null case.
			switch (element.Type & 0xff)
			{
				case 1:
				case 2:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 127:
				case 255:
					WriteScalar(b, element.Type, element.Subtype, element.Value, isSimple);
					break;

				case 3:
					b.Append("{");

					bool first = true;

					// The separator goes before every child but the first, so children a and b
					// give {a, b} with no leading or trailing comma.
					for (int i = 0; i < element.GetChildCount(); i++)
					{
						if (!first)
							b.Append(", ");

						WriteNamed(b, element.GetChild(i));
						first = false;
					}

					b.Append("}");
					break;

				case 4:
					b.Append("[");

					bool firstArray = true;

					for (int i = 0; i < element.GetChildCount(); i++)
					{
						if (!firstArray)
							b.Append(", ");

						// Array items go through Write with isSimple true and without WriteNamed,
						// so only their values appear.
						Write(b, element.GetChild(i), true);
						firstArray = false;
					}

					b.Append("]");
					break;
			}
		}

		public void WriteScalar(TextBuffer b, int currentType, Int32 binarySubType, object element, bool isSimple)
		{
			string strElement;
			int h;
			long l;

			switch (currentType)
			{
				case 2:
				case 65535:
					if (element == null)
					{
						b.Append("null");
						return;
					}
					else
					{
						strElement = (String)element;

						// An empty string is written as two quotes directly rather than through
						// WriteEscaped.
						if (strElement.Length == 0)
							b.Append("\"\"");
						else
							StringUtil.WriteEscaped(strElement, isSimple, b);
						break;
					}

				case 7:
					if (this.quoteNames)
					{
						WriteObjectId(b, ((String)element));
					}
					else
					{
						WriteConstructor(b, ObjectIdType, element, true);
					}
					break;

				case 18:
					if (this.quoteNames)
					{
						WriteNumberLong(b, (long)element);
					}
					else
					{
						WriteConstructor(b, NumberLongType, element, true);
					}
					break;

				case 19:
					if (this.quoteNames)
					{
						WriteNumberDecimal(b, element);
					}
					else
					{
						WriteConstructor(b, NumberDecimalType, element, true);
					}
					break;

				case 9:
					// With both flags set, the date value is written as is, so it need not be a
					// long; otherwise it is cast to long milliseconds.
					if (this.quoteNames && this.indent)
					{
						WriteDate(b, element);
					}
					else
					{
						long milis = (long)element;

						if (this.quoteNames)
						{
							// Only non-negative milliseconds become an ISO string; a negative
							// value such as -1000 is written as its number inside the quotes.
							if (milis >= 0)
							{
								b.Append("{ \"$date\": \"");
								BsonTimeConverter.WriteIsoDate(b, milis);
								b.Append("\" }");
							}
							else
								WriteDate(b, milis);
						}
						else
						{
							OpenConstructor(b, IsoDateType, true);
							BsonTimeConverter.WriteIsoDate(b, milis);
							CloseConstructor(b, true);
						}
					}
					break;

				case 17:
					l = (long)element;

					// The upper 32 bits give t and the lower 32 bits give i: a value of (5L << 32)
					// | 3 writes t 5 and i 3, or Timestamp(5, 3) when names are not quoted.
					h = (int)(l >> 32 & 0xffffffffL);
					int inc = (int)(l & 0xffffffffL);

					if (this.quoteNames)
					{
						WriteTimestamp(b, h, inc);
					}
					else
					{
						WriteConstructor(b, TimestampType, (h + ", " + inc), false);
					}
					break;

				case 5:

					int type = (int)binarySubType;
					strElement = (string)element;

					if (this.quoteNames)
					{
						WriteBinData(b, strElement, type);
					}
					else
					{
						// With isSimple false the constructor does not quote its whole argument,
						// so the subtype stays a bare number before the quoted base64 text.
						WriteConstructor(b, BinDataType, type + ", \"" + strElement + "\"", false);
					}
					break;

				case 10:
					b.Append("null");
					break;

				case 1:
					if (element == null)
					{
						b.Append("null");
						return;
					}

					b.Append(element);
					break;

				case 6:
				case 8:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 127:
				case 255:
					b.Append(element);
					break;
			}
		}

		/// <summary>
		/// With isSimple the argument is wrapped in quotes, giving ObjectId("abc"); without it, the
		/// argument is written raw, giving Timestamp(5, 3).
		/// </summary>
		public static void OpenConstructor(TextBuffer b, String function, Boolean isSimple)
		{
			if (isSimple)
				b.Append(function).Append("(\"");
			else
				b.Append(function).Append("(");
		}

		public static void CloseConstructor(TextBuffer b, Boolean isSimple)
		{
			if (isSimple)
			{
				b.Append("\")");
			}
			else
			{
				b.Append(")");
			}
		}

		public static void WriteConstructor(TextBuffer b, string s, Object o, bool isSimple)
		{
			OpenConstructor(b, s, isSimple);
			b.Append(o);
			CloseConstructor(b, isSimple);
		}

		/// <summary>
		/// Builds the same constructor text as WriteConstructor in a fresh buffer and returns it as
		/// a string.
		/// </summary>
		public static String FormatConstructor(String op, String param, bool isSimple)
		{
			TextBuffer b = new TextBuffer();
			WriteConstructor(b, op, param, isSimple);
			string result = b.ToString();
			return result;
		}

		public static int[] SplitLong(long val)
		{
			// Splits into the high and low 32-bit halves; -1L gives { -1, -1 } because each half
			// is all ones.
			int h = (int)(val >> 32 & 0xffffffffL);
			int l = (int)(val & 0xffffffffL);
			int[] result;
			int[] singleArrayFunc = new int[2] { h, l };
			result = singleArrayFunc;

			return result;
		}

		/// <summary>
		/// Constructor names for the shell-style forms; as public static non-readonly fields, any
		/// assignment changes the output of every writer.
		/// </summary>
		public static string ObjectIdType = "ObjectId";
		public static String IsoDateType = "ISODate";
		public static String TimestampType = "Timestamp";
		public static String NumberLongType = "NumberLong";
		public static String NumberIntType = "NumberInt";
		public static String BinDataType = "BinData";
		public static String NumberDecimalType = "NumberDecimal";
	}
}
