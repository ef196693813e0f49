/*
 * Copies attribute values from one item in the request context to another. The constructor reads
 * the from, to and map expressions, and Visit runs ApplyMappings inside a pushed scope.
 * ApplyMappings parses the map string into name pairs, caches them in mapString and mappings, then
 * copies values pair by pair, with '*' patterns covering many attributes.
 */
using System;

namespace SqlFunctions
{
	sealed class MapElement : IDocumentVisitor
	{
		private AttributeValue from = null;
		private AttributeValue to = null;

		private AttributeValue smap;
		private ElementNode grammar;
		private string text = null;

		internal string mapString = null;
		internal ColumnCollection mappings = null;

		public MapElement(ElementNode ns)
		{
			grammar = ns;
			text = MapDescriptor.ResolveName(ns);
			// Process the XML attributes
			IValueSource attributes = grammar.Attributes.Iterator();
			while (attributes.HasNext()) 
			{
				AttributeNode attribute = (AttributeNode) attributes.Next();
				string name = attribute.GetName(); 
				string value = attribute.GetValue();
				// Any name starting with 'in' or 'out' is also accepted, so 'input' binds the
				// source and 'output' the target; any other unknown name throws.
				if (name.Equals("from") || name.StartsWith("in")) 
				{
					from = new AttributeValue(value, grammar);
					continue;
				}
				if (name.Equals("to") || name.StartsWith("out")) 
				{
					to = new AttributeValue(value, grammar);
					continue;
				}
				if (name.Equals("map")) 
				{
					smap = new AttributeValue(value, grammar);
					continue;
				}
				throw new ScriptException(GetName(), "Unknown attribute \"" + name + "\".", grammar);
			}
			if (from == null || to == null || smap == null) 
			{
				throw new ScriptException(GetName(), "The \"from\", \"to\" and \"map\" attributes must be specified.", grammar);
			}
		}

		/// <summary>
		/// Writes each value stored under source name a into the target as b#1, b#2 and so on:
		/// values x and y under a give b#1 = x and b#2 = y, and a null list writes nothing.
		/// </summary>
		private static void mapSingleValue(string a, string b, AttributeItem from, AttributeItem to) 
		{
			ValueList c = from.FindValues(a, true);
			if (c == null) 
			{
				return;
			}
			for (int i = 0; i < c.Count(); i++) 
			{
				to.SetAttr(b + "#" + (i + 1), (string) c.Get(i));
			}
		}

		/// <summary>
		/// A LogException is reported to the context before it is rethrown, and the pushed entry is
		/// popped in every case.
		/// </summary>
		public void Visit(RequestContext context)
		{
			context.PushScope(grammar.Scope);
			context.Push(this);
			try 
			{
				ApplyMappings(this, context);
			} 
			catch (LogException e) 
			{
				context.OnException(this, e);
				throw; // just rethrow if it propagates up
			} 
			finally 
			{
				context.Pop(this);
			}
		}

