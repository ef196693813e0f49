using System.Data;

namespace RedshiftProvider
{
	/// <summary>
	/// JSON structure class
	/// </summary>
	internal sealed class JsonReader : ReaderBase
	{
		/// <summary>
		/// Index where the current token starts. Most states leave it one past the character that
		/// opened the token, so CurrentText reads from tokenStart up to pos - 1.
		/// </summary>
		int tokenStart = 1;
		int pos = 0;
		/// <summary>
		/// Parser state: 0 start, 1 top-level value, 4 key or "}", 5 value, 6 key string, 7 string
		/// value, 8 number, 9 keyword, 10 colon, 11 after a value, 13 done.
		/// </summary>
		int state = 0;
		int escapeCount = 0;
		bool stripQuotes = false;
		bool unescape = false;
		string buffer = null;
		bool buildTree = false;
		char lastChar = '\0';
		bool inParentheses = false;
		bool singleValue = false;
		bool allowTrailing = false;
		bool trackKeys = false;
		bool startFromZero = false;
		bool keepBuffer = true;
		IntStack typeStack = new IntStack();
		bool countItems = false;
		StringStack keyStack = null;
		protected internal JsonNode CurrentNode = null;
		protected internal JsonNode RootNode = null;
		int decodeMode = 0;
		bool notifyEarly = false;
		IMessageWriter writer = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pWriter"></param>
		/// <param name="pSource"></param>
		public JsonReader(object pWriter, object pSource) : base(pSource) {
			if (pWriter is IMessageWriter) {
				IMessageWriter extra = (IMessageWriter)pWriter;
				writer = extra;
			}
			Reset();
		}

		/// <summary>
		/// Initialization
		/// </summary>
		private void Reset() {
			lastChar = '\0';
			escapeCount = 0;
			pos = 0;
			state = 0;
			inParentheses = false;
			singleValue = false;
			typeStack.Clear();
			keyStack = null;
			tokenStart = 1;
			buffer = null;
			CurrentNode = null;
			RootNode = null;
			// Reset always sets the encoding to UTF-8.
			j("utf-8");
		}

		/// <summary>
		/// Get or set the CacheContent property.
		/// </summary>
		/// <param name="pProp"></param>
		/// <returns>The value of the property specified in pProp</returns>
		protected internal override string ReadNodeText(ArchiveProperty pProp) {
			string result;
			if (pProp.v("CacheContent")) {
				if (pProp.f()) {
					result = "" + IsBuffering();
				} else {
					SetBuffering(pProp.B());
					result = "";
				}
			} else {
				result = base.ReadNodeText(pProp);
			}

			return result;
		}

		/// <summary>
		/// Sets whether a node tree is built while parsing.
		/// </summary>
		/// <param name="pFlag">true to build, false otherwise</param>
		public void SetStreaming(bool pFlag) {
			this.buildTree = pFlag;
		}

		/// <summary>
		/// Sets whether the whole input is kept in the buffer.
		/// </summary>
		/// <param name="pFlag">true to keep, false otherwise</param>
		public void SetBuffering(bool pFlag) {
			keepBuffer = pFlag;
		}

		/// <summary>
		/// Sets whether indexes in slash paths start from zero.
		/// </summary>
		/// <param name="pFlag">true to start from zero, false otherwise</param>
		public void SetIncludeHidden(bool pFlag) {
			startFromZero = pFlag;
		}

		/// <summary>
		/// Returns true if the whole input is kept in the buffer.
		/// </summary>
		/// <returns>true if kept, false otherwise</returns>
		public bool IsBuffering() {
			bool result = keepBuffer;
			return result;
		}

		/// <summary>
		/// JSON Name to obtain the JsonNode objects relative location of the JSON (treated as a single node).
		/// </summary>
		/// <param name="pPath">JSON path of node</param>
		/// <returns>Derived JSON object JsonNode (treated as a single node).</returns>
		public JsonNode SelectNode(string pPath) {
			JsonNode result = SelectPath(pPath, false);
			return result;
		}

