/*
 * Extracts a value from JSON text by a path argument. The path is first normalized into a
 * slash-separated form and cached in the static pathCache under the raw path string. The JSON is
 * then parsed by a JsonNode2 that is handed this instance, whose ProcessToken, LogInfo and
 * LogWarning build a JsonNode tree in root and current. FindValue walks that tree segment by
 * segment, SelectIndex applies bracketed indexes, and NodeToString formats the match. All per-call
 * state lives in instance fields, so evaluations on one instance must not overlap.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
	internal class JsonExtractFunction : ArgumentCheckedFunctionBase, MM, ILogWriter
	{
		public JsonExtractFunction() : base("JSON_EXTRACT", 16, 2, 2)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			string[] array = new string[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				object obj = a[i];
				array[i] = ArgumentCheckedFunctionBase.ValueConverter.ll(obj, null);
			}
			if (array.Length < 2)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set at least two parameters.", new object[0]), new object[0]);
			}
			string json = array[0];
			this.path = array[1];
			// Null JSON text returns null before any path work.
			bool flag2 = json == null;
			object result;
			if (flag2)
			{
				result = json;
			}
			else
			{
				// The path is checked once without the lock and again inside it, so concurrent
				// callers normalize a given path only once.
				if (!JsonExtractFunction.pathCache.ContainsKey(this.path))
				{
					string text = "";
					bool flag4 = false;
					try
					{
						// The lock object is a string literal, which the runtime interns, so every
						// instance serializes on one monitor while it fills the cache.
						Monitor.Enter(text, ref flag4);
						if (!JsonExtractFunction.pathCache.Contains(this.path))
						{
							string text2 = this.path;
							// The recognized leading markers are "$", "x." and "/json", and each
							// branch passes its own offset to StringSlicer.c.
							if (text2.StartsWith("$"))
							{
								text2 = StringSlicer.c(this.path, 1);
							}
							else
							{
								if (text2.StartsWith("x."))
								{
									text2 = StringSlicer.c(this.path, 1);
								}
								else
								{
									if (text2.StartsWith("/json"))
									{
										text2 = StringSlicer.c(this.path, 5);
									}
								}
							}
							if (text2.StartsWith("/"))
							{
								text2 = StringSlicer.c(text2, 1);
							}
							TextBuilder pathBuilder = new TextBuilder("/");
							bool flag10 = false;
							TextBuilder indexBuilder = new TextBuilder();
							char c = '/';
							// Dots become "/" separators unless they are inside brackets or a "/"
							// was just written. "[" switches to collecting index text, and quotes
							// inside brackets are dropped. For example, "store.book[0].title"
							// becomes "/store/book[0]/title", and "a['b c']" becomes "/a/b c".
							for (int j = 0; j < text2.Length; j++)
							{
								if (text2[j] == '.')
								{
									if (flag10)
									{
										indexBuilder.uS(".");
									}
									else
									{
										char c2 = pathBuilder.B(pathBuilder.B() - 1);
										if (c2 != '/')
										{
											pathBuilder.uS("/");
										}
									}
								}
								else
								{
									if (text2[j] == '[')
									{
										flag10 = true;
										indexBuilder.U(0);
									}
									else
									{
										bool flag15 = flag10 && text2[j] == '\'';
										if (!flag15)
										{
											if (text2[j] == ']')
											{
												flag10 = false;
												string text3 = indexBuilder.ToString();
												// c still holds the preceding character, including a
												// skipped quote, which is how a quoted ['name'] is
												// told apart from a numeric index.
												if (c == '\'')
												{
													if (pathBuilder.B(pathBuilder.B() - 1) != '/')
													{
														pathBuilder.uS("/");
													}
													pathBuilder.uS(text3);
												}
												else
												{
													// Only digits, last(), @-expressions and * keep the
													// [..] index form; any other bracket text becomes
													// part of the name.
													if (Utilities.IsAllDigits(text3) || text3.StartsWith("last()") || text3.StartsWith("@") || text3.Equals("*"))
													{
														pathBuilder.uS("[").uS(indexBuilder).uS("]");
													}
													else
													{
														pathBuilder.uS(text3);
													}
												}
											}
											else
											{
												if (flag10)
												{
													indexBuilder.uS(text2[j]);
												}
												else
												{
													pathBuilder.uS(text2[j]);
												}
											}
										}
									}
								}
								c = text2[j];
							}
							if (pathBuilder.ToString().Equals("/"))
							{
								pathBuilder.U(0);
								pathBuilder.uS("/*");
							}
							JsonExtractFunction.pathCache.SetItem(this.path, pathBuilder.ToString());
						}
					}
					finally
					{
						if (flag4)
						{
							Monitor.Exit(text);
						}
					}
				}
				// The tree from an earlier call is cleared so that the parser callbacks start a
				// fresh root.
				this.root = null;
				this.current = null;
				this.parser = new JsonNode2(this);
				this.parser.d(false);
				this.parser.u("CacheContent=False");
				this.parser.u("FireEventsOnBrackets=True");
				this.parser.v(json);
				// root stays null when the parser produced no token, and the result is then null.
				if (this.root != null)
				{
					// The cached form is lowercased to match the names, which ProcessToken also
					// lowercases, so the match ignores case.
					string[] path = Utilities.SplitStringOptions(JsonExtractFunction.pathCache.GetItem(this.path).ToLower(), true, "/");
					string text4 = null;
					try
					{
						text4 = this.FindValue(this.root, path, 0);
					}
					catch (DetailedException)
					{
						// An invalid or out-of-range index anywhere in the walk yields null rather
						// than an error.
						result = null;
						return result;
					}
					if (text4 != null)
					{
						result = text4;
						return result;
					}
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the text matched from segments[index] downward, or null when nothing matches.
		/// </summary>
		private string FindValue(JsonNode node, string[] segments, int index)
		{
			bool flag = segments == null || segments.Length <= 0 || index > segments.Length;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string text = null;
				string text2 = segments[index];
				string text3 = "";
				// A segment such as "book[0]" is split into the name "book" and the index text
				// "0". For an index starting with "last()", spaces are removed, and only "-" may
				// follow it. Any failure in this step becomes a DetailedException.
				if (text2.IndexOf('[') >= 0)
				{
					try
					{
						text3 = StringSlicer.g(text2, text2.IndexOf('[') + 1, text2.IndexOf(']')).ToLower().Trim();
						if (text3.StartsWith("last()"))
						{
							text3 = Utilities.ReplaceIfNotEmpty(text3, " ", "");
							if (text3.Length > 6 && text3[6] != '-')
							{
								throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
							}
						}
						text2 = StringSlicer.g(text2, 0, text2.IndexOf('['));
					}
					catch (Exception)
					{
						throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}
				// At the first segment, a "*" over an array node or a bare "[n]" with no name
				// indexes the current node itself instead of searching its children.
				if (index == 0 && ((text2.Equals("*") && node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray) || (text2.Length == 0 && text3.Length > 0)))
				{
					node = this.SelectIndex(node, text3);
					if (segments.Length == 1)
					{
						result = this.NodeToString(node);
						return result;
					}
					string text4 = this.FindValue(node, segments, index + 1);
					if (text4 != null)
					{
						if (text == null)
						{
							text = text4;
						}
						else
						{
							text += text4;
						}
					}
				}
				else
				{
					bool flag9 = false;
					for (int i = 0; i < node.GetChildren().m(); i++)
					{
						// For an array of objects, every object is searched with the same segment
						// and the results are joined with commas. For example, two objects
						// yielding "1" and "2" give "1,2".
						if (node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray && node.GetChildren().x(i).GetNodeKind() == JsonNodeBase<JsonNode>.NodeObject)
						{
							if (text != null && text.Length > 0)
							{
								text += ",";
							}
							string text4 = this.FindValue(node.GetChildren().x(i), segments, index);
							if (text4 != null)
							{
								if (text == null)
								{
									text = text4;
								}
								else
								{
									text += text4;
								}
							}
						}
						else
						{
							// The first child whose name matches, or any child for "*", is taken
							// and indexed. That child is either formatted, when it is the last
							// segment, or searched further, and then the loop stops.
							if (text2.Equals(node.GetChildren().x(i).GetName()) || text2.Equals("*"))
							{
								flag9 = true;
								node = node.GetChildren().x(i);
								node = this.SelectIndex(node, text3);
								if (index == segments.Length - 1)
								{
									result = this.NodeToString(node);
									return result;
								}
								string text4 = this.FindValue(node, segments, index + 1);
								if (text4 != null)
								{
									if (text == null)
									{
										text = text4;
									}
									else
									{
										text += text4;
									}
								}
							}
						}
						if (flag9)
						{
							break;
						}
					}
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// An empty index or "*" keeps the node itself. "last()" selects count - 1 and subtracts
		/// any parsed offset, so with 5 children "last()-1" picks child 3. Plain text must parse as
		/// an int within 0 to count - 1, and anything else throws a DetailedException, which
		/// Evaluate turns into null.
		/// </summary>
		private JsonNode SelectIndex(JsonNode node, string indexText)
		{
			bool flag = Utilities.IsNullOrEmpty(indexText) || indexText.Equals("*");
			JsonNode result;
			if (flag)
			{
				result = node;
			}
			else
			{
				int num = -1;
				if (indexText.StartsWith("last()"))
				{
					num = node.GetChildren().m() - 1;
					if (indexText.Length > 6)
					{
						bool flag4 = false;
						try
						{
							num -= Utilities.ParseInt(StringSlicer.c(indexText, 7));
						}
						catch (Exception)
						{
							flag4 = true;
						}
						bool flag5 = !flag4;
						if (!flag5)
						{
							throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
						}
					}
				}
				else
				{
					bool flag6 = false;
					try
					{
						num = Utilities.ParseInt(indexText);
					}
					catch (Exception)
					{
						flag6 = true;
					}
					bool flag7 = !flag6;
					if (!flag7)
					{
						throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}
				if (num < 0 || num >= node.GetChildren().m())
				{
					throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
				}
				result = node.GetChild(num);
			}
			return result;
		}

		/// <summary>
		/// A leaf gives its value and an object gives its JSON text. An array of leaves joins their
		/// values with commas, so [1,2,3] gives "1,2,3". Any other array gives its JSON text, an
		/// empty array gives "", and other node kinds give null.
		/// </summary>
		private string NodeToString(JsonNode node)
		{
			string text = null;
			bool flag = node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeNone;
			string result;
			if (flag)
			{
				if (text == null)
				{
					text = "";
				}
				text += node.GetValue();
				result = text;
			}
			else
			{
				if (node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeObject)
				{
					if (text == null)
					{
						text = "";
					}
					TextBuilder builder = new TextBuilder();
					node.WriteJson("", builder, false);
					text += builder.ToString();
					result = text;
				}
				else
				{
					if (node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray)
					{
						if (text == null)
						{
							text = "";
						}
						if (node.GetChildren().m() > 0)
						{
							if (node.GetChild(0).GetNodeKind() == JsonNodeBase<JsonNode>.NodeNone)
							{
								foreach (JsonNode child in node.GetChildren())
								{
									if (text.Length > 0)
									{
										text += ",";
									}
									text += child.GetValue();
								}
							}
							else
							{
								TextBuilder builder = new TextBuilder();
								node.WriteJson("", builder, false);
								text += builder.ToString();
							}
						}
						result = text;
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Holds a scalar value until LogWarning attaches it to a node. Text wrapped in double
		/// quotes is marked ValueStringKind and narrowed with StringSlicer.g before it is
		/// unescaped.
		/// </summary>
		public void LogInfo(string a)
		{
			if (a[0] == '"' && a[a.Length - 1] == '"')
			{
				this.valueKind = JsonNodeBase<JsonNode>.ValueStringKind;
				a = StringSlicer.g(a, 1, a.Length - 1);
			}
			else
			{
				this.valueKind = JsonNodeBase<JsonNode>.DefaultValueKind;
			}
			this.currentValue = Utilities.UnescapeJson(a);
		}

		/// <summary>
		/// An empty argument adds the pending value as an unnamed leaf under current, as for array
		/// elements. "}" climbs back to a parent array so that the next "{" adds a sibling object.
		/// Any other token except "]" stores the pending value and kind on current and moves up to
		/// its parent.
		/// </summary>
		public void LogWarning(string a)
		{
			try
			{
				if (Utilities.IsNullOrEmpty(a))
				{
					this.current.AddChild(new JsonNode(JsonNodeBase<JsonNode>.NodeNone, "", this.currentValue, this.valueKind));
				}
				else
				{
					if (a.Equals("}"))
					{
						if (this.current.GetPayload() != null && this.current.GetPayload().GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray)
						{
							this.current = this.current.GetPayload();
						}
					}
					else
					{
						if (!a.Equals("}") && !a.Equals("]"))
						{
							this.current.SetValueKind(this.valueKind);
							this.current.SetValue(this.currentValue);
							this.current = this.current.GetPayload();
						}
					}
				}
			}
			catch (DetailedException)
			{
			}
		}

		public void ProcessToken(string a)
		{
			try
			{
				// The first call only creates the root object named "json" and makes it current;
				// its token is not otherwise used.
				if (this.current == null)
				{
					this.root = new JsonNode(JsonNodeBase<JsonNode>.NodeObject, "json", "");
					this.current = this.root;
				}
				else
				{
					if (a.Equals("["))
					{
						this.current.SetNodeKind(JsonNodeBase<JsonNode>.NodeArray);
					}
					else
					{
						if (a.Equals("{"))
						{
							// A "{" inside an array adds an anonymous object child and descends
							// into it. Elsewhere "{" only marks the current named node as an
							// object.
							if (this.current.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray)
							{
								JsonNode node = new JsonNode(JsonNodeBase<JsonNode>.NodeObject);
								node.SetPayload(this.current);
								this.current.AddChild(node);
								this.current = node;
							}
							else
							{
								this.current.SetNodeKind(JsonNodeBase<JsonNode>.NodeObject);
							}
						}
						else
						{
							// Any other token is treated as a member name: it is lowercased,
							// linked to its parent through SetPayload, and becomes current.
							JsonNode node = new JsonNode(JsonNodeBase<JsonNode>.NodeNone, a.ToLower());
							node.SetPayload(this.current);
							this.current.AddChild(node);
							this.current = node;
						}
					}
				}
			}
			catch (DetailedException)
			{
			}
		}

		public void OnArrayIndex(int a, string d)
		{
		}

		public void OnKeyStart(string a)
		{
		}

		public void OnTextBlock(string a)
		{
		}

		/// <summary>
		/// Holds the raw path of the current call, which is the key into pathCache.
		/// </summary>
		private string path;

		private JsonNode2 parser;

		/// <summary>
		/// Holds the pending value between LogInfo and the LogWarning that stores it.
		/// </summary>
		private string currentValue = null;

		private int valueKind = JsonNodeBase<JsonNode>.DefaultValueKind;

		private JsonNode root;

		private JsonNode current = null;

		/// <summary>
		/// Maps each raw path string to its normalized form and is shared by all instances.
		/// </summary>
		private static TypedHashtable<string, string> pathCache = new TypedHashtable<string, string>();
	}
}
