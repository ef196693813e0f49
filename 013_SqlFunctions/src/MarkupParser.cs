using System;
using System.Collections;

namespace SqlFunctions
{
  /// <summary>
  ///  Event driven markup parser that processes its input one character at a time.
  /// </summary>
  internal sealed class MarkupParser: ParserBase
  {	
    #region Private Fields
    // Empty namespace binding used as the default prefix namespace
    private NamespaceBinding m_prefix = new NamespaceBinding("", "");
    
    // Markup parser state
    private int m_state = 0;
    
    // Variables for parsing elements
    private char m_prevChar = '\0';
    private char m_prev2Char = '\0';
    
    // String buffers to store tag attributes and markup values
    //  We reuse stringbufs to avoid allocating / deallocating zillions of them
    private TextBuilder m_text = null;
    private TextBuilder m_escape = null;
    private TextBuilder m_builder = null;
    private TextBuilder m_decoder = null;
    private TextBuilder m_debug = null;
    
    // Raw input capture buffer
    protected internal TextBuilder textCapture = null;
    
    // Variables for current parsed tag fields
    private string m_tag = null;
    private string m_Name = null;
    
    private bool m_ProcessNamespaces = false;
    private bool m_CreateDom = false;
    private bool m_ParseHtmlComments = false;
    
    // The open element names
    protected internal ObjectList openElements = null;
    //  The ArrayList for holding the nested namespaces
    protected internal ObjectList namespaceScopes = null;

    // The declared namespaces
    protected internal ObjectList attributeList = null;

    // The table of resolved qualified names
    protected internal PropertyMap namespaceTable = new PropertyMap();

    // Whether namespace declarations are stored
    private bool m_storeNamespaceDecls = true;

    // The value of the named content
    private string m_content = "";

    // Re-resolvig of the xpath on SetProperty.
    private bool m_ResolveXPathOnSet = true;

    // The current element tags
    protected internal ObjectList currentNodes = null;
    // The DOM node to be built
    protected internal ScriptNode documentNode = null;
    // The current XPath base node
    protected internal ScriptNode currentNode = null;
    // The namespace of the default attribute prefix
    private NamespaceBinding m_defaultPrefixNamespace = null;
    
    private string m_wordargs = "";
    private string m_whitespaces = "";

    // default values of the bool flags
    private int m_flags = 3;
    private bool m_trimNewlines = true;
    private bool m_inScriptElement = false;
    private bool m_preserveWhiteSpace = false;
    private bool m_SetErrorOnEmptyAttr = false;

    // Number of processed characters
    internal int charCount = 0;

    // Position of the last '<'
    private int m_CheckPoint = 0;

    private IFileWriter m_ListenerReference = null;
    
    // Whether pending exceptions are checked after each character
    private bool m_DeferredException = true;
    internal int lineNumber = 1;
    internal int lineOffset = 0;

    internal int m_CacheNames = 0;
    internal string stringDataMarker = "string-data";
    internal string m_engineAssignedId = "";

    // Prefixes of the element names that are parsed as markup
    private TypedList<string> m_stopPrefixes = new TypedList<string>();

    #endregion
    
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MarkupParser"/> class.
    /// </summary>
    /// <param name="list">The listener object (may be null).</param>
    /// <param name="instName">The parser instance name.</param>
    public MarkupParser(
      object list,
      object instName
	) : base (instName)
    {
      bool tmp0 = !(list is IFileWriter);
      if (!tmp0)
	  {
	    m_ListenerReference = (IFileWriter)list;
	  }
      
      Initialize();
    }
    #endregion

    #region SetProperty/GetProperty related
    /// <summary>
    /// Gets or sets a parser feature by name.
    /// </summary>
    /// <param name="ns">The feature entry.</param>
    /// <returns>the feature value when read, otherwise an empty string.</returns>
    protected internal override string GetFeatureValue(ConnectionConfig ns)
    {
      if(ns.Q("IgnoreBadAttributePrefixes"))
      {
	// Each feature is read when ns.e() is false and written from ns.h() or ns.D() otherwise.
	// Writes return an empty string.
	if(!ns.e()) 
	{
	  return String.Concat(IsIgnoreBadAttributePrefixes());		
	}
	SetIgnoreBadAttributePrefixes(ns.h());
      }
      else if(ns.Q("IgnoreBadElementPrefixes"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(IsIgnoreBadElementPrefixes());
	}
	SetIgnoreBadElementPrefixes(ns.h());
      }			
      else if(ns.Q("CacheContent"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(HasCapture());
	}
	SetCaptureWithLargeBuffer(ns.h());
      }			
      else if(ns.Q("HTMLComments"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(m_ParseHtmlComments);
	}
	m_ParseHtmlComments = ns.h();
      }
      else if(ns.Q("ResolveXPathOnSet"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(m_ResolveXPathOnSet);
	}
	m_ResolveXPathOnSet = ns.h();
      }
      else if(ns.Q("CustomNamespace"))
      {
	if(!ns.e()) 
	{
	  return "";
	}
	RegisterNamespace(ns.D());
      }
      else if(ns.Q("PreserveWhitespace"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(m_preserveWhiteSpace);
	}
	m_preserveWhiteSpace = ns.h();
      }
      else if(ns.Q("ErrorOnEmptyAttr"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(m_SetErrorOnEmptyAttr);
	}
	m_SetErrorOnEmptyAttr = ns.h();
      }
      else if(ns.Q("HasXPath") && !ns.e())
      {
	return String.Concat(this.HasXPathMatch(ns.D()));
      }
      else if(ns.Q("CheckPendingException"))
      {
	if(!ns.e()) 
	{
	  return String.Concat(m_DeferredException);
	}
	m_DeferredException = ns.h();
      }
      else
      {
	return base.GetFeatureValue(ns);
      }

      return "";
    }

    /// <summary>
    /// Enables or disables capturing of the raw input.
    /// </summary>
    /// <param name="storeDecl">if set to <c>true</c> the input is captured.</param>
    public void SetCaptureEnabled(bool storeDecl)
    { 
      // Enabling keeps an existing capture buffer and its contents. Only disabling drops it.
      bool tmp0 = !storeDecl || textCapture != null;
      if(!tmp0)
	{
	  textCapture = new TextBuilder();
	}
      else if(!storeDecl)
	{
	  textCapture = null;
	}
    }

    /// <summary>
    /// Registers a custom namespace given as prefix:uri.
    /// </summary>
    /// <param name="_namespace">The namespace.</param>
    public void RegisterNamespace(string _namespace)
    {
      // split by ':' to get prefix
      int pos;
      // Split at the first ':', so in "p:urn:x" the prefix is "p" and the URI is "urn:x". Input
      // without ':' is ignored.
      pos = _namespace.IndexOf(":");
      if (pos > -1)
	{
	  string prefix = StringSlicer.g(_namespace, 0, pos);
	  string baseURI = StringSlicer.c(_namespace, pos + 1);
	  
	  NamespaceBinding ns = new NamespaceBinding(baseURI, prefix);
	  if (m_storeNamespaceDecls)
	    {
	      // store declaration...
	      attributeList.Add(ns);
	    }
	  // Once names have been resolved, the namespace only fills in cached names with this prefix
	  // and an empty URI, and no scope is changed. Before that, it goes into the outermost scope
	  // present.
	  if (ThreadUtil.L(namespaceTable) > 0) 
	    {
	      IEnumerator keys = ThreadUtil.K(namespaceTable);
	      while (keys.MoveNext())
		{
		  string key = (string)keys.Current;
		  QualifiedName obj = (QualifiedName)ThreadUtil.r(namespaceTable, key);
		  if (obj.i.Equals(prefix) && obj.h.Equals(""))
		    {
		      // found a matching base URI
		      obj.h = baseURI;
		    }
		}
	    }
	  else
	    {
	      // namespaceScopes is Nested list
	      if (namespaceScopes.GetCount() == 0)
		{
		  // create the first namespace entry
		  namespaceScopes.Add(null);
		}
	      int index = namespaceScopes.GetCount() - 1;
	      // get the last name space in the list
	      ObjectList nsList = (ObjectList)namespaceScopes.GetItem(index);
	      if (nsList == null)
		{
		  nsList = new ObjectList();
		  namespaceScopes.SetItem(nsList, index);
		}
	      nsList.Add(ns);
	    }
	}
    }