		/// <summary>
		/// Derived root that matches the JSON path JsonNode object (Used as single node or Used at the node JSONPath expression).
		/// </summary>
		/// <param name="pPath">JSON path of node</param>
		/// <param name="pUseJSONPathExp">true to use the JSONPath expression</param>
		/// <returns>In accordance with the JSON path derived JsonNode object</returns>
		public JsonNode SelectPath(string pPath, bool pUseJSONPathExp) {
			JsonNode tmpParent = RootNode;
			if (pUseJSONPathExp) {
				PathStep step = new PathStep();
				step.g(pPath);
				if (pPath.StartsWith("$") || (RootNode == null)) {
					tmpParent = CurrentNode;
				}

				if (step.S() && (tmpParent != null)) {
					tmpParent = tmpParent.Select(step);
				}
			} else {
				bool hasRootMark = false;
				StringTokenizer path = new StringTokenizer(pPath, "/");
				if (pPath.StartsWith("/") || (RootNode == null)) {
					hasRootMark = true;
					tmpParent = CurrentNode;
				}

				if (path.HasMoreTokens() && (tmpParent != null)) {
					tmpParent = tmpParent.Resolve(path, hasRootMark, startFromZero);
				}
			}

			return tmpParent;
		}

		/// <summary>
		/// Adds the JSON file.
		/// </summary>
		/// <param name="pContent">JSON contents to add</param>
		public void AppendText(string pContent) {
			SqlTextBuilder b;
			if (buffer == null) {
				buffer = pContent;
			} else {
				if (keepBuffer) {
					buffer += pContent;
				} else {
					b = new SqlTextBuilder();
					// When the buffer is not kept, everything before the current token is dropped
					// and positions start again from there. Node offsets from before this point
					// then refer to text that is gone.
					int tmpKeep = (tokenStart > 0) ? (tokenStart - 1) : 0;
					b.IT(ArchiveUtil.iC(buffer, tmpKeep));
					tokenStart -= tmpKeep;
					// pos becomes the length of the kept tail, so parsing resumes right where the
					// new text begins.
					pos = b.Q();
					b.IT(pContent);
					buffer = b.ToString();
				}
			}

			// tmpEnd is fixed here; ParseNext moves pos, and may move it past the end of the
			// buffer on purpose so that the loop stops.
			if (pos > buffer.Length - pContent.Length) {
				pos = buffer.Length - pContent.Length;
			}
			int tmpEnd = pos + pContent.Length;
			while (tmpEnd > pos) {
				ParseNext();
			}
		}

