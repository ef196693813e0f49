/*
 * Serializes JsonNode trees as JSON, choosing brackets from the node kind rather than from names.
 * CloneItem supplies the deep copy that the base constructor applies to a given child list.
 * WriteJson recurses through the children and hands leaf values to the base WriteValue.
 */
using System;

namespace SqlFunctions
{
	internal class JsonNode : JsonNodeBase<JsonNode>
	{
		public JsonNode() : this(NodeNone, null, null, DefaultValueKind)
		{
		}

		public JsonNode(int nodeKind) : this(nodeKind, null, null, DefaultValueKind)
		{
		}

		public JsonNode(int nodeKind, string name) : this(nodeKind, name, null, DefaultValueKind)
		{
		}

		public JsonNode(int nodeKind, string name, string value) : this(nodeKind, name, value, DefaultValueKind)
		{
		}

		public JsonNode(int nodeKind, string name, string value, int valueKind) : this(nodeKind, name, value, valueKind, null)
		{
		}

		public JsonNode(int nodeKind, string name, string value, int valueKind, TypedList<JsonNode> children) : base(nodeKind, name, value, valueKind, children)
		{
		}

		public override JsonNode CloneItem(JsonNode item)
		{
			// Copies kind, name, value and value kind, then recurses into each child. The payload
			// is not copied.
			JsonNode clone = new JsonNode(item.GetNodeKind(), item.GetName(), item.GetValue(), item.GetValueKind());
			for (int i = 0; i < item.GetChildren().GetCount(); i++)
			{
				clone.AddChild(CloneItem(item.GetChild(i)));
			}
			return clone;
		}

		public void WriteJson(string indent, TextBuilder output, bool pretty)
		{
			bool hasChildren = GetChildren().GetCount() > 0;
			string newLine = pretty ? "\r\n" : "";
			if (output.B() > 0)
			{
				output.uS(newLine);
			}
			// An unnamed NodeNone node is written without a key, and WriteValue writes null for a
			// null value.
			if (GetNodeKind() == NodeNone && Utilities.IsNullOrEmpty(GetName()))
			{
				output.uS(indent);
				WriteValue(output);
				return;
			}

			if (output.B() > 0)
			{
				// Object and array nodes skip the key when they are unnamed or when their payload
				// is an array node. Every other node writes "name": unless output.B() is zero, so
				// the first node written has no key.
				bool unnamed = (GetNodeKind() == NodeObject || GetNodeKind() == NodeArray)
					&& (GetName().Length == 0 || (GetPayload() != null && GetPayload().GetNodeKind() == NodeArray));
				if (unnamed)
				{
					output.uS(indent);
				}
				else
				{
					output.uS(indent).uS("\"");
					if (!GetName().Equals("~empty~"))
					{
						output.uS(GetName());
					}
					output.uS("\":");
					if (pretty)
					{
						output.uS(" ");
					}
				}
			}
			if (GetNodeKind() == NodeArray)
			{
				output.uS("[");
			}
			else if (GetNodeKind() == NodeObject)
			{
				output.uS("{");
			}

			if (!hasChildren)
			{
				// A childless object or array writes its value only when it is non-null. An array
				// with any non-empty value must carry its own "]". An object value that ends in
				// '}' gets no added closing brace.
				if (GetNodeKind() == NodeNone || GetValue() != null)
				{
					WriteValue(output);
				}
				if (GetNodeKind() == NodeArray && Utilities.IsNullOrEmpty(GetValue()))
				{
					output.uS("]");
				}
				else if (GetNodeKind() == NodeObject
					&& (Utilities.IsNullOrEmpty(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length - 1))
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
						GetChild(i).WriteJson(indent + "  ", output, pretty);
					}
					else
					{
						GetChild(i).WriteJson("", output, pretty);
					}
				}
				if (GetNodeKind() == NodeArray)
				{
					output.uS(newLine).uS(indent).uS("]");
				}
				else if (GetNodeKind() == NodeObject)
				{
					output.uS(newLine).uS(indent).uS("}");
				}
			}
		}
	}
}