    /// <summary>
    /// Ignores the bad attribute prefixes.
    /// </summary>
    /// <param name="flag">if set to <c>true</c>.</param>
    public void SetIgnoreBadAttributePrefixes(bool flag)
    {
      // Bit 1 is IgnoreBadAttributePrefixes and bit 2 is IgnoreBadElementPrefixes. The initial
      // m_flags of 3 sets both.
      m_flags = flag ? m_flags |  1 : m_flags & ~1;
    }

    /// <summary>
    /// gets the flag value.
    /// </summary>
    /// <returns>the flag value</returns>
    public bool IsIgnoreBadAttributePrefixes()
    {
      return !((m_flags & 1) == 0);						
    }

    /// <summary>
    /// Ignores the bad element prefixes.
    /// </summary>
    /// <param name="flag">if set to <c>true</c>.</param>
    public void SetIgnoreBadElementPrefixes(bool flag)
    {
      m_flags = flag ? m_flags |  2 : m_flags & ~2;
    }

    /// <summary>
    /// gets the flag.
    /// </summary>
    /// <returns></returns>
    public bool IsIgnoreBadElementPrefixes()
    {
      return !((m_flags & 2) == 0);						
    }

    /// <summary>
    /// Determines whether the secondary raw buffer is active.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if the buffer is active; otherwise, <c>false</c>.
    /// </returns>
    public bool IsRawCaptureActive()
    {
      return(m_debug != null);
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Initialize()
    {
      // Create the storage
      m_text = new TextBuilder();
      m_builder = new TextBuilder(16);
      m_decoder = new TextBuilder(16);
      m_escape = new TextBuilder(16);
      openElements = new ObjectList();
      namespaceScopes = new ObjectList();
      currentNodes = new ObjectList();
      attributeList = new ObjectList();
      
      Reset();
    }


    /// <summary>
    /// Resets this instance.
    /// </summary>
    private void Reset()
    {
      // Reset the parser state info
      m_state = 0;
      // Starting with spaces keeps the '/' and '?' checks on m_prevChar from matching before any
      // input.
      m_prevChar = ' ';
      m_prev2Char = ' ';
      
      // Reset state info
      m_inScriptElement = false;
      m_text.U(0);
      m_builder.U(0);
      m_decoder.U(0);
      m_escape.U(0);
      
      // Clear some variables
      m_tag = "";
      m_Name = "";
      charCount = 0;
      m_CheckPoint = 0;
      
      // Clear arrays
      openElements.Clear();
      namespaceScopes.Clear();
      
      // Remove tree
      documentNode = null;
      currentNode = null;
      
      currentNodes.Clear();
      attributeList.Clear();
      
      // Current namespace
      m_defaultPrefixNamespace = m_prefix;
      
      // Clear the stream buffers
      if (textCapture != null)
	{
	  textCapture.U(0);
	}
      if (m_debug != null)
	{
	  m_debug.U(0);
	}
      
      // The encoding goes back to utf-8 on every reset. Only an encoding attribute in a
      // declaration changes it.
      m("utf-8");
    }

    /// <summary>
    /// Gets the element tag names count.
    /// </summary>
    /// <returns></returns>
    internal int GetNodeCount()
    {
      return currentNodes.GetCount();
    }

    /// <summary>
    /// gets element tag name.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns></returns>
    internal string GetNodeLocalName(int index)
    {
      TagAttribute tag = (TagAttribute)currentNodes.GetAt(index);
      return tag.J();
    }

    /// <summary>
    /// Gets the value of the specified element tag name
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>the value of the given element tag name.</returns>
    internal string GetNodeValue(int index)
    {
      TagAttribute tag = (TagAttribute)currentNodes.GetAt(index);
      return tag.y();
    }
    
    /// <summary>
    /// inputs the XML.
    /// </summary>
    /// <param name="str">The XML string.</param>
    public void FeedText(string str)
    {
      FeedChars(str);
    }

    /// <summary>
    /// Ends the current document.
    /// </summary>
    public void CloseDocument()
    {
      this.EndDocument();
    }

    /// <summary>
    /// Enables or disables capturing of the raw input with a large buffer.
    /// </summary>
    /// <param name="flag">if set to <c>true</c> the input is captured.</param>
    public void SetCaptureWithLargeBuffer(bool flag)
    {
      // Unlike SetCaptureEnabled, enabling here always starts a new, empty buffer.
      textCapture = flag ? new TextBuilder(65536) : null;
    }
    
    /// <summary>
    /// Determines whether the raw input is being captured.
    /// </summary>
    /// <returns></returns>
    public bool HasCapture()
    {              
      return !(textCapture == null);
    }

    /// <summary>
    /// Gets the tag / attribute pairs of the current node.
    /// </summary>
    /// <returns></returns>
    public ObjectList GetCurrentNodes()
    {
      ObjectList tags = currentNode != null ? currentNode.bzh : currentNodes;
      return tags;
    }

    /// <summary>
    /// Adds an attribute of the element being parsed.
    /// </summary>
    /// <param name="elementTag">The local name.</param>
    /// <param name="_default">The namespace URI.</param>
    /// <param name="localName">The prefix.</param>
    /// <param name="_namespace">The value.</param>
    internal void AddNode(string elementTag, string _default, string localName, string _namespace)
    {
      currentNodes.Add(new TagAttribute(elementTag, _default, localName, _namespace));
    }

    /// <summary>
    /// Gets the namespaces count.
    /// </summary>
    /// <returns></returns>
    public int GetAttributeCount()
    {
      return attributeList.GetCount();
    }

    /// <summary>
    /// Enables building of the node tree.
    /// </summary>
    /// <param name="store">if set to <c>true</c> the tree is built and namespaces are processed.</param>
    public void SetBuildTree(bool store)
    {
      // Tree building turns namespace processing on, and turning it off leaves namespace
      // processing on. Tree building and namespace processing are set separately.
      m_CreateDom = store;
      if (store)
	{
	  m_ProcessNamespaces = true;
	}
      
    }

    /// <summary>
    /// Gets the number of processed characters.
    /// </summary>
    /// <returns></returns>
    public int GetCharCount()
    {
      return charCount;
    }

    /// <summary>
    /// Inputs the parsable string.
    /// </summary>
    /// <param name="_base">The content.</param>
    public void FeedChars(string _base)
    {
      // The local charCount hides the field. It is only the input length and does not change the
      // processed-character count.
      int charCount = _base.Length;
      int i = 0;
      while (i < charCount)
	{
	  // keep encountering chars... and trigger FSM
	  ConsumeChar(_base[i]);
	  i++;
	}
    }

    /// <summary>
    /// Flushes the characters and resets the parser.
    /// </summary>
    public void EndDocument()
    {
      // Text not followed by markup is emitted as text before the reset would discard it.
      FlushText(0);

      // Init the parser
      Reset();
      
      m_content = "";
      D(null);
    }
    
    /// <summary>
    /// Gets the substring from the capture buffer given the start and end indexes 
    /// </summary>
    /// <param name="startPos">The start pos.</param>
    /// <param name="endPos">The end pos.</param>
    /// <returns></returns>
    public string GetCapturedText(int startPos, int endPos)
    {
      string w = Utf8Encoder.A(textCapture, startPos, endPos);
      return w;
    }
    
    /// <summary>
    /// Gets the name of the current node.
    /// </summary>
    /// <returns></returns>
    public string GetCurrentNodeName()
    {
      string r;
      if (currentNode == null)
	{
	  r = "";
	}
      else
	{
	  r = currentNode.g();
	}
      return r;
    }
    
    /// <summary>
    /// Gets the text of the current node.
    /// </summary>
    /// <returns></returns>
    public string GetCurrentNodeValue()
    {
      string r;
      
      if (currentNode == null)
	{
	  r = "";
	}
      else
	{
	  r = currentNode.E.ToString();
	}
      return r;
    }

    /// <summary>
    /// Determines whether [has X path] [the specified path].
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>
    /// 	<c>true</c> if [has X path] [the specified path]; otherwise, <c>false</c>.
    /// </returns>
    public bool HasXPathMatch(string path)
    {
      bool r;
      // An empty path and "." never match, even when a tree exists.
      if (path == null || path.Equals("") || path.Equals("."))
	{
	  r = false;
	} 
      else if (documentNode == null)
	{
	  r=  false;
	}
      else
	{
	  r = !(SelectNode(path) == null);
	}
      return r;
    }

    /// <summary>
    /// Selects the node at the given path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns></returns>
    public ScriptNode SelectNode(string path)
    {
      bool flag = false;

      //Allow partial xpath, relative to our position in the tree
      if (path.StartsWith("/"))
	{
	  flag = true;
	  path = StringSlicer.c(path, 1);
	}
      
      ScriptNode tree = null;
      if (!flag && currentNode != null)
	{
	  tree = currentNode;
	} else 
	  {
	    tree = documentNode;
	  }
      
      Tokenizer sep = new Tokenizer(path, "/");
      if (sep.HasMoreTokens() && tree != null)
	{
	  tree = tree.W(sep, flag);
	}
      
      ScriptNode r = tree;
      return r;
    }
    
    /// <summary>
    /// Changes the current xpath pointer.
    /// </summary>
    /// <param name="path">The path.</param>
    public void ValidateXPath(string path)
    {
      bool tmp0 = path != null && !(path.Equals("")) && !(path.Equals("."));
      if(!tmp0)
	{
	  return;
	}
      
      if(!TrySelectNode(path))
	{
	  throw new ExceptionFormatter(207, "Invalid XPath.");
	}            
    }
    
    /// <summary>
    /// Moves the current xpath pointer if the path exists.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns></returns>
    public bool TrySelectNode(string path)
    {
      bool r = false;
      
      bool tmp0 = path != null && !(path.Equals("")) && !(path.Equals("."));
      if(!tmp0)
	{
	  return false;
	}
      
      tmp0 = !(documentNode == null);
      if(!tmp0)
	{
	  // Moving the pointer needs a tree built with SetBuildTree(true) before parsing.
	  throw new ExceptionFormatter(210, "DOM tree unavailable" +
			" (set BuildDOM to true and reparse).");
	}
      
      ScriptNode set = SelectNode(path);
      tmp0 = set != null;
      if(tmp0)
	{
	  currentNode = set;		
	  // Moving the pointer swaps the attribute and namespace lists for those of the selected node.
	  // GetCurrentNodes and GetAttributeCount then report that node.
	  currentNodes = currentNode.bzh;
	  attributeList = currentNode.bzg;
	  tmp0 = !m_ResolveXPathOnSet;
	  if(!tmp0)
	    {
	      // With ResolveXPathOnSet on, the stored path is the node's own path instead of the path
	      // given, so relative and absolute forms give the same path.
	      path = set.A();
	    }
	  m_content = path;
	}
      
      r = !(set == null);
      
      return r;
    }
    
    /// <summary>
    /// adds a prefix of the element names that are parsed as markup.
    /// </summary>
    /// <param name="tag">The tag.</param>
    public void AddStopPrefix(string tag)
    {
      m_stopPrefixes.Add(tag);
    }
    
    /// <summary>
    /// returns true if the given character is whitespace.
    /// </summary>
    /// <param name="c">The char to be tested.</param>
    /// <returns></returns>
    protected internal bool IsWhitespace(char c)
    {
      bool tmp0 = c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f' 
	|| !(m_whitespaces.IndexOf(c) == -1); 
      return tmp0;
    }

    /// <summary>
    /// Tests the word char.
    /// </summary>
    /// <param name="c">The c.</param>
    /// <returns></returns>
    protected internal bool IsNameChar(char c)
    {
      bool tmp0 = IsNameStartChar(c) || c == '-' || c == '.' || c >= '0' && c <= '9' 
	|| c == 183 || c >= 768 && c <= 879 || c >= 8255 && c <= 8256 
	|| !(m_wordargs.IndexOf(c) == -1);
      return tmp0;
    }

    /// <summary>
    /// returns true if the passed argument can be the first char of an XML word.
    /// </summary>
    /// <param name="c">The char to be tested.</param>
    /// <returns></returns>
    protected internal bool IsNameStartChar(char c)
    {
      bool r = c == ':'
	|| c >= 'A' && c <= 'Z'
	|| c == '_'
	|| c >= 'a' && c <= 'z'
	|| c >= 192 && c <= 214
	|| c >= 216 && c <= 246
	|| c >= 248 && c <= 767
	|| c >= 880 && c <= 893
	|| c >= 895 && c <= 8191
	|| c >= 8204 && c <= 8205
	|| c >= 8304 && c <= 8591
	|| c >= 11264 && c <= 12271
	|| c >= 12289 && c <= 55295
	|| c >= 63744 && c <= 64975
	|| c >= 65008 && c <= 65533;
      return r;
    }

    /// <summary>
    /// Determines whether the element name starts with one of the stop prefixes.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns>
    /// 	<c>true</c> if there are no prefixes or one of them matches; otherwise, <c>false</c>.
    /// </returns>
    private bool MatchesStopPrefix(TextBuilder element)
    {
      // With no stop prefixes every name matches. Once one is added, only names starting with a
      // listed prefix are parsed as markup.
      if (m_stopPrefixes != null && m_stopPrefixes.GetCount() > 0) 
	{
	  string elementName = element.ToString();
	  foreach (string spacesElement in m_stopPrefixes)
	    {
	      if (elementName.StartsWith(spacesElement))
		{
		  return true;
		}
	    }
	  return false;
	}
      return true;
    }
    #endregion
    
    #region Event flush functions
    /// <summary>
    /// Appends a character to the text buffer.
    /// </summary>
    /// <param name="c">The char</param>
    private void AppendChar(char c)
    {
      m_text.uS(c);
    }
    
    /// <summary>
    /// Appends a string to the text buffer.
    /// </summary>
    /// <param name="str">The STR.</param>
    private void AppendText(string str)
    {
      m_text.uS(str);
    }
    
    
    /// <summary>
    /// Flushes the collected text to the listener.
    /// </summary>
    /// <param name="leftflag">How the trailing whitespace is handled.</param>
    private void FlushText(int leftflag)
    {
      // An empty buffer fires nothing. This is why callers can flush freely before every event.
      if (m_text.B() == 0)
	{
	  return;
	}
      
      string text;
      int wordsEnd;
      switch (leftflag)
	{
	// leftflag selects the mode. 0 emits everything as text. 1 emits everything as character data.
	// 2 splits trailing whitespace off as character data. 3 emits the text and keeps the trailing
	// whitespace buffered.
	case 0: // word is to the left of the begin tag
	  text = m_text.ToString();
	  OnText(text);
	  if (m_CreateDom && documentNode != null)
	    {
	      documentNode.E.uS(text);
	    }
	  break;
	case 1: // word is to the right of an end tag
	  OnCharacterData(m_text.ToString());
	  break;
	case 2: // keep all the whitespaces to the right of the end tag
	  //  Scan the string buffer backwards to find the end of the words
	  wordsEnd = m_text.B();
	  // Backward scan for the last non-whitespace character. For "ab  " it stops with wordsEnd =
	  // 2, so "ab" is text and "  " is character data. An all-whitespace buffer gives 0.
	  while (wordsEnd > 0)
	    {
	      if (!IsWhitespace(Utf8Encoder.Fd(m_text, --wordsEnd)))
		{
		  wordsEnd ++;
		  break;
		}
	    }
	  // With PreserveWhitespace on, the trailing whitespace stays part of the text and no
	  // character data is emitted.
	  if (m_preserveWhiteSpace)
	    {
	      wordsEnd = m_text.B();
	    }
	  
	  if (wordsEnd > 0)
	    {
	      text = Utf8Encoder.A(m_text, 0, wordsEnd);
	      OnText(text);
	      if (m_CreateDom && documentNode != null)
		{
		  documentNode.E.uS(text);
		}
	    }
	  
	  if (wordsEnd < m_text.B())
	    {
	      OnCharacterData(Utf8Encoder.Fx(m_text, wordsEnd));
	    }
	  
	  break;
	case 3:
	  /* flush the words and keep the trailing whitespaces
	     in the buffer
	  */
	  wordsEnd = m_text.B() ;
	  while (wordsEnd > 0)
	    {
	      if (!IsWhitespace(Utf8Encoder.Fd(m_text, --wordsEnd)))
		{
		  wordsEnd++;
		  break;
		}
	    }
	  if (wordsEnd > 0)
	    {
	      text = Utf8Encoder.A(m_text, 0, wordsEnd);
	      OnText(text);
	      if (m_CreateDom && documentNode != null)
		{
		  documentNode.E.uS(text);
		}
	    }
	  // The buffer is replaced by the kept whitespace instead of being cleared. A run split by
	  // newlines therefore still reaches case 2 at the next '<' with its trailing whitespace.
	  m_text = new TextBuilder(Utf8Encoder.Fx(m_text, wordsEnd));
	  return;
	}
      
      m_text.U(0);
    }
    
    /// <summary>
    /// Called when an escape sequence has been read
    /// </summary>
    private void DecodeEntity(char chr)
    {
      // Pending text is flushed first, so the entity value reaches the listener in document order.
      FlushText(0);
      
      m_decoder.U(0);
      
      string str = m_escape.ToString();
      // Entities are decoded only when the tree is built. Otherwise the name is rebuilt below as
      // "&name" plus ';' if present.
      if (m_CreateDom)
	{
	  if (str.Equals("lt"))
	    {
	      m_decoder.uS('<');
	    }
	  else if (str.Equals("gt"))
	    {
	      m_decoder.uS('>');
	    }
	  else if (str.Equals("amp"))
	    {
	      m_decoder.uS('&');
	    }
	  else if (str.Equals("apos"))
	    {
	      m_decoder.uS('\'');
	    }
	  else if (str.Equals("quot"))
	    {
	      m_decoder.uS('\"');
	    }
	  else if (str.StartsWith("#"))
	    {
	      try
		{
		  char decoded;
		  // "#x41" is parsed as hexadecimal from offset 2 and "#65" as decimal from offset 1. The
		  // value is cast to a single char.
		  if (str.StartsWith("#x"))
		    {
		      decoded = (char) Utf8Encoder.xK(Utf8Encoder.Fe(str,2));
		    }
		  else 
		    {
		      decoded = (char) int.Parse(Utf8Encoder.Fe(str,1));
		    }
		  m_decoder.uS(decoded);
		} 
	      catch (System.Exception)
		{
		}
	    }
	}
      
      // An unknown or undecoded entity keeps its source form. For "&foo;" this is "&foo;", and for
      // "&foo " it is "&foo" with the space reprocessed by the caller.
      if (m_decoder.B() <= 0)
	{
	  m_decoder.uS('&');
	  m_decoder.uS(str);
	  if (chr == ';')
	    {
	      m_decoder.uS(chr);
	    }
	}
      
      FlushEntityValue(str, m_decoder);
      
      m_escape.U(0);
    }
    
    /// <summary>
    /// Called when the element name has been read
    /// </summary>
    private void TagNameDone()
    {
      FlushText(0);
      m_tag = m_builder.ToString();
      m_builder.U(0);
      
      m_Name = "";
      
      // Every start tag opens a namespace scope, even when namespaces are not processed.
      // FireEndElement pops it, keeping scopes paired with elements.
      PushNamespaceScope();
      
      // Store the tag to check the balance of the elements
      if (m_ProcessNamespaces)
	{
	  // openElements is filled only while namespaces are processed. FireEndElement checks balance
	  // only in that mode as well.
	  openElements.AddItem(m_tag);
	}
    }

    /// <summary>
    /// Attribtes the name done.
    /// </summary>
    private void AttributeNameDone()
    {
      m_Name = m_builder.ToString();
      m_builder.U(0);
    }

    /// <summary>
    /// Called at the end of an attribute value within a tag declaration.
    /// Handles namespace declarations and resets the builder.
    /// </summary>
    private void AttributeValueDone()
    {
      // "xmlns" and "xmlns:p" are declarations, not attributes. The prefix is the part after the
      // first ':' and is empty for a plain "xmlns".
      if (m_ProcessNamespaces && m_Name.StartsWith("xmlns"))
	{
	  string uri = "";
	  //Check if namespace explicitly specified
	  int prefixSepPosition = m_Name.IndexOf(':');
	  if (prefixSepPosition > 0)
	    {
	      uri = StringSlicer.c(m_Name, prefixSepPosition + 1);
	    }

	  string baseURI = m_builder.ToString();
	  NamespaceBinding ns = new NamespaceBinding(baseURI, uri);

	  // Only a declaration whose prefix is literally "xmlns" replaces the default prefix
	  // namespace. FireEndElement recomputes it from the scopes.
	  if (uri.Equals("xmlns"))
	    {
	      m_defaultPrefixNamespace = ns;
	    }
	  
	  // store declaration...
	  if (m_storeNamespaceDecls)
	    {
	      attributeList.Add(ns);
	    }
	  
	  this.AddNamespaceToScope(ns);
	  this.OnNamespaceDeclaration(uri, baseURI);
	}
      else
	{
	  // obtain and store the tag attribute
	  QualifiedName nsInfo = null;
	  try
	    {
	      nsInfo = this.ResolveAttributeName(m_Name);
	    }
	  catch (ExceptionFormatter)
	    {
	      nsInfo = new QualifiedName(m_Name);
	    }

          AddNode(nsInfo.caq, nsInfo.h, nsInfo.i, m_builder.ToString());
	}
      m_Name = "";
      
      m_builder.U(0);
    }
    
    /// <summary>
    /// Called for an empty element: fires the start and the end of the element.
    /// </summary>
    private void FireEmptyElement()
    {
      // FireEndElement reads the tag name from m_builder, so it is copied there before firing.
      // FireStartElement clears m_tag.
      m_builder.U(0);
      m_builder.uS(m_tag);
      
      FireStartElement(SelfClosing);
      FireEndElement(SelfClosing);
    }

    /// <summary>
    /// FireStartElement method.
    /// </summary>
    /// <param name="flag">if set to <c>true</c> the element is empty.</param>
    private void FireStartElement(bool flag)
    {
      QualifiedName info = null;
      if (m_ProcessNamespaces)
	{
	  info = ResolveElementName(m_tag);
	}
      else
	{
	  info = new QualifiedName(m_tag);
	}
      
      // The SCRIPT check uses a length test plus StringSlicer.t, so only a six-character name can
      // start script mode.
      bool tmp0 = m_tag.Length == 6 && StringSlicer.t(m_tag, "SCRIPT");
      if(tmp0)
	{
	  m_inScriptElement = true;
	}
      OnStartElement(info.h, info.caq, m_tag, flag);
      
      if(m_CreateDom)
	{
	  // Each start tag pushes a child node under the current one. Attributes and namespace
	  // declarations collected so far move into the node.
	  documentNode = new ScriptNode(documentNode, info, currentNodes, attributeList, m_CheckPoint
				 , charCount, this, lineNumber);
	}
      
      // A new list is created instead of clearing the old one, because the old list is now owned
      // by the node just built.
      currentNodes = new ObjectList();
      m_tag = "";
    }
    
    /// <summary>
    /// FireEndElement method.
    /// </summary>
    private void FireEndElement(bool flag)
    {
      FlushText(0);

      string tag = m_builder.ToString();
      QualifiedName info = null;
      
      if(m_ProcessNamespaces)
	{
	  info = ResolveElementName(tag);
	}
      else
	{
	  info = new QualifiedName(tag);
	}
      
      bool tmp0 = m_inScriptElement && StringSlicer.t(tag, "SCRIPT");
      if(tmp0)
	{
	  m_inScriptElement = false;
	}
      
      OnEndElement(info.h, info.caq, tag, flag);
      
      tmp0 = m_CreateDom && documentNode != null;
      if(tmp0)
	{
	  documentNode.w = charCount;
	  // An empty element ends where it started. A closed element ends at the checkpoint of its end
	  // tag's '<'.
	  if (flag)
	    {
	      documentNode.S = documentNode.bzl;
	    }
	  else
	    {
	      documentNode.S = m_CheckPoint;
	    }
	  // The finished node is handed to its parent and the parent becomes current. The root has no
	  // parent and stays as documentNode.
	  if (documentNode.f() != null)
	    {
	      documentNode.f().y(documentNode);
	      documentNode = documentNode.f();
	    }
	}
      
      tmp0 = m_ProcessNamespaces;
      if(tmp0)
	{
	  // The end tag must match the innermost open start tag. Otherwise parsing throws before the
	  // scope is popped.
	  tmp0 = !(openElements.IsEmpty()) && tag.Equals(openElements.GetLast());
	  if(!tmp0)
	    {
	    throw new ExceptionFormatter(201, "Unbalanced element tag: " + tag);
	  }
	  openElements.Truncate(openElements.GetCount() - 1);
	  
	  // currentNamespaces should be a list of lists
	  ObjectList nested = (ObjectList)namespaceScopes.GetItem(namespaceScopes.GetCount() - 1);
	  tmp0 = nested != null;
	  if(tmp0)
	    {
	      // Each binding declared on the closing element is reported as going out of scope, before
	      // PopNamespaceScope removes it.
	      for (int i = 0; i < nested.GetCount(); i++)
		{
		  NamespaceBinding ns = (NamespaceBinding)nested.GetItem(i);
		  this.OnTagName(ns.g());
		}
	    }
	}
      
      PopNamespaceScope();
      
      // After the pop, the default binding is looked up again in the remaining scopes. It can be
      // null when no "" prefix is declared.
      m_defaultPrefixNamespace = this.FindNamespace("");
      m_builder.U(0);
    }

    /// <summary>
    /// FireComment method.
    /// </summary>
    private void FireComment()
    {
      FlushText(0);
      OnComment(m_builder.ToString());
      m_builder.U(0);
    }

    /// <summary>
    /// FireXmlDeclaration method.
    /// </summary>
    private void FireXmlDeclaration()
    {
      //Encoding name in from ?xml_encoding...
      FlushText(0);
      String declaration = m_builder.ToString();
      // Attributes are parsed from after the first space. For "xml version='1.0'
      // encoding='utf-8'", version and encoding are both collected, and the encoding value is
      // passed to m.
      int encIndex = declaration.IndexOf(' ');
      
      if (encIndex > -1)
	{
	  String resolve = StringSlicer.c(declaration, encIndex + 1);
	  
	  AttributeMatch enc = AttributeRegex.Q(resolve);
	  if(enc.L())
	    {
	      string attrName, str;
	      
	      do 
		{
		  attrName = enc.A(1);
		  str = enc.A(3);
		  
		  if (StringSlicer.t(attrName, "encoding"))
		    {
		      m(str);
		    }
		  currentNodes.Add(new TagAttribute(attrName, "", "", str));
		} while (enc.J());
	    }
	}
      
      OnXmlDeclaration(declaration);
      // Declaration attributes live in currentNodes only while the listener is called. They are
      // cleared so the next element does not inherit them.
      currentNodes.Clear();
      
      m_builder.U(0);
    }

    /// <summary>
    /// FireDocumentType method.
    /// </summary>
    private void FireDocumentType()
    {
      FlushText(0);
      OnDocumentType(m_builder.ToString());
      m_builder.U(0);
    }

    /// <summary>
    /// FireEVDEFEN method.
    /// </summary>
    private void FireEvdeFen()
    {
      this.OnProcessingInstruction(m_builder.ToString().Trim(), m_text.ToString());
      
      // Only a section named exactly "EVDEFEN" is added to the node text. Other names reach only
      // the listener.
      if (m_CreateDom && m_builder.ToString().Equals("EVDEFEN") && documentNode != null)
	{
	  documentNode.E.uS(m_text);
	}
      
      m_builder.U(0);
      m_text.U(0);
    }
    #endregion
    
    #region Other useful functions
    /// <summary>
    /// Resolves the qualified name of an element.
    /// </summary>
    /// <param name="dat">The element name.</param>
    /// <returns>resolved QualifiedName after parsing the tag.</returns>
    private QualifiedName ResolveElementName(String dat)
    {
      // A cached name is used only if its URI still matches the current scopes. This matters
      // because the same prefix can be bound to other URIs in other scopes.
      QualifiedName result = LookupQualifiedName(dat);

      if (result == null)
	{
	  String nsPrefix = dat;
          // Without ':', sepPos is -1, so the local part is the whole name and the prefix is
          // empty. For "p:item", the prefix is "p" and the local part is "item".
          int sepPos = nsPrefix.IndexOf(':');
	  String localPart = StringSlicer.c(nsPrefix, sepPos + 1);
	  
	  String prefix = "";
	  
	  if (sepPos > 0)
	    {
	      prefix = StringSlicer.g(nsPrefix, 0, sepPos);
	    }
	  
	  string uri = ResolveElementPrefix(prefix);
	  result = this.GetOrAddQualifiedName(dat, prefix, localPart, uri);
	}
      else
	{
	  string uri = ResolveElementPrefix(result.i);
	  
	  if (uri != result.h)
	    {
	      // It should be re-inserted
	      result = this.GetOrAddQualifiedName(dat, result.i, result.caq, uri);
	    }
	}
      
      return result;
    }

    /// <summary>
    /// Returns uri of the namespace given its prefix.
    /// </summary>
    /// <param name="prefix">The prefix.</param>
    /// <returns></returns>
    private string ResolveElementPrefix(string prefix)
    {
      NamespaceBinding ns = this.FindNamespace(prefix);
      
      if (ns == null)
	{
	  ExceptionFormatter ex;
	  ex = new ExceptionFormatter(202, "Unknown element prefix " +
		       "(can't find namespace).");
	  
	  // By default, bit 2 of m_flags is set and an unknown prefix is recorded through B with an
	  // empty URI instead of throwing.
	  if (!IsIgnoreBadElementPrefixes())
	    {
	      throw ex;
	    }
	  else
	    {
	      B(ex);
	      return "";
	    }
	}
      else
	{
	  return ns.g();
	}
    }
    
    /// <summary>
    /// Called to resolve a namespace of an attribute
    /// </summary>
    /// <param name="prefix">The prefix.</param>
    /// <returns></returns>
    private string ResolveAttributePrefix(string prefix)
    {
      NamespaceBinding ns;
      
      // Unprefixed attributes get no namespace. Unlike elements, they never use the default
      // binding.
      if (prefix == null || prefix.Length == 0)
	{
	  return "";
	}
      else
	{
	  
	  ns = this.FindNamespace(prefix);
	  if (ns == null)
	    {
	      ExceptionFormatter ex = new ExceptionFormatter(203, "Unknown attribute prefix " +
			       "(can't find namespace).");
	      if (!IsIgnoreBadAttributePrefixes())
		{
		  throw ex;
		}
	      else
		{
		  this.B(ex);
		  return "";
		}
	    }
	  else
	    {
	      return ns.g();
	    }
	}
    }

    /// <summary>
    /// Looks up a qualified name that was resolved before.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    private QualifiedName LookupQualifiedName(string name)
    {
      QualifiedName r = (QualifiedName)ThreadUtil.r(namespaceTable, name);
      return r;
    }

    /// <summary>
    /// Gets or adds the resolved qualified name.
    /// </summary>
    /// <param name="pfx">The qualified name.</param>
    /// <param name="nsURI">The prefix.</param>
    /// <param name="locName">Name of the local.</param>
    /// <param name="nsPfx">The namespace URI.</param>
    /// <returns></returns>
    internal QualifiedName GetOrAddQualifiedName(string pfx, string nsURI, string locName, string nsPfx)
    {
      string key = pfx;
      if (nsPfx != null && nsPfx.Length > 0)
	{
	  key += ":" + nsPfx;
	}
      
      QualifiedName result = (QualifiedName)ThreadUtil.r(namespaceTable, key);
      if (result == null)
	{
	  result = new QualifiedName(nsURI, locName, nsPfx, pfx);
	  
	  ThreadUtil.I(namespaceTable, key, result);
	  
	  if (nsPfx != null && nsPfx.Length > 0)
	    {
	      ThreadUtil.I(namespaceTable, pfx, result);
	    }
	}
      
      return result;
    }

    /// <summary>
    /// Pops the last nested scope off the stack.
    /// </summary>
    private void PopNamespaceScope()
    {
      if (namespaceScopes.GetCount() > 0)
	{
	  namespaceScopes.Truncate(namespaceScopes.GetCount() - 1);
	}
    }

    /// <summary>
    /// Creates a new nested scope and pushes it onto the stack.
    /// </summary>
    private void PushNamespaceScope()
    {
      namespaceScopes.Add(null);
    }

    /// <summary>
    /// Adds the namespace to the innermost scope.
    /// </summary>
    /// <param name="ns">The namespace.</param>
    private void AddNamespaceToScope(NamespaceBinding ns)
    {
      // Adds to the scope pushed by TagNameDone for the element being parsed. A scope list is only
      // created once the first declaration arrives.
      int position = namespaceScopes.GetCount() - 1;
      ObjectList children = (ObjectList)namespaceScopes.GetItem(position);
      if (children == null)
	{
	  children = new ObjectList();
	  namespaceScopes.SetItem(children, position);
	}

      children.Add(ns);
    }
    
    /// <summary>
    /// Resolves the namespace prefix.
    /// </summary>
    /// <param name="prefix">The prefix.</param>
    /// <returns></returns>
    private NamespaceBinding FindNamespace(string prefix)
    {
      prefix = prefix == null ? "" : prefix;
      
      int index;
      
      // Scopes are searched from innermost to outermost, so an inner declaration hides an outer
      // one with the same prefix. Null entries are scopes without declarations.
      for (index = namespaceScopes.GetCount() - 1; index >=0; index--)
	{
	  ObjectList nested = (ObjectList)namespaceScopes.GetItem(index);
	  
	  if (nested != null)
	    {
	      for (int i = 0; i < nested.GetCount(); i++)
		{
		  NamespaceBinding ns = (NamespaceBinding)nested.GetItem(i);
		  
		  if (prefix.Equals(ns.h()))
		    {
		      return ns;
		    }
		}
	    }
	}
      
      return null;
    }

    /// <summary>
    /// Resolves the qualified name of an attribute.
    /// </summary>
    /// <param name="name">The attribute name.</param>
    /// <returns></returns>    
    private QualifiedName ResolveAttributeName(string name)
    {
      QualifiedName r = LookupQualifiedName(name);
      
      if (r == null)
	{
	  String localPart = name;
	  String uri = "";
	  String prefix = "";
	  
          int sepPos = name.IndexOf(':');
	  
	  if (sepPos > 0)
	    {
	      prefix = StringSlicer.g(name, 0, sepPos);
	      // The "xml" prefix is bound without a declaration, as fixed by the XML namespaces
	      // standard.
	      if (prefix.Equals("xml"))
		{
		  uri = "http://www.w3.org/XML/1998/namespace";
		}
	      localPart = StringSlicer.c(name, sepPos + 1);
	    }
	  
	  if (!prefix.Equals("xml"))
	    {
	      uri = this.ResolveAttributePrefix(prefix);
	    }
	  r = this.GetOrAddQualifiedName(name, prefix, localPart, uri);
	}
      else
	{
	  String uri = "xml".Equals(r.i) ? r.h : this.ResolveAttributePrefix(r.i);
	  
	  if (uri != r.h)
	    {
	      // It should be re-inserted
	      r = this.GetOrAddQualifiedName(name, r.i, r.caq, uri);
	    }
	}

      return r;
    }
    #endregion
    
    #region Parser Auxiliary Data Streaming routines
    /// <summary>
    /// Consumes one input character.
    /// </summary>
    protected internal void ConsumeChar(char d)
    {
      // Capture takes every character as received, before the state machine changes or drops it.
      if (textCapture != null)
	{
	  textCapture.uS(d);
	}

      if (m_debug != null)
	{
	  m_debug.uS(d);
	}
      
      // The line is counted before the character is processed, so events fired by a newline
      // already see the new line number. charCount counts UTF-16 chars, not code points.
      if (d == '\n')
	{
	  lineNumber++;
	}
      charCount++;
      
      ProcessChar(d);
    }
    #endregion

    #region Main state machine - on every character received
    /// <summary>
    /// Processes one character through the parser state machine.
    /// </summary>
    /// <param name="d">Represents a character.</param>
    private void ProcessChar(char d)
    {
      bool textChar = false;
      bool tagStart = false;
      bool tagName = false;

      // State map, read from the cases below. 0 is text and 8 is text right after markup, where
      // leading whitespace is held back. 2 follows a '<' and 1 is a tag name. 3 to 7 are attribute
      // names and unquoted values. 11 and 12 are single- and double-quoted values. 14 to 17 are
      // entity names inside text, unquoted, single-quoted and double-quoted values. 21 is a '<?'
      // declaration. 19, 20, 30 and 31 are comments. 22 follows '<!'. 25 and 24 are EVDEFEN
      // sections. 23, 26, 27 and 28 are DOCTYPE-like declarations. 13, 29 and 18 are end tags.
      switch (m_state)
        {
	case 8:
	  if (IsWhitespace(d)) // whitespace char
	    {
	      AppendChar(d);
	      break;
	    }
	  // Whitespace after markup is only emitted as character data once a non-whitespace character
	  // shows up. With PreserveWhitespace on, the whitespace stays in the buffer and joins the
	  // following text.
	  if (d == '<' || !m_preserveWhiteSpace)
	    {
	      FlushText(1);
	    }
	  // Falls through as a normal text character, so the character that ended the whitespace run
	  // is handled by the text switch below.
	  m_state = 0;
	  textChar = true;
	  break;

	case 0:
	  textChar = true;
	  break;

	case 2:
	  tagStart = true;
	  break;

	case 1:
	  tagName = true;
	  break;

	case 14:
	  if (IsNameChar(d) || d == '#')
	    {
	      m_escape.uS(d);
	      break;
	    }
	  // With the raw buffer active the entity is passed through undecoded. The '&' was not
	  // appended in state 0, so only the name and terminator are added here.
	  if (!IsRawCaptureActive())
	    {
	      DecodeEntity(d);
	      AppendText(m_decoder.ToString());
	    }
	  else
	    {
	      AppendText(m_escape.ToString());
	      AppendChar(d);
	      m_escape.U(0);
	    }
	  m_state = 0;
	  // An entity ended by something other than ';' still owns that character. Without this
	  // reprocessing, a '<' or whitespace right after "&amp" would be lost.
	  if (d != ';')
	    {
	      // reprocess char in new state
	      ProcessChar(d);
	      return;
	    }
	  break;

	case 15:
	  if (IsNameChar(d) || d == '#')
	    {
	      m_escape.uS(d);
	      break;
	    }
	  DecodeEntity(d);
	  m_builder.uS(m_decoder.ToString());
	  m_state = 7;
	  if (d != ';')
	    {
	      // reprocess char in new state
	      ProcessChar(d);
	      return;
	    }
	  break;

	case 16:
	  if (IsNameChar(d) || d == '#')
	    {
	      m_escape.uS(d);
	      break;
	    }
	  if (!IsRawCaptureActive())
	    {
	      DecodeEntity(d);
	      m_builder.uS(m_decoder.ToString());
	    }
	  else
	    {
	      // The undecoded form is rebuilt here as '&', the name and the terminator, so the
	      // attribute value keeps its original spelling.
	      m_builder.uS("&");
	      m_builder.uS(m_escape.ToString());
	      m_builder.uS(d);
	      m_escape.U(0);
	    }
	  m_state = 11;
	  if (d != ';')
	    {
	      // reprocess char in new state
	      ProcessChar(d);
	      return;
	    }
	  break;

	case 17:
	  if (IsNameChar(d) || d == '#')
	    {
	      m_escape.uS(d);
	      break;
	    }
	  DecodeEntity(d);
	  m_builder.uS(m_decoder.ToString());
	  m_state = 12;
	  if (d != ';')
	    {
	      // reprocess char in new state
	      ProcessChar(d);
	      return;
	    }
	  break;

	case 21:
	  if (d == '>' && m_prevChar == '?')
	    {
	      // The '?' of "?>" was already appended to the builder, so it is dropped before the
	      // declaration is fired.
	      if (m_builder.B() > 0)
		{
		  m_builder.U(m_builder.B() - 1);
		}
	      FireXmlDeclaration(); // Process instruction
	      m_state = 8;
	    }
	  else
	    {
	      m_builder.uS(d);
	    }
	  break;

	  // COMMENTS
	case 19:
	  // A second '-' completes "<!--". The builder is cleared so the leading '-' kept by state 22
	  // does not end up in the comment text.
	  if (d == '-')
	    {
	      // previous point '<!--'
	      m_builder.U(0);
	      m_state = 20;
	    }
	  else
	    {
	      // "<!-" not followed by '-' is treated as a declaration, and the character is kept.
	      m_state = 23;
	      m_builder.uS(d);
	    }
	  break;

	case 20:
	  if (d == '-')
	    {
	      m_state = 30;
	    }
	  else
	    {
	      m_builder.uS(d);
	    }
	  break;

	case 30:
	  if (d == '-')
	    {
	      // With the raw buffer off the comment fires at "--". With it on, firing waits for the
	      // closing '>' in state 31.
	      if (!IsRawCaptureActive())
		{
		  FireComment();
		}
	      m_state = 31;
	    }
	  else
	    {
	      // The single '-' swallowed on entering state 30 was part of the comment text, so it is
	      // restored together with this character.
	      m_builder.uS(m_prevChar);
	      m_builder.uS(d);
	      m_state = 20;
	    }
	  break;

	case 31:
	  // With HTMLComments on, "-->" may be followed by another '-' or by whitespace before the
	  // '>'. Any other character throws.
	  if (m_ParseHtmlComments)
	    {
	      if (d == '-')
		{
		  m_state = 19;
		  break;
		}
	      if (Char.IsWhiteSpace(d))
		{
		  break;
		}
	    }
	  if (d != '>')
	    {
	      throw new ExceptionFormatter(204,
			      "Invalid XML: extra characters in comment declaration.");
	    }
	  if (IsRawCaptureActive())
	    {
	      FireComment();
	    }
	  m_state = 8;
	  break;

	  // EVDEFEN
	case 25:
	  if (d == '[')
	    {
	      // Start of evdefen
	      m_state = 24;
	    }
	  else if (d == '>' && m_prevChar == ']')
	    {
	      // The ']' before '>' was appended to the builder and is removed before firing.
	      m_builder.U(m_builder.B() - 1);
	      FireEvdeFen();
	      m_state = 0;
	    }
	  else
	    {
	      m_builder.uS(d);
	    }
	  break;

	case 24:
	  if (d == '>' && m_prevChar == ']' && m_prev2Char == ']')
	    {
	      // Both ']' characters of "]]>" were appended to m_text, so the length drops by 2. For
	      // "<![EVDEFEN[ab]]>", m_text holds "ab]]" and is cut back to "ab".
	      m_text.U(m_text.B() - 2);
	      
	      FireEvdeFen();
	      m_state = 0;
	      break;
	    }
	  // Section content goes to m_text, while the section name stays in m_builder. FireEvdeFen
	  // reads both.
	  m_text.uS(d);
	  break;

	case 22:
	  if (d == '[')
	    {
	      m_state = 25;
	    }
	  else if (d == '-')
	    {
	      m_builder.uS(d);
	      m_state = 19;
	    }
	  else if (d == '>')
	    {
	      m_state = 8;
	    }
	  else
	    {
	      m_state = 23;
	      m_builder.uS(d);
	    }
	  break;

	  // DOCTYPE, ETC
	case 23:
	  if (d == '>')
	    {
	      m_state = 8;
	      FireDocumentType();
	      break;
	    }
	  // '[' and quotes switch to nested states so that a '>' inside an internal subset or a quoted
	  // literal does not end the declaration.
	  if (d == '[')
	    {
	      m_state = 28;
	    }
	  else if (d == '"')
	    {
	      m_state = 27;
	    }
	  else if (d == '\'')
	    {
	      m_state = 26;
	    }
	  m_builder.uS(d);
	  break;

	case 28:
	  if (d == ']')
	    {
	      m_state = 23;
	    }
	  m_builder.uS(d);
	  break;

	case 26:
	  if (d == '\'')
	    {
	      m_state = 23;
	    }
	  m_builder.uS(d);
	  break;

	case 27:
	  if (d == '\"')
	    {
	      m_state = 23;
	    }
	  m_builder.uS(d);
	  break;

	case 3:
	  // Skip intervening whitespace
	  if (IsWhitespace(d) || d == '/')
	    {
	      break;
	    }
	  if (d == '>')
	    {
	      // Allow tags like BUTTON/> which are used sometimes, though definitely
	      // not XML compliant
	      if (m_prevChar == '/')
		{
		  FireEmptyElement();
		}
	      else
		{
		  FireStartElement(NotSelfClosing);
		}
	      m_state = 8;
	      break;
	    }
	  m_builder.uS(d);
	  m_state = 4;
	  break;

	case 4:
	  // An attribute name ends at whitespace, '>', '=' or '/'. Without '=', the attribute is
	  // stored with an empty value.
	  if (IsWhitespace(d) || d == '>' || d == '=' || d == '/')
	    {
	      AttributeNameDone();
	      
	      if (IsWhitespace(d))
		{
		  m_state = 5;
		  break;
		}
	      
	      if (d == '>')
		{
		  AttributeValueDone();
		}
	      
	      if (d == '>')
		{
		  if (m_prevChar == '/')
		    {
		      FireEmptyElement();
		    }
		  else
		    {
		      FireStartElement(NotSelfClosing);
		    }
		  m_state = 8;
		  break;
		}
	      
	      // After '/', state 5 waits for the '>' and checks m_prevChar there.
	      m_state = d == '=' ? 6 : 5;
	    }
	  else
	    {
	      m_builder.uS(d);
	    }
	  break;

	case 5:
	  if (IsWhitespace(d))
	    {
	      break;
	    }
	  switch (d)
	    {
	    case '>':
	      AttributeValueDone();
	      if (m_prevChar == '/')
		{
		  FireEmptyElement();
		}
	      else
		{
		  FireStartElement(NotSelfClosing);
		}
	      m_state = 8;
	      break;
	    case '=':
	      m_state = 6;
	      break;
	    default:
	      // An attribute name with no value was followed by a new name. The first attribute is
	      // stored with an empty value, and this character starts the next name.
	      AttributeValueDone();
	      m_builder.uS(d);
	      m_state = 4;
	      break;
	    }
	  break;

	case 6:
	  if (IsWhitespace(d))
	    {
	      break;
	    }
	  switch (d)
	    {
	    case '>':
	      // A '=' directly followed by '>' is rejected only while namespaces are processed.
	      // Otherwise the attribute gets an empty value.
	      if (m_ProcessNamespaces)
		{
		  throw new ExceptionFormatter(204, "Invalid XML markup.");
		}
	      AttributeValueDone();
	      if (m_prevChar == '/')
		{
		  FireEmptyElement();
		}
	      else
		{
		  FireStartElement(NotSelfClosing);
		}
	      m_state = 8;
	      break;
	    case '\'':
	      m_state = 11;
	      break;
	    case '\"':
	      m_state = 12;
	      break;
	    case '&':
	      m_escape.U(0);
	      m_state = 15;
	      break;
	    default:
	      m_builder.uS(d);
	      m_state = 7;
	      break;
	    }
	  break;

	case 7:
	  if (d == '&')
	    {
	      m_escape.U(0);
	      m_state = 15;
	    }
	  else if (IsWhitespace(d) || d == '>')
	    {
	      // In an unquoted value the '/' of "/>" was appended to the value and is cut off before
	      // storing. For "<a b=c/>", b is stored as "c".
	      if (d == '>' && m_prevChar == '/')
		{
		  m_builder.U(m_builder.B() - 1);
		}
	      AttributeValueDone();
	      if (d == '>')
		{
		  if (m_prevChar == '/')
		    {
		      FireEmptyElement();
		    }
		  else
		    {
		      FireStartElement(NotSelfClosing);
		    }
		  m_state = 8;
		  break;
		}
	      
	      m_state = 3;
	    }
	  else
	    {
	      m_builder.uS(d);
	    }
	  break;

	case 11:
	  switch (d)
	    {
	    case '&':
	      m_escape.U(0);
	      m_state = 16;
	      break;
	    case '\'':
	      AttributeValueDone();
	      m_state = 3;
	      break;
	    default:
	      m_builder.uS(d);
	      break;
	    }
	  break;

	case 12:
	  switch (d)
	    {
	    case '&':
	      m_escape.U(0);
	      m_state = 17;
	      break;
	    case '\"':
	      AttributeValueDone();
	      m_state = 3;
	      break;
	    default:
	      m_builder.uS(d);
	      break;
	    }
	  break;

	case 13:
	  // treat all stuff as characters until we find a match
	  if (m_prevChar == '/' && !IsNameStartChar(d))
	    {
	      AppendText("</");
	      m_state = 0;
	      ProcessChar(d);
	    }
	  else if (IsNameChar(d))
	    {
	      m_builder.uS(d);
	    }
	  else
	    {
	      m_state = 29;
	      ProcessChar(d);
	    }
	  break;

	case 29:
	  if (!IsWhitespace(d))
	    {
	      // An end tag whose name does not match any stop prefix is kept as text. It is never
	      // fired, so it cannot unbalance openElements.
	      if (!MatchesStopPrefix(m_builder))
		{
		  AppendText("</");
		  AppendText(m_builder.ToString());
		  m_state = 0;
		  ProcessChar(d);
		  return;
		}
	      FireEndElement(NotSelfClosing);
	      // Anything other than '>' after the end tag name goes to state 18, which skips up to the
	      // next '>'.
	      m_state = d != '>' ? 18 : 8;
	    }
	  break;

	case 18:
	  // Extra content in an end tag is an error only while namespaces are processed.
	  if (m_ProcessNamespaces)
	    {
	      throw new ExceptionFormatter(204, "Invalid XML markup.");
	    }
	  if (d == '>')
	    {
	      m_state = 0;
	    }
	  break;

	default:
	  break;
        }

      if (textChar)
	{
	  switch (d)
	    {
	    case '&':
	      m_escape.U(0);
	      m_state = 14;
	      break;
	    case '<':
	      // charCount was already incremented for this '<', so charCount - 1 is the index of the
	      // '<' itself. This checkpoint later becomes the start or end offset of a tree node.
	      m_CheckPoint = charCount - 1;
	      FlushText(2);
	      m_builder.U(0);
	      m_state = 2; // Tag prefix
	      break;
	    case '\n':
	      AppendChar(d);
	      if (m_trimNewlines)
		{
		  FlushText(3);
		}
	      break;
	    default:
	      AppendChar(d);
	      break;
	    }
	}

      if (tagStart)
	{
	  // One character after the '<', so the '<' now sits at charCount - 2. This keeps the
	  // checkpoint on the '<' even if the state is reached again.
	  m_CheckPoint = charCount - 2;
	  
	  // check for end, comment, evdefen, or processing instruction
	  if (!(IsNameStartChar(d) || d == '/' || d == '?' || d == '!'))
	    {
	      // false alarm: restore '<' and parse as regular character
	      AppendChar('<');
	      m_state = 0;
	      ProcessChar(d);
	      return;
	    }
	  m_state = 1;
	  tagName = true;
	}

      if (tagName)
	{
	  if (IsNameChar(d))
	    {
	      m_builder.uS(d);
	    }
	  else if (d == '!') // comments and EVDEFEN
	    {
	      m_builder.U(0);
	      FlushText(0);
	      m_state = 22;
	    }
	  else if (d == '?') 
	    {
	      m_builder.U(0);
	      FlushText(0);
	      m_state = 21;
	    }
	  else if (d == '/' && m_prevChar == '<') 
	    {
	      m_state = 13;
	    }
	  else
	    {
	      // Check for scripts - treat '<' as a common character until script 
	      // end is found
	      if (m_inScriptElement)
		{
		  // false alarm
		  AppendChar('<');
		  AppendText(m_builder.ToString());
		  m_state = 0;
		  ProcessChar(d);
		  return;
		}
	      
	      if (!MatchesStopPrefix(m_builder))
		{
		  // no match --- treat '<' as a common character
		  AppendChar('<');
		  AppendText(m_builder.ToString());
		  m_state = 0;
		  ProcessChar(d);
		  return;
		}
	      
	      // tag match! 
	      TagNameDone();
	      
	      if (d == '>')
		{
		  if (m_prevChar == '/')
		    {
		      FireEmptyElement();
		    }
		  else
		    {
		      FireStartElement(NotSelfClosing);
		    }
		  
		  m_state = 8;
		}
	      else
		{
		  m_state = 3;
		}
	    }
	}

      // The previous characters are updated last, so every check above sees the character that
      // came before d. They are not updated on the reprocessing paths that return early; the
      // nested call updates them instead.
      m_prev2Char = m_prevChar;
      m_prevChar = d;
      // With CheckPendingException on, errors recorded through B, such as ignored bad prefixes,
      // are handled after every character instead of being left until later.
      if (m_DeferredException)
	{
	  A();
	}
    }
    #endregion
    
    #region Document State Handling routines
    /// <summary>
    /// Passes text to the listener.
    /// </summary>
    /// <param name="text">The text.</param>
    public void OnText(string text)
    {
      bool tmp0 = m_ListenerReference == null;

      if(!tmp0)
	{
	  m_ListenerReference.HandleText(text);
	}
    }

    /// <summary>
    /// Passes a namespace declaration to the listener.
    /// </summary>
    public void OnNamespaceDeclaration(string prefix, string uri)
    {
      bool tmp0 = m_ListenerReference == null;

      if(!tmp0)
	{
	  m_ListenerReference.OnProcessingInstruction(prefix, uri);
	}
    }

    /// <summary>
    /// Passes the namespace that goes out of scope to the listener.
    /// </summary>
    /// <param name="uri">The namespace URI.</param>
    public void OnTagName(string uri)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnTagNameEnd(uri);
	}
    }