		/// <summary>
		/// JSON component from a file parsing.
		/// </summary>
		private void ParseNext() {
			char c = buffer[pos];
			int issc = 8;
			// Characters from 128 up are class 8, like other characters with no special role.
			if (c < 128) {
				issc = CharClasses[c];
			}

			pos++;
			switch (state) {
				case 0:
					// A byte-order mark at the very start is skipped and the state stays at 0.
					if (c == 0xFEFF) {
					} else {
						state = 1;
						// A value may be wrapped in one pair of parentheses; state 13 then accepts
						// the closing ")".
						if (c == '(') {
							inParentheses = true;
							tokenStart = pos;
						} else {
							// Falls through so that this same character is handled as the first
							// character of the value.
							goto case 1;
						}
					}
					break;
				case 1:
					while (issc == 1) {
						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
						issc = (c < 128) ? CharClasses[c] : 8;
					}

					FlushText(1);
					switch (c) {
						case '{':
							BeginElement(true, 2);
							break;
						case '[':
							BeginElement(true, 3);
							break;
						default:
							singleValue = true;
							tokenStart = pos - 1;
							if (c == '"') {
								state = 7;
							} else {
								if (issc == 2) {
									while (issc == 2) {
										if (pos >= buffer.Length) {
											// Passing the buffer end, the extra step makes pos
											// larger than the end, so FlushText takes the last
											// character as well.
											pos++;
											break;
										}
										c = buffer[pos++];
										issc = (c < 128) ? CharClasses[c] : 8;
									}
									FlushText(0);
									state = 13;
									return;
								} else {
									string tmpKW;
									while (issc != 1) {
										if (pos >= buffer.Length) {
											pos++;
											break;
										}
										c = buffer[pos++];
										issc = (c < 128) ? CharClasses[c] : 8;
									}

									tmpKW = CurrentText();
									if (tmpKW.Equals("true") || tmpKW.Equals("false") || tmpKW.Equals("null")) {
										FlushText(0);
										state = 13;
									} else {
										// A bare top-level word must be exactly true, false or
										// null.
										throw new ArchiveException(10232, "Invalid JSON markup.");
									}
								}
							}
							break;
					}
					break;
				case 4:
					while (issc == 1) {
						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
						issc = (c < 128) ? CharClasses[c] : 8;
					}

					escapeCount = 0;
					FlushText(1);
					switch (c) {
						case '}':
							state = 11;
							// Steps back one character so state 11 handles the "}" itself. An
							// empty object therefore closes the same way as a full one.
							pos--;
							ParseNext();
							break;
						case '"':
							state = 6;
							break;
						default:
							throw new ArchiveException(10232, "Invalid JSON markup.");
					}
					break;
				case 5:
					while (issc == 1) {
						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
						issc = (c < 128) ? CharClasses[c] : 8;
					}

					escapeCount = 0;
					FlushText(1);
					// Moves the token start back onto the value's first character, which was
					// already read in the whitespace loop.
					tokenStart--;
					if (buildTree) {
						CurrentNode.Position = tokenStart;
					}

					if (issc == 2) {
						state = 8;
					} else {
						switch (c) {
							case '"':
								state = 7;
								break;
							case '{':
								BeginElement(true, 2);
								break;
							case '[':
								BeginElement(true, 3);
								break;
							case ']':
								state = 11;
								// An empty array closes through the same code as after the last
								// value.
								pos--;
								ParseNext();
								break;
							case '\\':
							default:
								// Any other character, backslash included, starts a keyword, and
								// state 9 checks it.
								state = 9;
								break;
						}
					}
					break;
				case 10:
					while (issc == 1) {
						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
						issc = (c < 128) ? CharClasses[c] : 8;
					}

					FlushText(1);
					if (c == ':') {
						state = 5;
					} else {
						throw new ArchiveException(10232, "Invalid JSON markup.");
					}
					break;
				case 11:
					while (issc == 1) {
						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
						issc = (c < 128) ? CharClasses[c] : 8;
					}

					FlushText(1);
					switch (c) {
						case ',':
							// A comma starts the next member or item in the container on top of
							// the stack; nothing is pushed.
							BeginElement(false, typeStack.Peek());
							break;
						case '}':
							if (typeStack.Pop() != 2) {
								throw new ArchiveException(10232, "Invalid JSON markup.");
							}
							if (buildTree) {
								// Closing an empty object, or one after a trailing comma, leaves
								// an open child node with no value, so this step skips it.
								if ((lastChar == '{') || (lastChar == ',')) {
									CurrentNode = CurrentNode.GetParent();
								}
							}
							if (trackKeys) {
								EndKey("}");
								if (buildTree) {
									EndElement(0);
								} else {
									string tmpLastdv = keyStack.Peek();
									if (!tmpLastdv.Equals("[")) {
										keyStack.SetMarker(0);
										EndKey(tmpLastdv);
									}
								}
							} else {
								EndElement(0);
							}

							if (typeStack.Count() == 0) {
								state = 13;
							}
							break;
						case ']':
							if (typeStack.Pop() != 3) {
								throw new ArchiveException(10232, "Invalid JSON markup.");
							}
							if (lastChar == '[') {
								if (!trackKeys) {
									EndKey("");
								}
								if (buildTree) {
									CurrentNode = CurrentNode.GetParent();
								}
							}
							if (trackKeys) {
								EndKey("]");
								if (buildTree) {
									EndElement(1);
								} else {
									string tmpLastdv = keyStack.Peek();
									if (!tmpLastdv.Equals("[")) {
										// countItems adds one when the array's last item was a
										// string.
										if (countItems && (lastChar == '"')) {
											keyStack.IncrementTopKind();
										}
										keyStack.SetMarker(1);
										EndKey(tmpLastdv);
									}
								}
							} else {
								EndElement(1);
							}

							if (typeStack.Count() == 0) {
								state = 13;
							}
							break;
						default:
							throw new ArchiveException(10232, "Invalid JSON markup.");
					}
					break;
				case 6:
					while (true) {
						if (escapeCount == 0) {
							if (c == '\\') {
								escapeCount = 1;
							} else {
								if (c == '"') {
									break;
								}
							}
						} else {
							escapeCount--;
							if (c == 'u') {
								escapeCount = 4;
							}
						}

						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
					}

					if (CurrentNode != null) {
						// In decode mode 0 the key keeps its surrounding quotes; otherwise the
						// quotes and escapes are handled by Unescape.
						CurrentNode.SetName((decodeMode == 0) ? CurrentText() : Unescape(buffer, tokenStart, pos - 1));
					}

					FlushText(2);
					state = 10;
					break;
				case 7:
					for (; ; ) {
						if (escapeCount == 0) {
							if (c == '\\') {
								escapeCount = '\u0001';
							} else {
								if (c == '"') {
									// pos is raised by one so FlushText takes in the closing
									// quote, and lowered again below.
									pos++;
									FlushText(0);
									if (singleValue) {
										pos--;
										state = 13;
										return;
									}
									if (trackKeys && !buildTree && keyStack.Peek().Equals("[")) {
										if (countItems) {
											keyStack.IncrementTopKind();
										}
										EndKey("");
									} else {
										EndElement(2);
									}
									state = 11;
									pos--;
									tokenStart = pos;
									break;
								}
							}
						} else {
							escapeCount--;
							if (c == 'u') {
								escapeCount = '\u0004';
							}
						}

						if (pos >= buffer.Length) {
							return;
						}
						c = buffer[pos++];
					}
					break;
				case 8:
					// Class bits 1 and 4 cover whitespace and ",", "]" or "}", which end a number.
					if ((issc & 0x05) > 0) {
						// [Space][\t][\n][\r][,][]][}]
						FlushText(0);
						if (trackKeys && !buildTree && keyStack.Peek().Equals("[")) {
							if (countItems) {
								keyStack.IncrementTopKind();
							}
							EndKey("");
						} else {
							EndElement(3);
						}
						state = 11;
						pos--;
						tokenStart = pos;
					} else {
						if (issc == 2) {
							// [digit][-]
							do {
								if (pos >= buffer.Length) {
									return;
								}
								c = buffer[pos++];
								issc = (c < 128) ? CharClasses[c] : 8;
							} while (issc == 2);
							// Steps back so the character that ended the number goes through the
							// check above on the next call.
							pos--;
						} else {
							throw new ArchiveException(10232, "Invalid JSON markup.");
						}
					}
					break;
				case 9:
					if ((issc & 0x05) > 0) {
						// [Space][\t][\n][\r][,][]][}]
						string tmpKW = CurrentText();
						int tmpType = 0;
						if (StringUtil3.x(tmpKW, "true") || StringUtil3.x(tmpKW, "false")) {
							tmpType = 4;
						} else {
							if (StringUtil3.x(tmpKW, "null")) {
								tmpType = 5;
							} else {
								throw new ArchiveException(10232, "Invalid JSON markup.");
							}
						}
						FlushText(0);

						if (trackKeys && !buildTree && keyStack.Peek().Equals("[")) {
							if (countItems) {
								keyStack.IncrementTopKind();
							}
							EndKey("");
						} else {
							EndElement(tmpType);
						}
						state = 11;
						pos--;
						tokenStart = pos;
					} else {
						// Keywords longer than five characters are refused at once, since false is
						// the longest.
						if ((pos - tokenStart - 1) >= 5) {
							throw new ArchiveException(10232, "Invalid JSON markup.");
						}
					}
					break;
				case 13:
					if (inParentheses && (c == ')')) {
						inParentheses = false;
					} else {
						// After the top-level value only whitespace may follow, unless
						// allowTrailing is set.
						if (!allowTrailing && (issc != 1)) {
							throw new ArchiveException(10232, "Invalid JSON markup.");
						}
					}
					break;
			}

			lastChar = c;
		}

