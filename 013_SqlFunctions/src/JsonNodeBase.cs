using System;

namespace SqlFunctions
{
	/// <summary>
	/// Models a node of parsed json: its node kind, name, value, value kind and child nodes.
	/// </summary>
	internal abstract class JsonNodeBase<TNode>
	{
		public static int NodeNone = JsonTypeCodes.KindNone;
		public static int NodeObject = JsonTypeCodes.KindObject;
		public static int NodeArray = JsonTypeCodes.KindArray;
		public static int NodeKindLimit = JsonTypeCodes.KindValue;
		public static int DefaultValueKind = JsonTypeCodes.ValueNone;
		public static int ValueStringKind = JsonTypeCodes.ValueString;
		public static int ValueNumberKind = JsonTypeCodes.ValueNumber;
		public static int ValueBoolKind = JsonTypeCodes.ValueBool;
		public static int ValueNullKind = JsonTypeCodes.ValueNull;
		public static int ValueKindLimit = JsonTypeCodes.ValueRaw;

		private int kind;

		/// <summary>
		/// The name of the node holder or attribute name.</summary>
		private string nodeName;

		/// <summary>
		/// The value of the element.</summary>
		private string nodeValue;

		/// <summary>
		/// The type of value this node represents.</summary>
		private int valueType;

		/// <summary>
		/// Nodes nested (children) to this node, if any.</summary>
		private TypedList<TNode> childNodes;

		/// <summary>
		/// Extra parameter that can be used by extending mechanisms to track extra information.</summary>
		private TNode payload;

		/// <summary>
		/// Deep-copies an item so that a new node never shares children with the list it was built
		/// from.
		/// </summary>
		public abstract TNode CloneItem(TNode item);

		public JsonNodeBase() : this(NodeNone, null, null, DefaultValueKind)
		{
		}

		public JsonNodeBase(int nodeKind, string name, string value, int valueKind) : this(nodeKind, name, value, valueKind, null)
		{
		}

		/// <summary>
		/// Constructs the node.</summary>
		/// <param name="nodeKind">
		/// The kind of the node.</param>
		/// <param name="name">
		/// The name of the node, or attribute.</param>
		/// <param name="value">
		/// The value of the node.</param>
		/// <param name="valueKind">
		/// The type of value of this node.</param>
		/// <param name="children">
		/// Nodes that are cloned as children of this node.</param>
		public JsonNodeBase(int nodeKind, string name, string value, int valueKind, TypedList<TNode> children)
		{
			SetNodeKind(nodeKind);
			SetName(name);
			SetValue(value);
			SetValueKind(valueKind);
			if (children != null)
			{
				childNodes = new TypedList<TNode>(children.GetCount());
				for (int i = 0; i < children.GetCount(); i++)
				{
					TNode clone = CloneItem(children.GetElement(i));
					childNodes.Add(clone);
				}
			}
			else
			{
				childNodes = new TypedList<TNode>();
			}
		}

		/// <summary>
		/// Gets the list of child nodes.</summary>
		public TypedList<TNode> GetChildren()
		{
			return childNodes;
		}

		/// <summary>
		/// Gets the child at the specified index.</summary>
		public TNode GetChild(int index)
		{
			return childNodes.GetElement(index);
		}

		/// <summary>
		/// Adds the specified node to the child list.</summary>
		public void AddChild(TNode child)
		{
			GetChildren().Add(child);
		}

		/// <summary>
		/// Clears all child nodes.</summary>
		public void ClearChildren()
		{
			GetChildren().Clear();
		}

		/// <summary>
		/// Sets the extra object tracked for this node.</summary>
		public void SetPayload(TNode item)
		{
			payload = item;
		}

		/// <summary>
		/// Retrieves the extra object tracked for this node.</summary>
		public TNode GetPayload()
		{
			return payload;
		}

		/// <summary>
		/// Gets the node kind.</summary>
		public int GetNodeKind()
		{
			return kind;
		}

		/// <summary>
		/// Sets the node kind.</summary>
		public void SetNodeKind(int nodeKind)
		{
			// The node kind must be below NodeKindLimit, so the value kind is never accepted as a
			// node kind.
			if (nodeKind < 0 || nodeKind >= NodeKindLimit)
			{
				throw new DetailedException("JsonElement Error", "Invalid JsonElement node type.");
			}
			kind = nodeKind;
		}

		/// <summary>
		/// Retrieves the node name.</summary>
		public string GetName()
		{
			return nodeName;
		}

		/// <summary>
		/// Sets the node name.</summary>
		public void SetName(string name)
		{
			// A null name is stored as an empty string, so GetName never returns null.
			if (Utilities.IsNullOrEmpty(name))
			{
				nodeName = "";
			}
			else
			{
				nodeName = name;
			}
		}

		/// <summary>
		/// Gets the value for this node, if any.</summary>
		public string GetValue()
		{
			return nodeValue;
		}

		/// <summary>
		/// Writes the value as json markup.</summary>
		/// <param name="output">
		/// The characters buffer to append the value to.</param>
		public void WriteValue(TextBuilder output)
		{
			// A null value is written as null, whatever its value kind.
			if (valueType == ValueNullKind || nodeValue == null)
			{
				output.uS("null");
			}
			else if (valueType == ValueStringKind && !Utilities.IsNullOrEmpty(nodeValue))
			{
				Utilities.EscapeJsonInto(nodeValue, output);
			}
			else if ((valueType == ValueStringKind || kind == NodeNone) && "".Equals(nodeValue))
			{
				output.uS("\"\"");
			}
			else if (valueType == ValueBoolKind)
			{
				// Boolean text is lower-cased, so "True" is written as true.
				output.uS(nodeValue.ToLower());
			}
			else
			{
				output.uS(nodeValue);
			}
		}

		/// <summary>
		/// Sets the value of the node.</summary>
		public void SetValue(string value)
		{
			nodeValue = value;
		}

		/// <summary>
		/// Gets the type of value this node represents.</summary>
		public int GetValueKind()
		{
			return valueType;
		}

		/// <summary>
		/// Sets the type of value this node represents.</summary>
		public void SetValueKind(int valueKind)
		{
			// Raw (5) and above are rejected, so the highest accepted value kind is null (4).
			if (valueKind < 0 || valueKind >= ValueKindLimit)
			{
				throw new DetailedException("JsonElement Error", "Invalid JsonElement value type.");
			}
			valueType = valueKind;
		}
	}
}
