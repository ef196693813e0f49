/*
 * An incremental, character-at-a-time JSON parser. Appended text goes into `buffer`, and
 * ProcessNextChar steps through it as a state machine driven by `state`, `position` and
 * `tokenStart`. When buildDom is set it builds a DomNode tree under CurrentNode; otherwise it
 * tracks nesting in a ContainerStack. In both modes it reports structure tokens, names, values and
 * record ends to an optional IPathWriter. Path lookups (FindNode, SelectNode) walk the tree from
 * ContextNode or CurrentNode. inputFormat decides whether the input is one document or a series of
 * records, optionally framed by start and end delimiters.
 */
namespace SqlFunctions
{
	using System;
	using System.Globalization;
	using System.Text;

	internal sealed class JsonDomReader : NetworkComponent
	{
		/// <summary>
		/// Buffer index where the current token begins; GetTokenText reads from here to position -
		/// 1. When retainBuffer is false, each append drops everything before tokenStart - 1 and
		/// shifts this down by the same amount.
		/// </summary>
		private int tokenStart;
		/// <summary>
		/// Kinds of the open containers, 2 for '{' and 3 for ']' as OpenContainer pushes them; the
		/// closing branches require nesting.r() to return the matching kind.
		/// </summary>
		private NestingStack nesting = new NestingStack();

		/// <summary>
		/// Used only when buildDom is false. It is created by the first OpenContainer, and between
		/// records it is set back to null once containers.q() returns 0.
		/// </summary>
		private ContainerStack containers = null;

		/// <summary>
		/// While building, the node under construction; CloseValue moves it to CurrentNode.h().
		/// Absolute queries start from it, and a null value means no tree is available for
		/// selection.
		/// </summary>
		protected internal DomNode CurrentNode = null;

		/// <summary>
		/// Node picked by the last successful SelectNodeAndSetPath; relative paths and the value
		/// and content getters start here.
		/// </summary>
		protected internal DomNode ContextNode = null;

		/// <summary>
		/// Index of the next unread character in buffer.
		/// </summary>
		private int position = 0;

		/// <summary>
		/// Parser states: 0 start, 14 matching the record start delimiter, 1 expecting a root
		/// value, 4 after '{' or ',' in an object, 5 expecting a member value or array element, 6
		/// inside a key, 7 inside a string value, 8 in a run of class-2 characters, 9 in a bare
		/// literal, 10 expecting ':', 11 after a value, 13 root value complete, 15 matching the
		/// record end delimiter, 12 after the document.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Holds the appended text; node offsets such as dgq, dgr and dgs index into it, which is
		/// why GetNodeContent returns empty when retainBuffer is false.
		/// </summary>
		private StringBuilder buffer = null;

		private string currentPath = "";

		/// <summary>
		/// Characters still to be skipped inside an escape. A backslash sets it to 1, and a
		/// following 'u' resets it to 4. For a backslash, 'u' and four more characters, the count
		/// goes 1, 0 then 4, and drops back to 0 after the fourth.
		/// </summary>
		private int escapeRemaining = 0;

		/// <summary>
		/// Bit 1 enables stripQuotes and bit 2 enables unescape; with 0, token text is passed on
		/// raw without DecodeString.
		/// </summary>
		private int formatFlags = 0;

		private bool stripQuotes = false;

		private bool unescape = false;

		/// <summary>
		/// A value of 2 makes IsXPathSyntax treat every path as XPath.
		/// </summary>
		private int xpathVersion = 0;

		private bool buildDom = false;

		/// <summary>
		/// When true, currentPath is rebuilt from the found node instead of copying the query
		/// string.
		/// </summary>
		private bool resolveFullPath = true;

		/// <summary>
		/// Last character handled. The closing-bracket branches check it to recognise containers
		/// that closed with no completed member.
		/// </summary>
		private char previousChar = '\0';

		/// <summary>
		/// Set when the input opens with '('; the matching ')' is accepted in state 12 or ends the
		/// record series.
		/// </summary>
		private bool inParentheses = false;

		/// <summary>
		/// True when the root value is a string or a bare value rather than an object or array, so
		/// closing it finishes the document directly.
		/// </summary>
		private bool scalarRoot = false;

		/// <summary>
		/// In state 12, lets non-class-1 characters after the document pass; SetInputFormat refuses
		/// a non-zero format while this is set.
		/// </summary>
		private bool ignoreExtraChars = false;

		private bool emitTokens = false;

		private bool descendantSearch = false;

		private bool retainBuffer = true;

		private bool keepEmptyValues = false;

		private bool emitPropertyNames = false;

		private bool trackChildCounts = false;

		private bool captureValues = false;

		private string currentValue = "";

		private int currentValueType = 0;

		private string recordStartDelimiter = "";

		private string recordEndDelimiter = "";

		/// <summary>
		/// Accumulates the delimiter characters matched so far; its y() is compared with the
		/// delimiter length to tell when the match is complete.
		/// </summary>
		private ByteBuffer4 delimiterBuffer = new ByteBuffer4();

		/// <summary>
		/// Valid values are 0 to 3. Format 0 accepts one root value, 1 and 3 accept consecutive
		/// root values, and 2 expects delimiter-framed records.
		/// </summary>
		private int inputFormat = 0;

		/// <summary>
		/// Cleared once the end-of-record callback has fired for the current root value, so it
		/// fires once per record; it is set again when the next record begins.
		/// </summary>
		private bool atRecordStart = true;

		private IPathWriter pathWriter = null;

