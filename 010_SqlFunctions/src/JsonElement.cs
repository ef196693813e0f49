/*
 * Holds one element of a tree that WriteTo turns into JSON text: a name, a string value, a type
 * code from 0 to 5, and a ValueList of children. WriteTo recurses through the children with one
 * shared SqlTextBuilder. It passes brackets, keys and commas, plus CRLF breaks and two-space
 * indents when pretty. Elements named "Row" get no key, and "~empty~" writes an empty key.
 */
using System;
using System.Data.Common;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions
{
	internal class JsonElement
	{
		private string name;
		private string value;
		private int elementType;
		private ValueList children;

		public JsonElement() : this(null, null, ScalarType, null)
		{
		}
		/// <summary>
		/// SetElementName runs while children is still null, so its own check cannot throw here.
		/// Instead, the childList test below throws when StringUtil.Xh holds for the name and
		/// childList.T() is positive.
		/// </summary>
		public JsonElement(string elementName, string elementValue, int type, ValueList childList)
		{
			SetElementName(elementName);
			SetValue(elementValue);
			SetElementType(type);
			if(childList == null)
				children = new ValueList();
			else if(StringUtil.Xh(elementName) & childList.T() > 0)
				throw new LogException("JsonElement Error", "You must specify an element name.");
			else
				children = childList;
		}

		public string GetElementName()
		{
			string result = name;
			return result;
		}

		public void SetElementName(string elementName)
		{
			// After construction children is never null, so from then on any name for which
			// StringUtil.Xh holds is rejected. The empty-name assignment below is reachable only
			// from the constructor.
			if(children != null & StringUtil.Xh(elementName))
				throw new LogException("JsonElement Error", "You must specify an element name.");

			if(StringUtil.Xh(elementName))
				name = "";
			else
				name = elementName;
		}

		public string GetValue()
		{
			string result = value;
			return result;
		}

		public string GetFormattedValue()
		{
			string result;

			if(elementType == NoneType && !StringUtil.Xh(value))
				result = StringUtil.nX(value);
			else if((elementType == NoneType || elementType == ScalarType) & "".Equals(value))
				result = "\"\"";
			else
				result = value;

			return result;
		}

		public void SetValue(string elementValue)
		{
			value = elementValue;
		}

		public int GetElementType()
		{
			int result = elementType;
			return result;
		}

		public void SetElementType(int type)
		{
			if(type < 0 || type > ArrayType)
				throw new LogException("JsonElement Error", "Invalid JsonElement type.");

			elementType = type;
		}

		public ValueList GetChildren()
		{
			ValueList result = children;
			return result;
		}

		public JsonElement GetChild(int index)
		{
			JsonElement child = (JsonElement)children.S(index);
			return child;
		}

		public void WriteTo(string indent, SqlTextBuilder builder, bool pretty)
		{
			bool hasChildren = GetChildren().T() > 0;
			string newLine = pretty ? "\r\n" : "";

			// A newline is passed only when builder.U() is positive, so an element written first
			// gets no leading break.
			if(builder.U() > 0)
			{
				builder.Ym(newLine);
			}

			if(!hasChildren & StringUtil.Xh(GetElementName()))
			{
				builder.Ym(indent);

				if(GetElementType() == NoneType)
					builder.Ym("\"");
				
				builder.Ym(this.GetValue());

				if(GetElementType() == NoneType)
					builder.Ym("\"");
				
			}
			else
			{
				// "Row" elements never get a key. If the first child is also named "Row" this
				// becomes an array; an ObjectType becomes an unkeyed object; otherwise no bracket
				// is opened, and the pretty case instead calls StringUtil2.d on the indent and
				// builder.C.
				if(GetElementName().Equals("Row"))
				{
					if(hasChildren && GetChild(0).GetElementName().Equals("Row"))
					{
						builder.Ym(indent).Ym("[");
					}
					else if(GetElementType() == ObjectType)
					{
						builder.Ym(indent).Ym("{");
					}
					else if(pretty)
					{
						indent = StringUtil2.d(indent, 2);
						builder.C(builder.U() - 2);
					}
				}
				else
				{
					if(builder.U() > 0)
					{
						builder.Ym(indent).Ym("\"");
					
						if(!GetElementName().Equals("~empty~"))
							builder.Ym(GetElementName());
						
						builder.Ym("\":");
						
						if(pretty)
							builder.Ym(" ");
						
					}


					// "[" opens for an ArrayType whose value satisfies StringUtil.Xh, or for a
					// non-object whose first child is a "Row". Otherwise "{" opens when there are
					// children, or for an ObjectType unless its value both fails Xh and starts
					// with '{'.
					if(GetElementType() == ArrayType && StringUtil.Xh(value) || (GetElementType() != ObjectType && hasChildren && GetChild(0).GetElementName().Equals("Row")))
						builder.Ym("[");
					else if(!((GetElementType() != ObjectType || !StringUtil.Xh(this.GetValue()) && this.GetValue().IndexOf('{') == 0) && !hasChildren))
						builder.Ym("{");
				}

				if(!hasChildren){
					if(value != null)
						builder.Ym(GetFormattedValue());

					// The closing rules mirror the opening ones. For example, an ObjectType leaf
					// whose value fails Xh and already starts with '{' and ends with '}' is
					// written as stored, with no braces added.
					if(GetElementType() == ArrayType && StringUtil.Xh(value))
						builder.Ym("]");
					else if(!(GetElementType() != ObjectType || !StringUtil.Xh(this.GetValue()) && this.GetValue().LastIndexOf('}') == this.GetValue().Length - 1))
						builder.Ym("}");
				}
				else{
					for(int index=0; index < GetChildren().T(); index++)
					{
						if(index > 0)
						{
							builder.Ym(",");
						}
						if(!pretty)
						{
							GetChild(index).WriteTo("", builder, pretty);
						}
						else
						{
							GetChild(index).WriteTo(indent + "  ", builder, pretty);
						}
					}
					if(GetElementName().Equals("Row"))
					{
						if(hasChildren && GetChild(0).GetElementName().Equals("Row"))
						{
							builder.Ym(newLine).Ym(indent).Ym("]");
						}
						else if(GetElementType() == ObjectType)
						{
							builder.Ym(newLine).Ym(indent).Ym("}");
						}
					}
					else
					{
						// This uses the same array test as the opening. Since this branch always
						// has children, every other named element closes with "}".
						if(GetElementType() == ArrayType && StringUtil.Xh(value) || (GetElementType() != ObjectType && hasChildren && GetChild(0).GetElementName().Equals("Row")))
							builder.Ym(newLine).Ym(indent).Ym("]");
						else if(GetElementType() == ObjectType || hasChildren)
							builder.Ym(newLine).Ym(indent).Ym("}");
					}
				}
			}
		}
		public static int NoneType = 0;
		public static int TextType = 1;
		public static int NumberType = 2;
		public static int ScalarType = 3;
		
		public static int ObjectType = 4;
		
		public static int ArrayType = 5;
	}
}
