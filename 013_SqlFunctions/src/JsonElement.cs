/*
 * Serializes a tree of named elements into JSON text. Each element holds a name, a string value, a
 * type code from 0 to 5 and a child list. WriteElement walks the tree depth-first, recursing into
 * each child with the same TextBuilder. It picks brackets from the type, from whether children
 * exist and from whether elements are named "Row". A childless object whose value already begins
 * or ends with a brace gets no duplicate brace.
 */
using System;

namespace SqlFunctions
{
	internal class JsonElement
	{
		public static int TypeNone = 0;
		public static int TypeString = 1;
		public static int TypeNumber = 2;
		public static int TypeBoolean = 3;
		public static int TypeObject = 4;
		public static int TypeArray = 5;

		private string elementName;
		private string elementValue;
		private int elementType;
		private ObjectList children;

		public JsonElement() : this(null, null, TypeBoolean, null)
		{
		}

		/// <summary>
		/// SetElementName runs while children is still null, so its name check is skipped here and
		/// only a non-empty child list demands a name. After construction children is never null,
		/// so any later SetElementName call rejects an empty name.
		/// </summary>
		public JsonElement(string name, string value, int type, ObjectList childList)
		{
			SetElementName(name);
			SetElementValue(value);
			SetElementType(type);
			if (childList == null)
			{
				children = new ObjectList();
			}
			else
			{
				if (Utilities.IsNullOrEmpty(name) && childList.GetCount() > 0)
				{
					throw new DetailedException("JsonElement Error", "You must specify an element name.");
				}
				children = childList;
			}
		}

		public string GetElementName()
		{
			return elementName;
		}

		public void SetElementName(string name)
		{
			if (children != null && Utilities.IsNullOrEmpty(name))
			{
				throw new DetailedException("JsonElement Error", "You must specify an element name.");
			}
			if (Utilities.IsNullOrEmpty(name))
			{
				// Null names are stored as "", so GetElementName never returns null and
				// WriteElement can call Equals on it directly.
				elementName = "";
			}
			else
			{
				elementName = name;
			}
		}

		public string GetElementValue()
		{
			return elementValue;
		}

		public string GetDisplayValue()
		{
			// A non-empty TypeNone value goes through Utilities.EscapeJsonQuoted. An empty
			// TypeNone or TypeBoolean value becomes two quote characters. Every other case returns
			// the value unchanged, possibly null.
			if (elementType == TypeNone && !Utilities.IsNullOrEmpty(elementValue))
			{
				return Utilities.EscapeJsonQuoted(elementValue);
			}
			if ((elementType == TypeNone || elementType == TypeBoolean) && "".Equals(elementValue))
			{
				return "\"\"";
			}
			return elementValue;
		}

		public void SetElementValue(string value)
		{
			elementValue = value;
		}

		public int GetElementType()
		{
			return elementType;
		}

		public void SetElementType(int type)
		{
			if (type < 0 || type > 5)
			{
				throw new DetailedException("JsonElement Error", "Invalid JsonElement type.");
			}
			elementType = type;
		}

		public ObjectList GetChildren()
		{
			return children;
		}

		public JsonElement GetChild(int index)
		{
			return (JsonElement) children.GetItem(index);
		}

		public void WriteElement(string indent, TextBuilder output, bool pretty)
		{
			bool hasChildren = GetChildren().GetCount() > 0;
			string newLine = pretty ? "\r\n" : "";
			if (output.B() > 0)
			{
				output.uS(newLine);
			}
			// An unnamed childless element is written without a key. Its value is quoted for
			// TypeNone but, unlike GetDisplayValue, not escaped.
			if (!hasChildren && Utilities.IsNullOrEmpty(GetElementName()))
			{
				output.uS(indent);
				if (GetElementType() == TypeNone)
				{
					output.uS("\"");
				}
				output.uS(GetElementValue());
				if (GetElementType() == TypeNone)
				{
					output.uS("\"");
				}
				return;
			}

			// rowArray holds when the first child is named "Row". Such an element opens "[" unless
			// it is TypeObject, and an element that is itself named "Row" never gets a key.
			bool rowArray = hasChildren && GetChild(0).GetElementName().Equals("Row");
			bool isRow = GetElementName().Equals("Row");
			bool opensArray = (GetElementType() == TypeArray && Utilities.IsNullOrEmpty(elementValue))
				|| (GetElementType() != TypeObject && rowArray);

			if (isRow)
			{
				if (rowArray)
				{
					output.uS(indent).uS("[");
				}
				else if (GetElementType() == TypeObject)
				{
					output.uS(indent).uS("{");
				}
				else if (pretty)
				{
					// A "Row" element that is neither a row array nor an object opens no bracket.
					// When pretty, indent goes through StringSlicer.c and output through output.U,
					// both by 2, matching the two spaces added per level at the recursive call.
					indent = StringSlicer.c(indent, 2);
					output.U(output.B() - 2);
				}
			}
			else
			{
				// A key is written only while output.B() is non-zero, so the first element written
				// gets none. The name "~empty~" yields the key "".
				if (output.B() > 0)
				{
					output.uS(indent).uS("\"");
					if (!GetElementName().Equals("~empty~"))
					{
						output.uS(GetElementName());
					}
					output.uS("\":");
					if (pretty)
					{
						output.uS(" ");
					}
				}
				if (opensArray)
				{
					output.uS("[");
				}
				else if (hasChildren || (GetElementType() == TypeObject
					&& (Utilities.IsNullOrEmpty(GetElementValue()) || GetElementValue().IndexOf('{') != 0)))
				{
					output.uS("{");
				}
			}

			if (!hasChildren)
			{
				if (elementValue != null)
				{
					output.uS(GetDisplayValue());
				}
				// Closing mirrors opening: an empty array value gets "]", and an object value that
				// is empty or does not end with '}' gets "}".
				if (GetElementType() == TypeArray && Utilities.IsNullOrEmpty(elementValue))
				{
					output.uS("]");
				}
				else if (GetElementType() == TypeObject
					&& (Utilities.IsNullOrEmpty(GetElementValue()) || GetElementValue().LastIndexOf('}') != GetElementValue().Length - 1))
				{
					output.uS("}");
				}
			}
			else
			{
				for (int i = 0; i < GetChildren().GetCount(); i++)
				{
					if (i > 0)
					{
						output.uS(",");
					}
					if (pretty)
					{
						GetChild(i).WriteElement(indent + "  ", output, pretty);
					}
					else
					{
						GetChild(i).WriteElement("", output, pretty);
					}
				}
				// A "Row" element that opened no bracket closes none.
				if (isRow)
				{
					if (rowArray)
					{
						output.uS(newLine).uS(indent).uS("]");
					}
					else if (GetElementType() == TypeObject)
					{
						output.uS(newLine).uS(indent).uS("}");
					}
				}
				else if (opensArray)
				{
					output.uS(newLine).uS(indent).uS("]");
				}
				else
				{
					output.uS(newLine).uS(indent).uS("}");
				}
			}
		}
	}
}