		/// <summary>
		/// Scratch array that CopyRange moves text through, at most 100 characters at a time.
		/// </summary>
		private char[] copyBuffer = new char[100];

		public JsonDomReader(object listener, object owner) : base(owner)
		{
			// A listener that is not an IPathWriter leaves pathWriter null, and every On* callback
			// then does nothing.
			pathWriter = listener as IPathWriter;
			ResetState();
		}

		/// <summary>
		/// Resets parse progress but keeps the configuration flags and inputFormat.
		/// </summary>
		private void ResetState()
		{
			previousChar = '\0';
			escapeRemaining = 0;
			position = 0;
			state = 0;
			inParentheses = false;
			scalarRoot = false;
			nesting.a();
			containers = null;
			// Starting at 1 makes the first trimming append remove Math.Max(1 - 1, 0) = 0
			// characters.
			tokenStart = 1;
			buffer = new StringBuilder();
			CurrentNode = null;
			ContextNode = null;
			delimiterBuffer.q();
			W("utf-8");
		}

		/// <summary>
		/// Besides ResetState, clears the record format and currentPath so a new, unrelated input
		/// can be fed.
		/// </summary>
		public void Restart()
		{
			ResetState();
			inputFormat = 0;
			atRecordStart = true;
			currentPath = "";
			r((Exception)null);
		}

		/// <summary>
		/// Handles only the "CacheContent" key. A read returns retainBuffer as bool text; an
		/// assignment sets retainBuffer and returns an empty string.
		/// </summary>
		protected internal override string ResolveContent(IniSetting setting)
		{
			if (!setting.KeyMatches("CacheContent"))
			{
				return base.ResolveContent(setting);
			}
			if (setting.HasNoAssignment())
			{
				return GetRetainBuffer().ToString();
			}
			SetRetainBuffer(setting.GetBool());
			return "";
		}

		public int GetInputFormat()
		{
			return inputFormat;
		}

		public void SetInputFormat(int format)
		{
			// Checks the range first, then the IgnoreExtraChars rule; the field is left unchanged
			// when either check throws.
			if (format < 0 || format > 3)
			{
				throw new CryptoException(202, "Invalid InputFormat value.");
			}
			if (ignoreExtraChars && format != 0)
			{
				throw new CryptoException(202, "IgnoreExtraChars must be False when InputFormat is set to a non-zero value.");
			}
			inputFormat = format;
		}

		public string GetRecordStartDelimiter()
		{
			return recordStartDelimiter;
		}

		public void SetRecordStartDelimiter(string delimiter)
		{
			recordStartDelimiter = delimiter;
		}

		public string GetRecordEndDelimiter()
		{
			return recordEndDelimiter;
		}

		public void SetRecordEndDelimiter(string delimiter)
		{
			recordEndDelimiter = delimiter;
		}

		public bool GetBuildDom()
		{
			return buildDom;
		}

		public void SetBuildDom(bool value)
		{
			buildDom = value;
		}

		public void SetRetainBuffer(bool value)
		{
			retainBuffer = value;
		}

		public bool IsStrictFormat()
		{
			// True only when both format bits are set.
			return formatFlags == 3;
		}

		public void SetStrictFormat(bool value)
		{
			SetFormatFlags(value ? 3 : 0);
		}

		public int GetFormatFlags()
		{
			return formatFlags;
		}

		/// <summary>
		/// For example, flags 2 sets unescape but not stripQuotes, so decoded strings keep their
		/// surrounding quotes.
		/// </summary>
		public void SetFormatFlags(int flags)
		{
			formatFlags = flags;
			stripQuotes = (formatFlags & 1) == 1;
			unescape = (formatFlags & 2) == 2;
		}

		public int GetXPathVersion()
		{
			return xpathVersion;
		}

		public void SetXPathVersion(int version)
		{
			xpathVersion = version;
		}

		public bool GetIgnoreExtraChars()
		{
			return ignoreExtraChars;
		}

		public void SetIgnoreExtraChars(bool value)
		{
			ignoreExtraChars = value;
		}

		public bool IsEmittingTokens()
		{
			return emitTokens;
		}

		public void SetEmittingTokens(bool value)
		{
			emitTokens = value;
		}

		public bool GetKeepEmptyValues()
		{
			return keepEmptyValues;
		}

		public void SetKeepEmptyValues(bool value)
		{
			keepEmptyValues = value;
		}

		public bool GetDescendantSearch()
		{
			return descendantSearch;
		}

		public void SetDescendantSearch(bool value)
		{
			descendantSearch = value;
		}

		public bool GetEmitPropertyNames()
		{
			return emitPropertyNames;
		}

		public void SetEmitPropertyNames(bool value)
		{
			emitPropertyNames = value;
		}

		public bool GetTrackChildCounts()
		{
			return trackChildCounts;
		}

		public void SetTrackChildCounts(bool value)
		{
			trackChildCounts = value;
		}

		public bool GetCaptureValues()
		{
			return captureValues;
		}

		public void SetCaptureValues(bool value)
		{
			captureValues = value;
		}

		public bool GetRetainBuffer()
		{
			return retainBuffer;
		}

		public int GetNodeOffset()
		{
			// Without a tree, the answer comes from containers.J(); with a tree, ContextNode is
			// used first, then CurrentNode.
			if (!buildDom)
			{
				return containers.J();
			}
			if (ContextNode != null)
			{
				return ContextNode.G();
			}
			if (CurrentNode != null)
			{
				return CurrentNode.G();
			}
			throw new CryptoException(10233, "Invalid XPath.");
		}