    /// <summary>
    /// Passes character data to the listener.
    /// </summary>
    public void OnCharacterData(string text)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnEndElement(text);
	}
    }

    /// <summary>
    /// Passes an escape sequence to the listener, which may change its value.
    /// </summary>
    public void FlushEntityValue(string name, TextBuilder value)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  string [] tmp = new string [1];
	  tmp[0] = value.ToString();
	  
	  m_ListenerReference.OnAttributeList(name, tmp);
	  
	  // Take back the value the listener may have changed
	  value.U(0);
	  value.uS(tmp[0]);
	}
    }

    /// <summary>
    /// FireStartElement method.
    /// </summary>
    public void OnStartElement(string uri, string localName, string qName, bool empty)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
          m_ListenerReference.HandleCloseTag(uri, localName, qName, empty);
	}
    }

    /// <summary>
    /// FireEndElement method.
    /// </summary>
    public void OnEndElement(string uri, string localName, string qName, bool empty)
    {
      bool tmp0 = m_ListenerReference == null;

      if(!tmp0)
	{
          m_ListenerReference.HandleOpenTag(uri, localName, qName, empty);
	}
    }

    /// <summary>
    /// Passes an XML declaration to the listener.
    /// </summary>
    public void OnXmlDeclaration(string declaration)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnWhitespace(declaration);
	}
    }
 
    /// <summary>
    /// Passes a comment to the listener.
    /// </summary>
    public void OnComment(string comment)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnTextLine(comment);
	}
    }

    /// <summary>
    /// Passes a EVDEFEN section to the listener.
    /// </summary>
    public void OnProcessingInstruction(string name, string text)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnAttribute(name, text);
	}
    }

    /// <summary>
    /// Passes a document type or other declaration to the listener.
    /// </summary>
    public void OnDocumentType(string declaration)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnCommentText(declaration);
	}
    }
    #endregion

    #region Error handling
    /// <summary>
    /// Passes an error to the listener.
    /// </summary>
    /// <param name="code">The error code.</param>
    /// <param name="message">The message.</param>
    public override void OnError(int code, string message)
    {
      bool tmp0 = m_ListenerReference == null;
      if(!tmp0)
	{
	  m_ListenerReference.OnLineInfo(code, message);
	}
    }
    #endregion


    #region Constant-like variables.

    private static bool SelfClosing = true;

    private static bool NotSelfClosing = false;

    /// <summary>
    /// Group 1 is the attribute name, group 2 the optional quote and group 3 the value. The
    /// trailing \2? lets quoted and unquoted values both match.
    /// </summary>
    private static AttributePattern AttributeRegex = new AttributePattern("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

    #endregion
  }
}
