/*
 * Copies attribute values from one item in the request context to another, following a map string.
 * The constructor turns the from, to and map attributes into templates. Execute2 wraps
 * BuildMappings in begin and end notifications. BuildMappings parses the map into the Mappings
 * field, reusing it on later runs unless the map template is formatted, and then copies each entry
 * through Copy.
 */
using System;
using System.Data;

namespace SqlFunctions
{
	internal sealed class MapNode : IDataBinding
	{
		public MapNode(ScriptNode element)
		{
			node = element;
			tag = Descriptor.QualifiedName(element);

			for (IObjectHolder cur = node.bzh.CreateIterator(); cur.IsDirty(); )
			{
				TagAttribute attr = (TagAttribute) cur.GetObject();
				
				String name  = attr.J();
				String value = attr.y ();
				
				// Any attribute name starting with "in" counts as from, and any starting with
				// "out" counts as to. A repeated attribute replaces the earlier template.
				if (name.Equals("from") || name.StartsWith("in"))
					from = new FormatTemplate (value, node);
				else if (name.Equals("to") || name.StartsWith("out"))
					to = new FormatTemplate (value, node);
				else if (name.Equals("map"))
					map = new FormatTemplate(value, node);
				else throw new ParseFailure(this.GetKeywordName(), "Unknown attribute \"" + name + "\".", node);
			}
			
			if (from == null || to == null || map == null)
				throw new ParseFailure(this.GetKeywordName(), "The \"from\", \"to\" and \"map\" attributes must be specified.", node);
		}
		
		// Copies the attributes from the source item to the destination item
		//
		private static void Copy (String Key, String MMKey, MirorelItem source, MirorelItem dest)
		{
			ObjectList val = source.FindValues(Key, true);
			// A missing source attribute copies nothing and is not an error.
			if (val == null) return;
			
			// Each source value becomes its own numbered attribute, counting from 1. Source values
			// "a" and "b" give MMKey#1 = "a" and MMKey#2 = "b".
			for (int i = 0; i < val.GetCount(); i++)
			{
				dest.SetAttr (MMKey + "#" + (i + 1), (String) val.GetAt (i));
			}
		}

		public void Execute2(RequestContext Ctx)
		{
			Ctx.SetDepth(node.I);
			Ctx.NotifyBegin (this);

			try
			{
				BuildMappings(this, Ctx);
			}
			catch (DetailedException _ex)
			{
				// Only a DetailedException is reported before being rethrown, but the finally
				// block sends NotifyEnd whatever the outcome.
				Ctx.ReportError(this, _ex);
				throw;
			}
			finally
			{
				Ctx.NotifyEnd (this);
			}
		}

		public static void BuildMappings(MapNode s, RequestContext Ctx)
		{
			// Copy the attributes of the item using the map

			MirorelItem src = Ctx.GetItem (s.from.Evaluate(Ctx));

			if (src == null)
				throw new ParseFailure(s.GetKeywordName(), "The input item " + s.from.Evaluate(Ctx) +
				              " could not be found.", s.node);

			MirorelItem dest = Ctx.GetOrCreateItem (s.to.Evaluate(Ctx));

			// A formatted map template may give a different string in each context, so it is
			// parsed again on every run.
			if (s.mapString == null || s.map.IsFormatted())
			{
				s.mapString = s.map.Evaluate(Ctx);
				s.Mappings = new PropertyMap();

				String name = null;
				String token = "";
				
				// Read the MAP string: "X -> Y; A -> B" etc into a properties collection
				//

				int readingKey = 1;
				int readingValue = 2;
				int state = 1;
				
				for (int i = 0; i < s.mapString.Length; i++)
				{
					char ch = s.mapString [i];

					// Letters, digits and the characters : @ # _ * build a token, and any other
					// character ends it. The arrow and semicolon are never checked, so "X Y A B"
					// parses the same as "X -> Y; A -> B".
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') ||
					    (ch >= '0' && ch <= '9') || ch == ':' || ch == '@' ||
					    ch == '#' || ch == '_' || ch == '*')
					{
						token += ch;
					}
					else if (!(token.Equals("")))
					{
						// Tokens alternate between key and value, so in "X -> Y" the key is X.
						if (state == readingKey)
						{
							state = readingValue;
							name = token.ToString ();
							token = "";
						}
						else
						{
							state = readingKey;
							s.Mappings.ReplaceValue (name, token);
							token = "";
						}
					}
				}

				// A token left over completes a pending pair. A leftover key, or a key still
				// waiting for its value, means an odd token count and is rejected.
				if (!(token.Equals("")))
				{
					if (state == readingValue)
						s.Mappings.ReplaceValue(name, token);
					else throw new ParseFailure(s.GetKeywordName(), "Invalid map string.", s.node);
				}
				else if (state == readingValue)
				{
					throw new ParseFailure(s.GetKeywordName(), "Invalid map string.", s.node);
				}
			}