		/// <summary>
		/// Find the location of the specific character.
		/// </summary>
		/// <param name="pChar"></param>
		/// <param name="pStr"></param>
		/// <param name="pStart"></param>
		/// <param name="pEnd"></param>
		/// <returns></returns>
		private int IndexOfChar(char pChar, string pStr, int pStart, int pEnd) {
			int result = pStart;
			while (result < pEnd) {
				if (pChar == pStr[result]) {
					return result;
				}
				result++;
			}

			result = -1;
			return result;
		}

		/// <summary>
		/// Character cleanup.
		/// </summary>
		/// <param name="pJSON"></param>
		/// <param name="pBegin"></param>
		/// <param name="pEnd"></param>
		/// <returns></returns>
		private string Unescape(string pJSON, int pBegin, int pEnd) {
			if (stripQuotes) {
				// The quotes are removed only when stripQuotes is set; this method is also handed
				// key text that still has them.
				if ((pBegin < pEnd) && (pJSON[pBegin] == '"')) {
					pBegin++;
				}
				if ((pBegin < pEnd) && (pJSON[pEnd - 1] == '"')) {
					pEnd--;
				}
			}

			if ((pEnd - pBegin) < 1) {
				return "";
			} else {
				if (unescape) {
					int tmpFind = IndexOfChar('\\', pJSON, pBegin, pEnd);
					if (tmpFind < 0) {
						return ArchiveUtil.i(pJSON, pBegin, pEnd);
					} else {
						SqlTextBuilder tmpACC = new SqlTextBuilder();
						while (tmpFind >= 0) {
							if (pBegin < tmpFind) {
								tmpACC.IT(ArchiveUtil.i(pJSON, pBegin, tmpFind));
							}
							tmpFind++;
							pBegin = tmpFind + 1;
							// A backslash at the end of the range is kept as it is.
							if (tmpFind >= pEnd) {
								tmpACC.IT('\\');
								break;
							}

							char c = pJSON[tmpFind];
							switch (c) {
								case '"':
								case '/':
								case '\\':
									tmpACC.IT(c);
									break;
								case 'b':
									tmpACC.IT('\b');
									break;
								case 'f':
									tmpACC.IT('\f');
									break;
								case 'n':
									tmpACC.IT('\n');
									break;
								case 'r':
									tmpACC.IT('\r');
									break;
								case 't':
									tmpACC.IT('\t');
									break;
								case 'u':
									if ((tmpFind + 4) < pEnd) {
										byte[] tmpBuffer = new byte[2];
										tmpBuffer[0] = (byte)(int.Parse(ArchiveUtil.i(pJSON, tmpFind + 1, tmpFind + 3), System.Globalization.NumberStyles.HexNumber) & 0xFF);
										tmpBuffer[1] = (byte)(int.Parse(ArchiveUtil.i(pJSON, tmpFind + 3, tmpFind + 5), System.Globalization.NumberStyles.HexNumber) & 0xFF);
										tmpACC.IT((char) (((tmpBuffer[0] & 0xFF) << 8) | (tmpBuffer[1] & 0xFF)));
										pBegin += 4;
										break;
									}
									goto default;
								default:
									tmpACC.IT('\\');
									tmpACC.IT(c);
									break;
							}

							tmpFind = IndexOfChar('\\', pJSON, pBegin, pEnd);
						}

						if (pBegin < pEnd) {
							tmpACC.IT(ArchiveUtil.i(pJSON, pBegin, pEnd));
						}
						return tmpACC.ToString();
					}
				} else {
					return ArchiveUtil.i(pJSON, pBegin, pEnd);
				}
			}
		}