		public HeaderList GetNodeSnapshot()
		{
			if (ContextNode == null)
			{
				return new HeaderList();
			}
			return ContextNode.l();
		}

		public string GetCurrentValue()
		{
			// With captureValues, returns the value last recorded during parsing rather than
			// reading the selected node.
			if (captureValues)
			{
				return currentValue;
			}
			if (ContextNode == null)
			{
				return "";
			}
			return ContextNode.b();
		}

		public bool HasMatchingNode(string path)
		{
			bool useXPath = IsXPathSyntax(path);
			// Null, empty or the self path ("@" for XPath, "." otherwise) never counts as a match.
			if (path == null || path.Equals("") || path.Equals(useXPath ? "@" : "."))
			{
				return false;
			}
			if (CurrentNode == null)
			{
				return false;
			}
			return FindNode(path, useXPath) != null;
		}

		public string GetCurrentPath()
		{
			return currentPath;
		}

		public void SelectNode(string path)
		{
			bool useXPath = IsXPathSyntax(path);
			// Empty and self paths are ignored silently; any other path that finds no node throws.
			if (path != null && !path.Equals("") && !path.Equals(useXPath ? "@" : "."))
			{
				if (!SelectNodeAndSetPath(path, useXPath))
				{
					throw new CryptoException(10233, "Invalid XPath.");
				}
			}
		}

		public bool TrySelectNode(string path)
		{
			bool useXPath = IsXPathSyntax(path);
			if (path == null || path.Equals("") || path.Equals(useXPath ? "@" : "."))
			{
				return false;
			}
			if (CurrentNode == null)
			{
				return false;
			}
			return SelectNodeAndSetPath(path, useXPath);
		}

