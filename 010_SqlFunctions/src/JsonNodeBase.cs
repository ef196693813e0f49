/*
 * Generic tree node holding a kind code, a name, text, a value kind code, a child list and a
 * parent. Both codes are range-checked against the JsonCodes counts. Subclasses supply CloneNode,
 * which the constructor uses to copy a given child list. WriteValue turns the text into a JSON
 * scalar according to its value kind.
 */
using System;
using System.Data.Common;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions
{
	internal abstract class JsonNodeBase<TNode>
	{
		private int kind;
		private string name;
		private string text;
		private int valueType;
		private GrowList<TNode> childNodes;
		private TNode parent;
		
		public abstract TNode CloneNode(TNode source);

		public JsonNodeBase() : this(DefaultNodeKind, null, null, DefaultValueKind)
		{
		}
		public JsonNodeBase(int nodeKind, string elementName) : this(nodeKind, elementName, null, DefaultValueKind)
		{
		}
		public JsonNodeBase(int nodeKind, string elementName, string textValue, int valueKind) : this(nodeKind, elementName, textValue, valueKind, null)
		{
		}
		/// <summary>
		/// Each entry of a given child list is cloned through CloneNode into a new list; with
		/// JsonNode's CloneNode, this is a deep copy.
		/// </summary>
		public JsonNodeBase(int nodeKind, string elementName, string textValue, int valueKind, GrowList<TNode> children)
		{
			SetNodeKind(nodeKind);
			SetElementName(elementName);
			SetTextValue(textValue);
			SetValueKind(valueKind);

			if(children != null)
			{
				// Create a deep copy of the child collection.
				childNodes = new GrowList<TNode>(children.I());
				for(int index=0; index < children.I(); index++)
				{
					TNode newnode = CloneNode(children.W(index));
					childNodes.Add(newnode);
				}

			}
			else
			{
				childNodes = new GrowList<TNode>();
			}
		}

		/// <summary>
		/// Returns the live list, which AddChild and ClearChildren change in place.
		/// </summary>
		public GrowList<TNode> GetChildren()
		{
			GrowList<TNode> result = childNodes;
			return result;
		}

		public TNode GetChild(int index)
		{
			TNode child = childNodes.W(index);
			return child;
		}

		public void AddChild(TNode child)
		{
			GetChildren().Add(child);
		}

		public void ClearChildren()
		{
			GetChildren().Clear();
		}

		/// <summary>
		/// Neither AddChild nor any constructor sets the parent; only this setter does.
		/// </summary>
		public void SetParent(TNode node)
		{
			parent = node;
		}

		public TNode GetParent()
		{
			TNode result = parent;
			return result;
		}

		public int GetNodeKind()
		{
			int result = kind;
			return result;
		}

		public void SetNodeKind(int nodeKind)
		{
			// Valid node kinds run from 0 to NodeKindCount - 1, that is, 0 to 2.
			if(nodeKind < 0 || nodeKind >= NodeKindCount)
				throw new LogException("JsonElement Error", "Invalid JsonElement node type.");

			kind = nodeKind;
		}

		public string GetElementName()
		{
			string result = name;
			return result;
		}

		public void SetElementName(string elementName)
		{
			if(StringUtil.Xh(elementName))
				name = "";
			else
				name = elementName;
		}

		public string GetTextValue()
		{
			string result = text;
			return result;
		}

		public void WriteValue(SqlTextBuilder builder)
		{
			// A null value kind or null text gives null. Otherwise, non-empty string text goes
			// through StringUtil.Ks, and empty text on a string or DefaultNodeKind node gives two
			// quotes. Booleans are lower-cased (True becomes true), and numbers and undefined
			// kinds pass as stored.
			if(valueType == NullValueKind || text == null)
			{
				builder.Ym("null");
			}
			else
			{
				if(valueType == StringValueKind && !"".Equals(text))
					StringUtil.Ks(text, builder);
				else if((valueType == StringValueKind || this.kind == DefaultNodeKind) && "".Equals(text))
					builder.Ym("\"\"");
				else if(valueType == BooleanValueKind)
					builder.Ym(text.ToLower());
				else
					builder.Ym(text);
			}
		}

		public void SetTextValue(string textValue)
		{
			text = textValue;
		}

		public int GetValueKind()
		{
			int result = valueType;
			return result;
		}

		public void SetValueKind(int valueKind)
		{
			if(valueKind < 0 || valueKind >= ValueKindCount)
				throw new LogException("JsonElement Error", "Invalid JsonElement value type.");

			valueType = valueKind;
		}

		/// <summary>
		/// These are copied from JsonCodes when this type initializes. Because they are non-const
		/// statics, a later reassignment on either side is not mirrored.
		/// </summary>
		public static int DefaultNodeKind = JsonCodes.NoneKind;
		public static int ObjectNodeKind = JsonCodes.ObjectKind;
		public static int ArrayNodeKind = JsonCodes.ArrayKind;
		public static int NodeKindCount = JsonCodes.KindCount;
		
		public static int DefaultValueKind = JsonCodes.UndefinedValue;
		public static int StringValueKind = JsonCodes.StringValue;
		public static int NumberValueKind = JsonCodes.NumberValue;
		public static int BooleanValueKind = JsonCodes.BooleanValue;
		public static int NullValueKind = JsonCodes.NullValue;
		public static int ValueKindCount = JsonCodes.ValueKindCount;
	}
}