		/// <summary>
		/// Begin an object or array element.
		/// </summary>
		/// <param name="pIsArray"></param>
		/// <param name="pType"></param>
		private void BeginElement(bool pIsArray, int pType) {
			if (pIsArray) {
				typeStack.Push(pType);
			}

			if (buildTree) {
				if (CurrentNode == null) {
					// The first container gets a single named root, "json", above it, so a tree
					// always has one top node.
					CurrentNode = new JsonNode(CurrentNode, "json", pos - 1);
					BeginKey("json");
				}
			} else {
				if (keyStack == null) {
					keyStack = new StringStack();
					BeginKey("json");
				}
			}

			if (pType == 2) {
				if (buildTree) {
					// An object node has no name until state 6 reads its first key.
					CurrentNode = new JsonNode(CurrentNode, pos);
				}
				if (trackKeys && pIsArray) {
					if (!buildTree && countItems && keyStack.Peek().Equals("[")) {
						keyStack.IncrementTopKind();
					}
					BeginKey("{");
				}
				state = 4;
			} else {
				if (buildTree) {
					CurrentNode = new JsonNode(CurrentNode, "", pos);
				}
				if (trackKeys) {
					if (pIsArray) {
						if (!buildTree && countItems && keyStack.Peek().Equals("[")) {
							keyStack.IncrementTopKind();
						}
						BeginKey("[");
					}
				} else {
					// Without trackKeys, arrays and commas between array items push an empty key;
					// objects push none here.
					BeginKey("");
				}
				state = 5;
			}

			// The next token starts right after the bracket or comma.
			tokenStart = pos;
		}

		/// <summary>
		/// End the current element.
		/// </summary>
		/// <param name="pIdx"></param>
		private void EndElement(int pIdx) {
			if (buildTree) {
				CurrentNode.EndOffset = pos;
				CurrentNode.SetKind(pIdx);
				SendName(CurrentNode.GetName());
				// The top "json" node has no parent, so it stays as the current node after the
				// whole input is read.
				if (CurrentNode.GetParent() != null) {
					CurrentNode.GetParent().AppendChild(CurrentNode);
					CurrentNode = CurrentNode.GetParent();
				}
			} else {
				keyStack.SetMarker(pIdx);
				EndKey(keyStack.Peek());
			}
		}

