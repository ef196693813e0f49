using System;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// The instance is its own parse listener. The root, current and path fields hold state for one
	/// Evaluate call, so one instance must not evaluate concurrently.
	/// </summary>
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
			bool flag = array.Length < 2;
			if (flag)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set at least two parameters.", new object[0]), new object[0]);
			}
			string json = array[0];
			// The raw path is both the cache key and the source of the normalized path.
			this.path = array[1];
			bool flag2 = json == null;
			object result;
			if (flag2)
			{
				result = json;
			}
			else
			{
				// Checked once without the lock, then rechecked under it, so each path is
				// normalized a single time.
				bool flag3 = !JsonExtractFunction.pathCache.ContainsKey(this.path);
				if (flag3)
				{
					string text = "";
					bool flag4 = false;
					try
					{
						// The lock object is an interned literal, so all instances share one lock.
						Monitor.Enter(text, ref flag4);
						bool flag5 = !JsonExtractFunction.pathCache.Contains(this.path);
						if (flag5)
						{
							string text2 = this.path;
							// "$" and "x." prefixes both drop one character, leaving a leading "."
							// or "/" for the loop to handle. "/json" drops five characters.
							bool flag6 = text2.StartsWith("$");
							if (flag6)
							{
								text2 = StringSlicer.c(this.path, 1);
							}
							else
							{
								bool flag7 = text2.StartsWith("x.");
								if (flag7)
								{
									text2 = StringSlicer.c(this.path, 1);
								}
								else
								{
									bool flag8 = text2.StartsWith("/json");
									if (flag8)
									{
										text2 = StringSlicer.c(this.path, 5);
									}
								}
							}
							bool flag9 = text2.StartsWith("/");
							if (flag9)
							{
								text2 = StringSlicer.c(text2, 1);
							}
							// Dots become "/" separators, and duplicate separators are suppressed.
							// Bracket contents are buffered until "]". For example, "$.a[0].b"
							// becomes "/a[0]/b" and "$['k']" becomes "/k".
							TextBuilder pathBuilder = new TextBuilder("/");
							bool flag10 = false;
							TextBuilder indexBuilder = new TextBuilder();
							char c = '/';
							for (int j = 0; j < text2.Length; j++)
							{
								bool flag11 = text2[j] == '.';
								if (flag11)
								{
									bool flag12 = flag10;
									if (flag12)
									{
										indexBuilder.uS(".");
									}
									else
									{
										char c2 = pathBuilder.B(pathBuilder.B() - 1);
										bool flag13 = c2 != '/';
										if (flag13)
										{
											pathBuilder.uS("/");
										}
									}
								}
								else
								{
									bool flag14 = text2[j] == '[';
									if (flag14)
									{
										flag10 = true;
										indexBuilder.U(0);
									}
									else
									{
										bool flag15 = flag10 && text2[j] == '\'';
										if (!flag15)
										{
											bool flag16 = text2[j] == ']';
											if (flag16)
											{
												flag10 = false;
												string text3 = indexBuilder.ToString();
												// Content that closed on a quote, such as ['k'], is
												// treated as a key name. Digits, last(), @ or * stay
												// as an index on the segment.
												bool flag17 = c == '\'';
												if (flag17)
												{
													if (pathBuilder.B(pathBuilder.B() - 1) != '/')
													{
														pathBuilder.uS("/");
													}
													pathBuilder.uS(text3);
												}
												else
												{
													bool flag18 = Utilities.IsAllDigits(text3) || text3.StartsWith("last()") || text3.StartsWith("@") || text3.Equals("*");
													if (flag18)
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
												bool flag19 = flag10;
												if (flag19)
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
							bool flag20 = pathBuilder.ToString().Equals("/");
							if (flag20)
							{
								pathBuilder.U(0);
								pathBuilder.uS("/*");
							}
							JsonExtractFunction.pathCache.SetItem(this.path, pathBuilder.ToString());
						}
					}
					finally
					{
						bool flag21 = flag4;
						if (flag21)
						{
							Monitor.Exit(text);
						}
					}
				}
				this.root = null;
				this.current = null;
				// A new parser is created per call. Its callbacks rebuild root and current, so
				// they are cleared first.
				this.parser = new JsonNode2(this);
				this.parser.d(false);
				this.parser.u("CacheContent=False");
				this.parser.u("FireEventsOnBrackets=True");
				this.parser.v(json);
				bool flag22 = this.root != null;
				if (flag22)
				{
					// Keys are lowercased by ProcessToken, so the path is lowercased to match.
					// Empty segments are dropped by the split.
					string[] path = Utilities.SplitStringOptions(JsonExtractFunction.pathCache.GetItem(this.path).ToLower(), true, "/");
					string text4 = null;
					try
					{
						text4 = this.FindValue(this.root, path, 0);
					}
					catch (DetailedException)
					{
						result = null;
						return result;
					}
					bool flag23 = text4 != null;
					if (flag23)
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
		/// This returns the value at segments[index] and below, or null. Matches under an array of
		/// objects are joined with commas.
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
				bool flag2 = text2.IndexOf('[') >= 0;
				if (flag2)
				{
					try
					{
						text3 = StringSlicer.g(text2, text2.IndexOf('[') + 1, text2.IndexOf(']')).ToLower().Trim();
						bool flag3 = text3.StartsWith("last()");
						if (flag3)
						{
							text3 = Utilities.ReplaceIfNotEmpty(text3, " ", "");
							// Only last() alone or last()-N is accepted. Spaces are removed first,
							// so "last() - 1" works.
							bool flag4 = text3.Length > 6 && text3[6] != '-';
							if (flag4)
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
				// A leading "*" on an array, or a bare "[n]" segment, indexes the root node itself
				// instead of a named child.
				bool flag5 = index == 0 && ((text2.Equals("*") && node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray) || (text2.Length == 0 && text3.Length > 0));
				if (flag5)
				{
					node = this.SelectIndex(node, text3);
					bool flag6 = segments.Length == 1;
					if (flag6)
					{
						result = this.NodeToString(node);
						return result;
					}
					string text4 = this.FindValue(node, segments, index + 1);
					bool flag7 = text4 != null;
					if (flag7)
					{
						bool flag8 = text == null;
						if (flag8)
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
						// An array of objects keeps the same segment and searches each element. A
						// comma goes before each element after the first output, even when that
						// element has no match.
						bool flag10 = node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray && node.GetChildren().x(i).GetNodeKind() == JsonNodeBase<JsonNode>.NodeObject;
						if (flag10)
						{
							bool flag11 = text != null && text.Length > 0;
							if (flag11)
							{
								text += ",";
							}
							string text4 = this.FindValue(node.GetChildren().x(i), segments, index);
							bool flag12 = text4 != null;
							if (flag12)
							{
								bool flag13 = text == null;
								if (flag13)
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
							bool flag14 = text2.Equals(node.GetChildren().x(i).GetName()) || text2.Equals("*");
							if (flag14)
							{
								flag9 = true;
								node = node.GetChildren().x(i);
								node = this.SelectIndex(node, text3);
								bool flag15 = index == segments.Length - 1;
								if (flag15)
								{
									result = this.NodeToString(node);
									return result;
								}
								string text4 = this.FindValue(node, segments, index + 1);
								bool flag16 = text4 != null;
								if (flag16)
								{
									bool flag17 = text == null;
									if (flag17)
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
						// Only the first child with a matching name is used, and "*" matches just
						// the first child.
						bool flag18 = flag9;
						if (flag18)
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
		/// An empty index or "*" keeps the node. "last()-N" counts from the end, so with 5 children
		/// "last()-1" gives 3. Any index at or past the count throws.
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
				bool flag2 = indexText.StartsWith("last()");
				if (flag2)
				{
					// The fixed offset 7 skips "last()" and the minus sign, so a missing number
					// makes the parse throw.
					num = node.GetChildren().m() - 1;
					bool flag3 = indexText.Length > 6;
					if (flag3)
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
				bool flag8 = num < 0 || num >= node.GetChildren().m();
				if (flag8)
				{
					throw new DetailedException("JSON_EXTRACT", "Invalid index value specified.");
				}
				result = node.GetChild(num);
			}
			return result;
		}

		/// <summary>
		/// Scalars return their value. Objects are written as JSON. Arrays of scalars are joined
		/// with commas without quotes, and other arrays are written as JSON.
		/// </summary>
		private string NodeToString(JsonNode node)
		{
			string text = null;
			bool flag = node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeNone;
			string result;
			if (flag)
			{
				bool flag2 = text == null;
				if (flag2)
				{
					text = "";
				}
				text += node.GetValue();
				result = text;
			}
			else
			{
				bool flag3 = node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeObject;
				if (flag3)
				{
					bool flag4 = text == null;
					if (flag4)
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
					bool flag5 = node.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray;
					if (flag5)
					{
						bool flag6 = text == null;
						if (flag6)
						{
							text = "";
						}
						bool flag7 = node.GetChildren().m() > 0;
						if (flag7)
						{
							bool flag8 = node.GetChild(0).GetNodeKind() == JsonNodeBase<JsonNode>.NodeNone;
							if (flag8)
							{
								foreach (JsonNode child in node.GetChildren())
								{
									bool flag9 = text.Length > 0;
									if (flag9)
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
		/// This callback receives a scalar token. Surrounding quotes mark a string kind and are
		/// removed before unescaping. An empty token would fail the first index.
		/// </summary>
		public void LogInfo(string a)
		{
			bool flag = a[0] == '"' && a[a.Length - 1] == '"';
			if (flag)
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
		/// An empty token adds an unnamed array element. Otherwise a named scalar takes the pending
		/// value and control returns to the parent. Closing an object inside an array moves up to
		/// the array.
		/// </summary>
		public void LogWarning(string a)
		{
			try
			{
				bool flag = Utilities.IsNullOrEmpty(a);
				if (flag)
				{
					this.current.AddChild(new JsonNode(JsonNodeBase<JsonNode>.NodeNone, "", this.currentValue, this.valueKind));
				}
				else
				{
					bool flag2 = a.Equals("}");
					if (flag2)
					{
						bool flag3 = this.current.GetPayload() != null && this.current.GetPayload().GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray;
						if (flag3)
						{
							this.current = this.current.GetPayload();
						}
					}
					else
					{
						bool flag4 = !a.Equals("}") && !a.Equals("]");
						if (flag4)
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

		/// <summary>
		/// The first token creates a synthetic root named "json". Later "[" or "{" change the
		/// current node's kind, and any other token opens a child keyed by its lowercased name.
		/// </summary>
		public void ProcessToken(string a)
		{
			try
			{
				bool flag = this.current == null;
				if (flag)
				{
					this.root = new JsonNode(JsonNodeBase<JsonNode>.NodeObject, "json", "");
					this.current = this.root;
				}
				else
				{
					bool flag2 = a.Equals("[");
					if (flag2)
					{
						this.current.SetNodeKind(JsonNodeBase<JsonNode>.NodeArray);
					}
					else
					{
						bool flag3 = a.Equals("{");
						if (flag3)
						{
							// An object inside an array has no key token, so an unnamed object
							// node is added for it.
							bool flag4 = this.current.GetNodeKind() == JsonNodeBase<JsonNode>.NodeArray;
							if (flag4)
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

		private string path;

		private JsonNode2 parser;

		private string currentValue = null;

		private int valueKind = JsonNodeBase<JsonNode>.DefaultValueKind;

		private JsonNode root;

		private JsonNode current = null;

		/// <summary>
		/// The cache is shared across all instances and threads and never evicts, so it grows with
		/// each distinct path string.
		/// </summary>
		private static TypedHashtable<string, string> pathCache = new TypedHashtable<string, string>();
	}
}