		public static void ApplyMappings(MapElement mirorel, RequestContext context)
		{
			AttributeItem from = context.GetItem(mirorel.from.Evaluate(context));
			if (from == null) 
			{
				throw new ScriptException(mirorel.GetName(), "The input item " + mirorel.from.Evaluate(context) + " could not be found.", mirorel.grammar);
			}

			// The source item must already exist, but the target item is created when missing.
			AttributeItem to = context.GetOrCreateItem(mirorel.to.Evaluate(context));
			
			// The map string is parsed on first use and cached; a dynamic map expression is
			// reparsed on every call because its text can change.
			if (mirorel.mapString == null || mirorel.smap.IsDynamic()) 
			{
				mirorel.mapString = mirorel.smap.Evaluate(context);
				mirorel.mappings = new ColumnCollection();
				string fromStr = null, toStr = "";
				int lexerState = 1; // 1 => lexing FROM state else lexing TO state
				int neededState = 2; // if lexerState == neededState then put into the map
				int n = 0;
				for (;n < mirorel.mapString.Length; n++) 
				{
					char c = mirorel.mapString[n];
					// Scan for tokens
					// each char of a token must be alphanumeric, or one of : @ # _ *,
					// or - (when the next char is not >)
					if ((c < 65 || c > 90) && 
						(c < 97 || c > 122) &&
						(c < 48 || c > 57) &&
						(c != ':' && c != '@') && 
						(c != '#' && c != '_') && 
						(c != '*') && 
						(c != '-' || (n + 1 >= mirorel.mapString.Length || mirorel.mapString[n + 1] == '>'))) 
					{
						// This character is not part of a token - first perform 
						// character processing on the current token
						if (!toStr.Equals("")) 
						{
							// Finished tokens alternate roles: the first becomes the left name and
							// the next completes the pair. For 'a -> b, c -> d', the space, the
							// '-' before '>', the '>' and the ',' all end tokens, giving the pairs
							// a to b and c to d.
							if (lexerState == 1) 
							{
								lexerState = neededState;
								fromStr = toStr.ToString();
								toStr = "";
							} 
							else 
							{
								lexerState = 1;
								mirorel.mappings.Set(fromStr, toStr);
								toStr = "";
							}
						}
					} 
					else 
					{	
						// The character is part of a token, so add it to the buffer
						toStr = toStr + c;
					}
				}
				// A leftover token must complete a pair, so an odd token count such as 'a -> b c'
				// is rejected.
				if (!toStr.Equals(""))  // Add left over token buffer
				{
					if (lexerState != neededState) 
					{
						throw new ScriptException(mirorel.GetName(), "Invalid map string.", mirorel.grammar);
					}
					mirorel.mappings.Set(fromStr, toStr);
				}
				else 
				{
					// An empty buffer while a right-hand name is still expected, as in 'a ->', is
					// also rejected.
					if (lexerState == neededState) 
					{
						throw new ScriptException(mirorel.GetName(), "Invalid map string.", mirorel.grammar);
					}
				}
			}

			// Once a wildcard pair has run, any further key throws, so a wildcard pair must be the
			// only pair or come last in key order.
			bool mapped = false;
			IValueSource keys = mirorel.mappings.GetKeys();
			while (keys.HasNext()) 
			{
				if (mapped)
				{
					throw new ScriptException(mirorel.GetName(), "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", mirorel.grammar);
				}
				string fromName = (string) keys.Next();
				string toName = (string) mirorel.mappings.Get(fromName);				
				int asterisk1 = fromName.IndexOf('*');
				int asterisk2 = toName.IndexOf('*');
				if (asterisk2 != -1) 
				{
					mapped = true;
					if (asterisk1 == -1) 
					{
						// A value is being assigned to a multi-value attribute
						throw new ScriptException(mirorel.GetName(), "If the source maps to more than one attribute, the destination cannot be a single attribute.", mirorel.grammar);
					}
					// Each returned string is used as a source attribute name: for the pair 'a:*
					// -> b:*' and a returned 'b:x', the target name is 'a:' plus 'x', so the
					// values of b:x land in a:x#1 onward.
					ValueList value = from.ResolveValues(toName);
					for (int i = 0; i < value.Count(); i++) 
					{
						string toKey = "";
						toKey += StringUtil2.SubstringRange(fromName, 0, asterisk1);
						string part = (string) value.Get(i);
						toKey += StringUtil2.SubstringFrom(part, asterisk2);
						mapSingleValue(part, toKey, from, to);
					}
				}
				else 
				{
					// Without wildcards, the right-hand name is read from the source and written
					// to the target under the left-hand name.
					mapSingleValue(toName, fromName, from, to);
				}
			}
		}

		public string GetName()
		{
			string result = text; 
			return result;
		}

		public void Compile(CodeBuilder c) 
		{
			if (c is DefaultCodeBuilder)
			{
				genExec((DefaultCodeBuilder) c); 
			} 
			else 
			{
				c.NotSupported(GetName());
			}
		}

		/// <summary>
		/// Emits the element's raw source text, then a statement that calls MIRORELMapKeyWord.Exec
		/// with the element name, the three attribute expressions and the context.
		/// </summary>
		private void genExec(DefaultCodeBuilder c)
		{
			if (grammar != null) 
			{
				c.AppendRaw(grammar).NewLine();
			}
			c.Append("MIRORELMapKeyWord.Exec(");
			c.AppendInvocation("MIRORELMapKeyWord", new object[] { GetName(), from, to, smap }).Append(", ");
			c.AppendContext().Append(")").EndStatement();
		}

		internal static KeywordDefinition MapDescriptor = new KeywordDefinition("map", "mirorel:map", "api:map", "arc:map", new string[0]);
	}
}