		/// <summary>
		/// Get the text of the current token.
		/// </summary>
		/// <returns></returns>
		private string CurrentText() {
			string result = ArchiveUtil.i(buffer, tokenStart, pos - 1);
			return result;
		}

		/// <summary>
		/// Pass on the text of the current token and move the token start.
		/// </summary>
		private void FlushText(int pType) {
			string s;
			switch (pType) {
				case 0:
					// A token one character or shorter sends nothing, so an empty string sends no
					// text.
					if ((pos - tokenStart) > 1) {
						s = (decodeMode == 0) ? CurrentText() : Unescape(buffer, tokenStart, pos - 1);
						SendText(s);
						if (CurrentNode != null) {
							CurrentNode.Content.IT(s);
						}
					}
					break;
				case 1:
					if ((pos - tokenStart) > 1) {
						SendValue(CurrentText());
					}
					break;
				case 2:
					BeginKey(CurrentText());
					break;
			}
			tokenStart = pos;
		}

		/// <summary>
		/// Declare the key used to identify the JSON component.
		/// </summary>
		/// <param name="pKey"></param>
		private void BeginKey(string pKey) {
			if (!buildTree) {
				keyStack.Push(pKey);
				if (countItems) {
					keyStack.SetTopKind(pKey.Equals("[") ? -1 : 0);
				}
			}
			SendToken(pKey);
		}

		/// <summary>
		/// Complete the key used to identify the JSON component.
		/// </summary>
		/// <param name="pKey"></param>
		private void EndKey(string pKey) {
			if (!buildTree && (keyStack.GetCount() > 0)) {
				if (trackKeys) {
					if (notifyEarly) {
						SendName(pKey);
					}
					string s = keyStack.Peek();
					// The top key is popped when it equals the key given, or when a "]" closes a
					// "[". It is also popped when a "}" closes an open "{", or when the top is not
					// "[".
					if (!(!s.Equals(pKey) && (!pKey.Equals("]") || !s.Equals("[")) && (!pKey.Equals("}") || !s.Equals("{") && s.Equals("[")))) {
						keyStack.Pop();
					}
				} else {
					if (notifyEarly) {
						SendName(pKey);
					}
					keyStack.Pop();
				}
			}

			if (!notifyEarly) {
				SendName(pKey);
			}
		}

		/// <summary>
		/// Pass a value text to the writer.
		/// </summary>
		/// <param name="pKey"></param>
		public void SendText(string pKey) {
			if (writer != null) {
				writer.i(pKey);
			}
		}

		/// <summary>
		/// Pass the end of a JSON component to the writer.
		/// </summary>
		/// <param name="pKey"></param>
		public void SendName(string pKey) {
			if (writer != null) {
				writer.r(pKey);
			}
		}

		/// <summary>
		/// Pass an error to the writer.
		/// </summary>
		/// <param name="pCode"></param>
		/// <param name="pDescription"></param>
		public override void ReportError(int pCode, string pDescription) {
			if (writer != null) {
				writer.G(pCode, pDescription);
			}
		}

		/// <summary>
		/// Pass text found between tokens to the writer.
		/// </summary>
		/// <param name="pValue"></param>
		public void SendValue(string pValue) {
			if (writer != null) {
				writer.y(pValue);
			}
		}

		/// <summary>
		/// JSON began a new component.
		/// </summary>
		/// <param name="pTarget"></param>
		public void SendToken(string pTarget) {
			if (writer != null) {
				writer.b(pTarget);
			}
		}

		/// <summary>
		/// Character classes for codes 0 to 127: 1 whitespace, 2 a character that may occur in a
		/// number, 4 ",", "]" or "}", 8 anything else. Bits 1 and 4 are tested together when a
		/// value ends.
		/// </summary>
		private static readonly int[] CharClasses = {
			8,8,8,8,8,8,8,8,8,1,1,8,1,1,8,8,
			8,8,8,8,8,8,8,8,8,8,8,8,8,8,8,8,
			1,8,8,8,8,8,8,8,8,8,8,2,4,2,2,8,
			2,2,2,2,2,2,2,2,2,2,8,8,8,8,8,8,
			8,8,8,8,8,2,8,8,8,8,8,8,8,8,8,8,
			8,8,8,8,8,8,8,8,8,8,8,8,8,4,8,8,
			8,8,8,8,8,2,8,8,8,8,8,8,8,8,8,8,
			8,8,8,8,8,8,8,8,8,8,8,8,8,4,8,8
		};
	}

