/*
 * Concrete node type for the generic base. It adds a recursive deep clone and a WriteTo that
 * passes the node tree to one shared SqlTextBuilder as JSON, with brackets chosen by node kind and
 * scalars rendered by the base WriteValue.
 */
using System;
using System.Data.Common;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions
{
	internal class JsonNode : JsonNodeBase<JsonNode>
	{
		public JsonNode() : this(DefaultNodeKind, null, null, DefaultValueKind)
		{
		}
		public JsonNode(int nodeKind) : this(nodeKind, null, null, DefaultValueKind)
		{
		}
		public JsonNode(int nodeKind, string elementName) : this(nodeKind, elementName, null, DefaultValueKind)
		{
		}
		public JsonNode(int nodeKind, string elementName, string textValue) : this(nodeKind, elementName, textValue, DefaultValueKind)
		{
		}
		public JsonNode(int nodeKind, string elementName, string textValue, int valueKind) : this(nodeKind, elementName, textValue, valueKind, null)
		{
		}
		public JsonNode(int nodeKind, string elementName, string textValue, int valueKind, GrowList<JsonNode> children) : base(nodeKind, elementName, textValue, valueKind, children)
		{
		}

		/* Methods which are used to implement the abstract inherited methods. */
		public override JsonNode CloneNode(JsonNode source)
		{
			// Copies recursively without setting a parent. It reads only source, which matters
			// because the base constructor calls it while this instance is still being built.
			JsonNode copy = new JsonNode(source.GetNodeKind(), source.GetElementName(), source.GetTextValue(), source.GetValueKind());
			for(int index=0; index < source.GetChildren().I(); index++)
			{
				copy.AddChild(CloneNode(source.GetChild(index)));
			}
			JsonNode result = copy;
			return result;
		}

		public void WriteTo(string indent, SqlTextBuilder builder, bool pretty)
		{
			bool hasChildren = GetChildren().I() > 0;
			string newLine = pretty ? "\r\n" : "";

			if(builder.U() > 0)
			{
				builder.Ym(newLine);
			}

			if(GetNodeKind() == DefaultNodeKind && StringUtil.Xh(GetElementName()))
			{
				builder.Ym(indent);
				WriteValue(builder);
			}
			else
			{
				if(builder.U() > 0)
				{
					// No key is written for an object or array that is unnamed, or whose parent
					// (set only through SetParent) is an array. "~empty~" writes an empty key.
					// Keys appear only when builder.U() is positive.
					if((GetNodeKind() == ObjectNodeKind || GetNodeKind() == ArrayNodeKind) && (GetElementName().Length == 0 || (GetParent() != null && GetParent().GetNodeKind() == ArrayNodeKind)))
					{
						builder.Ym(indent);
					}
					else
					{
						builder.Ym(indent).Ym("\"");
						if(!GetElementName().Equals("~empty~"))
							builder.Ym(GetElementName());
						builder.Ym("\":");
						if(pretty)
							builder.Ym(" ");
					}
				}

				if(GetNodeKind() == ArrayNodeKind)
					builder.Ym("[");
				else if(GetNodeKind() == ObjectNodeKind)
					builder.Ym("{");
			
				if(!hasChildren){
					if(GetNodeKind() == DefaultNodeKind || GetTextValue() != null)
						WriteValue(builder);

					// An empty array or object always opens its bracket above. It closes that
					// bracket only when StringUtil.Xh holds for the text, or, for objects, when
					// the text does not end with '}'.
					if(GetNodeKind() == ArrayNodeKind && StringUtil.Xh(GetTextValue()))
						builder.Ym("]");
					else if(!(GetNodeKind() != ObjectNodeKind || !StringUtil.Xh(GetTextValue()) && GetTextValue().LastIndexOf('}') == GetTextValue().Length - 1))
						builder.Ym("}");
				}
				else{
					for(int index=0; index < GetChildren().I(); index++)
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
					if(GetNodeKind() == ArrayNodeKind)
					{
						builder.Ym(newLine).Ym(indent).Ym("]");
					}
					else if(GetNodeKind() == ObjectNodeKind || hasChildren)
					{
						builder.Ym(newLine).Ym(indent).Ym("}");
					}
				}
			}
		}
	}
}
