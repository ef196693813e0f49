/*
 * Builds one JSON tree from nested tag events and renders it. Each JsonNode stores its parent as
 * its payload. AddText and AddElement move current down into new array or object nodes, and MoveUp
 * or StepUp move it back up. Stepping up from the root leaves current where it is and marks the
 * entry empty.
 */
namespace SqlFunctions
{
	internal sealed class TagEntry
	{
		private string name = "";

		private int mode = TagEntry.ModeInline;

		private JsonNode current = null;

		public static int ModeNested = 0;

		public static int ModeInline = 1;

		public static int ModeSibling = 2;

		private bool empty = true;

		private bool compact = true;

		private bool suppressEmpty = true;

		public TagEntry(string name, bool compact, bool suppressEmpty)
		{
			this.name = name;
			this.compact = compact;
			this.suppressEmpty = suppressEmpty;
		}

		public string Text()
		{
			string n = this.name;
			return n;
		}

		public bool IsEmpty()
		{
			bool result = this.empty;
			return result;
		}

		/// <summary>
		/// Renders from current, which is the root only once every opened node has been stepped out
		/// of. With suppressEmpty, a bare [] or {} becomes an empty string, so an element with no
		/// content yields nothing.
		/// </summary>
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			this.current.WriteJson("", builder, this.compact);
			string result;
			if (this.suppressEmpty && builder.B() == 2)
			{
				bool flag = builder.B(0) == '[' && builder.B(1) == ']';
				if (flag)
				{
					result = "";
					return result;
				}
				flag = (builder.B(0) == '{' && builder.B(1) == '}');
				if (flag)
				{
					result = "";
					return result;
				}
			}
			result = builder.ToString();
			return result;
		}

		public void Finish()
		{
			this.current.ClearChildren();
		}

		public void AddText(string text)
		{
			if (this.current == null)
			{
				// The first call makes the root, and later calls nest a new array under current.
				this.current = new JsonNode(JsonTypeCodes.KindArray);
				this.mode = TagEntry.ModeInline;
			}
			else
			{
				JsonNode node = new JsonNode(JsonTypeCodes.KindArray);
				node.SetPayload(this.current);
				this.current.AddChild(node);
				this.current = node;
			}
			this.current.SetName(text);
			this.empty = false;
		}

		public void MoveUp()
		{
			if (this.current.GetPayload() != null)
			{
				this.current = this.current.GetPayload();
			}
			else
			{
				this.empty = true;
			}
		}

		public void AddElement(string elementName)
		{
			bool flag = this.current == null;
			if (flag)
			{
				this.current = new JsonNode(JsonTypeCodes.KindObject);
				this.mode = TagEntry.ModeNested;
			}
			else
			{
				// An element added directly under a root array made by AddText switches the mode
				// to sibling.
				flag = (this.current.GetPayload() == null && this.current.GetNodeKind() == JsonTypeCodes.KindArray);
				if (flag)
				{
					this.mode = TagEntry.ModeSibling;
				}
				JsonNode node = new JsonNode(JsonTypeCodes.KindObject);
				node.SetPayload(this.current);
				this.current.AddChild(node);
				this.current = node;
			}
			this.current.SetName(elementName);
			this.empty = false;
		}

		public void StepUp()
		{
			if (this.current.GetPayload() != null)
			{
				this.current = this.current.GetPayload();
			}
			else
			{
				this.empty = true;
			}
		}

		public void AddAttribute(string attributeName, string value)
		{
			// Attributes are leaf nodes of kind KindNone, attached to whichever node is current.
			JsonNode node = new JsonNode(JsonTypeCodes.KindNone, attributeName, value);
			this.current.AddChild(node);
		}
	}
}