	/// <summary>
	/// Types of data defined in JSON (object, Array).
	/// </summary>
	internal sealed class IntStack
	{
		/// <summary>
		///Initializing status array.
		/// </summary>
		public void Clear() {
			count = 0;
		}
		/// <summary>
		/// Status array-to-Push.
		/// </summary>
		/// <param name="pValue"></param>
		public void Push(int pValue) {
			// The array grows as soon as it becomes full, so the next push always has room.
			items[count++] = pValue;
			if (count == capacity) {
				capacity *= 2;
				int[] tmpBuf = new int[capacity];
				SystemHelper.CopyArray(items, 0, tmpBuf, 0, count);
				items = tmpBuf;
			}
		}
		/// <summary>
		/// Pop status array.
		/// </summary>
		/// <returns></returns>
		public int Pop() {
			// There is no check for an empty stack. A "]" or "}" with nothing open fails here with
			// an index error before the type check can run.
			int result = items[--count];
			return result;
		}
		/// <summary>
		/// Get last of status array.
		/// </summary>
		/// <returns></returns>
		public int Peek() {
			int result = items[count - 1];
			return result;
		}
		/// <summary>
		/// Get Count of status array.
		/// </summary>
		/// <returns></returns>
		public int Count() {
			int result = count;
			return result;
		}
		/// <summary>
		/// Initial size of the status array is 16.
		/// </summary>
		private int[] items = new int[16];
		/// <summary>
		/// Size of the memory allocated.
		/// </summary>
		private int capacity = 16;
		/// <summary>
		/// Status count.
		/// </summary>
		private int count = 0;
	}

	/// <summary>
	/// Member structure class for the JSON elements
	/// </summary>
	internal sealed class StringStack
	{
		/// <summary>
		/// pString added to the end.
		/// </summary>
		/// <param name="pString"></param>
		public void Push(string pString) {
			// The array grows before the write, and names and kinds always grow together, so they
			// stay the same length.
			if (count == capacity) {
				capacity *= 2;
				string[] tmpNames = new string[capacity];
				SystemHelper.CopyArray(names, 0, tmpNames, 0, count);
				names = tmpNames;
				int[] tmpKinds = new int[capacity];
				SystemHelper.CopyArray(kinds, 0, tmpKinds, 0, count);
				kinds = tmpKinds;
			}

			names[count] = pString;
			kinds[count] = 0;
			count++;
		}
		/// <summary>
		/// Removes the last item.
		/// </summary>
		public void Pop() {
			// The count goes down but the stored string stays; it is written over on the next
			// push.
			count--;
		}
		/// <summary>
		/// Specify the type of the last item.
		/// </summary>
		/// <param name="pType"></param>
		public void SetMarker(int pType) {
			this.marker = pType;
		}
		/// <summary>
		/// Derived from the last item.
		/// </summary>
		/// <returns></returns>
		public string Peek() {
			string result = names[count - 1];
			return result;
		}
		/// <summary>
		/// Specify the number of items added to the last item.
		/// </summary>
		/// <param name="pItemCount"></param>
		public void SetTopKind(int pItemCount) {
			kinds[count - 1] = pItemCount;
		}
		/// <summary>
		/// On the basis of the number of items added to the last item.
		/// </summary>
		public void IncrementTopKind() {
			kinds[count - 1]++;
		}
		/// <summary>
		/// Get Count of the member added.
		/// </summary>
		/// <returns></returns>
		public int GetCount() {
			int result = count;
			return result;
		}
		/// <summary>
		/// Member name container.
		/// </summary>
		private string[] names = new string[16];
		/// <summary>
		/// No. item container.
		/// </summary>
		private int[] kinds = new int[16];
		/// <summary>
		/// Size of the container is allocated for memory.
		/// </summary>
		private int capacity = 16;
		/// <summary>
		/// No. members is assigned.
		/// </summary>
		private int count = 0;
		/// <summary>
		/// Specify the type of the last item.
		/// </summary>
		private int marker = 0;
	}
}