		/// <summary>
		/// Throws when no tree was built; on a miss, ContextNode and currentPath keep their earlier
		/// values.
		/// </summary>
		public bool SelectNodeAndSetPath(string path, bool useXPath)
		{
			if (path == null || path.Equals("") || path.Equals(useXPath ? "@" : "."))
			{
				return false;
			}
			if (CurrentNode == null)
			{
				throw new CryptoException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			DomNode node = FindNode(path, useXPath);
			if (node != null)
			{
				ContextNode = node;
				if (resolveFullPath)
				{
					currentPath = node.h(useXPath);
				}
				else
				{
					currentPath = path;
				}
			}
			return node != null;
		}

		/// <summary>
		/// XPath queries restart at CurrentNode when the path begins with '$' or nothing is
		/// selected. Slash paths restart there when they begin with '/' or nothing is selected, and
		/// pass that flag with descendantSearch to the node walk. If the query yields nothing to
		/// walk, the starting node itself is returned.
		/// </summary>
		public DomNode FindNode(string path, bool useXPath)
		{
			DomNode node = ContextNode;
			if (useXPath)
			{
				XPathQuery query = new XPathQuery();
				query.r(path);
				if (path.StartsWith("$") || ContextNode == null)
				{
					node = CurrentNode;
				}
				if (query.h() && node != null)
				{
					node = node.n(query);
				}
			}
			else
			{
				bool absolute = path.StartsWith("/") || ContextNode == null;
				StringTokenizer2 tokens = new StringTokenizer2(path, "/");
				if (absolute)
				{
					node = CurrentNode;
				}
				if (tokens.HasMoreTokens() && node != null)
				{
					node = node.G(tokens, absolute, descendantSearch);
				}
			}
			return node;
		}

		public string GetNodeContent()
		{
			if (ContextNode == null || !retainBuffer)
			{
				return "";
			}
			// Nodes with dgt set are rebuilt by SerializeNode; other nodes are cut from buffer
			// between dgq and dgr.
			if (ContextNode.dgt)
			{
				return SerializeNode(ContextNode, null);
			}
			return GetBufferSlice(ContextNode.dgq, ContextNode.dgr);
		}

		public string GetBufferSlice(int start, int end)
		{
			return Substring(buffer, start, end);
		}

		public string GetNodeValueText()
		{
			if (ContextNode == null)
			{
				return "";
			}
			// With trackChildCounts, a node whose k.q() is not positive and whose dgs is not
			// before dgq is read straight from buffer, from dgs to dgr.
			if (trackChildCounts && ContextNode.k.q() <= 0 && ContextNode.dgs >= ContextNode.dgq)
			{
				return Substring(buffer, ContextNode.dgs, ContextNode.dgr);
			}
			return ContextNode.k.F();
		}

		public ContainerStack GetContainerStack()
		{
			return containers;
		}

		public void AppendText(string text)
		{
			AppendStringChunk(text);
		}

		public void AppendChars(char[] chars, int offset, int count)
		{
			AppendCharRange(chars, offset, count);
		}

		/// <summary>
		/// With retainBuffer set, the whole input is kept. Otherwise the consumed prefix is
		/// trimmed: with length 50 and tokenStart 41, 40 characters go, tokenStart becomes 1 and
		/// position becomes 10. The loop runs until position reaches the chunk end; a state that
		/// runs out of buffer returns with position at the end and keeps its state, so the next
		/// chunk resumes it.
		/// </summary>
		public void AppendStringChunk(string text)
		{
			if (retainBuffer)
			{
				buffer.Append(text);
			}
			else
			{
				int removed = Math.Max(tokenStart - 1, 0);
				buffer.Remove(0, removed);
				tokenStart -= removed;
				position = buffer.Length;
				buffer.Append(text);
			}
			int end = position + text.Length;
			while (end > position)
			{
				ProcessNextChar();
			}
		}

		public void AppendCharRange(char[] chars, int offset, int count)
		{
			// Null arrays, negative offsets and non-positive counts are ignored. A range past the
			// array end is clamped, so length 10, offset 8 and count 5 gives count 2.
			if (chars == null || offset < 0 || count <= 0)
			{
				return;
			}
			if (offset + count > chars.Length)
			{
				count = chars.Length - offset;
			}
			if (retainBuffer)
			{
				buffer.Append(chars, offset, count);
			}
			else
			{
				int removed = Math.Max(tokenStart - 1, 0);
				buffer.Remove(0, removed);
				if (buffer.Capacity < buffer.Length + count)
				{
					// The extra 256 characters spare later appends a reallocation.
					buffer.EnsureCapacity(buffer.Length + count + 256);
				}
				tokenStart -= removed;
				position = buffer.Length;
				buffer.Append(chars, offset, count);
			}
			int end = position + count;
			while (end > position)
			{
				ProcessNextChar();
			}
		}

		private void ProcessNextChar()
		{
			// Each call consumes at least this character, and some states go on consuming.
			// Characters at or above 128 get class 8 without a table lookup.
			char ch = buffer[position];
			int charClass = 8;
			if (ch < 128)
			{
				charClass = CharClasses[ch];
			}
			position++;
			switch (state)
			{
			case 0:
				// A leading byte order mark is skipped. A '(' is consumed as a wrapper; any other
				// character is pushed back so state 1 or 14 reads it again.
				if (ch == '\uFEFF')
				{
					break;
				}
				if (ch == '(')
				{
					inParentheses = true;
					tokenStart = position;
				}
				else
				{
					position--;
				}
				state = inputFormat == 2 ? 14 : 1;
				break;
			case 14:
				// Class-1 characters before the first delimiter character are skipped. Each later
				// character must match the next delimiter character. An empty delimiter finishes
				// at once and pushes the current character back.
				if (delimiterBuffer.y() == 0 && charClass == 1)
				{
					return;
				}
				if (delimiterBuffer.y() < recordStartDelimiter.Length)
				{
					if (ch == recordStartDelimiter[delimiterBuffer.y()])
					{
						delimiterBuffer.z(ch);
					}
					else
					{
						throw new CryptoException(10232, "Invalid record start delimiter found.");
					}
				}
				if (delimiterBuffer.y() == recordStartDelimiter.Length)
				{
					delimiterBuffer.q();
					state = 1;
					if (recordStartDelimiter.Length == 0)
					{
						position--;
					}
				}
				break;
			case 1:
				while (charClass == 1)
				{
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
					charClass = ch < 128 ? CharClasses[ch] : 8;
				}
				// Reports any skipped text, then dispatches on the first significant character.
				// Objects and arrays go to OpenContainer, strings to state 7, class-2 runs and
				// literals complete at once, and anything else must spell true, false or null.
				FlushToken(1);
				OnElementStart();
				scalarRoot = false;
				switch (ch)
				{
				case '{':
					OpenContainer(true, 2);
					break;
				case '[':
					OpenContainer(true, 3);
					break;
				default:
					scalarRoot = true;
					tokenStart = position - 1;
					if (ch == '"')
					{
						if (buildDom)
						{
							CurrentNode = new DomNode(CurrentNode, tokenStart);
							CurrentNode.q(2);
						}
						state = 7;
					}
					else if (charClass == 2)
					{
						while (charClass == 2)
						{
							if (position >= buffer.Length)
							{
								// At the buffer end, position is pushed one past it so that
								// position - 1 still marks the token end. For a buffer of two
								// class-2 characters, tokenStart is 0, position becomes 3, dgr is
								// 2, the token spans 0 to 2, and position returns to 2.
								position++;
								break;
							}
							ch = buffer[position++];
							charClass = ch < 128 ? CharClasses[ch] : 8;
						}
						if (buildDom)
						{
							CurrentNode = new DomNode(CurrentNode, tokenStart);
							CurrentNode.q(3);
							CurrentNode.dgr = position - 1;
						}
						SetValueTypeAndFlush(0, 3);
						if (position > buffer.Length)
						{
							position--;
						}
						state = 13;
					}
					else
					{
						while (charClass != 1)
						{
							if (position >= buffer.Length)
							{
								position++;
								break;
							}
							ch = buffer[position++];
							charClass = ch < 128 ? CharClasses[ch] : 8;
						}
						string literal = GetTokenText();
						if (literal.Equals("true") || literal.Equals("false") || literal.Equals("null"))
						{
							if (buildDom)
							{
								CurrentNode = new DomNode(CurrentNode, tokenStart);
								CurrentNode.q(literal.Equals("null") ? 5 : 4);
								CurrentNode.dgr = position - 1;
							}
							SetValueTypeAndFlush(0, literal.Equals("null") ? 5 : 4);
							if (position > buffer.Length)
							{
								position--;
							}
							state = 13;
						}
						else
						{
							throw new CryptoException(10232, "Invalid JSON markup.");
						}
					}
					break;
				}
				break;
			case 4:
				while (charClass == 1)
				{
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
					charClass = ch < 128 ? CharClasses[ch] : 8;
				}
				// Inside an object, a '}' here means an empty object or a trailing comma; it is
				// handed to state 11 by stepping back and recursing.
				escapeRemaining = 0;
				FlushToken(1);
				switch (ch)
				{
				case '}':
					state = 11;
					position--;
					ProcessNextChar();
					break;
				case '"':
					state = 6;
					break;
				default:
					throw new CryptoException(10232, "Invalid JSON markup.");
				}
				break;
			case 5:
				while (charClass == 1)
				{
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
					charClass = ch < 128 ? CharClasses[ch] : 8;
				}
				escapeRemaining = 0;
				FlushToken(1);
				// Stepping tokenStart back by one includes the character just read (the opening
				// quote or the first value character) in the value token.
				tokenStart--;
				if (buildDom)
				{
					CurrentNode.dgs = tokenStart;
				}
				if (charClass == 2)
				{
					state = 8;
				}
				else
				{
					switch (ch)
					{
					case '"':
						state = 7;
						break;
					case '{':
						OpenContainer(true, 2);
						break;
					case '[':
						OpenContainer(true, 3);
						break;
					// A ']' in value position closes an array that has no pending element, as in
					// "[]".
					case ']':
						state = 11;
						position--;
						ProcessNextChar();
						break;
					default:
						state = 9;
						break;
					}
				}
				break;
			case 10:
				while (charClass == 1)
				{
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
					charClass = ch < 128 ? CharClasses[ch] : 8;
				}
				FlushToken(1);
				if (ch == ':')
				{
					state = 5;
				}
				else
				{
					throw new CryptoException(10232, "Invalid JSON markup.");
				}
				break;
			case 11:
				while (charClass == 1)
				{
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
					charClass = ch < 128 ? CharClasses[ch] : 8;
				}
				FlushToken(1);
				// A ',' continues the current container without pushing onto nesting. When
				// nesting.S() returns 0 after a closer, the root value is complete.
				switch (ch)
				{
				case ',':
					OpenContainer(false, nesting.b());
					break;
				case '}':
					if (nesting.r() != 2)
					{
						throw new CryptoException(10232, "Invalid JSON markup.");
					}
					// A previous '{' or ',' means the member node opened by OpenContainer was
					// never completed, so CurrentNode steps back to its parent before closing.
					if (buildDom && (previousChar == '{' || previousChar == ','))
					{
						CurrentNode = CurrentNode.h();
					}
					if (emitTokens)
					{
						PopToken("}");
						if (buildDom)
						{
							CloseValue(0);
						}
						else
						{
							string top = containers.G();
							if (!top.Equals("["))
							{
								containers.o(0);
								PopToken(top);
							}
						}
					}
					else
					{
						CloseValue(0);
					}
					if (nesting.S() == 0)
					{
						state = 13;
					}
					break;
				case ']':
					if (nesting.r() != 3)
					{
						throw new CryptoException(10232, "Invalid JSON markup.");
					}
					if (previousChar == '[')
					{
						if (!emitTokens)
						{
							PopToken("");
						}
						if (buildDom)
						{
							CurrentNode = CurrentNode.h();
						}
					}
					if (emitTokens)
					{
						PopToken("]");
						if (buildDom)
						{
							CloseValue(1);
						}
						else
						{
							string top = containers.G();
							if (!top.Equals("["))
							{
								if (keepEmptyValues && previousChar == '"')
								{
									containers.n();
								}
								containers.o(1);
								PopToken(top);
							}
						}
					}
					else
					{
						CloseValue(1);
					}
					if (nesting.S() == 0)
					{
						state = 13;
					}
					break;
				default:
					throw new CryptoException(10232, "Invalid JSON markup.");
				}
				break;
			case 6:
				// Scans the key to its unescaped closing quote, continuing across chunks through
				// escapeRemaining. The key text, raw or decoded, goes to CurrentNode.J and is
				// pushed as a token; then a ':' is expected.
				while (true)
				{
					if (escapeRemaining == 0)
					{
						if (ch == '\\')
						{
							escapeRemaining = 1;
						}
						else if (ch == '"')
						{
							if (CurrentNode != null)
							{
								CurrentNode.J(formatFlags == 0 ? GetTokenText() : DecodeString(buffer, tokenStart, position - 1));
							}
							FlushToken(2);
							state = 10;
							break;
						}
					}
					else
					{
						escapeRemaining--;
						if (ch == 'u')
						{
							escapeRemaining = 4;
						}
					}
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
				}
				break;
			case 7:
				while (true)
				{
					if (escapeRemaining == 0)
					{
						if (ch == '\\')
						{
							escapeRemaining = 1;
						}
						else if (ch == '"')
						{
							// Moving one past the closing quote makes the token include that
							// quote, because GetTokenText stops at position - 1. With the quote at
							// index 9, the token ends at 10; position then returns to 10 and
							// tokenStart is set to it.
							position++;
							SetValueTypeAndFlush(0, 2);
							if (scalarRoot)
							{
								position--;
								if (buildDom)
								{
									CurrentNode.dgr = position;
								}
								state = 13;
								break;
							}
							if (emitTokens && !buildDom && containers.G().Equals("["))
							{
								if (keepEmptyValues)
								{
									containers.n();
								}
								PopToken("");
							}
							else
							{
								CloseValue(2);
							}
							state = 11;
							position--;
							tokenStart = position;
							break;
						}
					}
					else
					{
						escapeRemaining--;
						if (ch == 'u')
						{
							escapeRemaining = 4;
						}
					}
					if (position >= buffer.Length)
					{
						return;
					}
					ch = buffer[position++];
				}
				break;
			case 8:
				// A character whose class shares a bit with 5 (class 1 or 4) ends the run; it is
				// pushed back so state 11 reads it as the separator or closer.
				if ((charClass & 5) > 0)
				{
					SetValueTypeAndFlush(0, 3);
					if (emitTokens && !buildDom && containers.G().Equals("["))
					{
						if (keepEmptyValues)
						{
							containers.n();
						}
						PopToken("");
					}
					else
					{
						CloseValue(3);
					}
					state = 11;
					position--;
					tokenStart = position;
				}
				else if (charClass == 2)
				{
					do
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					while (charClass == 2);
					// Undoes reading the first character after the run so the next call classifies
					// it under the branch above.
					position--;
				}
				else
				{
					throw new CryptoException(10232, "Invalid JSON markup.");
				}
				break;
			case 9:
				if ((charClass & 5) > 0)
				{
					string literal = GetTokenText();
					int valueType = 0;
					// The collected literal is compared with the three keywords through
					// StringHelper.CK; the keyword sets value type 4 or 5.
					if (StringHelper.CK(literal, "true") || StringHelper.CK(literal, "false"))
					{
						valueType = 4;
					}
					else if (StringHelper.CK(literal, "null"))
					{
						valueType = 5;
					}
					else
					{
						throw new CryptoException(10232, "Invalid JSON markup.");
					}
					SetValueTypeAndFlush(0, valueType);
					if (emitTokens && !buildDom && containers.G().Equals("["))
					{
						if (keepEmptyValues)
						{
							containers.n();
						}
						PopToken("");
					}
					else
					{
						CloseValue(valueType);
					}
					state = 11;
					position--;
					tokenStart = position;
				}
				else if (position - tokenStart - 1 >= 5)
				{
					throw new CryptoException(10232, "Invalid JSON markup.");
				}
				break;
			case 15:
				// Each character must continue the end delimiter, and a full match fires the
				// record-end callback. After that, class-1 characters are skipped, and the next
				// character is pushed back to start another record, or ends the series on ')'.
				if (delimiterBuffer.y() < recordEndDelimiter.Length)
				{
					if (ch == recordEndDelimiter[delimiterBuffer.y()])
					{
						delimiterBuffer.z(ch);
					}
					else
					{
						throw new CryptoException(10232, "Invalid record end delimiter found.");
					}
					if (delimiterBuffer.y() == recordEndDelimiter.Length)
					{
						OnRecordEnd();
					}
				}
				else if (charClass != 1)
				{
					delimiterBuffer.q();
					atRecordStart = true;
					position--;
					if (inParentheses && ch == ')')
					{
						state = 12;
					}
					else
					{
						state = 14;
						if (containers != null && containers.q() == 0)
						{
							containers = null;
						}
					}
				}
				break;
			case 12:
				// After the document, only class-1 characters and one closing ')' are allowed,
				// unless ignoreExtraChars is set.
				if (inParentheses && ch == ')')
				{
					inParentheses = false;
				}
				else if (!ignoreExtraChars && charClass != 1)
				{
					throw new CryptoException(10232, "Unexpected content found after end of JSON document.");
				}
				break;
			}
			previousChar = ch;
			// Runs after a root value completes, and again on each later character while the state
			// stays 13, until the format routes it elsewhere.
			if (state == 13)
			{
				if (atRecordStart)
				{
					if (inputFormat == 1 || inputFormat == 3)
					{
						OnRecordEnd();
						atRecordStart = false;
					}
					else if (inputFormat == 2)
					{
						// With no end delimiter, the record ends here. Otherwise the next
						// significant character is pushed back into state 15 to match the
						// delimiter.
						if (recordEndDelimiter.Length == 0)
						{
							OnRecordEnd();
							state = 15;
						}
						atRecordStart = false;
					}
					else if (inputFormat == 0)
					{
						// Format 0 takes a single document, so anything that follows goes through
						// the trailing-content check in state 12.
						OnRecordEnd();
						state = 12;
					}
				}
				else if (inputFormat == 1 || inputFormat == 3)
				{
					if (inParentheses && ch == ')')
					{
						state = 12;
						atRecordStart = true;
					}
					else if (charClass != 1)
					{
						// The character is re-read in state 1 as the first character of the next
						// root value.
						position--;
						state = 1;
						atRecordStart = true;
						if (containers != null && containers.q() == 0)
						{
							containers = null;
						}
					}
				}
				else if (inputFormat == 2)
				{
					if (charClass != 1)
					{
						position--;
						state = 15;
						atRecordStart = true;
					}
				}
			}
		}

		/// <summary>
		/// A null indent gives compact output. A non-null indent starts a new line per node and
		/// adds two spaces per level. Node type 1 writes brackets and 0 writes braces. Types 2 and
		/// 3 write the stored text as is, 4 writes true or false, and 5 writes null.
		/// </summary>
		private string SerializeNode(DomNode node, string indent)
		{
			if (node == null)
			{
				return "";
			}
			ByteBuffer4 output = new ByteBuffer4();
			if (indent != null)
			{
				if (node.h() != null)
				{
					output.o("\r\n");
				}
				output.o(indent);
			}
			// A "name": prefix is written only under a parent whose G() is 0, the type written
			// with braces, and only for a non-empty name.
			if (node.h() != null && node.h().G() == 0 && node.b().Length > 0)
			{
				output.o("\"" + node.b() + "\":");
			}
			if (indent != null && node.h() != null && node.b().Length > 0)
			{
				output.o(" ");
			}
			string childIndent = indent == null ? null : indent + "  ";
			switch (node.G())
			{
			case 1:
				output.o("[");
				for (DomNode child = node.T(); child != null; child = child.W())
				{
					output.o(SerializeNode(child, childIndent));
					output.o(",");
				}
				if (node.U() > 0)
				{
					output.o(0, output.y() - 1);
				}
				if (indent != null)
				{
					output.o("\r\n" + indent);
				}
				output.o("]");
				break;
			case 0:
				output.o("{");
				for (DomNode child = node.T(); child != null; child = child.W())
				{
					output.o(SerializeNode(child, childIndent));
					output.o(",");
				}
				if (node.U() > 0)
				{
					output.o(0, output.y() - 1);
				}
				if (indent != null)
				{
					output.o("\r\n" + indent);
				}
				output.o("}");
				break;
			case 2:
				output.o(node.e());
				break;
			case 3:
				output.o(node.e());
				break;
			case 4:
				output.o("true".Equals(node.e()) ? "true" : "false");
				break;
			case 5:
				output.o("null");
				break;
			}
			return output.ToString();
		}

		/// <summary>
		/// End index is exclusive.
		/// </summary>
		private string Substring(StringBuilder source, int start, int end)
		{
			return source.ToString(start, end - start);
		}

		/// <summary>
		/// Searches [start, end) and returns -1 when the character is absent.
		/// </summary>
		private int IndexOf(char value, StringBuilder source, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				if (source[i] == value)
				{
					return i;
				}
			}
			return -1;
		}

