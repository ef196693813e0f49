/*
 * Tokenizes XML- or HTML-like markup one character at a time with a state machine in Scan. The
 * state is kept between Parse calls, so a document can arrive in chunks split anywhere. Text,
 * entities, elements, attributes, comments, processing instructions, declarations and bracketed
 * sections are reported through the Fire* methods to an optional IPathOperations listener. With
 * validation on, element nesting is checked and prefixes are resolved through a namespace scope;
 * with DOM building on, a tree of IColumnInfo nodes with buffer offsets is built. FindNode and
 * SelectXPath then navigate that tree by slash-separated paths, and EndInput/Flush emits trailing
 * text and resets everything.
 */
namespace SqlFunctions {
	/// <summary>
	/// Parse errors are thrown as CryptoException with the code and message shown at each throw
	/// site. An exception leaves the scanner in the middle of a document until Flush or EndInput
	/// resets it.
	/// </summary>
	internal sealed class MetadataEngine : CryptoSettingsBase {
		/// <summary>
		/// Matches name=value pairs inside a processing instruction: group 1 is the name, group 2
		/// an optional opening quote that must close the value, and group 3 the value (a run
		/// without that quote when quoted, word characters when bare).
		/// </summary>
		private static ParseOptions attributePattern = new ParseOptions("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
		/// <summary>
		/// Shared per-character bit table read by Scan: bit 1 marks characters treated as
		/// whitespace, bit 2 characters that may start a name, and bit 4 characters that may appear
		/// inside a name; 6 sets both name bits.
		/// </summary>
		public static byte[] DefaultCharClasses = new byte[65536];
		/// <summary>
		/// Starts as a reference to the shared table; CloneCharClasses gives this instance its own
		/// copy before any change, so customizations stay local to this parser.
		/// </summary>
		private byte[] charClasses = DefaultCharClasses;
		/// <summary>
		/// Current scanner state, kept between Parse calls so a tag, entity or comment split across
		/// chunks resumes where it stopped. 0 is plain text and 8 follows closed markup.
		/// </summary>
		private int state = 0;
		private NamespaceScope namespaceScope;
		private StringInterner interner = null;
		private string elementName = null;
		private string attributeName = null;
		private string extraNameChars;
		/// <summary>
		/// Holds the input text. With CacheContent it keeps the whole document; otherwise
		/// CompactBuffer trims the already reported front before each chunk is appended.
		/// </summary>
		protected internal System.Text.StringBuilder buffer = null;
		private string extraWhitespaceChars;
		private bool validate = false;
		private bool buildDom = false;
		private bool cacheContent = true;
		private bool validateLessThanSign = true;
		/// <summary>
		/// Names of open elements in validate mode; each end tag must match the top entry.
		/// </summary>
		protected internal HeaderList elementStack = null;
		protected internal HeaderList namespaces = null;
		private bool collectNamespaces = true;
		private bool htmlComments = false;
		private string currentXPath = "";
		private bool resolveXPathOnSet = true;
		protected internal HeaderList attributes = null;
		protected internal IColumnInfo rootNode = null;
		protected internal IColumnInfo currentNode = null;
		/// <summary>
		/// Bit 1 ignores unknown attribute prefixes and bit 2 unknown element prefixes, reporting
		/// them through FireError instead of throwing. The default 3 sets both bits.
		/// </summary>
		private int prefixFlags = 3;
		private bool splitTextOnNewline = true;
		private bool inScript = false;
		private bool preserveWhitespace = false;
		private bool errorOnEmptyAttr = false;
		/// <summary>
		/// Index in buffer of the next character Scan reads.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// The start/end pairs here are half-open index ranges into buffer. raw* spans markup not
		/// yet reported, text* pending character data, token* the current name or value, and
		/// entity* the entity name between '&amp;' and its terminator. CompactBuffer shifts all of
		/// them when it drops the front of the buffer.
		/// </summary>
		private int rawEnd;
		private int rawStart;
		/// <summary>
		/// Total characters CompactBuffer has removed from the front of buffer; adding it to a
		/// buffer index gives the offset within the whole input.
		/// </summary>
		private int discardedLength;
		private int textStart;
		private int textEnd;
		private int tokenStart;
		private int tokenEnd;
		private int entityStart;
		private int entityEnd;
		/// <summary>
		/// While an attribute value contains entities, this holds the decoded value up to the last
		/// entity and valueHasEntities is set; GetTokenValue adds the literal tail.
		/// </summary>
		private TextBuilder valueBuilder = new TextBuilder();
		private bool valueHasEntities = false;
		private IPathOperations handler = null;
		private bool checkPendingError = true;
		private bool allowLeadingDigit = false;
		private bool ignoreEntities = false;
		private bool keepQualifiedNames = true;
		private bool disableEvalEntityEvent = false;
		private bool attributeEvents = false;
		private int stringProcessingOptions = 0;
		private string declaredEncoding = "";
		/// <summary>
		/// Qualified names of open elements in validate mode, pushed by ResolveName on start tags.
		/// AddCustomNamespace fills in entries whose prefix has no namespace yet.
		/// </summary>
		private System.Collections.Generic.Stack<QualifiedName> openElements = new System.Collections.Generic.Stack<QualifiedName>();
		/// <summary>
		/// Result of the last FindNode lookup, and the path it was computed for. Parse, Flush and
		/// StartElement clear the path when the tree may have changed.
		/// </summary>
		private IColumnInfo cachedNode;
		private string cachedXPath;
		/// <summary>
		/// Index of the '&lt;' of the tag being scanned. It becomes a node's outer start and, for
		/// an end tag, the inner end of the element it closes.
		/// </summary>
		private int elementStart;
		/// <summary>
		/// Fills the shared table. Space and the whitespace control characters get bit 1; ':', '_',
		/// ASCII letters and the listed ranges get both name bits. '-', '.', digits and the
		/// remaining ranges get only bit 4, so "a-1" scans as one name but a name cannot begin with
		/// '-'.
		/// </summary>
		static MetadataEngine() {
			DefaultCharClasses[32] |= 1;
			DefaultCharClasses[9] |= 1;
			DefaultCharClasses[10] |= 1;
			DefaultCharClasses[13] |= 1;
			DefaultCharClasses[12] |= 1;
			DefaultCharClasses[58] |= 6;
			DefaultCharClasses[95] |= 6;
			for (int index = 65; index <= 90; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 97; index <= 122; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 192; index <= 214; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 216; index <= 246; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 248; index <= 767; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 880; index <= 893; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 895; index <= 8191; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 8204; index <= 8205; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 8304; index <= 8591; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 11264; index <= 12271; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 12289; index <= 55295; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 63744; index <= 64975; index++) {
				DefaultCharClasses[index] |= 6;
			}
			for (int index = 65008; index <= 65533; index++) {
				DefaultCharClasses[index] |= 6;
			}
			DefaultCharClasses[45] |= 4;
			DefaultCharClasses[46] |= 4;
			DefaultCharClasses[183] |= 4;
			for (int index = 48; index <= 57; index++) {
				DefaultCharClasses[index] |= 4;
			}
			for (int index = 768; index <= 879; index++) {
				DefaultCharClasses[index] |= 4;
			}
			for (int index = 8255; index <= 8256; index++) {
				DefaultCharClasses[index] |= 4;
			}
		}
		/// <summary>
		/// The listener is used only if it implements IPathOperations; otherwise handler stays null
		/// and every Fire* call does nothing. Initialize must run before parsing because ResetState
		/// only clears the lists it creates.
		/// </summary>
		public MetadataEngine(object listener, object owner) : base(owner) {
			if (listener is IPathOperations) {
				handler = (IPathOperations)listener;
			}
			this.Initialize();
		}
		/// <summary>
		/// Drops references to the parse state and buffer before the base release.
		/// </summary>
		public override void Release(bool disposing) {
			elementStack = null;
			namespaceScope = null;
			attributes = null;
			namespaces = null;
			this.interner = null;
			rootNode = null;
			currentNode = null;
			buffer = null;
			base.Release(disposing);
		}
		/// <summary>
		/// Gets or sets named settings. A setting with no assignment returns the current value as a
		/// string; one with an assignment stores it and returns "". HasXPath needs a value, while
		/// XContents, RawText and CurrentElementOffset must have none. Other forms of those keys,
		/// and unknown keys, go to base.Config.
		/// </summary>
		protected internal override string Config(IniSetting setting) {
			if (setting.KeyMatches("IgnoreBadAttributePrefixes")) {
				if (setting.HasNoAssignment()) {
					return "" + this.GetIgnoreBadAttributePrefixes();
				} else {
					SetIgnoreBadAttributePrefixes(setting.GetBool());
				}
			} else if (setting.KeyMatches("IgnoreBadElementPrefixes")) {
				if (setting.HasNoAssignment()) {
					return "" + GetIgnoreBadElementPrefixes();
				} else {
					SetIgnoreBadElementPrefixes(setting.GetBool());
				}
			} else if (setting.KeyMatches("CacheContent")) {
				if (setting.HasNoAssignment()) {
					return "" + GetCacheContent();
				} else {
					SetCacheContent(setting.GetBool());
				}
			} else if (setting.KeyMatches("DisableEvalEntityEvent")) {
				if (setting.HasNoAssignment()) {
					return "" + GetDisableEvalEntityEvent();
				} else {
					SetDisableEvalEntityEvent(setting.GetBool());
				}
			} else if (setting.KeyMatches("HTMLComments")) {
				if (setting.HasNoAssignment()) {
					return "" + htmlComments;
				} else {
					htmlComments = setting.GetBool();
				}
			} else if (setting.KeyMatches("ResolveXPathOnSet")) {
				if (setting.HasNoAssignment()) {
					return "" + resolveXPathOnSet;
				} else {
					resolveXPathOnSet = setting.GetBool();
				}
			} else if (setting.KeyMatches("CustomNamespace")) {
				if (setting.HasNoAssignment()) {
					return "";
				} else {
					AddCustomNamespace(setting.GetValue());
				}
			} else if (setting.KeyMatches("PreserveWhitespace")) {
				if (setting.HasNoAssignment()) {
					return "" + preserveWhitespace;
				} else {
					preserveWhitespace = setting.GetBool();
				}
			} else if (setting.KeyMatches("ErrorOnEmptyAttr")) {
				if (setting.HasNoAssignment()) {
					return "" + errorOnEmptyAttr;
				} else {
					errorOnEmptyAttr = setting.GetBool();
				}
			} else if (setting.KeyMatches("HasXPath") && !setting.HasNoAssignment()) {
				return "" + XPathExists(setting.GetValue());
			} else if (setting.KeyMatches("CheckPendingException")) {
				if (setting.HasNoAssignment()) {
					return "" + checkPendingError;
				} else {
					checkPendingError = setting.GetBool();
				}
			} else if (setting.KeyMatches("AllowLeadingDigit")) {
				if (setting.HasNoAssignment()) {
					return "" + GetAllowLeadingDigit();
				} else {
					SetAllowLeadingDigit(setting.GetBool());
				}
			} else if (setting.KeyMatches("XContents") && setting.HasNoAssignment()) {
				return "" + GetInnerXml();
			} else if (setting.KeyMatches("RawText") && setting.HasNoAssignment()) {
				return "" + GetRawText();
			} else if (setting.KeyMatches("StringProcessingOptions")) {
				if (setting.HasNoAssignment()) {
					return "" + this.GetStringProcessingOptions();
				} else {
					SetStringProcessingOptions(setting.GetInt());
				}
			} else if (setting.KeyMatches("CurrentElementOffset") && setting.HasNoAssignment()) {
				// With caching, Parse never compacts, so elementStart is already an input offset.
				// Without caching, the discardedLength characters removed so far are added back.
				if (cacheContent) {
					return "" + elementStart;
				} else {
					return "" + (discardedLength + elementStart);
				}
			} else if (setting.KeyMatches("ValidateLessThanSign")) {
				if (setting.HasNoAssignment()) {
					return "" + validateLessThanSign;
				} else {
					validateLessThanSign = setting.GetBool();
				}
			} else {
				return base.Config(setting);
			}
			return "";
		}
		protected internal bool GetPreserveWhitespace() {
			return preserveWhitespace;
		}
		protected internal void SetPreserveWhitespace(bool value) {
			preserveWhitespace = value;
		}
		protected internal bool GetKeepQualifiedNames() {
			return keepQualifiedNames;
		}
		protected internal void SetKeepQualifiedNames(bool value) {
			keepQualifiedNames = value;
		}
		protected internal bool GetDisableEvalEntityEvent() {
			return disableEvalEntityEvent;
		}
		protected internal void SetDisableEvalEntityEvent(bool value) {
			disableEvalEntityEvent = value;
		}
		protected internal bool GetAttributeEvents() {
			return attributeEvents;
		}
		protected internal void SetAttributeEvents(bool value) {
			attributeEvents = value;
		}
		protected internal int GetStringProcessingOptions() {
			return stringProcessingOptions;
		}
		protected internal void SetStringProcessingOptions(int value) {
			stringProcessingOptions = value;
		}
		/// <summary>
		/// Takes "prefix:uri" split at the first colon, so "a:urn:x:y" gives prefix "a" and URI
		/// "urn:x:y"; a value with no colon is ignored. While openElements has entries, the URI is
		/// filled into open names with that prefix and an empty namespace. Otherwise it is added to
		/// the namespace scope.
		/// </summary>
		public void AddCustomNamespace(string value) {
			int colon;
			colon = value.IndexOf(":");
			if (colon > -1) {
				string prefix;
				prefix = StringHelper.Substring(value, 0, colon);
				string uri;
				uri = StringHelper.SubstringFrom(value, colon + 1);
				IEntryValue declaration;
				declaration = new IEntryValue(uri, prefix);
				if (collectNamespaces) {
					namespaces.Add(declaration);
				}
				int openCount;
				openCount = openElements.Count;
				if (openCount > 0) {
					foreach (QualifiedName name in openElements) {
						if (name.Prefix.Equals(prefix) && name.Namespace.Equals("")) {
							name.Namespace = uri;
						}
					}
				} else {
					namespaceScope.Add(declaration);
				}
			}
		}
		public bool GetResolveXPathOnSet() {
			return resolveXPathOnSet;
		}
		public void SetResolveXPathOnSet(bool value) {
			resolveXPathOnSet = value;
		}
		public void SetIgnoreBadAttributePrefixes(bool value) {
			// -2 has every bit but 1 set and -3 every bit but 2, so clearing one flag leaves the
			// other untouched.
			this.prefixFlags = value ? this.prefixFlags | 1 : this.prefixFlags & (-2);
		}
		public bool GetIgnoreBadAttributePrefixes() {
			return (this.prefixFlags & 1) != 0;
		}
		public void SetIgnoreBadElementPrefixes(bool value) {
			this.prefixFlags = value ? this.prefixFlags | 2 : this.prefixFlags & (-3);
		}
		public bool GetIgnoreBadElementPrefixes() {
			return (this.prefixFlags & 2) != 0;
		}
		/// <summary>
		/// These accessors cut their ranges straight from buffer, so they are valid only until
		/// CompactBuffer or ResetState changes it.
		/// </summary>
		public string GetRawText() {
			return buffer.ToString(rawStart, rawEnd - rawStart);
		}
		public string GetText() {
			return buffer.ToString(this.textStart, textEnd - this.textStart);
		}
		public string GetToken() {
			return buffer.ToString(tokenStart, tokenEnd - tokenStart);
		}
		/// <summary>
		/// With entities in the value, the decoded part in valueBuilder is joined with the literal
		/// run still between tokenStart and tokenEnd. For 'a&amp;amp;b', valueBuilder holds "a"
		/// plus the resolved entity and the token is "b", giving "a&amp;b" when entities are
		/// decoded. Without entities, an empty or inverted range yields "".
		/// </summary>
		public string GetTokenValue() {
			if (valueHasEntities) {
				if (tokenStart < tokenEnd) {
					valueBuilder.Append(buffer.ToString(tokenStart, tokenEnd - tokenStart));
				}
				return valueBuilder.ToText();
			} else {
				if (tokenEnd <= tokenStart) {
					return "";
				} else {
					return buffer.ToString(tokenStart, tokenEnd - tokenStart);
				}
			}
		}
		public string Slice(int start, int stop) {
			return buffer.ToString(start, stop - start);
		}
		/// <summary>
		/// Creates the lists once; ResetState later only clears them, but replaces buffer and
		/// interner.
		/// </summary>
		private void Initialize() {
			elementStack = new HeaderList();
			namespaceScope = new NamespaceScope();
			attributes = new HeaderList();
			namespaces = new HeaderList();
			ResetState();
		}
		/// <summary>
		/// Puts the scanner back in text state with every index at 0, an empty tree and a new
		/// buffer, so the next Parse starts a new document with the encoding set back to "utf-8".
		/// </summary>
		private void ResetState() {
			state = 0;
			inScript = false;
			elementName = "";
			attributeName = "";
			position = 0;
			elementStart = (rawStart = rawEnd = (discardedLength = (this.textStart = (textEnd = (tokenStart = (tokenEnd = (entityStart = (entityEnd = 0))))))));
			elementStack.Clear();
			namespaceScope.Clear();
			rootNode = null;
			currentNode = null;
			attributes.Clear();
			namespaces.Clear();
			this.interner = new StringInterner();
			buffer = new System.Text.StringBuilder();
			SetEncoding("utf-8");
		}
		/// <summary>
		/// Searches the current attribute list linearly by exact full name, prefix included; the
		/// first match wins. A missing name yields "" unless ErrorOnEmptyAttr makes it throw code
		/// 107.
		/// </summary>
		internal string GetAttribute(string name) {
			for (int index = 0; index < attributes.GetCount(); index++) {
				IEntryInfo attribute;
				attribute = (IEntryInfo)attributes.GetItem(index);
				if (attribute.GetName().Equals(name)) {
					return attribute.GetValue();
				}
			}
			if (errorOnEmptyAttr) {
				throw new CryptoException(107, "Attribute does not exist.");
			}
			return "";
		}
		public string Attr(string name) {
			return GetAttribute(name);
		}
		public void Input(string text) {
			Parse(text);
		}
		public void Input(char[] chars, int offset, int count) {
			Parse(chars, offset, count);
		}
		public void EndInput() {
			this.Flush();
		}
		public bool HasXPath(string xpath) {
			return XPathExists(xpath);
		}
		/// <summary>
		/// Same as SelectXPath, except that it returns false instead of throwing when no tree has
		/// been built.
		/// </summary>
		public bool TryXPath(string xpath) {
			if (xpath != null && !xpath.Equals("") && !xpath.Equals(".") && rootNode != null) {
				return SelectXPath(xpath);
			} else {
				return false;
			}
		}
		public void SetCacheContent(bool value) {
			cacheContent = value;
		}
		public bool GetCacheContent() {
			return cacheContent;
		}
		/// <summary>
		/// Returns the current DOM node's list while a node is current (during DOM building or
		/// after SelectXPath); otherwise returns the parser's own list.
		/// </summary>
		public HeaderList GetAttributes() {
			HeaderList list;
			list = (currentNode == null) ? attributes : currentNode.Attributes;
			return list;
		}
		internal void AddAttribute(string localName, string namespaceUri, string prefix, string value) {
			attributes.Add(new IEntryInfo(localName, namespaceUri, prefix, value));
		}
		/// <summary>
		/// Returns a new empty list when no node is current, so callers do not get null.
		/// </summary>
		public HeaderList GetChildren() {
			HeaderList list;
			if (currentNode == null) {
				list = new HeaderList();
			} else {
				list = currentNode.GetChildren();
			}
			return list;
		}
		public HeaderList GetNamespaces() {
			HeaderList list;
			list = namespaces;
			return list;
		}
		public string GetExtraNameChars() {
			string chars;
			chars = (extraNameChars == null) ? "" : extraNameChars;
			return chars;
		}
		/// <summary>
		/// Each character gets both name bits in this instance's private table. Null or empty input
		/// changes nothing, and bits are only ORed in, so a character stays a name character once
		/// added.
		/// </summary>
		public void SetExtraNameChars(string chars) {
			if (chars != null && chars.Length > 0) {
				CloneCharClasses();
				for (int index = 0; index < chars.Length; index++) {
					charClasses[chars[index]] |= 6;
				}
				extraNameChars = chars;
			}
		}
		public string GetExtraWhitespaceChars() {
			string chars;
			chars = (extraWhitespaceChars == null) ? "" : extraWhitespaceChars;
			return chars;
		}
		/// <summary>
		/// Listed characters become whitespace for tag scanning, trailing-whitespace trimming and
		/// whitespace runs; they are added the same OR-only way.
		/// </summary>
		public void SetExtraWhitespaceChars(string chars) {
			if (chars != null && chars.Length > 0) {
				CloneCharClasses();
				for (int index = 0; index < chars.Length; index++) {
					charClasses[chars[index]] |= 1;
				}
				extraWhitespaceChars = chars;
			}
		}
		public bool GetAllowLeadingDigit() {
			return allowLeadingDigit;
		}
		/// <summary>
		/// True also lets digits start element and attribute names by giving '0' through '9' bit 2.
		/// </summary>
		public void SetAllowLeadingDigit(bool value) {
			int digit;
			if (value) {
				CloneCharClasses();
				for (digit = 48; digit < 58; digit++) {
					charClasses[digit] |= 2;
				}
			}
			allowLeadingDigit = value;
		}
		public bool GetSplitTextOnNewline() {
			return splitTextOnNewline;
		}
		public void SetSplitTextOnNewline(bool value) {
			splitTextOnNewline = value;
		}
		/// <summary>
		/// Building a tree forces validation and content caching on: nodes take resolved names from
		/// the validating path, and their inner and outer offsets must index an uncompacted buffer.
		/// Turning it off also turns caching off but leaves validation unchanged.
		/// </summary>
		public void SetBuildDom(bool value) {
			buildDom = value;
			if (value) {
				validate = true;
				cacheContent = true;
			} else {
				cacheContent = false;
			}
		}
		public void SetValidate(bool value) {
			validate = value;
		}
		public int GetPosition() {
			return position;
		}
		/// <summary>
		/// Appends a chunk and scans it. Without caching, CompactBuffer first drops already
		/// reported input and shifts position, so position is read only afterwards for the scan
		/// target. Clearing cachedXPath makes FindNode look again, since new nodes may appear.
		/// </summary>
		public void Parse(string text) {
			cachedXPath = "";
			if (cacheContent) {
				buffer.Append(text);
			} else {
				CompactBuffer();
				buffer.Append(text);
			}
			int length;
			length = text.Length;
			ParseTo(position + length);
		}
		/// <summary>
		/// A null array or negative offset is silently ignored. A count reaching past the array is
		/// clamped: 10 chars with offset 8 and count 5 appends and scans 2.
		/// </summary>
		public void Parse(char[] chars, int offset, int count) {
			if (!((chars == null) || (offset < 0))) {
				cachedXPath = "";
				if (offset + count > chars.Length) {
					count = chars.Length - offset;
				}
				if (cacheContent) {
					buffer.Append(chars, offset, count);
				} else {
					CompactBuffer();
					buffer.Append(chars, offset, count);
				}
				cachedXPath = "";
				ParseTo(position + count);
			}
		}
		/// <summary>
		/// Ends the document. In text, post-markup or entity state with nothing pending, the text
		/// from textStart to position becomes pending and is emitted. Then all scanner state, path
		/// caches and the pending error are cleared.
		/// </summary>
		public void Flush() {
			if (!(this.textStart < textEnd) && (state == 8 || state == 0 || state == 14)) {
				textEnd = position;
			}
			FlushText(0);
			ResetState();
			currentXPath = "";
			cachedXPath = "";
			cachedNode = null;
			SetPendingError(null);
		}
		/// <summary>
		/// Needs cached content because node offsets index the whole buffer; after compaction they
		/// would point at other text.
		/// </summary>
		public string GetOuterXml() {
			if ((currentNode != null) && cacheContent) {
				return GetRange(currentNode.OuterStart, currentNode.OuterEnd);
			} else {
				return "";
			}
		}
		public string GetInnerXml() {
			if ((currentNode != null) && cacheContent) {
				return GetRange(currentNode.InnerStart, currentNode.InnerEnd);
			} else {
				return "";
			}
		}
		public string GetRange(int start, int stop) {
			return buffer.ToString(start, stop - start);
		}
		public string GetElementName() {
			if (currentNode == null) {
				return "";
			} else {
				return currentNode.GetName();
			}
		}
		public string GetElementNamespace() {
			if (currentNode == null) {
				return "";
			} else {
				return currentNode.GetNamespace();
			}
		}
		public string GetParentName() {
			if ((currentNode == null) || (currentNode.GetParent() == null)) {
				return "";
			} else {
				return currentNode.GetParent().GetName();
			}
		}
		public int GetChildCount() {
			if (currentNode == null) {
				return 0;
			} else {
				return currentNode.GetChildCount();
			}
		}
		public string GetElementPrefix() {
			if (currentNode == null) {
				return "";
			} else {
				return currentNode.GetPrefix();
			}
		}
		public string GetElementText() {
			if (currentNode == null) {
				return "";
			} else {
				return currentNode.Text.ToString();
			}
		}
		public string GetXPath() {
			return currentXPath;
		}
		public bool XPathExists(string xpath) {
			if (xpath != null && !xpath.Equals("") && !xpath.Equals(".") && rootNode != null) {
				return FindNode(xpath) != null;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Looks a path up without moving the current node. Only an absolute path equal to the
		/// previous one returns the memo, because a relative path depends on currentNode. A leading
		/// '/' starts at rootNode; otherwise the search starts at currentNode, or at rootNode when
		/// none is set. The remaining steps, split on '/', go to the node's Find, and the result is
		/// memoized even when it is null.
		/// </summary>
		public IColumnInfo FindNode(string xpath) {
			if (xpath.Equals(cachedXPath) && cachedXPath.StartsWith("/")) {
				return cachedNode;
			} else {
				cachedXPath = xpath;
				bool absolute;
				absolute = false;
				if (xpath.StartsWith("/")) {
					absolute = true;
					xpath = StringHelper.SubstringFrom(xpath, 1);
				}
				IColumnInfo node;
				node = null;
				if (!absolute && currentNode != null) {
					node = currentNode;
				} else {
					node = rootNode;
				}
				StringTokenizer2 steps;
				steps = new StringTokenizer2(xpath, "/");
				if (steps.HasMoreTokens() && node != null) {
					node = node.Find(steps, absolute);
				}
				cachedNode = node;
				return node;
			}
		}
		/// <summary>
		/// Null, empty and "." leave the selection unchanged. A path that matches nothing throws
		/// 207, and a missing tree throws 210 from SelectXPath.
		/// </summary>
		public void SetXPath(string xpath) {
			if (!((xpath == null) || xpath.Equals("") || xpath.Equals("."))) {
				if (!SelectXPath(xpath)) {
					throw new CryptoException(207, "Invalid XPath.");
				}
			}
		}
		/// <summary>
		/// On success, the current node and the attributes and namespaces lists read by the
		/// accessors switch to the found node. GetXPath then reports the node's own path when
		/// ResolveXPathOnSet is on, or the given string otherwise. On failure nothing changes.
		/// </summary>
		public bool SelectXPath(string xpath) {
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}
			if (rootNode == null) {
				throw new CryptoException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			IColumnInfo node;
			node = FindNode(xpath);
			if (node != null) {
				currentNode = node;
				attributes = currentNode.Attributes;
				namespaces = currentNode.Namespaces;
				if (resolveXPathOnSet) {
					xpath = node.GetXPath();
				}
				currentXPath = xpath;
			}
			return node != null;
		}
		/// <summary>
		/// Reports an entity's resolved text and moves rawStart and textStart past it, so the
		/// entity source is not emitted again as text. An empty result changes nothing.
		/// </summary>
		private void EmitText(string text) {
			if (text.Length > 0) {
				FireText(text);
				if (buildDom && currentNode != null) {
					currentNode.Text += text;
				}
				rawStart = rawEnd;
				this.textStart = textEnd;
			}
		}
		/// <summary>
		/// Emits the pending range textStart..textEnd in one of four modes: 0 all as text, 1 all as
		/// whitespace, 2 text with its trailing whitespace split off, 3 text with its trailing
		/// whitespace held back. Text also goes into the current DOM node when a tree is being
		/// built.
		/// </summary>
		private void FlushText(int mode) {
			if (this.textStart < textEnd) {
				string text;
				int stop;
				switch (mode) {
				case 0:
					text = GetText();
					FireText(text);
					if (buildDom && currentNode != null) {
						currentNode.Text += text;
					}
					break;
				case 1:
					FireWhitespace(GetText());
					break;
				// Used before '<': "ab  <" reports text "ab" and then whitespace "  "; with
				// PreserveWhitespace the whole run is text.
				case 2:
					stop = textEnd;
					if (!preserveWhitespace) {
						while (stop > this.textStart && (charClasses[buffer[stop - 1]] & 1) != 0) {
							stop--;
						}
					}
					if (stop > this.textStart) {
						text = buffer.ToString(this.textStart, stop - this.textStart);
						FireText(text);
						if (buildDom && currentNode != null) {
							currentNode.Text += text;
						}
					}
					if (stop < textEnd) {
						FireWhitespace(buffer.ToString(stop, textEnd - stop));
					}
					break;
				// Used at each line feed when lines are split: for "ab\n" it reports "ab" and
				// moves textStart to the line feed, so the trimmed whitespace stays pending and
				// leads the next run. The early return skips the full advance below.
				case 3:
					stop = textEnd;
					while (stop > this.textStart && (charClasses[buffer[stop - 1]] & 1) != 0) {
						stop--;
					}
					if (stop > this.textStart) {
						text = buffer.ToString(this.textStart, stop - this.textStart);
						FireText(text);
						rawStart = rawEnd;
						if (buildDom && currentNode != null) {
							currentNode.Text += text;
						}
					}
					this.textStart = stop;
					return;
				}
				rawStart = rawEnd;
				this.textStart = textEnd;
			} else {
				if (preserveWhitespace || state != 8) {
					this.textStart = position;
				}
			}
		}
		/// <summary>
		/// Decodes the entity name in source[start, stop) into target: the five predefined names,
		/// "#x" with hex digits, or "#" with decimal digits, so "#x41" and "#65" both give 'A'. An
		/// unknown name or a number that fails to parse appends nothing, which makes ResolveEntity
		/// fall back to the literal text.
		/// </summary>
		private void DecodeEntity(System.Text.StringBuilder source, int start, int stop, TextBuilder target) {
			int length;
			length = stop - start;
			if (length == 2 && source[start] == 'l' && source[start + 1] == 't') {
				target.Append('<');
			} else if (length == 2 && source[start] == 'g' && source[start + 1] == 't') {
				target.Append('>');
			} else if (length == 3 && source[start] == 'a' && source[start + 1] == 'm' && source[start + 2] == 'p') {
				target.Append('&');
			} else if (length == 4 && source[start] == 'a' && source[start + 1] == 'p' && source[start + 2] == 'o' && source[start + 3] == 's') {
				target.Append('\'');
			} else if (length == 4 && source[start] == 'q' && source[start + 1] == 'u' && source[start + 2] == 'o' && source[start + 3] == 't') {
				target.Append('"');
			} else if (length > 0 && source[start] == '#') {
				try {
					if (source[start + 1] == 'x') {
						target.Append((char)StringHelper.ParseHex(source.ToString(start + 2, stop - (start + 2))));
					} else {
						target.Append((char)int.Parse(source.ToString(start + 1, stop - (start + 1))));
					}
				} catch (System.Exception) {
				}
			}
		}
		/// <summary>
		/// Decodes only when building a tree or when StringProcessingOptions is 1. Otherwise, or
		/// for an undecodable name, the result is the entity as written: '&amp;', the name, and ';'
		/// only if ';' ended it, so "&amp;foo;" stays "&amp;foo;" and "&amp;foo x" gives
		/// "&amp;foo". Unless DisableEvalEntityEvent is set, the handler may then replace the
		/// value.
		/// </summary>
		private string ResolveEntity(char terminator) {
			TextBuilder result;
			result = new TextBuilder(16);
			if (buildDom || (stringProcessingOptions == 1)) {
				DecodeEntity(buffer, this.entityStart, entityEnd, result);
			}
			if (result.GetLength() == 0) {
				string entityName;
				entityName = this.Slice(this.entityStart, entityEnd);
				// In validate mode, an undecoded name containing characters StringHelper rejects
				// throws 204 naming the character before entityStart, which is the '&'.
				if (validate && StringHelper.HasInvalidChars(entityName)) {
					throw new CryptoException(204, "Unescaped character " + buffer[this.entityStart - 1] + " in the XML");
				}
				result.Append('&');
				result.Append(entityName);
				if (terminator == ';') {
					result.Append(terminator);
				}
			}
			if (!disableEvalEntityEvent) {
				string entity;
				entity = this.Slice(this.entityStart, entityEnd);
				FireEntity(entity, result);
			}
			string text;
			text = result.ToText();
			return text;
		}
		/// <summary>
		/// The new namespace scope and stack entry are pushed before the tag's attributes are
		/// scanned, so the tag's xmlns attributes land in its own scope and EndElement pops both
		/// together.
		/// </summary>
		private void ReadElementName() {
			elementName = this.interner.Intern(buffer, tokenStart, tokenEnd);
			tokenStart = position;
			attributeName = "";
			if (validate) {
				namespaceScope.PushScope();
				elementStack.Push(elementName);
			}
		}
		private void ReadAttributeName() {
			attributeName = this.interner.Intern(buffer, tokenStart, tokenEnd);
			tokenStart = position;
		}
		/// <summary>
		/// Runs once per attribute after its value span is set. In validate mode, a name beginning
		/// with "xmlns" declares a namespace: the prefix after the colon ("" for plain xmlns) is
		/// bound to the raw value and added to the scope. Attributes of the same tag already stored
		/// with that prefix, as in a:x before xmlns:a, get the URI. Other attributes are split and
		/// stored, or routed to FireMeta under AttributeEvents.
		/// </summary>
		private void EndAttribute() {
			if (validate && attributeName.StartsWith("xmlns")) {
				string prefix;
				prefix = "";
				int colon;
				colon = attributeName.IndexOf(":");
				if (colon > 0) {
					prefix = StringHelper.SubstringFrom(attributeName, colon + 1);
				}
				string uri;
				uri = GetToken();
				IEntryValue declaration;
				declaration = new IEntryValue(uri, prefix);
				if (collectNamespaces) {
					namespaces.Add(declaration);
				}
				namespaceScope.Add(declaration);
				for (int index = 0; index < attributes.GetCount(); index++) {
					IEntryInfo attribute;
					attribute = (IEntryInfo)attributes.GetAt(index);
					if (attribute != null && prefix.Equals(attribute.GetPrefix())) {
						attribute.SetNamespace(uri);
					}
				}
				FireNamespace(prefix, uri);
			} else {
				if (attributeEvents) {
					FireMeta(attributeName, GetTokenValue());
				} else {
					// An unknown prefix throws only when IgnoreBadAttributePrefixes is off. The
					// exception is caught and the attribute is kept under its full name, so a bad
					// attribute prefix does not stop the parse here.
					QualifiedName name;
					try {
						name = SplitAttributeName(attributeName);
					} catch (CryptoException) {
						name = new QualifiedName(attributeName);
					}
					AddAttribute(name.LocalName, name.Namespace, name.Prefix, GetTokenValue());
				}
			}
			// Resets per-attribute state, including the entity flag GetTokenValue checks, so the
			// next attribute starts clean.
			attributeName = "";
			tokenStart = position;
			valueHasEntities = false;
		}
		/// <summary>
		/// A self-closing tag produces both a start and an end event, and a DOM node whose inner
		/// range is empty.
		/// </summary>
		private void EmptyElement() {
			StartElement(true);
			EndElement(true);
		}
		/// <summary>
		/// An element named SCRIPT, in any letter case, turns on script mode, in which Scan rewinds
		/// tags other than end tags, "&lt;!" and "&lt;?" into text. With validation the name is
		/// resolved through the namespace scope; with DOM building alone it is kept whole or
		/// stripped per KeepQualifiedNames. A new node spans from elementStart (the '&lt;') to
		/// position (after '&gt;').
		/// </summary>
		private void StartElement(bool empty) {
			QualifiedName qualified;
			if (elementName.Length == 6 && StringHelper.EqualsIgnoreCase("SCRIPT", elementName)) {
				inScript = true;
			}
			if (buildDom || validate) {
				if (validate) {
					qualified = ResolveName(elementName, true);
				} else {
					qualified = new QualifiedName(keepQualifiedNames ? elementName : StripPrefix(elementName));
				}
				FireElementStart(qualified.Namespace, qualified.LocalName, elementName, empty);
				if (buildDom) {
					currentNode = new IColumnInfo(currentNode, qualified, attributes, namespaces, elementStart, position);
					// The first node created without a parent becomes the root.
					if (currentNode.GetParent() == null) {
						rootNode = currentNode;
					} else {
						currentNode.GetParent().AddChild(currentNode);
					}
					// A failed lookup is forgotten once a new node exists, since the same path may
					// now match.
					if ((cachedNode == null) && (cachedXPath != null) && (cachedXPath.Length > 0)) {
						cachedXPath = "";
					}
				}
			} else {
				FireElementStart("", keepQualifiedNames ? elementName : StripPrefix(elementName), elementName, empty);
			}
			rawStart = rawEnd;
		}
		/// <summary>
		/// Flushes pending text first, so it is reported and stored inside the element being
		/// closed. For a DOM node, OuterEnd is after '&gt;' and InnerEnd is the end tag's '&lt;'.
		/// For "&lt;a&gt;hi&lt;/a&gt;" at offset 0, the node spans 0 to 9 with inner range 3 to 5,
		/// so GetInnerXml returns "hi".
		/// </summary>
		private void EndElement(bool empty) {
			FlushText(0);
			string name;
			name = empty ? elementName : this.interner.Intern(buffer, tokenStart, tokenEnd);
			if (inScript && StringHelper.EqualsIgnoreCase(name, "SCRIPT")) {
				inScript = false;
			}
			if (buildDom || validate) {
				QualifiedName qualified;
				if (validate) {
					qualified = ResolveName(name, false);
				} else {
					qualified = new QualifiedName(keepQualifiedNames ? name : StripPrefix(name));
				}
				if (buildDom && currentNode != null) {
					currentNode.OuterEnd = position;
					if (empty) {
						currentNode.InnerEnd = currentNode.InnerStart;
					} else {
						currentNode.InnerEnd = elementStart;
					}
					// With PreserveWhitespace, whitespace after a tag is reported as a whitespace
					// event and not added to node text. A node whose inner content is only
					// whitespace therefore gets that content as its text here.
					if (preserveWhitespace && currentNode.GetText().Length == 0 && currentNode.InnerEnd > currentNode.InnerStart) {
						bool whitespaceOnly;
						whitespaceOnly = true;
						for (int index = currentNode.InnerStart; whitespaceOnly && index < currentNode.InnerEnd; index++) {
							if ((charClasses[buffer[index]] & 1) == 0) {
								whitespaceOnly = false;
							}
						}
						string content;
						content = GetRange(currentNode.InnerStart, currentNode.InnerEnd);
						if (whitespaceOnly) {
							currentNode.SetText(content);
						}
					}
				}
				IColumnInfo parent;
				// The parent is read before the end event, so the handler still sees the closing
				// node as current. The root has no parent and stays current after the document
				// ends.
				parent = (currentNode == null) ? null : currentNode.GetParent();
				FireElementEnd(qualified.Namespace, qualified.LocalName, name, empty);
				if (buildDom && parent != null) {
					currentNode = parent;
				}
				// A mismatched end tag throws 201 only after its end event was sent. Otherwise the
				// element's namespace declarations are reported as ended and its scope is popped.
				if (validate) {
					if (elementStack.IsEmpty() || !name.Equals(elementStack.Peek())) {
						throw new CryptoException(201, "Unbalanced element tag: " + name);
					}
					elementStack.RemoveItem(elementStack.GetCount() - 1);
					System.Collections.Generic.List<IEntryValue> declarations;
					declarations = namespaceScope.CurrentDeclarations();
					if (declarations != null) {
						for (int index = 0; index < declarations.Count; index++) {
							FireNamespaceEnd(declarations[index].GetUri());
						}
					}
					namespaceScope.PopScope();
				}
			} else {
				FireElementEnd("", keepQualifiedNames ? name : StripPrefix(name), name, empty);
			}
			tokenStart = position;
			rawStart = rawEnd;
		}
		/// <summary>
		/// Pending text is flushed first so events arrive in document order; the same holds for
		/// instructions and declarations.
		/// </summary>
		private void EndComment() {
			FlushText(0);
			FireComment(GetToken());
			rawStart = rawEnd;
		}
		/// <summary>
		/// Reports the text between "&lt;?" and "?&gt;". Everything after its first space is
		/// scanned for name=value pairs such as version="1.0" encoding='utf-8', and an "encoding"
		/// pair is stored in declaredEncoding. Each pair goes into the attributes list, or to
		/// FireMeta, so the handler can read them during FireInstruction; the list is cleared
		/// afterwards.
		/// </summary>
		private void EndInstruction() {
			FlushText(0);
			string text;
			if (tokenStart < tokenEnd) {
				text = this.Slice(tokenStart, tokenEnd);
			} else {
				text = "";
			}
			int space;
			space = text.IndexOf(" ");
			if (space > -1) {
				string pairs;
				pairs = StringHelper.SubstringFrom(text, space + 1);
				PpkDocument match;
				match = attributePattern.Match(pairs);
				if (match.Success()) {
					do {
						string name;
						name = match.Group(1);
						string value;
						value = match.Group(3);
						if (StringHelper.EqualsIgnoreCase(name, "encoding")) {
							declaredEncoding = value;
						}
						if (attributeEvents) {
							FireMeta(name, value);
						} else {
							attributes.Add(new IEntryInfo(name, "", "", value));
						}
					} while (match.NextMatch());
				}
			}
			FireInstruction(text);
			if (!attributeEvents) {
				attributes.Clear();
			}
			rawStart = rawEnd;
			tokenStart = position;
		}
		private void EndDeclaration() {
			FlushText(0);
			FireDeclaration(GetToken());
			rawStart = rawEnd;
		}
		/// <summary>
		/// Reports "&lt;![name[content]]&gt;" as the trimmed name plus the content, so
		/// "&lt;![CDATA[x]]&gt;" gives "CDATA" and "x"; "&lt;![name]&gt;" has empty content. Only a
		/// section named exactly "EVDEFEN" adds its content to the current node's text.
		/// </summary>
		private void EndSection() {
			string name;
			name = GetToken();
			string content;
			content = "";
			if (textEnd > this.textStart) {
				content = GetText();
			}
			FireSection(name.Trim(), content);
			if (buildDom && name.Equals("EVDEFEN") && currentNode != null) {
				currentNode.Text += content;
			}
			rawStart = rawEnd;
			this.textStart = position;
			tokenStart = position;
		}
		/// <summary>
		/// An opening name is split and pushed on openElements. A closing name whose full name
		/// matches the top entry reuses and pops it, keeping any URI AddCustomNamespace filled in.
		/// A mismatch is split afresh without popping, and EndElement then raises 201; an empty
		/// stack raises 201 here.
		/// </summary>
		private QualifiedName ResolveName(string name, bool opening) {
			QualifiedName qualified;
			qualified = null;
			if (opening) {
				qualified = SplitElementName(name);
				openElements.Push(qualified);
			} else {
				try {
					qualified = openElements.Peek();
				} catch (System.Exception) {
					throw new CryptoException(201, "Unbalanced element tag: " + name);
				}
				if (qualified.Name.Equals(name)) {
					openElements.Pop();
				} else {
					qualified = SplitElementName(name);
				}
			}
			return qualified;
		}
		/// <summary>
		/// Only a colon after the first character marks a prefix: "x:a" has prefix "x", while ":a"
		/// and "a" have prefix "". The namespace comes from the scope lookup of that prefix.
		/// </summary>
		private QualifiedName SplitElementName(string name) {
			int colon;
			colon = name.IndexOf(':');
			string localName;
			string prefix;
			if (colon > 0) {
				localName = StringHelper.SubstringFrom(name, colon + 1);
				prefix = StringHelper.Substring(name, 0, colon);
			} else {
				localName = name;
				prefix = "";
			}
			string namespaceUri;
			namespaceUri = ElementNamespace(prefix);
			QualifiedName qualified;
			qualified = new QualifiedName(prefix, localName, namespaceUri, name);
			return qualified;
		}
		/// <summary>
		/// For an unknown element prefix (code 202), IgnoreBadElementPrefixes, which is on by
		/// default, reports it through FireError and returns "" as the namespace; otherwise it
		/// throws.
		/// </summary>
		private string ElementNamespace(string prefix) {
			IEntryValue declaration;
			declaration = namespaceScope.Lookup(prefix);
			if (declaration == null) {
				string message;
				message = "Unknown element prefix (can't find namespace).";
				if (GetIgnoreBadElementPrefixes()) {
					FireError(202, message);
					return "";
				} else {
					throw new CryptoException(202, message);
				}
			} else {
				return declaration.GetUri();
			}
		}
		/// <summary>
		/// Unprefixed attributes get no namespace and skip the lookup. Prefixed ones follow the
		/// same report-or-throw rule as elements, with code 203.
		/// </summary>
		private string AttributeNamespace(string prefix) {
			if (prefix == null || prefix.Length == 0) {
				return "";
			} else {
				IEntryValue declaration;
				declaration = namespaceScope.Lookup(prefix);
				if (declaration == null) {
					string message;
					message = "Unknown attribute prefix (can't find namespace).";
					if (this.GetIgnoreBadAttributePrefixes()) {
						FireError(203, message);
						return "";
					} else {
						throw new CryptoException(203, message);
					}
				} else {
					return declaration.GetUri();
				}
			}
		}
		/// <summary>
		/// "a:b" becomes "b"; a leading colon is kept, since it does not count as a prefix
		/// separator.
		/// </summary>
		private string StripPrefix(string name) {
			int colon;
			colon = name.IndexOf(':');
			if (colon > 0) {
				return StringHelper.SubstringFrom(name, colon + 1);
			} else {
				return name;
			}
		}
		/// <summary>
		/// Drops already reported input before a new chunk is appended, then shifts every index
		/// down. In text state, when pending text began before rawStart, it keeps everything from
		/// textStart; otherwise it drops everything before rawStart. For example, with rawStart 80,
		/// position 95 and state not 0, 80 characters go, position becomes 15 and discardedLength
		/// grows by 80.
		/// </summary>
		private void CompactBuffer() {
			if ((state == 0) && (this.textStart < rawStart)) {
				buffer.Remove(0, this.textStart);
				rawStart = this.textStart;
				discardedLength = discardedLength + this.textStart;
			} else {
				if (rawStart > 0) {
					int count;
					if (rawStart < buffer.Length) {
						count = rawStart;
					} else {
						count = buffer.Length;
					}
					buffer.Remove(0, count);
					discardedLength = discardedLength + count;
				}
			}
			// Indices that pointed into the dropped part clamp to 0.
			if (rawStart > 0) {
				tokenStart = (tokenStart < rawStart) ? 0 : (tokenStart - rawStart);
				tokenEnd = (tokenEnd < rawStart) ? 0 : (tokenEnd - rawStart);
				this.textStart = (this.textStart < rawStart) ? 0 : (this.textStart - rawStart);
				textEnd = (textEnd < rawStart) ? 0 : (textEnd - rawStart);
				rawEnd = (rawEnd < rawStart) ? 0 : (rawEnd - rawStart);
				position = (position < rawStart) ? 0 : (position - rawStart);
				elementStart = (elementStart < rawStart) ? 0 : (elementStart - rawStart);
				entityStart = (entityStart < rawStart) ? 0 : (entityStart - rawStart);
				entityEnd = (entityEnd < rawStart) ? 0 : (entityEnd - rawStart);
				rawStart = 0;
			}
		}
		/// <summary>
		/// The xml prefix is bound to its fixed URI without a lookup, so "xml:lang" never raises a
		/// prefix error. Every other prefix goes through AttributeNamespace.
		/// </summary>
		private QualifiedName SplitAttributeName(string name) {
			int colon;
			colon = name.IndexOf(':');
			string namespaceUri;
			namespaceUri = "";
			string prefix;
			prefix = "";
			string localName;
			localName = name;
			if (colon > 0) {
				prefix = StringHelper.Substring(name, 0, colon);
				if (prefix.Equals("xml")) {
					namespaceUri = "http://www.w3.org/XML/1998/namespace";
				}
				localName = StringHelper.SubstringFrom(name, colon + 1);
			}
			if (namespaceUri.Length == 0) {
				namespaceUri = AttributeNamespace(prefix);
			}
			QualifiedName qualified;
			qualified = new QualifiedName(prefix, localName, namespaceUri, name);
			return qualified;
		}
		/// <summary>
		/// After each chunk, CheckPendingError from the base type runs when CheckPendingException
		/// is on.
		/// </summary>
		private void ParseTo(int end) {
			Scan(end);
			if (checkPendingError) {
				CheckPendingError();
			}
		}
		/// <summary>
		/// Reads one character per step until position reaches end. States 8, 2 and 13 are handled
		/// first and may switch state; the switch then processes the same character in the
		/// resulting state. A loop that runs out of input returns with state and indices intact,
		/// and the next call reads the following character in the same state.
		/// </summary>
		private void Scan(int end) {
			while (position != end) {
				char ch = buffer[position++];
				// After closed markup, whitespace is skipped. If markup follows, or whitespace is
				// not preserved, the run is reported as whitespace. With PreserveWhitespace and
				// text following, it stays pending and joins that text.
				if (state == 8) {
					while ((charClasses[ch] & 1) != 0) {
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					if (ch == '<' || !preserveWhitespace) {
						rawEnd = position - 1;
						textEnd = position - 1;
						tokenStart = position - 1;
						FlushText(1);
					}
					state = 0;
				} else if (state == 2) {
					elementStart = position - 2;
					if ((charClasses[ch] & 2) == 0 && ch != '/' && ch != '?' && ch != '!') {
						this.textStart = position - 2;
						state = 0;
						position--;
						if (validate && validateLessThanSign && buffer[position - 1] == '<') {
							throw new CryptoException(204, "Unescaped character < in the XML");
						}
						continue;
					}
					state = 1;
				} else if (state == 13) {
					if (buffer[position - 2] == '/' && (charClasses[ch] & 2) == 0) {
						this.textStart--;
						state = 0;
						position--;
						continue;
					}
					while ((charClasses[ch] & 4) != 0) {
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					state = 29;
					tokenEnd = position - 1;
				}
				switch (state) {
				// Plain text: '&' opens an entity, '<' flushes the text in mode 2 and opens a tag,
				// and with SplitTextOnNewline each line feed flushes the line in mode 3.
				case 0:
					while (true) {
						if (ch == '&' && !ignoreEntities) {
							textEnd = position - 1;
							entityStart = position;
							state = 14;
							break;
						}
						if (ch == '<') {
							rawEnd = position - 1;
							textEnd = position - 1;
							tokenStart = position;
							FlushText(2);
							state = 2;
							if (!attributeEvents) {
								// Each tag starts with a new attribute list instead of clearing
								// the old one, leaving the previous list intact.
								attributes = new HeaderList();
							}
							break;
						}
						if (ch == '\n' && splitTextOnNewline) {
							rawEnd = position;
							textEnd = position;
							FlushText(3);
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// Entity in text: name characters and '#' are consumed until another character
				// ends it. Text before '&' is flushed and the resolved entity emitted; a
				// terminator other than ';' is rescanned, with textStart moved back over it. For
				// "a&lt;b" the events are "a", then "<" (or "&lt;" when not decoding), then "b".
				case 14:
					while (state == 14) {
						if ((charClasses[ch] & 4) == 0 && ch != '#') {
							rawEnd = position;
							entityEnd = position - 1;
							FlushText(0);
							string entity;
							entity = ResolveEntity(ch);
							textEnd = position;
							EmitText(entity);
							state = 0;
							if (ch != ';') {
								this.textStart--;
								position--;
							}
						} else {
							if (position == end) {
								return;
							}
							ch = buffer[position++];
						}
					}
					break;
				// Entity inside an unquoted value: the literal part before '&' and the resolved
				// entity go to valueBuilder. Scanning continues in state 7, after ';' or from the
				// terminator otherwise.
				case 15:
					while (state == 15) {
						if ((charClasses[ch] & 4) == 0 && ch != '#') {
							rawEnd = position;
							entityEnd = position - 1;
							string entity;
							entity = ResolveEntity(ch);
							if (tokenEnd > tokenStart) {
								valueBuilder.Append(Slice(tokenStart, tokenEnd));
							}
							valueBuilder.Append(entity);
							state = 7;
							if (ch != ';') {
								position--;
							} else {
								tokenStart = position;
							}
						} else {
							if (position == end) {
								return;
							}
							ch = buffer[position++];
						}
					}
					break;
				// Single-quoted counterpart returning to state 11. The literal range restarts
				// after ';', or at the terminator so that the terminator stays part of the value.
				case 16:
					while (state == 16) {
						if ((charClasses[ch] & 4) == 0 && ch != '#') {
							rawEnd = position;
							entityEnd = position - 1;
							string entity;
							entity = ResolveEntity(ch);
							valueBuilder.Append(Slice(tokenStart, tokenEnd));
							valueBuilder.Append(entity);
							tokenStart = (tokenEnd = entityEnd);
							state = 11;
							if (ch != ';') {
								position--;
							} else {
								tokenStart = position;
							}
						} else {
							if (position == end) {
								return;
							}
							ch = buffer[position++];
						}
					}
					break;
				// Double-quoted counterpart returning to state 12.
				case 17:
					while (state == 17) {
						if ((charClasses[ch] & 4) == 0 && ch != '#') {
							rawEnd = position;
							entityEnd = position - 1;
							string entity;
							entity = ResolveEntity(ch);
							valueBuilder.Append(Slice(tokenStart, tokenEnd));
							valueBuilder.Append(entity);
							tokenStart = (tokenEnd = entityEnd);
							state = 12;
							if (ch != ';') {
								position--;
							} else {
								tokenStart = position;
							}
						} else {
							if (position == end) {
								return;
							}
							ch = buffer[position++];
						}
					}
					break;
				// A processing instruction ends at "?>", and its token excludes the '?'.
				case 21:
					while (state == 21) {
						if (ch == '>' && buffer[position - 2] == '?') {
							rawEnd = position;
							tokenEnd = position - 2;
							EndInstruction();
							state = 8;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// After "<!-": a second '-' starts a comment whose text begins at the next
				// character; anything else is read as a declaration.
				case 19:
					if (ch == '-') {
						tokenStart = position;
						state = 20;
					} else {
						state = 23;
					}
					break;
				// Comment body: a '-' moves to state 30, a second '-' in a row to 31, and any
				// other character back to the body.
				case 20:
					while (state == 20) {
						if (ch == '-') {
							state = 30;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				case 30:
					if (ch == '-') {
						state = 31;
					} else {
						state = 20;
					}
					break;
				// After "--", normally only '>' may follow, else 204, and the comment text
				// excludes the dashes. With HTMLComments, a further '-' returns to state 19, and
				// whitespace right after "--" ends the comment at once. The later '>' then closes
				// the markup without a second comment event, because the character before it is
				// not '-'.
				case 31:
					if (htmlComments) {
						if (ch == '-') {
							state = 19;
							break;
						}
						if (char.IsWhiteSpace(ch)) {
							if (buffer[position - 3] == '-' && buffer[position - 2] == '-') {
								rawEnd = position;
								tokenEnd = position - 3;
								EndComment();
							}
							break;
						}
					}
					if (ch != '>') {
						throw new CryptoException(204, "Invalid XML: extra characters in comment declaration.");
					}
					rawEnd = position;
					if (buffer[position - 2] == '-') {
						tokenEnd = position - 3;
						EndComment();
					}
					this.textStart = position;
					state = 8;
					break;
				// Section name after "<![": '[' starts the content, and "]>" ends a section that
				// has no content.
				case 25:
					while (state == 25) {
						if (ch == '[') {
							state = 24;
							this.textStart = position;
							tokenEnd = position - 1;
							break;
						}
						if (ch == '>' && buffer[position - 2] == ']') {
							rawEnd = position;
							tokenEnd = position - 2;
							EndSection();
							state = 0;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// Section content runs to "]]>", with the brackets excluded from the text.
				case 24:
					while (state == 24) {
						if (ch == '>' && buffer[position - 2] == ']' && buffer[position - 3] == ']') {
							rawEnd = position;
							textEnd = position - 3;
							EndSection();
							state = 0;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// After "<!": '[' starts a section, '-' a comment, '>' an empty "<!>" with no
				// event, and anything else a declaration.
				case 22:
					switch (ch) {
					case '[':
						tokenStart = position;
						state = 25;
						break;
					case '-':
						state = 19;
						break;
					case '>':
						this.textStart = position;
						state = 8;
						break;
					default:
						state = 23;
						break;
					}
					break;
				// A declaration ends at the first '>' outside [...] and quoted strings. States 28,
				// 26 and 27 skip those parts, so a '>' inside an internal subset or a quoted
				// literal does not end it.
				case 23:
					while (state == 23) {
						switch (ch) {
						case '>':
							rawEnd = position;
							tokenEnd = position - 1;
							EndDeclaration();
							state = 8;
							break;
						case '[':
							state = 28;
							break;
						case '"':
							state = 27;
							break;
						case '\'':
							state = 26;
							break;
						default:
							if (position == end) {
								return;
							}
							ch = buffer[position++];
							break;
						}
					}
					break;
				case 28:
					while (state == 28) {
						if (ch == ']') {
							state = 23;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				case 26:
					while (state == 26) {
						if (ch == '\'') {
							state = 23;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				case 27:
					while (state == 27) {
						if (ch == '"') {
							state = 23;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// Tag name after '<'. '!' and '?' have no name bits and lead to declarations and
				// instructions; '/' right after '<' leads to an end tag. In script mode any other
				// tag is rewound into text. Otherwise the name ends at the first non-name
				// character: '>' closes the start tag, and anything else begins the attribute
				// area.
				case 1:
					while ((charClasses[ch] & 4) != 0) {
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					rawEnd = position;
					if (ch == '!') {
						tokenStart = position;
						FlushText(0);
						state = 22;
						break;
					}
					if (ch == '?') {
						tokenStart = position;
						FlushText(0);
						state = 21;
						break;
					}
					if (ch == '/' && buffer[position - 2] == '<') {
						state = 13;
						tokenStart = position;
						break;
					}
					if (inScript) {
						this.textStart--;
						state = 0;
						position--;
						break;
					}
					tokenEnd = position - 1;
					this.ReadElementName();
					if (ch == '>') {
						this.textStart = position;
						if (buffer[position - 2] == '/') {
							EmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
					} else {
						state = 3;
					}
					break;
				// Between attributes, whitespace and a stray '/' are skipped. '>' closes the tag,
				// which is self-closing if the previous character was '/', so "<br/>" gives an
				// empty element. In validate mode an attribute must begin with a name-start
				// character.
				case 3:
					while ((charClasses[ch] & 1) != 0 || ch == '/') {
						this.textStart = position;
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					if (ch == '>') {
						rawEnd = position;
						this.textStart = position;
						if (buffer[position - 2] == '/') {
							EmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
					} else {
						if (validate && (charClasses[ch] & 2) == 0) {
							throw new CryptoException(204, "Invalid character " + ch + " used as the Attribute Name");
						}
						tokenStart = position - 1;
						state = 4;
					}
					break;
				// Attribute name, up to whitespace, '=', '>' or '/'. '>' ends the attribute at
				// once with an empty value. Whitespace or '/' moves to state 5 to see whether '='
				// follows.
				case 4:
					while (true) {
						bool isSpace;
						bool isClose;
						bool isEquals;
						bool isSlash;
						isSpace = (charClasses[ch] & 1) != 0;
						isClose = ch == '>';
						isEquals = ch == '=';
						isSlash = ch == '/';
						if (isSpace || isClose || isEquals || isSlash) {
							tokenEnd = position - 1;
							this.ReadAttributeName();
							if (isSpace) {
								state = 5;
								tokenStart = position;
							} else if (isEquals) {
								state = 6;
							} else {
								tokenEnd = position - 1;
								if (isClose) {
									EndAttribute();
									this.textStart = position;
									if (buffer[position - 2] == '/') {
										EmptyElement();
									} else {
										StartElement(false);
									}
									state = 8;
								} else {
									state = 5;
								}
							}
							break;
						}
						if (validate && (charClasses[ch] & 4) == 0) {
							throw new CryptoException(204, "Invalid character " + ch + " used as the Attribute Name");
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// After a name and whitespace, '=' brings a value. '>' or another name means the
				// attribute had no value and gets "", like "disabled" in "<input disabled id=x>".
				case 5:
					while ((charClasses[ch] & 1) != 0) {
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					tokenStart = position - 1;
					switch (ch) {
					case '>':
						rawEnd = position;
						tokenEnd = position - 1;
						this.textStart = position;
						EndAttribute();
						if (buffer[position - 2] == '/') {
							EmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
						break;
					case '=':
						state = 6;
						break;
					default:
						tokenEnd = position - 1;
						EndAttribute();
						tokenStart = position - 1;
						state = 4;
						break;
					}
					break;
				// After '=': a quote starts a quoted value, '&' an unquoted value beginning with
				// an entity, and any other character an unquoted value. '>' is rejected when
				// validating and otherwise closes the tag.
				case 6:
					while ((charClasses[ch] & 1) != 0) {
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					switch (ch) {
					case '>':
						if (validate) {
							throw new CryptoException(204, "Invalid XML markup.");
						}
						rawEnd = position;
						tokenEnd = position - 1;
						EndAttribute();
						if (buffer[position - 2] == '/') {
							EmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
						break;
					case '\'':
						state = 11;
						tokenStart = position;
						break;
					case '"':
						state = 12;
						tokenStart = position;
						break;
					case '&':
						state = 15;
						entityStart = position;
						valueHasEntities = true;
						valueBuilder.SetLength(0);
						break;
					default:
						tokenStart = position - 1;
						state = 7;
						break;
					}
					break;
				// An unquoted value ends at whitespace or '>'. A '/' right before '>' is left out
				// of the value and makes the element empty, so "<a b=c/>" stores "c".
				case 7:
					while (true) {
						bool isClose;
						bool selfClosing;
						isClose = ch == '>';
						if (ch == '&') {
							if (!valueHasEntities) {
								valueHasEntities = true;
								valueBuilder.SetLength(0);
							}
							tokenEnd = position - 1;
							state = 15;
							entityStart = position;
							break;
						}
						if ((charClasses[ch] & 1) != 0 || isClose) {
							tokenEnd = position - 1;
							selfClosing = buffer[position - 2] == '/';
							if (isClose && selfClosing) {
								tokenEnd = position - 2;
							}
							rawEnd = position;
							EndAttribute();
							if (isClose) {
								this.textStart = position;
								if (selfClosing) {
									EmptyElement();
								} else {
									StartElement(false);
								}
								state = 8;
							} else {
								state = 3;
							}
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// A single-quoted value runs to the next single quote. '&' switches to state 16,
				// and valueBuilder is reset only at the value's first entity.
				case 11:
					while (true) {
						if (ch == '&' && !ignoreEntities) {
							if (!valueHasEntities) {
								valueHasEntities = true;
								valueBuilder.SetLength(0);
							}
							tokenEnd = position - 1;
							entityStart = position;
							state = 16;
							break;
						}
						if (ch == '\'') {
							tokenEnd = position - 1;
							EndAttribute();
							state = 3;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// Double-quoted counterpart, with state 17 for entities.
				case 12:
					while (true) {
						if (ch == '&' && !ignoreEntities) {
							if (!valueHasEntities) {
								valueHasEntities = true;
								valueBuilder.SetLength(0);
							}
							tokenEnd = position - 1;
							entityStart = position;
							state = 17;
							break;
						}
						if (ch == '"') {
							tokenEnd = position - 1;
							EndAttribute();
							state = 3;
							break;
						}
						if (position == end) {
							return;
						}
						ch = buffer[position++];
					}
					break;
				// After an end-tag name, the first non-whitespace character closes the element. If
				// it is not '>', state 18 skips to the next '>', rejecting with 204 when
				// validating, and returns to plain text.
				case 29:
					if ((charClasses[ch] & 1) == 0) {
						rawEnd = position;
						EndElement(false);
						state = (ch != '>') ? 18 : 8;
					}
					break;
				case 18:
					if (validate) {
						throw new CryptoException(204, "Invalid XML markup.");
					}
					if (ch == '>') {
						state = 0;
					}
					break;
				default:
					break;
				}
			}
		}
		/// <summary>
		/// Copies only once, while the field still points at the shared table; later calls reuse
		/// the private copy.
		/// </summary>
		private void CloneCharClasses() {
			if (charClasses == DefaultCharClasses) {
				charClasses = new byte[DefaultCharClasses.Length];
				HelperUtilities.CopyIfNonEmpty(DefaultCharClasses, 0, charClasses, 0, DefaultCharClasses.Length);
			}
		}
		/// <summary>
		/// Each Fire* method forwards one event to the handler and does nothing when there is none.
		/// </summary>
		public void FireText(string text) {
			if (handler != null) {
				handler.OnTableStart(text);
			}
		}
		public void FireNamespace(string prefix, string uri) {
			if (handler != null) {
				handler.OnKeyName(prefix, uri);
			}
		}
		public void FireNamespaceEnd(string uri) {
			if (handler != null) {
				handler.OnColumnStart(uri);
			}
		}
		public void FireWhitespace(string text) {
			if (handler != null) {
				handler.OnIndexStart(text);
			}
		}
		/// <summary>
		/// Passes the value in a one-element array so the handler can replace it; the builder is
		/// then refilled from the array.
		/// </summary>
		public void FireEntity(string name, TextBuilder value) {
			if (handler != null) {
				string[] result;
				result = new string[1];
				result[0] = value.ToText();
				handler.OnColumnList(name, result);
				value.SetLength(0);
				value.Append(result[0]);
			}
		}
		public void FireElementStart(string namespaceUri, string localName, string name, bool empty) {
			if (handler != null) {
				handler.OnKeyInfo(namespaceUri, localName, name, empty);
			}
		}
		public void FireElementEnd(string namespaceUri, string localName, string name, bool empty) {
			if (handler != null) {
				handler.OnTableInfo(namespaceUri, localName, name, empty);
			}
		}
		public void FireMeta(string name, string value) {
		}
		public void FireInstruction(string text) {
			if (handler != null) {
				handler.OnKeyStart(text);
			}
		}
		public void FireComment(string text) {
			if (handler != null) {
				handler.OnTableEnd(text);
			}
		}
		public void FireSection(string name, string text) {
			if (handler != null) {
				handler.OnKeyPair(name, text);
			}
		}
		public void FireDeclaration(string text) {
			if (handler != null) {
				handler.OnIndexEnd(text);
			}
		}
		/// <summary>
		/// Receives the recoverable prefix errors 202 and 203 when they are reported instead of
		/// thrown.
		/// </summary>
		public override void FireError(int code, string message) {
			if (handler != null) {
				handler.OnColumnIndex(code, message);
			}
		}
	}
}