			// Iterate the map entries and copy the attributes

			bool isPattern = false;

			// isPattern is only tested at the top of the next pass. The error therefore arises
			// only when another entry follows the aggregate entry, and by then the earlier entries
			// are already copied.
			for (IObjectHolder keys = s.Mappings.GetKeys(); keys.IsDirty(); )
			{
				if (isPattern)
					throw new ParseFailure(s.GetKeywordName(),
					              "The map can have only one mapping if an aggregate map " +
					              "(foo:* -> bar:*) is used.", s.node);

				String key = (String) keys.GetObject ();
				String val = (String) s.Mappings.GetValue(key);
				
				int p1 = key.IndexOf ('*');
				int p2 = val.IndexOf ('*');
				
				// A * in the value marks an aggregate entry, and the key must then hold a * too.
				// Otherwise the source attribute named by the value is copied to the destination
				// attribute named by the key, and a * only in the key is used literally.
				if (p2 != -1)
				{
					isPattern = true;
					
					if (p1 == -1)
						throw new ParseFailure(s.GetKeywordName(), "If the source maps to more than one " +
						              "attribute, the destination cannot be a single attribute.", s.node);
					
					ObjectList attrs = src.ResolveValues (val);
					
					for (int i = 0; i < attrs.GetCount(); i++)
					{
						String namePrefix = "";
						
						namePrefix += MWW.g (key, 0, p1);
						
						String attrName = (String) attrs.GetAt(i);
						namePrefix += MWW.c (attrName, p2 );			
						MapNode.Copy (attrName, namePrefix, src, dest);
					}
					
				}
				else MapNode.Copy (val, key, src, dest);
			}
		}

		public String GetKeywordName()
		{
			String val = this.tag;
			return val;
		}

		public void Serialize(CodeBuilder tw)
		{
			// Builders other than DefaultCodeBuilder are told that this keyword is unsupported.
			if (tw is DefaultCodeBuilder)
				this.WriteCode((DefaultCodeBuilder) tw);
			else tw.Unsupported(this.GetKeywordName());
		}

		private void WriteCode(DefaultCodeBuilder tw)
		{
			if (this.node != null)
				tw.WriteSource(this.node).NewLine();

			tw.Write("MIRORELMapKeyWord.Exec(");
			tw.WriteConstructorCall("MIRORELMapKeyWord", new object[] { this.GetKeywordName(), this.from, this.to, this.map }).Write(", ");
			tw.WriteContext().Write(")").EndStatement();
		}

		private FormatTemplate from;
		private FormatTemplate to;
		private FormatTemplate map;
		private ScriptNode node;
		private String tag = null;
		/// <summary>
		/// BuildMappings fills these two fields and uses them to decide whether to parse again.
		/// </summary>
		internal PropertyMap Mappings = null;
		internal String mapString = null;

		internal static KeywordScope Descriptor = new KeywordScope(
			"map", "mirorel:map", "api:map", "arc:map", new String[0]);
	}
}