		private void CopyRange(StringBuilder target, StringBuilder source, int start, int end)
		{
			// Copies through copyBuffer in pieces; for 250 characters that is 100, 100 and 50.
			target.EnsureCapacity(target.Length + (end - start));
			while (start < end)
			{
				int count = Math.Min(end - start, copyBuffer.Length);
				source.CopyTo(start, copyBuffer, 0, count);
				target.Append(copyBuffer, 0, count);
				start += count;
			}
		}

		/// <summary>
		/// stripQuotes removes at most one quote at each end. unescape turns JSON escapes into
		/// characters. Unknown escapes keep their backslash, and a backslash at the end is kept.
		/// Text with no backslash is returned as a plain slice.
		/// </summary>
		private string DecodeString(StringBuilder source, int start, int end)
		{
			if (stripQuotes)
			{
				if (start < end && source[start] == '"')
				{
					start++;
				}
				if (start < end && source[end - 1] == '"')
				{
					end--;
				}
			}
			if (end - start < 1)
			{
				return "";
			}
			if (!unescape)
			{
				return Substring(source, start, end);
			}
			int escapeIndex = IndexOf('\\', source, start, end);
			if (escapeIndex < 0)
			{
				return Substring(source, start, end);
			}
			StringBuilder result = new StringBuilder();
			while (escapeIndex >= 0)
			{
				if (start < escapeIndex)
				{
					CopyRange(result, source, start, escapeIndex);
				}
				escapeIndex++;
				start = escapeIndex + 1;
				if (escapeIndex >= end)
				{
					result.Append('\\');
					break;
				}
				char escaped = source[escapeIndex];
				switch (escaped)
				{
				case '"':
				case '/':
				case '\\':
					result.Append(escaped);
					break;
				case 'b':
					result.Append('\u0008');
					break;
				case 'f':
					result.Append('\u000C');
					break;
				case 'n':
					result.Append('\n');
					break;
				case 'r':
					result.Append('\r');
					break;
				case 't':
					result.Append('\t');
					break;
				case 'u':
					// Needs four characters after the 'u'. Each hex pair is parsed and masked to 8
					// bits, so "0041" gives (0x00 << 8) | 0x41 = 0x0041. Non-hex characters make
					// int.Parse throw a FormatException.
					if (escapeIndex + 4 < end)
					{
						int high = int.Parse(Substring(source, escapeIndex + 1, escapeIndex + 3), NumberStyles.HexNumber) & 255;
						int low = int.Parse(Substring(source, escapeIndex + 3, escapeIndex + 5), NumberStyles.HexNumber) & 255;
						result.Append((char)(high << 8 | low));
						start += 4;
					}
					else
					{
						result.Append('\\');
						result.Append(escaped);
					}
					break;
				default:
					result.Append('\\');
					result.Append(escaped);
					break;
				}
				escapeIndex = IndexOf('\\', source, start, end);
			}
			if (start < end)
			{
				CopyRange(result, source, start, end);
			}
			return result.ToString();
		}

