using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions {
	
	internal sealed class XmlTokenizer : SynchronizedComponent {
		
		/// <summary>
		/// Pulls name=value pairs out of processing-instruction text. Group 1 is the name, group 2
		/// an optional opening quote that must repeat at the end, and group 3 the value, read up to
		/// the matching quote or, when unquoted, as a run of word characters.
		/// </summary>
		private static RegexReplacer attributePattern = new RegexReplacer("(\\w*)=(\"|\')?((?:(?<=\')[^\']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
		/// <summary>
		/// Character class bits shared by every instance: bit 1 marks whitespace, bit 2 a character
		/// that may start a name, and bit 4 one that may appear inside a name, so the value 6 sets
		/// both name bits. Scan indexes it directly with a char, so every one of the 65536 UTF-16
		/// code units needs an entry.
		/// </summary>
		public static byte[] CharClasses = new byte[65536];
		private NamespaceScopeStack namespaceScopes;
		private string nameStartChars;
		private string nameChars;
		/// <summary>
		/// Cache for SelectNode, holding the last expression looked up and the node it gave. The
		/// cached node is reused only for an absolute expression equal to selectedXPath. Appending
		/// input, navigating, and starting an element while a failed lookup is cached all clear
		/// selectedXPath.
		/// </summary>
		private ElementNode selectedNode;
		private string selectedXPath = null;
		/// <summary>
		/// tokenStart and tokenEnd bound the most recently finished token in buffer. Emitters move
		/// tokenStart up to tokenEnd once a piece is handled, and CompactBuffer treats everything
		/// below tokenStart as consumed.
		/// </summary>
		private int tokenStart;
		private int tokenEnd;
		/// <summary>
		/// Characters CompactBuffer has removed from the front of buffer since the last reset.
		/// Adding it to a buffer index gives an offset into the whole input, which is how the
		/// CurrentElementOffset query answers when content is not cached.
		/// </summary>
		private int discardedLength = 0;
		/// <summary>
		/// Span of pending character data not yet passed to OnText or OnWhitespace; FlushText emits
		/// it and moves textStart up.
		/// </summary>
		private int textStart;
		private int textEnd;
		/// <summary>
		/// Span of the name or value being read. Element names, attribute names and values,
		/// comment, doctype and processing-instruction text all reuse it.
		/// </summary>
		private int valueStart;
		private int valueEnd;
		/// <summary>
		/// Span of an entity name, from the character after '&amp;' up to but not including its
		/// terminator.
		/// </summary>
		private int entityStart;
		private int entityEnd;
		/// <summary>
		/// Index of the '&lt;' that opened the most recent tag, start or end. For a closing tag it
		/// therefore marks where the element's content stops.
		/// </summary>
		private int elementStart = 0;
		
		/// <summary>
		/// Fills the shared class table once per process.
		/// </summary>
		static XmlTokenizer() {
			// Bit 1 goes to space, tab, LF, CR and form feed.
			CharClasses[32] |= 1;
			CharClasses[9] |= 1;
			CharClasses[10] |= 1;
			CharClasses[13] |= 1;
			CharClasses[12] |= 1;
			// Bits 2 and 4 (value 6) go to ':', '_', ASCII letters and the listed Unicode ranges,
			// so these may both start and continue a name.
			CharClasses[58] |= 6;
			CharClasses[95] |= 6;
			for (int ch = 65; ch <= 90; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 97; ch <= 122; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 192; ch <= 214; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 216; ch <= 246; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 248; ch <= 767; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 880; ch <= 893; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 895; ch <= 8191; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 8204; ch <= 8205; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 8304; ch <= 8591; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 11264; ch <= 12271; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 12289; ch <= 55295; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 63744; ch <= 64975; ch++) {
				CharClasses[ch] |= 6;
			}
			for (int ch = 65008; ch <= 65533; ch++) {
				CharClasses[ch] |= 6;
			}
			// Bit 4 alone goes to '-', '.', U+00B7, digits and the combining ranges, so they may
			// continue a name but not start one; "<1a>" is therefore text unless AllowLeadingDigit
			// is set.
			CharClasses[45] |= 4;
			CharClasses[46] |= 4;
			CharClasses[183] |= 4;
			for (int ch = 48; ch <= 57; ch++) {
				CharClasses[ch] |= 4;
			}
			for (int ch = 768; ch <= 879; ch++) {
				CharClasses[ch] |= 4;
			}
			for (int ch = 8255; ch <= 8256; ch++) {
				CharClasses[ch] |= 4;
			}
		}
		
		/// <summary>
		/// Points at the shared static table until a setter that changes classes calls
		/// EnsureOwnCharClasses.
		/// </summary>
		private byte[] charClasses = CharClasses;
		/// <summary>
		/// Scan state, naming which construct the next character belongs to: for example 0 is text,
		/// 8 follows markup, 1 is an element name, 4 an attribute name and 12 a double-quoted
		/// value. Keeping it in a field lets a construct split across two appends resume.
		/// </summary>
		private int state = 0;
		private StringInternPool internPool = null;
		/// <summary>
		/// Names of the tag and attribute being read. EndElement reuses elementName for a
		/// self-closing tag, since such a tag has no closing name span.
		/// </summary>
		private string elementName = null;
		private string attributeName = null;
		/// <summary>
		/// Holds the input received so far, or since the last compaction; every span field indexes
		/// into it.
		/// </summary>
		protected internal System.Text.StringBuilder buffer = null;
		/// <summary>
		/// Tree mode resolves element namespaces, keeps namespace scopes and requires closing tags
		/// to balance; SetBuildDom(true) turns it on.
		/// </summary>
		private bool treeMode = false;
		private bool buildDom = false;
		/// <summary>
		/// When true, the whole input stays in buffer, which GetRawOuterText and GetRawInnerText
		/// need. When false, CompactBuffer trims consumed text before each append.
		/// </summary>
		private bool cacheContent = true;
		private bool htmlComments = false;
		/// <summary>
		/// Fed by ReadElementName in tree mode and checked by EndElement against each closing tag.
		/// </summary>
		protected internal AttributeList elementStack = null;
		/// <summary>
		/// Namespace declarations met so far, from xmlns attributes and AddNamespaceDeclaration;
		/// each new ElementNode receives this list.
		/// </summary>
		protected internal AttributeList customNamespaces = null;
		private bool collectNamespaces = true;
		/// <summary>
		/// Path recorded by the last successful TrySelectNode.
		/// </summary>
		private string currentXPath = "";
		private bool resolveXPathOnSet = true;
		/// <summary>
		/// Attributes of the tag being read. Outside namespace-aware mode, Scan starts a new list
		/// at each '&lt;' in text, and ElementNode receives the list current at StartElement.
		/// </summary>
		protected internal AttributeList attributes = null;
		/// <summary>
		/// Root and cursor of the tree built under BuildDOM. currentNode follows open elements
		/// while parsing, and TrySelectNode and NavigateToParent move it afterwards.
		/// </summary>
		protected internal ElementNode rootNode = null;
		protected internal ElementNode currentNode = null;
		/// <summary>
		/// Bit 1 stops unknown attribute prefixes from throwing and bit 2 does the same for element
		/// prefixes. The default 3 sets both, so unknown prefixes are reported through Report
		/// instead.
		/// </summary>
		private int prefixOptions = 3;
		/// <summary>
		/// Makes each newline in text end a text event; see FlushText mode 3.
		/// </summary>
		private bool normalizeNewlines = true;
		/// <summary>
		/// Set between a SCRIPT start tag and its end tag. In that span, a '&lt;' followed by a
		/// name is kept as text rather than read as a tag.
		/// </summary>
		private bool inScript = false;
		private bool preserveWhitespace = false;
		/// <summary>
		/// When set, FindAttributeValue throws for a missing attribute instead of returning an
		/// empty string.
		/// </summary>
		private bool errorOnEmptyAttr = false;
		/// <summary>
		/// Index in buffer of the next character Scan reads; everything before it has been scanned.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Collects an attribute value piece by piece once an entity appears in it.
		/// valueHasEntities tells GetValueText to read the value from here instead of straight from
		/// buffer.
		/// </summary>
		private TextBuilder2 valueBuilder = new TextBuilder2();
		private bool valueHasEntities = false;
		/// <summary>
		/// Receives all events. It stays null when the listener given to the constructor does not
		/// implement IConfigurable, and then every On method does nothing.
		/// </summary>
		private IConfigurable handler = null;
		/// <summary>
		/// When set, Feed calls GetOaepParams after each scanned chunk.
		/// </summary>
		private bool checkPendingException = true;
		private bool allowLeadingDigit = false;
		/// <summary>
		/// While set, '&amp;' in text and in quoted values is read as an ordinary character.
		/// </summary>
		private bool skipEntities = false;
		private bool keepQualifiedNames = true;
		/// <summary>
		/// True stops ResolveEntity from raising OnEntity.
		/// </summary>
		private bool evalEntityEventDisabled = false;
		/// <summary>
		/// When set, attribute pairs and processing-instruction pairs go to OnXmlDeclaration
		/// instead of into the attributes list, and the list is no longer replaced at each tag.
		/// </summary>
		private bool namespaceAware = false;
		/// <summary>
		/// Value 1 makes ResolveEntity decode predefined and numeric entities even without
		/// BuildDOM.
		/// </summary>
		private int parseMode = 0;
		/// <summary>
		/// Encoding named in the last processing instruction that carried an encoding pair.
		/// </summary>
		private string declaredEncoding = "";
		/// <summary>
		/// Names of start tags still open in tree mode. A matching closing tag reuses its start
		/// tag's resolved namespace instead of resolving it again in the current scope.
		/// </summary>
		private System.Collections.Generic.Stack<QualifiedName> openElements = new System.Collections.Generic.Stack<QualifiedName>();
		
		/// <summary>
		/// Config goes to the base class. The listener is kept only when it implements
		/// IConfigurable.
		/// </summary>
		public XmlTokenizer(object listener, object config) : base(config) {
			bool ignore = !(listener is IConfigurable);
			if (!ignore) {
				handler = ((IConfigurable)(listener));
			}
			Initialize();
		}
		
		/// <summary>
		/// Releases the collections and the tree. Afterwards buffer and the lists are null, so the
		/// tokenizer cannot be fed again.
		/// </summary>
		public override void DisposeManaged(bool disposing) {
			elementStack = null;
			namespaceScopes = null;
			attributes = null;
			customNamespaces = null;
			this.internPool = null;
			rootNode = null;
			currentNode = null;
			buffer = null;
			base.DisposeManaged(disposing);
		}
		
		/// <summary>
		/// Handles one named option per call. Each key is tested through config.c with the key
		/// name. In most branches config.Q() then chooses between returning the current value as
		/// text (Q false) and setting it from config.c() (Q true), the set path returning an empty
		/// string. HasXPath, XContents, RawText and CurrentElementOffset are answered only on the
		/// side of config.Q() shown in their condition; otherwise the key falls through to later
		/// tests and finally to the base class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader config) {
			string result;
			bool other = !config.c("IgnoreBadAttributePrefixes");
			if (!other) {
				other = !config.Q();
				if (!other) {
					// The attribute-prefix flag, bit 1 of prefixOptions, is read through
					// IsNonWindowsMono.
					result = (string.Concat(this.IsNonWindowsMono()));
				}
				else {
					SetIgnoreBadAttributePrefixes(config.c());
					result = ("");
				}
			}
			else {
				other = !config.c("IgnoreBadElementPrefixes");
				if (!other) {
					other = !config.Q();
					if (!other) {
						result = (string.Concat(IsIgnoreBadElementPrefixes()));
					}
					else {
						this.SetIgnoreBadElementPrefixes(config.c());
						result = ("");
					}
				}
				else {
					other = !config.c("CacheContent");
					if (!other) {
						other = !config.Q();
						if (!other) {
							result = (string.Concat(IsCacheContent()));
						}
						else {
							SetCacheContent(config.c());
							result = ("");
						}
					}
					else {
						other = !config.c("DisableEvalEntityEvent");
						if (!other) {
							other = !config.Q();
							if (!other) {
								result = (string.Concat(this.IsEvalEntityEvent()));
							}
							else {
								SetEvalEntityEvent(config.c());
								result = ("");
							}
						}
						else {
							other = !config.c("HTMLComments");
							if (!other) {
								other = !config.Q();
								if (!other) {
									result = (string.Concat(htmlComments));
								}
								else {
									htmlComments = config.c();
									result = ("");
								}
							}
							else {
								other = !config.c("ResolveXPathOnSet");
								if (!other) {
									other = !config.Q();
									if (!other) {
										result = (string.Concat(resolveXPathOnSet));
									}
									else {
										resolveXPathOnSet = config.c();
										result = ("");
									}
								}
								else {
									other = !config.c("CustomNamespace");
									if (!other) {
										other = !config.Q();
										if (!other) {
											result = ("");
										}
										else {
											// Each set adds one declaration; reading this key
											// gives an empty string.
											AddNamespaceDeclaration(config.O());
											result = ("");
										}
									}
									else {
										other = !config.c("PreserveWhitespace");
										if (!other) {
											other = !config.Q();
											if (!other) {
												result = (string.Concat(preserveWhitespace));
											}
											else {
												preserveWhitespace = config.c();
												result = ("");
											}
										}
										else {
											other = !config.c("ErrorOnEmptyAttr");
											if (!other) {
												other = !config.Q();
												if (!other) {
													result = (string.Concat(errorOnEmptyAttr));
												}
												else {
													errorOnEmptyAttr = config.c();
													result = ("");
												}
											}
											else {
												// Only the form with config.Q() false is handled
												// here; it answers whether the expression from
												// config.O() selects a node.
												other = !config.c("HasXPath") || config.Q();
												if (!other) {
													result = (string.Concat(HasNode(config.O())));
												}
												else {
													other = !config.c("CheckPendingException");
													if (!other) {
														other = !config.Q();
														if (!other) {
															result = (string.Concat(checkPendingException));
														}
														else {
															checkPendingException = config.c();
															result = ("");
														}
													}
													else {
														other = !config.c("AllowLeadingDigit");
														if (!other) {
															other = !config.Q();
															if (!other) {
																result = (string.Concat(IsAllowLeadingDigit()));
															}
															else {
																SetAllowLeadingDigit(config.c());
																result = ("");
															}
														}
														else {
															other = !config.c("XContents") || !config.Q();
															if (!other) {
																result = (GetRawInnerText());
															}
															else {
																other = !config.c("RawText") || !config.Q();
																if (!other) {
																	result = (GetTokenValue());
																}
																else {
																	other = !config.c("StringProcessingOptions");
																	if (!other) {
																		other = !config.Q();
																		if (!other) {
																			result = (string.Concat(GetParseMode()));
																		}
																		else {
																			this.SetParseMode(config.e());
																			result = ("");
																		}
																	}
																	else {
																		other = !config.c("CurrentElementOffset") || !config.Q();
																		if (!other) {
																			// Without cached content, elementStart is relative
																			// to the trimmed buffer, so discardedLength is
																			// added: with 4096 characters discarded and
																			// elementStart 12, the answer is "4108".
																			other = cacheContent;
																			if (!other) {
																				result = (string.Concat(this.discardedLength + elementStart));
																			}
																			else {
																				result = (string.Concat(elementStart));
																			}
																		}
																		else {
																			result = base.ApplyConfig(config);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		protected internal bool IsPreserveWhitespace() {
			bool value = preserveWhitespace;
			return value;
		}
		
		protected internal void SetPreserveWhitespace(bool value) {
			preserveWhitespace = value;
		}
		
		/// <summary>
		/// Returns keepQualifiedNames. Outside tree mode, true passes element names to handlers
		/// with their prefix and false strips it through StripPrefix.
		/// </summary>
		protected internal bool GetCharset() {
			bool value = keepQualifiedNames;
			return value;
		}

		protected internal void SetKeepQualifiedNames(bool value) {
			keepQualifiedNames = value;
		}
		
		/// <summary>
		/// True means entity events are off; SetEvalEntityEvent stores the same flag.
		/// </summary>
		protected internal bool IsEvalEntityEvent() {
			bool value = evalEntityEventDisabled;
			return value;
		}
		
		protected internal void SetEvalEntityEvent(bool value) {
			evalEntityEventDisabled = value;
		}
		
		protected internal bool IsNamespaceAware() {
			bool value = namespaceAware;
			return value;
		}
		
		protected internal void SetNamespaceAware(bool value) {
			namespaceAware = value;
		}
		
		protected internal int GetParseMode() {
			int value = parseMode;
			return value;
		}
		
		protected internal void SetParseMode(int value) {
			parseMode = value;
		}
		
		/// <summary>
		/// Registers a prefix and URI pair from configuration; a string with no colon is ignored.
		/// While tree-mode elements are open, the pair does not enter a scope: open elements whose
		/// Namespace equals the prefix and whose PathPrefix is still empty take the URI, which
		/// their end events then report. With nothing open, it goes into the current namespace
		/// scope so later tags can resolve the prefix.
		/// </summary>
		public void AddNamespaceDeclaration(string declaration) {
			int separator = declaration.IndexOf(":");
			bool hasSeparator = separator > -1;
			if (hasSeparator) {
				string prefix = StringUtil.iL(declaration, 0, separator);
				string uri = StringUtil.MR(declaration, separator + 1);
				NamespaceDeclaration ns = new NamespaceDeclaration(uri, prefix);
				if (collectNamespaces) {
					customNamespaces.Add((object)ns);
				}
				if (openElements.Count > 0) {
					foreach (QualifiedName name in openElements) {
						if (name.Namespace.Equals(prefix) && name.PathPrefix.Equals("")) {
							name.PathPrefix = uri;
						}
					}
				}
				else {
					namespaceScopes.AddDeclaration(ns);
				}
			}
		}
		
		/// <summary>
		/// Returns resolveXPathOnSet, the ResolveXPathOnSet option; SetPlatformSecurity below sets
		/// it.
		/// </summary>
		public bool GetError() {
			bool value = resolveXPathOnSet;
			return value;
		}
		
		public void SetPlatformSecurity(bool value) {
			this.resolveXPathOnSet = value;
		}
		
		public void SetIgnoreBadAttributePrefixes(bool value) {
			// Sets or clears bit 1. -2 has every bit but bit 1, so the & form clears only that
			// flag; for example, 3 becomes 2.
			prefixOptions = value ? (prefixOptions | 1) : (unchecked(prefixOptions & -2));
		}
		
		public bool IsNonWindowsMono() {
			bool value = !((prefixOptions & 1) == 0);
			return value;
		}
		
		public void SetIgnoreBadElementPrefixes(bool value) {
			// -3 has every bit but bit 2, so clearing turns 3 into 1.
			prefixOptions = value ? (prefixOptions | 2) : (unchecked(prefixOptions & -3));
		}
		
		public bool IsIgnoreBadElementPrefixes() {
			bool value = !((prefixOptions & 2) == 0);
			return value;
		}
		
		/// <summary>
		/// Text of the last finished token; the RawText query returns it.
		/// </summary>
		public string GetTokenValue() {
			string text = buffer.ToString(tokenStart, tokenEnd - tokenStart);
			return text;
		}
		
		public string GetContentText() {
			string text = buffer.ToString(textStart, textEnd - textStart);
			return text;
		}
		
		/// <summary>
		/// Raw text of the value span, with no entity decoding. It supplies namespace URIs, comment
		/// and doctype text, and the EvdeFen name.
		/// </summary>
		public string IsWindowsPlatform() {
			string text = buffer.ToString(valueStart, valueEnd - valueStart);
			return text;
		}
		
		/// <summary>
		/// Returns the attribute value. Without entities it is the raw value span, or "" when the
		/// span is empty. With entities, states 15 to 17 have already passed valueBuilder the text
		/// before each entity and its replacement, so only the tail after the last entity is added
		/// here. Example: for "a&amp;amp;b" with decoding on, "a" and "&amp;" are collected at the
		/// entity, "b" is the tail, and the result is "a&amp;b".
		/// </summary>
		public string GetValueText() {
			string text;
			bool plain = !valueHasEntities;
			if (!plain) {
				plain = valueStart >= valueEnd;
				if (!plain) {
					valueBuilder.RY(buffer.ToString(valueStart, valueEnd - valueStart));
				}
				text = (valueBuilder.s());
			}
			else {
				text = (valueEnd <= valueStart ? "" : buffer.ToString(valueStart, valueEnd - valueStart));
			}
			return text;
		}
		
		public string GetSlice(int start, int end) {
			string text = buffer.ToString(start, end - start);
			return text;
		}
		
		/// <summary>
		/// Creates the collections that ResetState clears, so it must run before ResetState.
		/// </summary>
		private void Initialize() {
			elementStack = new AttributeList();
			namespaceScopes = new NamespaceScopeStack();
			this.attributes = new AttributeList();
			this.customNamespaces = new AttributeList();
			ResetState();
		}
		
		/// <summary>
		/// Returns to the start state between documents: all spans go to 0, the tree, namespace
		/// scopes and lists are dropped, a new intern pool and an empty buffer are made, and the
		/// charset goes back to utf-8 through SetCharset. Options and any private character table
		/// survive.
		/// </summary>
		private void ResetState() {
			state = 0;
			inScript = false;
			elementName = "";
			attributeName = "";
			position = 0;
			this.elementStart = 0;
			tokenStart = 0;
			tokenEnd = 0;
			this.discardedLength = 0;
			this.textStart = 0;
			this.textEnd = 0;
			this.valueStart = 0;
			this.valueEnd = 0;
			this.entityStart = 0;
			this.entityEnd = 0;
			elementStack.Clear();
			namespaceScopes.ResetScopes();
			this.rootNode = null;
			this.currentNode = null;
			this.attributes.Clear();
			this.customNamespaces.Clear();
			this.internPool = new StringInternPool();
			buffer = new System.Text.StringBuilder();
			this.SetCharset("utf-8");
		}
		
		/// <summary>
		/// Searches the attribute list by local name and returns the first match's value. A missing
		/// name gives "" unless ErrorOnEmptyAttr is set, in which case TlsException 107 is thrown.
		/// After TrySelectNode, the list searched is the selected node's, not the last parsed
		/// tag's.
		/// </summary>
		internal string FindAttributeValue(string name) {
			int index = 0;
			
			while (index < this.attributes.p()) {
				AttributeNode attribute = ((AttributeNode)(this.attributes.W(index)));
				if (attribute.GetLocalName().Equals(name)) {
					return attribute.GetValue();
				}
				index++;
			}
			if (errorOnEmptyAttr) {
				throw new TlsException(107, "Attribute does not exist.");
			}
			return "";
		}
		
		/// <summary>
		/// Edits the built tree at the cursor. With removeCurrent, the current node is detached
		/// from its parent and the cursor moves up; at the root the cursor becomes null while
		/// rootNode still holds that node. Without it, the current node only loses its children.
		/// Either way the SelectNode cache is cleared, since a cached node may have left the tree.
		/// </summary>
		public void NavigateToParent(bool removeCurrent) {
			bool available = buildDom && (this.currentNode != null);
			if (!available) {
				throw new TlsException(210, "BuildDOM must have been enabled when parsing the file");
			}
			if (removeCurrent) {
				if (this.currentNode.GetParent() == null) {
					this.currentNode = null;
				}
				else {
					ElementNode parent = this.currentNode.GetParent();
					parent.RemoveChild(this.currentNode);
					this.currentNode = parent;
				}
			}
			else {
				this.currentNode.ClearChildren();
			}
			this.selectedNode = null;
			this.selectedXPath = "";
		}
		
		public string LookupAttribute(string name) {
			string value = FindAttributeValue(name);
			return value;
		}
		
		public void AppendText(string text) {
			AppendString(text);
		}
		
		/// <summary>
		/// Delegates to FinishToken, so pending text is emitted before all state is cleared.
		/// </summary>
		public void Reset() {
			FinishToken();
		}
		
		public bool HasXPathNode(string xpath) {
			bool found = HasNode(xpath);
			return found;
		}
		
		public void SetCacheContent(bool value) {
			cacheContent = value;
		}
		public bool IsCacheContent() {
			bool value = cacheContent;
			return value;
		}
		
		/// <summary>
		/// Once a node is current, its Namespaces list stands for the attributes. Before any node
		/// exists, the list the parser is filling is returned.
		/// </summary>
		public AttributeList GetCurrentAttributes() {
			AttributeList list = (this.currentNode != null ? this.currentNode.Namespaces : this.attributes);
			return list;
		}
		
		internal void AddAttribute(string name, string namespaceUri, string prefix, string value) {
			this.attributes.Add((object)(new AttributeNode(name, namespaceUri, prefix, value)));
		}
	
		/// <summary>
		/// Gives a new empty list rather than null when no node is current.
		/// </summary>
		public AttributeList GetChildNodes() {
			AttributeList list;
			if (this.currentNode == null) {
				list = (new AttributeList());
			}
			else {
				list = this.currentNode.GetChildren();
			}
			return list;
		}
		
		public AttributeList GetCustomNamespaces() {
			AttributeList list = (this.customNamespaces);
			return list;
		}
		
		public string GetNameStartChars() {
			string chars = (this.nameStartChars == null ? "" : this.nameStartChars);
			return chars;
		}
		
		/// <summary>
		/// Marks each character as both a name-start and a name character (bits 2 and 4) in this
		/// instance's own table. Null or empty input changes nothing, and earlier additions stay
		/// because bits are only ever set.
		/// </summary>
		public void SetNameStartChars(string chars) {
			bool hasChars = (chars != null && chars.Length != 0);
			if (hasChars) {
				EnsureOwnCharClasses();
				for (int index = 0; index < chars.Length; index++) {
					charClasses[((char)chars[index])] |= 6;
				}
				this.nameStartChars = (chars);
			}
		}
		
		public string GetNameChars() {
			string chars = (this.nameChars == null ? "" : this.nameChars);
			return chars;
		}
		
		/// <summary>
		/// Null or empty input is ignored. Otherwise the table is first made private to this
		/// instance, so other tokenizers keep the shared classes.
		/// </summary>
		public void SetNameChars(string chars) {
			bool hasChars = (chars != null && chars.Length != 0);
			if (hasChars) {
				EnsureOwnCharClasses();
				for (int index = 0; index < chars.Length; index++) {
					charClasses[((char)chars[index])] |= 1;
				}
				this.nameChars = (chars);
			}
		}
		
		public bool IsAllowLeadingDigit() {
			bool value = allowLeadingDigit;
			return value;
		}
		
		/// <summary>
		/// Gives '0' to '9' (48 to 57) the name-start bit in a private table, so state 2 accepts a
		/// tag such as "&lt;1a&gt;" and state 13 an end tag starting with a digit. Passing false
		/// only stores the flag; the bits stay set.
		/// </summary>
		public void SetAllowLeadingDigit(bool value) {
			if (value) {
				EnsureOwnCharClasses();
				for (int ch = 48; ch < 58; ch++) {
					charClasses[ch] = (byte)(charClasses[ch] | 2);
				}
			}
			this.allowLeadingDigit = value;
		}
		
		public bool IsNormalizeNewlines() {
			bool value = this.normalizeNewlines;
			return value;
		}
		
		public void SetNormalizeNewlines(bool value) {
			this.normalizeNewlines = value;
		}
		
		/// <summary>
		/// A tree needs tree mode and the whole input kept, so true forces both on. False turns
		/// content caching off but leaves tree mode as it was.
		/// </summary>
		public void SetBuildDom(bool value) {
			buildDom = value;
			if (value) {
				treeMode = true;
				cacheContent = true;
			}
			else {
				this.cacheContent = false;
			}
		}
		
		public void SetTreeMode(bool value) {
			treeMode = value;
		}
		
		public int GetPosition() {
			int value = position;
			return value;
		}
		
		/// <summary>
		/// Adds input and scans it. Each Scan runs until position reaches its end, so position
		/// equals the buffer length before the append and position + length is the new end.
		/// Compaction has to happen before the append and before position is read, because it
		/// shifts position down by the characters it drops. The SelectNode cache is cleared because
		/// new input can add nodes.
		/// </summary>
		public void AppendString(string text) {
			this.selectedXPath = "";
			
			if (cacheContent) {
				buffer.Append(text);
			}
			else {
				CompactBuffer();
				buffer.Append(text);
			}
			
			int length = text.Length;
			Feed(position + length);
		}
		
		/// <summary>
		/// Works like AppendString on part of an array. A null array or negative offset is ignored,
		/// and a count reaching past the array is cut to what remains: offset 8 and count 10 on a
		/// 12-element array append 4 characters.
		/// </summary>
		public void AppendChars(char[] chars, int offset, int count) {
			if (chars != null && offset >= 0) {
				this.selectedXPath = "";
				if (offset + count > chars.Length) {
					count = chars.Length - offset;
				}
				if (cacheContent) {
					buffer.Append(chars, offset, count);
				}
				else {
					CompactBuffer();
					buffer.Append(chars, offset, count);
				}
				
				this.selectedXPath = "";
				Feed(position + count);
			}
		}
		
		/// <summary>
		/// Completes the input. If no text span is pending and Scan stopped in text (state 0, 8 or
		/// 14), everything from textStart to position becomes text, so a document ending in
		/// character data still raises its last OnText. Then all state is reset, which also drops
		/// the built tree, the cursor and the last selection.
		/// </summary>
		public void FinishToken() {
			bool pending = textStart < textEnd || state != 8 && state != 0 && state != 14;
			if (!pending) {
				textEnd = position;
			}
			
			FlushText(0);
			ResetState();
			this.currentXPath = "";
			this.selectedXPath = "";
			this.selectedNode = null;
			SetError(null);
		}
		
		/// <summary>
		/// Markup of the current element, from its node's Position to Ordinal; EndElement sets
		/// Ordinal just past the closing tag. It returns "" with no current node or without cached
		/// content, since buffer indices only line up with the input when nothing was trimmed.
		/// </summary>
		public string GetRawOuterText() {
			string text;
			bool available = currentNode != null && cacheContent;
			if (!available) {
				text = "";
			}
			else {
				text = GetSubstring(currentNode.Position, currentNode.Ordinal);
			}
			return text;
		}
		
		/// <summary>
		/// Content between the tags, from Offset to Revision. EndElement sets Revision to the
		/// '&lt;' of the closing tag, or to Offset for an empty element, whose inner text is
		/// therefore "".
		/// </summary>
		public string GetRawInnerText() {
			string text;
			bool available = currentNode != null && cacheContent;
			if (!available) {
				text = "";
			}
			else {
				text = GetSubstring(currentNode.Offset, currentNode.Revision);
			}
			return text;
		}
		
		/// <summary>
		/// Indices are buffer positions, so with caching off they are relative to the trimmed
		/// buffer.
		/// </summary>
		public string GetSubstring(int start, int end) {
			string text = buffer.ToString(start, end - start);
			return text;
		}
		
		public string GetNodeValue() {
			string text;
			if (currentNode == null) {
				text = "";
			}
			else {
				text = currentNode.GetDisplayName();
			}
			return text;
		}
		
		public string GetNodeName() {
			string text;
			if (currentNode == null) {
				text = "";
			}
			else {
				text = currentNode.GetPathPrefix();
			}
			return text;
		}
		
		public string GetParentValue() {
			string text;
			bool hasParent = currentNode != null && currentNode.GetParent() != null;
			if (!hasParent) {
				text = "";
			}
			else {
				text = currentNode.GetParent().GetDisplayName();
			}
			return text;
		}
		
		public int GetNodeIndex() {
			int count;
			if (currentNode == null) {
				count = 0;
			}
			else {
				count = currentNode.GetChildCount();
			}
			return count;
		}
		
		public string GetNodeText() {
			string text;
			if (currentNode == null) {
				text = "";
			}
			else {
				text = currentNode.GetNamespace();
			}
			return text;
		}
		
		public string GetNodeContent() {
			string text;
			if (currentNode == null) {
				text = "";
			}
			else {
				text = currentNode.text.ToString();
			}
			return text;
		}
		
		public string GetCurrentXPath() {
			string xpath = (currentXPath);
			return xpath;
		}
		
		/// <summary>
		/// Null, empty and "." never match, and with no tree nothing matches. Otherwise SelectNode
		/// is used, which fills the selection cache but leaves currentNode alone.
		/// </summary>
		public bool HasNode(string xpath) {
			bool found;
			bool valid = xpath != null && !xpath.Equals("") && !xpath.Equals(".");
			if (!valid) {
				found = (false);
			}
			else {
				if (rootNode == null) {
					found = (false);
				}
				else {
					found = !(SelectNode(xpath) == null);
				}
			}
			return found;
		}
		
		/// <summary>
		/// An absolute expression equal to the cached one returns the cached node, null included,
		/// without walking the tree. Otherwise the leading '/' is removed. The walk starts at
		/// rootNode for an absolute path or when no node is current, and at currentNode otherwise.
		/// The result is cached under the expression as given.
		/// </summary>
		public ElementNode SelectNode(string xpath) {
			bool absolute;
			ElementNode node;
			Tokenizer2 steps;
			ElementNode result;
			bool cached = xpath.Equals(selectedXPath) && selectedXPath.StartsWith("/");
			if (cached) {
				result = selectedNode;
			}
			else {
				selectedXPath = xpath;
				absolute = false;
				if (xpath.StartsWith("/")) {
					absolute = true;
					xpath = StringUtil.MR(xpath, 1);
				}
				node = null;
				bool relative = !absolute && (currentNode != null);
				if (!relative) {
					node = rootNode;
				}
				else {
					node = currentNode;
				}
				steps = new Tokenizer2(xpath, "/");
				if (steps.D() && node != null) {
					node = (node.SelectNodes(steps, absolute));
				}
				selectedNode = node;
				result = node;
			}
			return result;
		}
		
		/// <summary>
		/// Null, empty and "." pass without a lookup. Anything else must select a node, and a
		/// passing check moves the cursor as TrySelectNode does.
		/// </summary>
		public void ValidateXPath(string xpath) {
			bool valid = xpath != null && !xpath.Equals("") && !xpath.Equals(".");
			if (valid) {
				valid = TrySelectNode(xpath);
				if (!valid) {
					throw new TlsException(207, "Invalid XPath.");
				}
			}
		}
		
		/// <summary>
		/// Moves the cursor to the node an expression selects. Unlike HasNode, it throws
		/// TlsException 210 when no tree exists. On success the attribute and namespace lists
		/// switch to the node's, so FindAttributeValue and GetCustomNamespaces answer for it.
		/// currentXPath becomes the node's own path when ResolveXPathOnSet is on, or the expression
		/// as given. On a miss nothing changes and false is returned.
		/// </summary>
		public bool TrySelectNode(string xpath) {
			ElementNode node;
			bool found;
			bool valid = xpath != null && !xpath.Equals("") && !xpath.Equals(".");
			if (!valid) {
				found = (false);
			}
			else {
				if (rootNode == null) {
					throw new TlsException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
				}
				node = SelectNode(xpath);
				if (node != null) {
					currentNode = node;
					attributes = (currentNode.Namespaces);
					this.customNamespaces = (currentNode.Attributes);
					if (resolveXPathOnSet) {
						xpath = node.GetPath();
					}
					currentXPath = (xpath);
				}
				found = (!(node == null));
			}
			
			return found;
		}
		
		/// <summary>
		/// Sends resolved entity text as its own text event, and adds it to the current node's text
		/// when a tree is built; an empty result is dropped. Moving textStart up to textEnd keeps
		/// the entity's source characters out of the next text span.
		/// </summary>
		private void EmitEntityText(string text) {
			if (text.Length > 0) {
				OnText(text);
				bool append = (buildDom) && (this.currentNode != null);
				if (append) {
					currentNode.text += text;
				}
				tokenStart = tokenEnd;
				this.textStart = this.textEnd;
			}
		}
		
		/// <summary>
		/// Emits the pending text span. Mode 0 sends all of it as text and mode 1 all of it as
		/// whitespace. Mode 2, used before a tag, splits off trailing whitespace as a whitespace
		/// event unless PreserveWhitespace is on. Mode 3, used at a newline, sends the text before
		/// the trailing whitespace and leaves that whitespace pending. With no span pending,
		/// textStart moves to position, except in state 8 without PreserveWhitespace.
		/// </summary>
		private void FlushText(int mode) {
			string text;
			int end;
			if (textStart < textEnd) {
				switch (mode) {
				case 0:
					text = (GetContentText());
					OnText(text);
					if ((buildDom) && (currentNode != null)) {
						currentNode.text += text;
					}
					break;
				case 1:
					OnWhitespace(GetContentText());
					break;
				case 2:
					end = (textEnd);
					// Example: "ab  " before '<' gives OnText("ab") and then OnWhitespace("  ").
					if (!preserveWhitespace) {
						while (end > textStart && ((charClasses[buffer[end - 1]] & 1) != 0)) {
							end--;
						}
					}
					if (end > textStart) {
						text = buffer.ToString(textStart, end - textStart);
						OnText(text);
						if ((buildDom) && (currentNode != null)) {
							currentNode.text += text;
						}
					}
					if (end < textEnd) {
						OnWhitespace(buffer.ToString(end, textEnd - end));
					}
					break;
				case 3:
					end = (textEnd);
					// For "ab\n" with textStart 0, end drops to 2 and OnText("ab") is raised.
					// textStart stays at 2, so the newline leads the next text event; the early
					// return skips the span reset below.
					while (end > textStart && ((charClasses[buffer[end - 1]] & 1) != 0)) {
						end--;
					}
					if (end > textStart) {
						text = buffer.ToString(textStart, end - textStart);
						OnText(text);
						this.tokenStart = this.tokenEnd;
						if ((buildDom) && (currentNode != null)) {
							currentNode.text += text;
						}
					}
					this.textStart = end;
					return;
				}
				this.tokenStart = this.tokenEnd;
				textStart = textEnd;
			}
			else if (preserveWhitespace || state != 8) {
				textStart = position;
			}
		}
		
		/// <summary>
		/// Writes the character for the five predefined entity names or for a numeric reference;
		/// any other name writes nothing, which ResolveEntity treats as unresolved. After "#x" the
		/// digits go to StringUtil.fE, otherwise to int.Parse. A failure there is swallowed by the
		/// catch, so that reference also stays unresolved and is kept as written.
		/// </summary>
		private void DecodeEntity(System.Text.StringBuilder source, int start, int end, TextBuilder2 target) {
			int length = end - start;
			if (length == 2 && source[start] == 'l' && (source[(start + 1)] == 't')) {
				target.RY('<');
			
			}
			else if (length == 2 && source[start] == 'g' && (source[(start + 1)] == 't')) {
			
				target.RY('>');
			
			}
			else if (length == 3 && source[start] == 'a' && source[(start + 1)] == 'm' && (source[(start + 2)] == 'p')) {
			
				target.RY('&');
			
			}
			else if (length == 4 && source[start] == 'a' && source[(start + 1)] == 'p' && source[(start + 2)] == 'o' && (source[(start + 3)] == 's')) {
			
				target.RY('\'');
			
			}
			else if (length == 4 && source[start] == 'q' && source[(start + 1)] == 'u' && source[(start + 2)] == 'o' && (source[(start + 3)] == 't')) {
			
				target.RY('"');
			
			}
			else if (length > 0 && (source[start] == '#')) {
				try {
					bool hex = (source[(start + 1)] == 'x');
					if (hex) {
						target.RY((char)StringUtil.fE(source.ToString(start + 2, end - (start + 2))));
					}
					else {
						target.RY((char)(int.Parse(source.ToString(start + 1, end - (start + 1)))));
					}
				}
				catch (System.Exception) {
				}
			}
		}
		
		/// <summary>
		/// Produces the replacement for the entity span. Decoding happens only when a tree is built
		/// or parse mode is 1. Otherwise, or for an unknown name, the entity is rebuilt as '&amp;'
		/// plus its name, with ';' only if ';' ended it: "&amp;foo;" stays "&amp;foo;", and
		/// "&amp;foo " becomes "&amp;foo" with the space rescanned by the caller. Unless entity
		/// events are off, the handler may then replace the text through OnEntity.
		/// </summary>
		private string ResolveEntity(char terminator) {
			TextBuilder2 result = (new TextBuilder2((int)16));
			bool decode = buildDom || parseMode == 1;
			if (decode) {
				DecodeEntity(buffer, this.entityStart, this.entityEnd, result);
			}
			
			bool unresolved = result.W() == 0;
			if (unresolved) {
				string entityName = (GetSlice(this.entityStart, this.entityEnd));
				result.RY('&');
				result.RY(entityName);
				if (terminator == ';') {
					result.RY(terminator);
				}
			}
			
			if (!evalEntityEventDisabled) {
				string eventName = (GetSlice(this.entityStart, this.entityEnd));
				OnEntity(eventName, result);
			}
			
			string text = result.s();
			return text;
		}
		
		/// <summary>
		/// Takes the name from the value span and restarts the span after it for the first
		/// attribute. In tree mode a namespace scope is opened here, before any xmlns attribute of
		/// the tag is read, so those declarations go into the element's own scope.
		/// </summary>
		private void ReadElementName() {
			elementName = (this.internPool.Intern(buffer, valueStart, valueEnd));
			this.valueStart = this.position;
			attributeName = "";
			if (treeMode) {
				namespaceScopes.PushScope();
				elementStack.Q(elementName);
			}
		}
		
		private void ReadAttributeName() {
			attributeName = (this.internPool.Intern(buffer, valueStart, valueEnd));
			this.valueStart = this.position;
		}
		
		/// <summary>
		/// Finishes one attribute once its value span is known. In tree mode an xmlns or xmlns:p
		/// attribute becomes a declaration: the prefix is "" for the plain form, the URI is the raw
		/// value, and it joins the element's scope. Attributes earlier in the same tag with that
		/// prefix get the URI now, because they were resolved before it existed. Other attributes
		/// go to OnXmlDeclaration when namespace-aware, or else into the attribute list with a
		/// resolved name. A TlsException for an unknown prefix is caught, and the attribute is kept
		/// under its full name.
		/// </summary>
		private void CompleteAttribute() {
			string prefix;
			bool isDeclaration = treeMode && attributeName.StartsWith("xmlns");
			if (isDeclaration) {
				prefix = "";
				int separator = attributeName.IndexOf(":");
				if (separator > 0) {
					prefix = StringUtil.MR(attributeName, separator + 1);
				}
				string uri = (this.IsWindowsPlatform());
				NamespaceDeclaration ns = new NamespaceDeclaration(uri, prefix);
				if (collectNamespaces) {
					customNamespaces.Add((object)ns);
				}
				namespaceScopes.AddDeclaration(ns);
				for (int index = 0; index < this.attributes.p(); index++) {
					AttributeNode attribute = (AttributeNode)this.attributes.L(index);
					bool matches = (attribute != null) && prefix.Equals(attribute.GetPrefix());
					if (matches) {
						attribute.SetNamespaceUri(uri);
					}
				}
				OnNamespaceDeclaration(prefix, uri);
			}
			else {
				if (namespaceAware) {
					OnXmlDeclaration(attributeName, GetValueText());
				}
				else {
					QualifiedName name;
					try {
						name = ParseAttributeName(attributeName);
					}
					catch (TlsException) {
						name = (new QualifiedName(attributeName));
					}
					AddAttribute(name.Name, name.PathPrefix, name.Namespace, GetValueText());
				}
			}
			attributeName = "";
			this.valueStart = this.position;
			this.valueHasEntities = false;
		}
		
		/// <summary>
		/// A self-closing tag raises a start and an end event back to back, both with isEmpty true.
		/// </summary>
		private void EmitEmptyElement() {
			StartElement(true);
			EndElement(true);
		}
		
		/// <summary>
		/// Raises the start event once all attributes are read. An element name matched by
		/// StringUtil.MF against "SCRIPT" turns script mode on. In tree mode the name is resolved
		/// now, after the tag's xmlns attributes, so an element can use a prefix it declares
		/// itself. With BuildDOM a node is created under the current one, or becomes the root, and
		/// takes the cursor.
		/// </summary>
		private void StartElement(bool isEmpty) {
			QualifiedName name;
			bool isScript = (elementName.Length == 6) && StringUtil.MF("SCRIPT", elementName);
			if (isScript) {
				this.inScript = true;
			
			}
			bool track = buildDom || treeMode;
			if (track) {
				if (treeMode) {
					name = ResolveElementName(elementName, true);
				}
				else {
					name = (new QualifiedName(keepQualifiedNames ? elementName : StripPrefix(elementName)));
				}
				OnStartElement(name.PathPrefix, name.Name, elementName, isEmpty);
				if (buildDom) {
					// The node gets the tag's attribute and namespace lists and two indices:
					// elementStart, the '<' of this tag, and position, just past its '>'.
					this.currentNode = (new ElementNode(currentNode, name, attributes, customNamespaces, elementStart, position));
					if (currentNode.GetParent() == null) {
						rootNode = currentNode;
					}
					else {
						currentNode.GetParent().AppendChild(currentNode);
					}
					// A cached failed lookup is dropped now that a new node exists, so the next
					// SelectNode walks the tree again; cached hits are kept.
					bool keepSelection = selectedNode != null || selectedXPath == null || !(selectedXPath.Length > 0);
					if (!keepSelection) {
						this.selectedXPath = "";
					}
				}
			}
			else {
				OnStartElement("", keepQualifiedNames ? elementName : StripPrefix(elementName), elementName, isEmpty);
			}
			
			tokenStart = tokenEnd;
		}
		
		/// <summary>
		/// Closes the current element. Pending text is flushed first so it belongs to this element.
		/// An empty element reuses the start tag's name; otherwise the closing tag's name span is
		/// used.
		/// </summary>
		private void EndElement(bool isEmpty) {
			FlushText(0);
			string tagName = isEmpty ? elementName : this.internPool.Intern(buffer, valueStart, valueEnd);
			bool endsScript = (inScript) && StringUtil.MF(tagName, "SCRIPT");
			if (endsScript) {
				this.inScript = false;
			
			}
			bool track = buildDom || treeMode;
			if (track) {
				QualifiedName name;
				if (treeMode) {
					name = ResolveElementName(tagName, false);
				}
				else {
					name = new QualifiedName(keepQualifiedNames ? tagName : StripPrefix(tagName));
				}
				// Records where the element ends: Ordinal just past the closing '>', and Revision
				// at the '<' of the closing tag (elementStart still holds it), or at Offset for an
				// empty element.
				if ((buildDom) && (currentNode != null)) {
					currentNode.Ordinal = position;
					if (isEmpty) {
						currentNode.Revision = currentNode.Offset;
					}
					else {
						currentNode.Revision = elementStart;
					}
					// FlushText sends whitespace-only content as whitespace, never as node text.
					// With PreserveWhitespace it is copied in from buffer so the node keeps it;
					// content with anything else is left alone.
					if (preserveWhitespace && currentNode.GetText().Length == 0) {
						if (currentNode.Revision > currentNode.Offset) {
							bool allWhitespace = true;
							for (int index = currentNode.Offset; allWhitespace && index < currentNode.Revision; index++) {
								if ((charClasses[(int)buffer[index]] & 1) == 0) {
									allWhitespace = false;
								}
							}
							string content = (GetSubstring(currentNode.Offset, currentNode.Revision));
							if (allWhitespace) {
								this.currentNode.SetText(content);
							}
						}
					}
				}
				// The parent is taken before the end event, so the handler still sees the closing
				// element as current; the cursor moves up afterwards. The root has no parent and
				// stays current after the document ends.
				ElementNode parent = currentNode == null ? null : this.currentNode.GetParent();
				OnEndElement(name.PathPrefix, name.Name, tagName, isEmpty);
				if ((buildDom) && (parent != null)) {
					this.currentNode = parent;
				}
				// In tree mode the closing tag must pass the elementStack check, or TlsException
				// 201 is thrown. Then OnNamespaceEnd is raised for each URI declared in the
				// element's scope before the scope is removed.
				if (treeMode) {
					bool balanced = !(elementStack.A()) && tagName.Equals(elementStack.y());
					if (!balanced) {
						throw new TlsException(201, "Unbalanced element tag: " + tagName);
					}
					elementStack.O(elementStack.p() - 1);
					List<NamespaceDeclaration> scope = namespaceScopes.GetCurrentScope();
					if (scope != null) {
						for (int index = 0; index < scope.Count; index++) {
							OnNamespaceEnd(scope[index].GetUri());
						}
					}
					namespaceScopes.PopScope();
				}
			}
			else {
				OnEndElement("", keepQualifiedNames ? tagName : StripPrefix(tagName), tagName, isEmpty);
			}
			this.valueStart = position;
			this.tokenStart = this.tokenEnd;
		}
		
		/// <summary>
		/// Comment text is the value span between "&lt;!--" and "--".
		/// </summary>
		private void EmitComment() {
			FlushText(0);
			OnComment(this.IsWindowsPlatform());
			this.tokenStart = this.tokenEnd;
		}
		
		/// <summary>
		/// Text is everything between "&lt;?" and "?&gt;". Pairs after the first space are read
		/// with attributePattern, and a pair whose name StringUtil.MF matches to "encoding" is
		/// stored in declaredEncoding. When namespace-aware, each pair goes to OnXmlDeclaration.
		/// Otherwise the pairs sit in the attribute list while OnProcessingInstruction runs, and
		/// the list is cleared afterwards. Example: "xml version="1.0" encoding="utf-8"" gives the
		/// pairs version 1.0 and encoding utf-8.
		/// </summary>
		private void EmitProcessingInstruction() {
			FlushText(0);
			string text;
			if (valueStart >= valueEnd) {
				text = "";
			}
			else {
				text = GetSlice(valueStart, valueEnd);
			}
			int separator = text.IndexOf(" ");
			if (separator > -1) {
				string rest = StringUtil.MR(text, separator + 1);
				RegexMatcher matcher = attributePattern.Match(rest);
				if (matcher.HasMatch()) {
					do {
						string name = matcher.GroupValue(1);
						string value = matcher.GroupValue(3);
						if (StringUtil.MF(name, "encoding")) {
							this.declaredEncoding = value;
						}
						if (this.namespaceAware) {
							OnXmlDeclaration(name, value);
						}
						else {
							this.attributes.Add((object)new AttributeNode(name, "", "", value));
						}
					} while (matcher.Advance());
				}
			}
			OnProcessingInstruction(text);
			if (!this.namespaceAware) {
				this.attributes.Clear();
			}
			this.tokenStart = this.tokenEnd;
			this.valueStart = this.position;
		}
		
		/// <summary>
		/// Doctype text runs from just after "&lt;!" to the final '&gt;', including any internal
		/// subset or quoted strings.
		/// </summary>
		private void EmitDocType() {
			FlushText(0);
			OnDocType(this.IsWindowsPlatform());
			this.tokenStart = this.tokenEnd;
		}
		
		/// <summary>
		/// Handles a "&lt;![name[ ... ]]&gt;" section, or a "&lt;![ ... ]&gt;" one with no body.
		/// The name comes from the value span and the body from the text span. The body is added to
		/// the current node's text only when the untrimmed name equals "EVDEFEN". The text and
		/// value spans restart after the section.
		/// </summary>
		private void EmitEvdeFen() {
			string name = this.IsWindowsPlatform();
			string content = "";
			if (this.textEnd > this.textStart) {
				content = this.GetContentText();
			}
			OnEvdeFen(name.Trim(), content);
			bool append = (this.buildDom && name.Equals("EVDEFEN") && this.currentNode != null);
			if (append) {
				this.currentNode.text += content;
			}
			this.tokenStart = this.tokenEnd;
			this.textStart = this.position;
			this.valueStart = this.position;
		}
		
		/// <summary>
		/// Opening tags are parsed and pushed on openElements. A closing tag matching the top by
		/// display name pops it and reuses its namespace, including any URI that
		/// AddNamespaceDeclaration filled in. A closing tag that does not match is parsed on its
		/// own and nothing is popped. Peek on an empty stack throws, which becomes TlsException
		/// 201.
		/// </summary>
		private QualifiedName ResolveElementName(string tagName, bool opening) {
			QualifiedName name = null;
			if (opening) {
				name = ParseElementName(tagName);
				this.openElements.Push(name);
			}
			else {
				try {
					name = this.openElements.Peek();
				} catch (Exception) {
					throw new TlsException(201, "Unbalanced element tag: " + tagName);
				}
				if (name.DisplayName.Equals(tagName)) {
					this.openElements.Pop();
				}
				else {
					name = ParseElementName(tagName);
				}

			}
			
			return name;
		}
		
		/// <summary>
		/// A colon after the first character splits the prefix from the local name; a name with no
		/// colon, or one starting with a colon, has prefix "". The prefix is then looked up in the
		/// namespace scopes.
		/// </summary>
		private QualifiedName ParseElementName(string tagName) {
			string fullName = tagName;
			int separator = fullName.IndexOf(':');
			string localName;
			string prefix;
			if (separator > 0) {
				localName = StringUtil.MR(fullName, separator + 1);
				prefix = StringUtil.iL(fullName, 0, separator);
			}
			else {
				localName = fullName;
				prefix = "";
			}
			string uri = ResolveElementNamespace(prefix);
			QualifiedName name = new QualifiedName(prefix, localName, uri, tagName);
			return name;
		}
		
		/// <summary>
		/// A prefix with no declaration in scope throws TlsException 202 unless bad element
		/// prefixes are ignored (bit 2, on by default). In that case it is reported under the same
		/// code and the URI is "".
		/// </summary>
		private string ResolveElementNamespace(string prefix) {
			NamespaceDeclaration ns = namespaceScopes.FindDeclaration(prefix);
			string uri;
			if (ns == null) {
				uri = "Unknown element prefix (can't find namespace).";
				bool ignore = IsIgnoreBadElementPrefixes();
				if (!ignore) {
					throw new TlsException(202, uri);
				}
				Report(202, uri);
				uri = "";
			}
			else {
				uri = ns.GetUri();
			}
			return uri;
		}
		
		/// <summary>
		/// An unprefixed attribute gets no namespace, with no lookup. A prefix with no declaration
		/// throws TlsException 203 unless bit 1 of prefixOptions is set (tested through
		/// IsNonWindowsMono, on by default); then it is reported and the URI is "".
		/// </summary>
		private string ResolveAttributeNamespace(string prefix) {
			string uri;
			bool hasPrefix = prefix != null && prefix.Length != 0;
			if (!hasPrefix) {
				uri = "";
			}
			else {
				NamespaceDeclaration ns = namespaceScopes.FindDeclaration(prefix);
				if (ns == null) {
					string message = "Unknown attribute prefix (can't find namespace).";
					bool ignore = IsNonWindowsMono();
					if (!ignore) {
						throw new TlsException(203, message);
					}
					Report(203, message);
					uri = "";
				}
				else {
					uri = ns.GetUri();
				}
			}
			return uri;
		}
		
		/// <summary>
		/// Removes the prefix for handlers that do not keep qualified names: "p:a" becomes "a",
		/// while a name starting with ':' stays whole.
		/// </summary>
		private string StripPrefix(string name) {
			int separator = name.IndexOf(':');
			string localName;
			if (separator > 0) {
				localName = StringUtil.MR(name, separator + 1);
			}
			else {
				localName = name;
			}
			return localName;
		}
		
		/// <summary>
		/// Drops consumed text from the front of buffer when content is not cached. In text state,
		/// with pending text starting before tokenStart, only the part before textStart is removed,
		/// so the pending text survives; otherwise everything before tokenStart goes. Each span
		/// index then shifts down by the amount removed, and any index inside the removed part
		/// becomes 0. Example: with tokenStart 100 and position 130, 100 characters go, position
		/// becomes 30, and discardedLength grows by 100.
		/// </summary>
		private void CompactBuffer() {
			bool keepText = state != 0 || !(textStart < tokenStart);
			if (!keepText) {
				buffer.Remove(0, textStart);
				this.tokenStart = this.textStart;
				this.discardedLength += textStart;
			}
			else {
				if (tokenStart > 0) {
					// The count is capped at the buffer length, so Remove never runs past the end.
					int count = (tokenStart < buffer.Length ? tokenStart : buffer.Length);
					buffer.Remove(0, count);
					this.discardedLength += count;
				}
			}
			
			if (tokenStart > 0) {
				this.valueStart = (valueStart < tokenStart ? 0 : valueStart - tokenStart);
				this.valueEnd = valueEnd < tokenStart ? 0 : valueEnd - tokenStart;
				this.textStart = (textStart < tokenStart ? 0 : textStart - tokenStart);
				this.textEnd = (textEnd < tokenStart ? 0 : textEnd - tokenStart);
				this.tokenEnd = (tokenEnd < tokenStart ? 0 : tokenEnd - tokenStart);
				this.position = (position < tokenStart ? 0 : position - tokenStart);
				this.elementStart = elementStart < tokenStart ? 0 : elementStart - tokenStart;
				this.entityStart = entityStart < tokenStart ? 0 : entityStart - tokenStart;
				this.entityEnd = (entityEnd < tokenStart ? 0 : entityEnd - tokenStart);
				tokenStart = 0;
			}
			
		}
		
		/// <summary>
		/// Splits a qualified attribute name at its first colon after position 0 and resolves the
		/// prefix through ResolveAttributeNamespace. That call can throw TlsException 203, which
		/// CompleteAttribute catches.
		/// </summary>
		private QualifiedName ParseAttributeName(string fullName) {
			string localName = fullName;
			string uri = (String.Empty);
			string prefix = (String.Empty);
			int separator = fullName.IndexOf(':');
			if (separator > 0) {
				prefix = StringUtil.iL(fullName, 0, separator);
				if (prefix.Equals("xml")) {
					uri = "http://www.w3.org/XML/1998/namespace";
				}
				localName = (StringUtil.MR(fullName, separator + 1));
			}
			uri = (ResolveAttributeNamespace(prefix));
			QualifiedName name = new QualifiedName(prefix, localName, uri, fullName);
			return name;
		}
		
		/// <summary>
		/// Scans up to end, then calls GetOaepParams when CheckPendingException is on.
		/// </summary>
		private void Feed(int end) {
			Scan(end);
			if (checkPendingException) {
				GetOaepParams();
			}
		}
		
		/// <summary>
		/// Runs the state machine over buffer from position to end. Each state loops over
		/// characters until its construct is complete or the input runs out. When input runs out,
		/// it returns with state and all span fields intact, and the next append continues in the
		/// same state with the next character. When a construct ends on a character that belongs to
		/// what follows, position steps back one so the outer loop reads that character again in
		/// the new state.
		/// </summary>
		private void Scan(int end) {
			while (position != end) {
				char c = buffer[position];
				position++;
				switch (state) {
				case 8:
				case 0: {
						// State 8 follows markup. Leading whitespace is skipped and, when a '<'
						// follows or whitespace is not preserved, sent as a whitespace event
						// rather than as text.
						if (state == 8) {
							while ((charClasses[c] & 1) != 0) {
								if (position == end) {
									return;
								}
								c = buffer[position];
								position++;
							}
							if (c == '<' || !preserveWhitespace) {
								this.tokenEnd = (position - 1);
								textEnd = (position - 1);
								this.valueStart = (position - 1);
								FlushText(1);
							}
							state = 0;
						}
						while (true) {
							// '&' closes the text before it and starts an entity whose name begins
							// at the next character.
							if (c == '&' && !skipEntities) {
								this.textEnd = (position - 1);
								this.entityStart = position;
								state = 14;
								break;
							}
							// '<' ends the text, with trailing whitespace split off by mode 2, and
							// may start a tag. Outside namespace-aware mode, a new attribute list
							// is started for the coming tag.
							if (c == '<') {
								this.tokenEnd = (position - 1);
								textEnd = (position - 1);
								this.valueStart = position;
								FlushText(2);
								state = 2;
								if (!namespaceAware) {
									attributes = new AttributeList();
								}
								break;
							}
							// With newline normalization, each '\n' ends a text event; see
							// FlushText mode 3.
							if (c == '\n' && this.normalizeNewlines) {
								this.tokenEnd = position;
								textEnd = position;
								FlushText(3);
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// Entity in text: name characters and '#' are consumed, and the first other
				// character ends it. Example "a&lt;b": "a" is flushed, "<" (when decoding) is
				// emitted as its own text, and text continues with "b". A terminator other than
				// ';' goes back to state 0 by stepping position and textStart back one.
				case 14: {
						while ((charClasses[c] & 4) != 0 || c == '#') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						entityEnd = (position - 1);
						FlushText(0);
						string entity = ResolveEntity(c);
						this.textEnd = position;
						EmitEntityText(entity);
						state = 0;
						if (c != ';') {
							textStart--;
							position--;
						}
						break;
					}
					
				// Entity in an unquoted value. Once the name ends, any text in the value span and
				// the replacement go to valueBuilder, and reading returns to state 7. After ';'
				// the value span restarts just past it; any other terminator is rescanned as value
				// text.
				case 15: {
						while ((charClasses[c] & 4) != 0 || c == '#') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						entityEnd = (position - 1);
						string entity = ResolveEntity(c);
						if (valueEnd > valueStart) {
							valueBuilder.RY(GetSlice(valueStart, valueEnd));
						}
						valueBuilder.RY(entity);
						state = 7;
						if (c != ';') {
							position--;
						}
						else {
							valueStart = position;
						}
						break;
					}
					
				// Entity in a single-quoted value: the text before the '&' and the replacement go
				// to valueBuilder, and reading resumes in state 11. After ';' the span restarts
				// past it, so GetValueText later adds only the text after the last entity.
				case 16: {
						while ((charClasses[c] & 4) != 0 || c == '#') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						entityEnd = (position - 1);
						string entity = ResolveEntity(c);
						valueBuilder.RY(GetSlice(valueStart, valueEnd));
						valueBuilder.RY(entity);
						// With a terminator other than ';', the span starts at that terminator,
						// which is rescanned and so kept in the value.
						valueStart = valueEnd = entityEnd;
						state = 11;
						if (c != ';') {
							position--;
						}
						else {
							valueStart = position;
						}
						break;
					}
					
				// Same handling for a double-quoted value, resuming in state 12.
				case 17: {
						while ((charClasses[c] & 4) != 0 || c == '#') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						entityEnd = (position - 1);
						string entity = ResolveEntity(c);
						valueBuilder.RY(GetSlice(valueStart, valueEnd));
						valueBuilder.RY(entity);
						valueStart = valueEnd = entityEnd;
						state = 12;
						if (c != ';') {
							position--;
						}
						else {
							valueStart = position;
						}
						break;
					}
					
				// Processing-instruction body, running until a '>' that has '?' just before it in
				// buffer.
				case 21: {
						while (!(c == '>' && buffer[position - 2] == '?')) {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						this.valueEnd = position - 2;
						EmitProcessingInstruction();
						state = 8;
						break;
					}
					
				// After "<!-", a second '-' opens a comment body; anything else is handled as a
				// declaration by state 23.
				case 19: {
						if (c == '-') {
							this.valueStart = position;
							state = 20;
						}
						else {
							state = 23;
						}
						break;
					}
					
				// Comment body. A single '-' followed by another character returns here from state
				// 30; two in a row end the comment. valueEnd is set to leave out the "--", and the
				// comment is emitted before state 31 checks its '>'.
				case 20: {
						while (c != '-') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						state = 30;
						break;
					}
					
				case 30: {
						if (c == '-') {
							this.tokenEnd = position + 1;
							this.valueEnd = position - 2;
							EmitComment();
							state = 31;
						}
						else {
							state = 20;
						}
						break;
					}
					
				// After "--", only '>' is allowed, otherwise TlsException 204 is thrown. With
				// HTMLComments, whitespace is skipped and a '-' leads back to state 19, so "-- --"
				// can continue with another comment body.
				case 31: {
						if (this.htmlComments) {
							if (c == '-') {
								state = 19;
								break;
							}
							if (char.IsWhiteSpace(c)) {
								break;
							}
						}
						if (c != '>') {
							throw new TlsException(204, "Invalid XML: extra characters in comment declaration.");
						}
						// textStart moves past '>' so the comment markup is not taken as text.
						textStart = position;
						state = 8;
						break;
					}
					
				// After "<![", a '[' ends the section name (the value span) and starts its body; a
				// "]>" before any '[' ends a section with no body.
				case 25: {
						while (true) {
							if (c == '[') {
								state = 24;
								textStart = position;
								valueEnd = position - 1;
								break;
							}
							if (c == '>' && buffer[position - 2] == ']') {
								this.tokenEnd = position;
								valueEnd = position - 2;
								EmitEvdeFen();
								state = 0;
								break;
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// Section body: runs to "]]>", which is kept out of the text span.
				case 24: {
						while (!(c == '>' && buffer[position - 2] == ']' && buffer[position - 3] == ']')) {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.tokenEnd = position;
						this.textEnd = position - 3;
						EmitEvdeFen();
						state = 0;
						break;
					}
					
				// After "<!": '[' starts a section, '-' a possible comment, and a lone '>' closes
				// an empty "<!>"; anything else is a doctype-like declaration.
				case 22: {
						switch (c) {
						case '[':
							this.valueStart = position;
							state = 25;
							break;
						case '-':
							state = 19;
							break;
						case '>':
							textStart = position;
							state = 8;
							break;
						default:
							state = 23;
							break;
						}
						break;
					}
					
				// Declaration such as a doctype, ending at '>'. A '[' ... ']' part and quoted
				// strings are skipped by states 28, 26 and 27, so a '>' inside them does not end
				// it. The inner loop exits when the state changes, and scanning comes back here
				// after the skipped part.
				case 23: {
						while (state == 23) {
							switch (c) {
							case '>':
								this.tokenEnd = position;
								valueEnd = position - 1;
								EmitDocType();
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
								c = buffer[position];
								position++;
								break;
							}
						}
						break;
					}
					
				case 28: {
						while (c != ']') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						state = 23;
						break;
					}
					
				case 26: {
						while (c != '\'') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						state = 23;
						break;
					}
					
				case 27: {
						while (c != '"') {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						state = 23;
						break;
					}
					
				// A single-quoted value runs to the next '\''. The first '&' marks the value as
				// holding entities, so GetValueText reads it through valueBuilder.
				case 11: {
						while (true) {
							if (c == '&' && !skipEntities) {
								if (!valueHasEntities) {
									this.valueHasEntities = true;
									valueBuilder.V(0);
								}
								this.valueEnd = position - 1;
								entityStart = position;
								state = 16;
								break;
							}
							if (c == '\'') {
								this.valueEnd = position - 1;
								CompleteAttribute();
								state = 3;
								break;
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// Same for a double-quoted value, ending at the next '"'.
				case 12: {
						while (true) {
							if (c == '&' && !skipEntities) {
								if (!valueHasEntities) {
									this.valueHasEntities = true;
									valueBuilder.V(0);
								}
								this.valueEnd = position - 1;
								entityStart = position;
								state = 17;
								break;
							}
							if (c == '"') {
								this.valueEnd = position - 1;
								CompleteAttribute();
								state = 3;
								break;
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// State 2 sees the character after '<'. Only a name-start character, '/', '?' or
				// '!' makes a tag. Otherwise the '<' is text, as in "a < b": textStart goes back
				// to the '<' and the character is rescanned in state 0. elementStart records the
				// '<' for raw text and end offsets.
				case 2:
				case 1: {
						if (state == 2) {
							this.elementStart = position - 2;
							bool startsTag = (charClasses[c] & 2) != 0 || c == '/' || c == '?' || c == '!';
							if (!startsTag) {
								textStart = position - 2;
								state = 0;
								position--;
								break;
							}
							state = 1;
						}
						// Name characters are consumed, and the first other character decides the
						// construct: '!' is a declaration, '?' a processing instruction, '/'
						// directly after '<' an end tag, and anything else ends a start tag's
						// name.
						while ((charClasses[c] & 4) != 0) {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						tokenEnd = position;
						if (c == '!') {
							this.valueStart = position;
							FlushText(0);
							state = 22;
						}
						else if (c == '?') {
							this.valueStart = position;
							FlushText(0);
							state = 21;
						}
						else if (c == '/' && buffer[position - 2] == '<') {
							state = 13;
							this.valueStart = position;
						}
						else if (inScript) {
							textStart--;
							state = 0;
							position--;
						}
						else {
							valueEnd = position - 1;
							ReadElementName();
							// '>' right after the name ends the tag. Any other character leads to
							// state 3, which reads attributes and skips the '/' of a tag such as
							// "<br/>".
							if (c == '>') {
								textStart = position;
								if (buffer[position - 2] == '/') {
									EmitEmptyElement();
								}
								else {
									StartElement(false);
								}
								state = 8;
							}
							else {
								state = 3;
							}
						}
						break;
					}
					
				// Attribute name, ended by whitespace, '=', '/' or '>'. '=' moves on to the value,
				// while whitespace and '/' go to state 5 to look for '='. A '>' completes a
				// value-less attribute and the tag.
				case 4: {
						while (true) {
							bool isSpace = !((charClasses[c] & 1) == 0);
							bool isClose = c == '>';
							bool isEquals = c == '=';
							bool isSlash = c == '/';
							if (isSpace || isClose || isEquals || isSlash) {
								this.valueEnd = position - 1;
								ReadAttributeName();
								if (isSpace) {
									state = 5;
									this.valueStart = position;
								}
								else if (isEquals) {
									state = 6;
								}
								else {
									this.valueEnd = position - 1;
									if (isClose) {
										CompleteAttribute();
										textStart = position;
										if (buffer[position - 2] == '/') {
											EmitEmptyElement();
										}
										else {
											StartElement(false);
										}
										state = 8;
									}
									else {
										state = 5;
									}
								}
								break;
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// After an attribute name and whitespace, '=' still allows a value. '>' or another
				// character completes the attribute with an empty value span; in "<input disabled
				// id=x>", disabled gets "" and 'i' starts the next name.
				case 5: {
						while ((charClasses[c] & 1) != 0) {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						this.valueStart = position - 1;
						switch (c) {
						case '>':
							this.tokenEnd = position;
							this.valueEnd = position - 1;
							CompleteAttribute();
							if (buffer[position - 2] == '/') {
								EmitEmptyElement();
							}
							else {
								StartElement(false);
							}
							state = 8;
							break;
						case '=':
							state = 6;
							break;
						default:
							this.valueEnd = position - 1;
							CompleteAttribute();
							this.valueStart = position - 1;
							state = 4;
							break;
						}
						break;
					}
					
				// After '=', whitespace is skipped. Then a quote starts a quoted value, '&' an
				// unquoted value opening with an entity, and anything else a plain unquoted value.
				// A '>' with no value ends the tag, but tree mode rejects it as invalid markup.
				case 6: {
						while ((charClasses[c] & 1) != 0) {
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						switch (c) {
						case '>':
							if (treeMode) {
								throw new TlsException(204, "Invalid XML markup.");
							}
							this.tokenEnd = position;
							this.valueEnd = position - 1;
							CompleteAttribute();
							if (buffer[position - 2] == '/') {
								EmitEmptyElement();
							}
							else {
								StartElement(false);
							}
							state = 8;
							break;
						case '\'':
							state = 11;
							this.valueStart = position;
							break;
						case '"':
							state = 12;
							this.valueStart = position;
							break;
						case '&':
							state = 15;
							this.entityStart = position;
							this.valueHasEntities = true;
							valueBuilder.V(0);
							break;
						default:
							this.valueStart = position - 1;
							state = 7;
							break;
						}
						break;
					}
					
				// Unquoted value, running to whitespace or '>'. For "<a x=1/>", the '/' before '>'
				// is left out of the value and makes the element empty.
				case 7: {
						while (true) {
							bool isClose = c == '>';
							if (c == '&') {
								state = 15;
								this.entityStart = position;
								break;
							}
							if (!((charClasses[c] & 1) == 0) || isClose) {
								this.valueEnd = (position - 1);
								bool selfClosing = buffer[position - 2] == '/';
								if (isClose && selfClosing) {
									this.valueEnd = position - 2;
								}
								this.tokenEnd = position;
								CompleteAttribute();
								if (isClose) {
									textStart = position;
									if (selfClosing) {
										EmitEmptyElement();
									}
									else {
										StartElement(false);
									}
									state = 8;
								}
								else {
									state = 3;
								}
								break;
							}
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						break;
					}
					
				// Inside a tag between attributes: whitespace and '/' are skipped, with textStart
				// following so the tag is not taken as text. '>' ends the tag, and any other
				// character starts an attribute name.
				case 3: {
						while ((charClasses[c] & 1) != 0 || c == '/') {
							this.textStart = position;
							if (position == end) {
								return;
							}
							c = buffer[position];
							position++;
						}
						if (c == '>') {
							this.tokenEnd = position;
							textStart = position;
							if (buffer[position - 2] == '/') {
								EmitEmptyElement();
							}
							else {
								StartElement(false);
							}
							state = 8;
						}
						else {
							this.valueStart = position - 1;
							state = 4;
						}
						break;
					}
					
				// End tag name after "</". If the first character cannot start a name, "</" is
				// rescanned as text. Once the name ends, whitespace keeps state 29 waiting, as in
				// "</a >". The first other character closes the element, and unless it is '>',
				// state 18 skips to the next '>'.
				case 13:
				case 29: {
						if (state == 13) {
							if (buffer[position - 2] == '/' && (charClasses[c] & 2) == 0) {
								textStart--;
								state = 0;
								position--;
								break;
							}
							while ((charClasses[c] & 4) != 0) {
								if (position == end) {
									return;
								}
								c = buffer[position];
								position++;
							}
							state = 29;
							this.valueEnd = position - 1;
						}
						if ((charClasses[c] & 1) == 0) {
							this.tokenEnd = position;
							EndElement(false);
							state = c != '>' ? 18 : 8;
						}
						break;
					}
					
				// Stray characters after an end tag name: tree mode rejects them with TlsException
				// 204; otherwise they are skipped through the closing '>'.
				case 18: {
						if (treeMode) {
							throw new TlsException(204, "Invalid XML markup.");
						}
						if (c == '>') {
							state = 0;
						}
						break;
					}
					
				default: {
						break;
					}
				
				}
			}
		}
		
		/// <summary>
		/// Replaces the shared static table with a new array of the same length, filled through
		/// ArrayHelper.y, so the bit changes that follow stay local to this instance.
		/// </summary>
		private void EnsureOwnCharClasses() {
			bool shared = charClasses == CharClasses;
			if (shared) {
				charClasses = new byte[CharClasses.Length];
				ArrayHelper.y(CharClasses, 0, charClasses, 0, CharClasses.Length);
			}
		}

		/// <summary>
		/// Each event method below passes its arguments to the matching handler method when a
		/// handler exists; without one, events are dropped.
		/// </summary>
		public void OnText(string text) {
			if (handler != null) {
				handler.Rename(text);
			}
		}
		
		public void OnNamespaceDeclaration(string prefix, string uri) {
			if (handler != null) {
				handler.OnSchema(prefix, uri);
			}
		}
		
		public void OnNamespaceEnd(string uri) {
			if (handler != null) {
				handler.OnWarning(uri);
			}
		}
		
		public void OnWhitespace(string text) {
			if (handler != null) {
				handler.OnCancelled(text);
			}
		}
		
		/// <summary>
		/// The resolved text goes to the handler in a one-element array. value is then rebuilt from
		/// that element, so a handler can substitute different text for the entity.
		/// </summary>
		public void OnEntity(string name, TextBuilder2 value) {
			string[] values;
			if (handler != null) {
				string[] holder = new string[1];
				holder[0] = value.s();
				values = holder;
				handler.OnArrayEvent(name, values);
				value.V(0);
				value.RY(values[0]);
			}
		}
		
		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (handler != null) {
				handler.OnRecord(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}
		
		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (handler != null) {
				handler.OnNotice(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}
		
		/// <summary>
		/// Empty, so pairs routed here in namespace-aware mode raise no handler event.
		/// </summary>
		public void OnXmlDeclaration(string name, string value) {
		}
		
		public void OnProcessingInstruction(string text) {
			if (handler != null) {
				handler.OnRolledBack(text);
			}
		}
		
		public void OnComment(string text) {
			if (handler != null) {
				handler.OnClosing(text);
			}
		}
		
		public void OnEvdeFen(string name, string content) {
			if (handler != null) {
				handler.OnStatus(name, content);
			}
		}
		
		public void OnDocType(string text) {
			if (handler != null) {
				handler.OnCommitted(text);
			}
		}
		
		/// <summary>
		/// Unknown prefixes that the ignore options let through arrive here with their code and
		/// message.
		/// </summary>
		public override void Report(int code, string message) {
			if (handler != null) {
				handler.Report(code, message);
			}
		}
	}
}