		/// <summary>
		/// isNew is false for a ',' continuation, which reuses the current kind without pushing
		/// nesting. The first container of a record creates the "json" root, as a node or a token.
		/// Objects move to state 4 and arrays to state 5.
		/// </summary>
		private void OpenContainer(bool isNew, int containerType)
		{
			if (isNew)
			{
				nesting.a(containerType);
			}
			if (buildDom)
			{
				if (CurrentNode == null)
				{
					CurrentNode = new DomNode(CurrentNode, "json", position - 1);
					PushToken("json");
				}
			}
			else if (containers == null)
			{
				containers = new ContainerStack();
				PushToken("json");
			}
			if (containerType == 2)
			{
				if (buildDom)
				{
					CurrentNode = new DomNode(CurrentNode, position);
				}
				if (emitTokens && isNew)
				{
					if (!buildDom && keepEmptyValues && containers.G().Equals("["))
					{
						containers.n();
					}
					PushToken("{");
				}
				state = 4;
			}
			else
			{
				if (buildDom)
				{
					CurrentNode = new DomNode(CurrentNode, "", position);
				}
				if (emitTokens)
				{
					if (isNew)
					{
						if (!buildDom && keepEmptyValues && containers.G().Equals("["))
						{
							containers.n();
						}
						PushToken("[");
					}
				}
				else
				{
					// Without token emission, each array element gets an empty placeholder token
					// that CloseValue later pops.
					PushToken("");
				}
				state = 5;
			}
			tokenStart = position;
		}

		private void CloseValue(int valueType)
		{
			// With a tree, records the node end and type, reports its name, passes the node to its
			// parent's o and moves up. Without a tree, sets the type on containers and pops using
			// the string containers.G() returns.
			if (buildDom)
			{
				CurrentNode.dgr = position;
				CurrentNode.q(valueType);
				OnName(CurrentNode.b());
				if (CurrentNode.h() != null)
				{
					CurrentNode.h().o(CurrentNode);
					CurrentNode = CurrentNode.h();
				}
			}
			else
			{
				containers.o(valueType);
				PopToken(containers.G());
			}
		}

		private string GetTokenText()
		{
			return Substring(buffer, tokenStart, position - 1);
		}

		/// <summary>
		/// Kind 0 reports and stores a value, kind 1 reports the text skipped before a token, and
		/// kind 2 pushes a key. Kinds 0 and 1 act only when the token has text before the current
		/// character. Every kind then moves tokenStart to position.
		/// </summary>
		private void FlushToken(int kind)
		{
			switch (kind)
			{
			case 0:
				if (position - tokenStart > 1)
				{
					string value = formatFlags == 0 ? GetTokenText() : DecodeString(buffer, tokenStart, position - 1);
					OnValueText(value);
					if (CurrentNode != null)
					{
						CurrentNode.k.Rk(value);
						if (trackChildCounts && CurrentNode.k.q() == 0)
						{
							CurrentNode.dgs = 0;
						}
					}
				}
				break;
			case 1:
				if (position - tokenStart > 1)
				{
					OnStringValue(GetTokenText());
				}
				break;
			case 2:
				PushToken(GetTokenText());
				break;
			}
			tokenStart = position;
		}

		private void SetValueTypeAndFlush(int kind, int valueType)
		{
			// Value types go to containers only when no tree is built. captureValues also copies
			// the string containers.G() returns, except a bare '{' or '['.
			if (!buildDom && kind == 0 && containers != null)
			{
				containers.o(valueType);
				if (captureValues)
				{
					currentValueType = valueType;
					string top = containers.G();
					currentValue = top.Equals("{") || top.Equals("[") ? "" : top;
				}
			}
			FlushToken(kind);
		}

		private void PushToken(string token)
		{
			// Every token is reported. Without a tree, it is also pushed onto containers;
			// keepEmptyValues sends d(-1) for '[' and d(0) otherwise. For '{' or '[',
			// captureValues records type 1 or 0 and takes the value from the entry two below the
			// top.
			if (!buildDom)
			{
				containers.x(token);
				if (keepEmptyValues)
				{
					containers.d(token.Equals("[") ? -1 : 0);
				}
				if (captureValues)
				{
					if (!token.Equals("{") && !token.Equals("["))
					{
						return;
					}
					currentValueType = token.Equals("[") ? 1 : 0;
					containers.o(currentValueType);
					string parent = containers.a(containers.q() - 2);
					currentValue = parent.Equals("{") || parent.Equals("[") ? "" : parent;
				}
			}
			OnStructureToken(token);
		}

		private void PopToken(string token)
		{
			// When emitting tokens, the stack is popped only if the string containers.G() returns
			// equals the token, if a ']' meets '[', or if a '}' meets anything except '[';
			// otherwise it is popped unconditionally. Names go out before the pop when
			// emitPropertyNames is set, and at the end otherwise, which also covers tree mode.
			if (!buildDom && containers.q() > 0)
			{
				if (emitTokens)
				{
					if (emitPropertyNames)
					{
						OnName(token);
					}
					string top = containers.G();
					bool pop = top.Equals(token) || token.Equals("]") && top.Equals("[") || token.Equals("}") && !top.Equals("[");
					if (pop)
					{
						containers.h();
					}
				}
				else
				{
					if (emitPropertyNames)
					{
						OnName(token);
					}
					containers.h();
				}
				if (captureValues)
				{
					if (!token.Equals("]") && !token.Equals("}"))
					{
						return;
					}
					currentValueType = token.Equals("]") ? 1 : 0;
					containers.o(currentValueType);
					string top = containers.G();
					currentValue = top.Equals("[") || top.Equals("{") ? "" : top;
				}
			}
			if (!emitPropertyNames)
			{
				OnName(token);
			}
		}

		private bool IsXPathSyntax(string path)
		{
			return xpathVersion == 2 || XPathQuery.I(path);
		}

		/// <summary>
		/// These callbacks forward to pathWriter when one was supplied and do nothing otherwise.
		/// </summary>
		public void OnValueText(string text)
		{
			if (pathWriter != null)
			{
				pathWriter.jO(text);
			}
		}

		public void OnName(string name)
		{
			if (pathWriter != null)
			{
				pathWriter.jk(name);
			}
		}

		public override void OnError(int code, string message)
		{
			if (pathWriter != null)
			{
				pathWriter.OH(code, message);
			}
		}

		public void OnStringValue(string text)
		{
			if (pathWriter != null)
			{
				pathWriter.ju(text);
			}
		}

		public void OnStructureToken(string token)
		{
			if (pathWriter != null)
			{
				pathWriter.jH(token);
			}
		}

		public void OnElementStart()
		{
			if (pathWriter != null)
			{
				pathWriter.jQ();
			}
		}

		public void OnRecordEnd()
		{
			if (pathWriter != null)
			{
				pathWriter.jE();
			}
		}

		/// <summary>
		/// Class values for character codes 0 to 127; the parser compares them with 1, 2 and the
		/// mask 5, and callers use 8 for higher codes.
		/// </summary>
		private static readonly int[] CharClasses = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};
	}
}
