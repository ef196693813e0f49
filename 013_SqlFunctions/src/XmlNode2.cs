using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;


namespace SqlFunctions {
  class XmlNode2 {
    /**
     * Constructs an element with the specified name.
     */
    public XmlNode2(string name) : this(name, null, null, null, true) {}

    /**
     * Constructs an element with the specified name and value.
     */
    public XmlNode2(string name, string value) : this(name, value, null, null, true) {}

    /**
     * Constructs an element. When an attribute name is given, the value is stored in that attribute.
     */
    public XmlNode2(string name, string value, string attr, ObjectList children, bool raw) {
      SetName(name);
      if (_attributeNames == null) {
        _attributeNames = new ObjectList();
        _attributeValues = new ObjectList();
      }
      // When an attribute name is given, the value goes into the attribute and the element text is
      // empty.
      if (Utilities.IsNullOrEmpty(attr) == false) {
        _attributeNames.Add(attr);
        _attributeValues.Add(value);
        SetText("");
      }
      else {
        SetText(value);
      }
      _raw = raw;
      if (children == null) {
        _children = new ObjectList();
      }
      else {
        _children = children;
      }
    }

    /**
     * Gets the element's name.
     */
    public string GetName() {
      String val = _name;
      return(val);
    }

    /**
     * Gets the element's value.
     */
    public string GetText() {
      String val = _value;
      return(val);
    }

    /**
     * Gets the element's value with markup characters encoded.
     */
    public string GetEncodedText() {
      String val;
      if(Utilities.IsNullOrEmpty(_value) == true) {
        val = _value;
      }
      else {
        val = Utilities.EncodeHtml(_value);
      }
      return(val);
    }

    /**
     * Get the Attributes.
     */
    public ObjectList GetAttributeNames() {
      ObjectList val = this._attributeNames;
      return(val);
    }

    /**
     * Get the Parent.
     */
    public XmlNode2 GetParent() {
      XmlNode2 val = _parent;
      return(val);
    }

    /**
     * Gets the child nodes.
     */
    public ObjectList GetChildren() {
      ObjectList val = _children;
      return(val);
    }

    /**
     * Gets an individual child node based on its index.
     */
    public XmlNode2 GetChild(int i) {
      XmlNode2 val = (XmlNode2)_children.GetItem(i);
      return(val);
    }

    /**
     * Sets the name of the element.
     */
    public void SetName(string name) {
      if(Utilities.IsNullOrEmpty(name) == true) {
        throw new DetailedException("XmlNode Error", "You must specify an element name.");
      }
      _name = name;
    }

    /**
     * Sets the value of the element.
     */
    public void SetText(string value) {
      // Null is stored as "", so GetText never returns null.
      if(Utilities.IsNullOrEmpty(value) == true) {
        _value = "";
      }
      else {
        _value = value;
      }
    }

    /**
     * Sets the parent node.
     */
    public void SetParent(XmlNode2 parentnode) {
      _parent = parentnode;
    }

    /**
     * Adds a child node.
     */
    public void AddChild(XmlNode2 node) {
      GetChildren().Add(node);
    }

    /**
     * Removes the child nodes.
     */
    public void ClearChildren() {
        GetChildren().Clear();
    }

    /**
     * Adds an attribute.
     */
    public void AddAttribute(string name, string value) {
      if (Utilities.IsNullOrEmpty(name) == false) {
        // A name already present has its value replaced, so no attribute is written twice.
        int existing = this._attributeNames.IndexOf(name);
        if (existing >= 0) {
          _attributeValues[existing] = value;
        }
        else {
          this._attributeNames.Add(name);
          _attributeValues.Add(value);
        }
      }
    }

    /**
     * Resets the current instance.
     */
    public void Reset() {
      // Reset leaves the node in place but empties it. A later WriteTo would fail on the empty
      // name check only through SetName, not here.
      _name = "";
      _value = "";
      this._attributeNames.Clear();
      _attributeValues.Clear();
      _parent = null;
      _children.Clear();
      _raw = false;
    }

    /**
     * Sets the flag that controls whether the value is encoded on output.
     */
    public void SetRaw(bool d) {
        _raw = d;
    }

    private XmlNode2 _parent = null;
    private string _name;
    private string _value;
    private ObjectList _attributeNames;
    private ObjectList _attributeValues;
    private ObjectList _children;
    private bool _raw;

    public void WriteTo(string lspace, TextBuilder data) {
      WriteTo(lspace, data, true);
    }

    public void WriteTo(string lspace, TextBuilder data, bool pretty) {
      // In pretty mode every element starts on a new line, except the first thing written to an
      // empty buffer.
      if (pretty == true && data.B() > 0) {
          data.uS(("\r\n"));
      }
      data.uS(lspace).uS("<");
      // The name "~empty~" writes bare "<>" and "</>" tags.
      if (this.GetName().Equals("~empty~") == false) {
        data.uS(this.GetName());
      }
      for (int i = 0; i < GetAttributeNames().GetCount(); i++) {
        string name = (string)GetAttributeNames().GetItem(i);
        string value = (string)_attributeValues.GetItem(i);
        // Non-empty attribute values are always markup-encoded, whatever the raw flag says.
        if (Utilities.IsNullOrEmpty(value) == false) {
          value = Utilities.EncodeHtml(value);
        }
        data.uS(" ").uS(name).uS("=");
        data.uS("\"").uS(value).uS("\"");
      }
      data.uS((">"));
      // An element with children writes only its children, never its own text.
      if (GetChildren().GetCount() > 0) {
        for (int i = 0; i < GetChildren().GetCount(); i++) {
          // Children are indented two spaces per level, and without indentation when pretty is
          // off.
          if (pretty == false) {
            GetChild(i).WriteTo("", data, pretty);
          }
          else {
            GetChild(i).WriteTo(lspace + "  ", data, pretty);
          }
        }
        if (pretty == true) {
          data.uS("\r\n");
        }
        data.uS(lspace).uS("</");
        if (this.GetName().Equals("~empty~") == false) {
          data.uS(this.GetName());
        }
        data.uS((">"));
      }
      else if (_raw == true) {
        data.uS(GetEncodedText());
        data.uS("</");
        if (this.GetName().Equals("~empty~") == false) {
          data.uS(this.GetName());
        }
        data.uS((">"));
      }
      else {
        data.uS(GetText());
        data.uS("</");
        if (this.GetName().Equals("~empty~") == false) {
          data.uS(this.GetName());
        }
        data.uS((">"));
      }
    }
  }  
}
namespace SqlFunctions {
  class XPathXmlWriter {
    /**
     * Adds the specified xpath to the XmlBuilder
     */
    public void AddPath(string xpath, string value) {
      AddElement(xpath, value, true);
    }
    /**
     * Adds the specified xpath to the XmlBuilder
     */
    public void AddElement(string xpath, string value, bool evdefen) {
      // Builds the tree one segment at a time from the roots, reusing existing nodes. A segment
      // "name[n]" picks the n-th (0-based) same-named element, and "name@attr" sets an attribute
      // instead of text.
      try {
        string[] xpathParts = Utilities.SplitByCharOptions(xpath, false, '/');

        for (int i = 0; i < xpathParts.Length; i++) {
          string element = xpathParts[i];
          // A leading or doubled '/' gives an empty segment, which is skipped.
          if (element.Equals("")) {
            // Check to see if we are creating a relative xpath
            continue;
          }
          string name = GetElementName(element);
          int index = 0;
          if (element.IndexOf('[') > -1) {
            index = GetIndex(element); 
          }
          string attr = GetAttributeName(element);
          if (_currNode == null) {
            int currentIndex = 0;
            for (int k = 0; k < _nodes.GetCount(); k++) {
              XmlNode2 a = (XmlNode2)_nodes.GetItem(k);
              // At root level a node matches by name at position index. In expand-rows mode, any
              // root whose first child is "Row" also matches, so rows gather under one root.
              if (a.GetName().Equals(name) && index == currentIndex || (_autoCreateRows && a.GetChildren().GetCount() > 0 && a.GetChild(0).GetName().Equals("Row"))) {
                _currNode = a;
                break;
              }
              currentIndex++;
            }

            // Empty filler roots are added until the root count reaches index, so the new root
            // ends up at that position.
            while (_autoCreateRows == false && _nodes.GetCount() < index) {
              _nodes.Add(new XmlNode2(name, "", "", null, evdefen));
            }
            if (_currNode == null) {
              _currNode = new XmlNode2(name, value, attr, null, evdefen);
              _nodes.Add(_currNode);
            }
            else {
              if (Utilities.IsNullOrEmpty(attr) == false) {
                _currNode.AddAttribute(attr, value);
              } else if (_autoCreateRows == true && index > 0 && _currNode.GetChild(0).GetName().Equals("Row")) {
                XmlNode2 node = new XmlNode2("Row", value, attr, null, evdefen);
                _currNode.AddChild(node);
                _currNode = node;
              }
            }
          }
          else {
            // See if the current node has a element with the same name (resembling a repeating element)
            bool found = false;
            int count = -1;
            int matchCount = -1;
            int j = 0;
            // The loop stops once the index-th match is found. matchCount is that child's position
            // among all children, and count is the 0-based occurrence number, which never exceeds
            // index.
            while (count < index && j < _currNode.GetChildren().GetCount()) {
              if (_currNode.GetChild(j).GetName().Equals(name)) {
                found = true;
                count++;
                matchCount = j;
              }
              j++;
            }

            if (found == false) {
              // In expand-rows mode, the first "Row" step moves the text of every root named like
              // the current node into Row children of the first root. The other roots are then
              // dropped.
              if (_autoCreateRows == true && _nodes.GetCount() == index && name.Equals("Row")) {
                for (int k = 0; k < _nodes.GetCount(); k++) {
                  XmlNode2 a = (XmlNode2)_nodes.GetItem(k);
                  if (a.GetName().Equals(_currNode.GetName())) {
                    XmlNode2 node = new XmlNode2("Row", a.GetText());
                    ((XmlNode2)_nodes.GetItem(0)).AddChild(node);
                    count++;
                  }
                }
                _nodes.Truncate(1);
              }
              // Not Found, create a new element at the current index, create all nodes with no XML content.
              while (count < index - 1) {
                XmlNode2 node = new XmlNode2(name, "", "", null, evdefen);
                _currNode.AddChild(node);
                count++;
              }
              // Create the node in the current index with the content.
              XmlNode2 lastNode = new XmlNode2(name, (Utilities.IsNullOrEmpty(attr) == true ? value : ""), null, null, evdefen);
              // AddAttribute ignores an empty name, so this adds nothing for a text-only segment.
              lastNode.AddAttribute(attr, (Utilities.IsNullOrEmpty(attr) == false ? value : ""));
              _currNode.AddChild(lastNode);
              _currNode = lastNode;
            }
            else {
              if (count == index) {
                // An existing node is only overwritten on the last segment. Earlier segments just
                // descend.
                if (i == xpathParts.Length - 1) {
                  _currNode = _currNode.GetChild(matchCount);
                  if (Utilities.IsNullOrEmpty(attr) == false) {
                    _currNode.AddAttribute(attr, value);
                  }
                  else {
                    _currNode.SetText(value);
                  }
                  _currNode.SetRaw(evdefen);
                }
                else {
                  _currNode = _currNode.GetChild(matchCount);
                }
              }
              else if (count < index) {
                if (_autoCreateRows == true && name.Equals("Row")) {
                  XmlNode2 lastNode = new XmlNode2(name, value, attr, null, evdefen);
                  _currNode.AddChild(lastNode);
                  if (i != xpathParts.Length - 1) {
                    _currNode = lastNode;
                  }
                }
                else if (_autoCreateRows == true && index > 0 && _currNode.GetChild(0).GetChildren().GetCount() > 0 && _currNode.GetChild(0).GetChild(0).GetName().Equals("Row")) {
                  _currNode = _currNode.GetChild(matchCount);
                  XmlNode2 node = new XmlNode2("Row", value, attr, null, evdefen);
                  _currNode.AddChild(node);
                  _currNode = node;
                }
                else {
                  // Example: two matching children exist (count 1) and index is 3. One filler is
                  // added, then the new node becomes the fourth occurrence.
                  while (count < index - 1) {
                    XmlNode2 node = new XmlNode2(name, "", "", null, evdefen);
                    _currNode.AddChild(node);
                    count++;
                  }
                  XmlNode2 lastNode = new XmlNode2(name, value, attr, null, evdefen);
                  _currNode.AddChild(lastNode);
                  _currNode = lastNode;
                }
              }
              else {
                throw new DetailedException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
              }
            }
          }      
        }
        // Each path starts again from the roots. Without this reset, the next AddPath would
        // continue under this path's last node.
        _currNode = null;
      }
      catch (DetailedException e) {
        // Parse and index errors are rethrown with the XPath context added.
        throw new LocalizedError("Error adding XPath: " + e.GetFullMessage());
      }
    }
    /**
     * Clears the buffer.
     */
    public void ClearRoots() {
      for (int i = 0; i < _nodes.GetCount(); i++) {
        XmlNode2 therow = (XmlNode2)_nodes.GetItem(i);
        therow.ClearChildren();
      }
      _nodes.Clear();
      _currNode = null;
      Buffer.U(0);
    }

    public XPathXmlWriter() {
      _nodes = new ObjectList();
    }

    private ObjectList _nodes;
    private XmlNode2 _currNode = null;
    internal TextBuilder Buffer = new TextBuilder();
    private bool _writedecl = true;
    private bool _autoCreateRows = false;

    /**
     *  Given the current element compute the attribute name.
     */
    private string GetAttributeName(string element) {
      int startAttr = element.IndexOf('@');
      string attr;
      if (startAttr == -1) {
          attr = "";
      }
      else {
          attr = StringSlicer.c(element, startAttr + 1);
      }
      return attr;
    }
    /**
     *  Given the current element compute the index.
     */
    private int GetIndex(string element) {
      int startIndex = element.IndexOf('[');
      int closeIndex = element.IndexOf(']');
      string svalue = "0";
      if (startIndex >= 0 && closeIndex >= 0) {
        // Both brackets must be present. Otherwise the index stays 0.
        svalue = StringSlicer.g(element, startIndex + 1, closeIndex);
      }
      int index;
      try {
        // Only numeric predicates are accepted. Anything else, such as a condition, throws.
        index = Utilities.ParseInt(svalue);
      }
       catch (Exception) {
        throw new DetailedException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + element);
      }
      return index;
    }

    /**
     *  Given the element compute the element name.  This may be modified to handle [x]
     */
    private string GetElementName(string element) {
      // A bracket takes precedence over '@' when the name is cut. "a@b" gives the name "a".
      int startIndex = element.IndexOf('[');
      string name;
      if (startIndex >= 0) {
        name = StringSlicer.g(element, 0, startIndex);
      }
      else if (element.IndexOf('@') >= 0) {
        // ex: Element1/@attr
        int startAttr = element.IndexOf('@');
        name = StringSlicer.g(element, 0, startAttr) ;
      }
      else {
        name = element;
      }
      return name;
    }

    /**
     * Sets whether the XML declaration is written.
     */
    public void SetWriteDeclaration(bool d) {
      _writedecl = d;
    }

    /**
     * Sets the auto create flag.
     */
    public void SetExpandRows(bool d) {
      _autoCreateRows = d;
    }

    /**
     * Gets the contents of the XML Builder.
     */
    public override string ToString() {
      // The buffer is cleared first, so repeated calls do not append the document twice.
      Buffer.U(0);
      if (_writedecl == true) {
        Buffer.uS("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      }
      for (int i = 0; i < _nodes.GetCount(); i++) {
        XmlNode2 node = (XmlNode2)_nodes.GetItem(i);
        node.WriteTo("",Buffer);
      }
      string xml = Buffer.ToString();
      return xml;
    }
  }
}
namespace SqlFunctions {
  class BufferedXmlWriter : IXmlStreamSink {

    public void AddMatch(string newconn) {
      _matches.Add(newconn);
    }

    public bool IsMatch(string cachefile) {
      Query = new ConnectionBridge(this);
      Query.SetOptionDk(false);
      Query.SetOptionDb(false);
      Query.ResolveName("CacheContent=false");
      Query.ResolveName("CheckPendingException=false");
      Query.ApplyText(cachefile);
     

      // The check succeeds only when no text decoding error was recorded during the run.
      return(ErrorBuffer.B() == 0);
    }

     protected internal ConnectionBridge Query;
     /// <summary>
     /// Output holds the current element path, such as "/a/b". When it matches a registered
     /// pattern, text and attribute values are captured until the element ends.
     /// </summary>
     public virtual void CheckPath(string uri, string localName, string qName, bool recursing) {
      // The prefix is stripped on both start and end, so the length trimmed in EndElement matches
      // what was appended.
      localName = StripPrefix(localName);
        Output.uS("/").uS(localName);
        string element = Output.ToString();
        foreach (string element_iterator in _matches) {
            if (StringSlicer.t(element_iterator, element)) {
              if (!IsBuffering) {
                _captureStart = element;
              }
              IsBuffering = true;
              break;
            }
        }
    }

    public virtual void EndElement(string uri, string localName, string qName, bool recursing) {
      localName = StripPrefix(localName);
      if (IsBuffering == true && Output.ToString() == _captureStart) {
        try {
          string ename = Output.ToString();
          // Values are keyed by the full path. A repeated element adds one entry per occurrence,
          // in document order.
          if (_values.ContainsKey(ename)) {
            _values.GetItem(ename).Add(Content.ToString());
          }
          else {
            TypedList<string> vals = new TypedList<string>();
            vals.Add(Content.ToString());
            _values.SetItem(ename, vals);
          }
        }
        finally {
          // Buffering stops and Content is renewed even when storing fails, so one element's text
          // never leaks into the next.
          IsBuffering = false;
          Content = new TextBuilder();
        }
      }           
      // This removes "/" plus the local name. For "/a/b" and the name "b", the length becomes 2.
      int start = Output.B() - (localName.Length + 1);
      Output.s(start);
    }
       
    
    public void WriteText(string val) {
      if (IsBuffering == true) {
        try {
          // Text is decoded before storage. A decoding failure is recorded rather than thrown, so
          // streaming continues.
          Content.uS(Utilities.DecodeHtml(val));
        }
        catch (Exception e) {
          ErrorBuffer.uS(Utilities.GetExceptionMessage(e));
        }
      }
    }

    public void OnProcessingInstruction(string tab) {}
    public void OnDocumentType(string comment) {}
    public void OnEntityReference(int pvalue, string name) {}
    public void OnStartElement(string aname, string[] childs) {}
    public void OnWhitespace(string doctype) {}
    public void OnSignificantWhitespace(string param) {}
    public void OnEndEntity(string param1) {}

    public void WriteAttributeValue(string parameterName, string sval) {
      if (IsBuffering == true) {
          Content.uS(sval);
      }
    }

    public void OnAttributeEnd(string qname, string localname) { }

     protected internal string StripPrefix(string localName) {
      int idx = localName.IndexOf(':');
      string olocalName;
      if (idx > -1) {
        olocalName = StringSlicer.c(localName, idx + 1);
      }
      else {
        olocalName = localName;
      }

      return(olocalName);
    }

      protected internal TextBuilder Output = new TextBuilder();
      protected internal TextBuilder Content = new TextBuilder();
      protected internal bool IsBuffering = false;
      private string _captureStart = null;
      protected internal TextBuilder ErrorBuffer = new TextBuilder();

      private TypedList<string> _matches = new TypedList<string>();
      private TypedHashtable<string, TypedList<string>> _values = new TypedHashtable<string, TypedList<string>>();
  }
}
namespace SqlFunctions {
  class ElementStack {
    /**
     *  Creates an instance of the CachedRecord.
     */
    public ElementStack() {
      _nodes = new TypedList<XmlNodeHolder>();
      // -1 means no element is open. Depth is _currIndex + 1.
      _currIndex = -1;
    }

    /**
     *  Returns true if it is the outmost element in the XML document.
     */
    public bool IsEmpty() {
      bool val = (_currIndex < 0);
      return(val);
    }

    /**
     *  Returns the current depth.
     */
    public int Count() {
      int val = _currIndex + 1;
      return(val);
    }

    /**
     *  Creates an element and adds it to the buffer.
     */
    public void Push(string nodeName) {
      _nodes.Add(new XmlNodeHolder(nodeName, _writedecl));
      _currIndex++;
    }

    /**
     *  Closes a node.
     */
    public void Pop() {
      // The holder's tree is released before removal, so its nodes do not keep their content.
      _nodes.GetElement(_currIndex).Release();
      _nodes.PopAt(_currIndex);
      _currIndex--;
    }

    /**
     *  Tests to see if the current node should be recursed if at the outmost loop.
     */
    public bool CurrentIsPending() {
      bool value;
      if (_currIndex < 0) {
        value = false;
      }
      else {
        value = _nodes.GetElement(_currIndex).GetIsPending();
      }
      return(value);
    }

    /**
     *  Searches all parents to find if the specified parent exists.
     */
    public bool ContainsName(string nodeName) {
      bool found = false;
      for (int i = 0; i <= _currIndex; i++) {
        if (_nodes.GetElement(i).GetName().Equals(nodeName)) {
         found = true;
         break;
        }
      }
      return(found);
    }

    /**
     *  Gets the CachedNode
     */
    public string CurrentName() {
      // This assumes at least one open element. On an empty stack the lookup uses index -1.
      string val = _nodes.GetElement(_currIndex).GetName();
      return(val);
    }

    /**
     *  Gets the CachedNode
     */
    public string CurrentText() {
      string val = _nodes.GetElement(_currIndex).ToString();
      return(val);
    }
    /**
     *  Adds an element child within the level specified.
     */
    public void AddNameAt(string qname, int depth) {
      _nodes.GetElement(depth).Start(qname);
    }

    /**
     *  Adds the element node to the current level and all above parents.
     */
    public void AddNameToAll(string qname) {
      // Each open level receives the element, so every ancestor's buffer holds its own copy of the
      // subtree.
      for (int i = 0; i <= _currIndex; i++) {
        _nodes.GetElement(i).Start(qname);
      }
    }
    /**
     *  Closes the current element node at every level.
     */
    public void ClearAll() {
      for (int i = 0; i <= _currIndex; i++) {
        _nodes.GetElement(i).Pop();
      }
    }
    /**
     *  Adds an attribute to the current level and all above parents.
     */
    public void AddAttributeToAll(string name, string value) {
      for (int i = 0; i <= _currIndex; i++) {
        _nodes.GetElement(i).AddAttribute(name, value);
      }
    }
    /**
     *  Adds an attribute within the level specified.
     */
    public void AddAttributeAt(string name, string value, int depth) {
      _nodes.GetElement(depth).AddAttribute(name, value);
    }
    /**
     *  Adds a node value to the current node and all above parents.
     */
    public void SetTextOnAll(string value) {
      for (int i = 0; i <= _currIndex; i++) {
        _nodes.GetElement(i).SetText(value);
      }
    }

    private TypedList<XmlNodeHolder> _nodes;
    private int _currIndex = -1;
    private bool _writedecl = true;
  }

  sealed class XmlNodeHolder{
    /**
      * Constructs a CacheNode.
      */
    public XmlNodeHolder() {}

    /**
      * Constructs a CacheNode.
      */
    public XmlNodeHolder(string nodeName, bool writedecl) {
      _localName = nodeName;
      _writedecl = writedecl;
    }

    /**
      * Gets the localname for the specified node.
      */
    public string GetName() {
      string val = _localName;
      return(val);
    }

    /**
      * Returns true if this node or its parent contains child elements.
      */
    public bool GetIsPending() {
      bool val = _wereTherechildren;
      return(val);
    }

    /**
      * Gets the CachedNode as a string.
      */
    public override string ToString() {
      TextBuilder xml = new TextBuilder();
      _currNode.WriteTo("", xml, _writedecl);
      string value = xml.ToString();
      return(value);
    }

    /**
      * Reinitializes the values of this node, typically called after each pass.
      */
    public void ResetAll() {
      // Reset runs from the current node up through its parents. Siblings off that chain are not
      // visited.
      XmlNode2 _onode = _currNode;
      while (_onode != null) {
        XmlNode2 _pnode = _onode.GetParent();
        _onode.Reset();
        _onode = _pnode;
      }
      _currNode = null;
      _wereTherechildren = true;
    }

    /**
     * Removes the reference to the root _CurrentNode.
     */
    public void Release() {
       if (_currNode != null) {
          _currNode.Reset();
        }
        _currNode = null;
    }

    /**
      * Adds a child node.
      */
    public void Start(string child) {
      // The first Start creates the root and marks the holder as not pending until that root is
      // closed.
      if (_currNode == null) {
        _currNode = new XmlNode2(child);
        _wereTherechildren = false;
      }
      else { 
        XmlNode2 _onode = new XmlNode2(child);
        _onode.SetParent(_currNode);
        _currNode.AddChild(_onode);
        _currNode = _onode;
      }
    }

    /**
      * Closes the current child node.
      */
    public void Pop() {
      // Closing at the root leaves the root current and marks the holder pending again, meaning a
      // complete element is ready.
      if (_currNode.GetParent() != null) {
        _currNode = _currNode.GetParent();
      }
      else {
        _wereTherechildren = true;
      }
    }

    /**
      * Adds an attribute within the current node.
      */
    public void AddAttribute(string name, string value) {
      if (_currNode != null) {
        _currNode.AddAttribute(name, value);
      }
    }

    /**
      * Adds node vlaue within the current node.
      */
    public void SetText(string value) {
      if (_currNode != null) {
        _currNode.SetText(value);
      }
    }

    private string _localName = "";
    private XmlNode2 _currNode = null;
    private bool _wereTherechildren = true;
    private bool _writedecl = true;
  }
}
namespace SqlFunctions {
  class PathHelper2 {

    public static string ElementMarker = "%";

    /**
     * Resolves the name from the base path and the schema name.
     */
    public static string ResolveName(string baseName, string schemaName, bool macrosDisabled) {
      string s = ResolveNameWithFlag(baseName,schemaName,macrosDisabled, false);
      return(s);
    }

    /**
     * Resolves the name from the base path and the schema name, using the element marker as the search value.
     */
    public static string ResolveNameWithFlag(string baseName, string schemaName, bool macrosDisabled, bool addChild) {
      String fq = ResolveNameCore(baseName, schemaName, macrosDisabled, addChild, ElementMarker);
      return(fq);
    }

    /**
     * Returns the last segment of the path; when it equals the search value, the preceding segment is used instead.
     */
    public static string ResolveNameCore(string baseName, string schemaName, bool macrosDisabled, bool addChild, string search) {
      // Resolves the name from the last path segment. For "a/b/%" with macros disabled and the
      // search value "%", the result is "b", or "b" + schemaName + "child" when addChild is set.
      int i = baseName.LastIndexOf('/');
      // With no '/', i is -1, so i+1 is 0 and the whole base name is used as the segment.
      string part = StringSlicer.c(baseName, i+1);
      
      if (macrosDisabled == true && part.Equals(search)) {
        baseName = StringSlicer.g(baseName, 0, i);
        i = baseName.LastIndexOf('/');
        part = StringSlicer.c(baseName,  i +1);
        if (addChild == true) {
          part = part + schemaName + "child";
        }
      }
      String s = part;
      return(s);
    }
  }
}
namespace SqlFunctions {
  class XPathSegment {

    /**
     * Constructs an element.
     */
    public XPathSegment(string name, string colname) : this(name, colname, null){}

    /**
     * Constructs an element with an initial value.
     */
    public XPathSegment(string name, string colname, string value) {
      _name = name;
      _dbColName = colname;
      if (value != null) {
        _value.Add(value);
      }
    }

    /**
     * Returns the name.
     */
    public string GetName() {
      string val = _name;
      return(val);
    }

    /**
     * Returns the column name.
     */
    public string GetValue() {
      string val = _dbColName;
      return(val);
    }

    /**
     * Gets the parent element.
     */
    public XPathSegment GetParent() {
      XPathSegment val = this._parent;
      return(val);
    }

    /**
     * Gets the values.
     */
    public ItemList<string> GetValues() {
      ItemList<string> val = _value;
      return(val);
    }

    /**
     * Returns true if this element has children.
     */
    public bool HasChildren() {
      bool val;
      // This becomes true only after the first AddChild, so an element whose children were all
      // removed by Reset still reports none.
      val = (_children != null);
      return(val);
    }

    /**
     * Gets the child elements.
     */
    public TypedList<XPathSegment> GetChildren() {
      TypedList<XPathSegment> val = _children;
      return(val);
    }

    /**
     * Returns a boolean indicating whether there is already a child element with the specified name.
     */ 
    public bool ContainsChild(string lname) {
      if(_childelementnames == null) {
        return false;
      } else {
        return _childelementnames.ContainsKey(lname);
      }
    }

    /**
     * Returns true if the element is repeating or recursive.
     */
    public bool IsIndexed() {
      bool val;
      val = (_bufferIndex >= 0);
      return(val);
    }

    /**
     * Adds a child element.
     */
    public void AddChild(XPathSegment child) {
      if (_childelementnames == null) {
        _children = new TypedList<XPathSegment>();
        _childelementnames = new TypedHashtable<string, int>();
      }
      _children.Add(child);
      _childelementnames.SetItem(child.GetName(), 0);
    }

    /**
     * Sets the parent node.
     */
    public void SetParent(XPathSegment parent) {
      _parent = parent;
    }

    /**
     * Sets the current value, this will reset the buffer to the current node.
     * This allows nested queries to get the correct buffer.
     */
    public void AddValue(string value) {
      // Non-indexed segments collect every value. Indexed ones write the value into the active
      // buffer and keep it in the list only when exactly one element has been opened there.
      // Otherwise the list is cleared, so it never holds values from several occurrences.
      if (_bufferIndex < 0) {
        _value.Add(value);
      }
      else {
        _preserveValueBuffers.GetElement(_bufferIndex).SetText(value);
        if (WriteCount == 1) {
          _value.Add(value);
        }
        else {
          ClearValues();
        }
      }
    }

    /**
     * Clears the values buffer.
     */
    public void ClearValues() {
      _value.Clear();
    }

    /**
     * Gets the value buffer.
     */
    public string GetFirstValue() {
      string val;
      if (_bufferIndex < 0) {
        val = _value.GetItem(0);
      }
      else {
        // Indexed segments return the first buffer rendered as XML, not a raw value.
        val = _preserveValueBuffers.GetElement(0).ToString();
      }
      return(val);
    }

    /**
     * Returns true if there is XML Attributes.
     */
    public bool HasAttributes() {
      bool val = (this._attributes != null);
      return(val);
    }

    /**
     * Gets the attributes.
     */
    public ItemList<string> GetAttributeNames() {
      ItemList<string> val = _attributes;
      return(val);
    }

    /**
     * Gets the values.
     */
    public ItemList<string> GetAttributeValues() {
      ItemList<string> val = _attrvalues;
      return(val);
    }

    /**
     * Sets an attribute within the current node.
     */
    public void AddAttribute(string attr, string value) {
      if (_attributes == null) {
        _attributes = new ItemList<string>();
      }
      if (_attrvalues == null) {
        _attrvalues = new ItemList<string>();
      }
      // The same WriteCount rule as AddValue applies: the lists keep an attribute only while a
      // single element is open in the buffer.
      if (_bufferIndex >= 0) {
        this._preserveValueBuffers.GetElement(_bufferIndex).AddAttribute(attr, value);
        if (WriteCount == 1) {
          _attributes.Add(attr);
          _attrvalues.Add(value);
        }
      }
      else {
        _attributes.Add(attr);
        _attrvalues.Add(value);
      }
    }

    /**
     * Resets the current instance.
     */
    public void ClearAttributes() {
      if (_attributes != null) {
        _attributes.Clear();
      }
      if (_attrvalues != null) {
        _attrvalues.Clear();
      }
      _attributes = null;
      _attrvalues = null;
    }

    /**
     * Starts a preserve value buffer.
     */
    public void StartIndex(string name, bool evdefen) {
      if (_preserveValueBuffers == null) {
        _preserveValueBuffers = new TypedList<XmlNodeHolder>();
      }
      // Every call appends a new buffer and moves _bufferIndex to it. Earlier buffers stay in
      // place, so GetFirstValue still reads buffer 0.
      _preserveValueBuffers.Add(new XmlNodeHolder(name, evdefen));
      _bufferIndex++;
      // This resets the count used by AddValue and AddAttribute for the new buffer.
      WriteCount = 0;
    }

    /**
     * Appends an element to the active preserve value buffer.
     */
    public void AddIndexedValue(string value) {
      WriteCount++;
      _preserveValueBuffers.GetElement(_bufferIndex).Start(value);
    }

    /**
     * Closes the current element of the active preserve value buffer.
     */
    public void EndIndex() {
      _preserveValueBuffers.GetElement(_bufferIndex).Pop();    
    }

    /**
     * Resets the current instance and all child elements.
     */
    public void Reset() {
      _name = "";
      _dbColName = "";
      _value.Clear();
      if (_preserveValueBuffers != null) {
        _preserveValueBuffers.Clear();
      }
      _preserveValueBuffers = null;
      _parent = null;
      if (_children != null) {
        _childelementnames.Clear();
        _childelementnames = null;
        foreach (XPathSegment child in _children) {
          child.Reset();
        }
      }
    }

    private string _name = "";
    private string _dbColName = "";
    private ItemList<string> _value = new ItemList<string>();
    private ItemList<string> _attributes = null;
    private ItemList<string> _attrvalues = null;
    private TypedList<XmlNodeHolder> _preserveValueBuffers = null;
    private int _bufferIndex = -1;
    private XPathSegment _parent = null;
    private TypedList<XPathSegment> _children = null;
    private TypedHashtable<string, int> _childelementnames = null;

    internal int WriteCount = 0;
  }

}
namespace SqlFunctions {
  class XPathTreeNode {
    /**
     * Get the parent qname.
     */
    public XPathTreeNode GetParent() {
      XPathTreeNode val = _parent;
      return(val);
    }

    /**
     * Set the parent qname
     */
    public void SetParent(XPathTreeNode parent) {
      _parent = parent;
    }

    /**
     * Returns true if there are children.
     */
    public bool HasChildren() {
      bool c;
      c = (innodes != null);
      return(c);
    }

    /**
     * Adds a child schema to this node.
     */
    public XPathTreeNode AddChild(string lName, string dbcol) {
      XPathTreeNode child = new XPathTreeNode(_keepRecrusion, _arryIndexer);
      child._cacheNode = new XPathSegment(lName, dbcol);
      child.SetName(lName);
      child.SetParent(this);
      if (innodes == null) {
        innodes = new TypedList<XPathTreeNode>();
      }
      innodes.Add(child);
      XPathTreeNode val = child;
      return(val);
    }

    /**
     * Gets a child schema that was added to this node.
     */
    public TypedList<XPathTreeNode> GetChildren() {
      TypedList<XPathTreeNode> val = innodes;
      return(val);
    }

    /**
     * Gets the name.
     */
    public string GetName() {
      string val = localName;
      return(val);
    }

    /**
     * Sets the name.
     */
    public void SetName(string lName) {
      this.localName = lName;
    }

    /**
     * Maps a shared controlled indexer to all children.  This allows an easy reference for
     * to determine if an element has already been created at a specific index.
     */
    public TypedHashtable<string, int> GetCounts() {
      TypedHashtable<string, int> val = _arryIndexer;
      return val;
    }

    /**
     * Gets the number of children
     */
    public int GetCount() {
      int val;
      if (_cached != null) {
        val = _cached.GetCount();
      }
      else {
        val = 0;
      }
      return(val);
    }

    /**
     * Gets the CacheNode
     */
    public XPathSegment GetSegment() {
      XPathSegment val = _cacheNode;
      return(val);
    }

    /**
     * Gets the CacheNodes
     */
    public TypedList<XPathSegment> GetSegments() {
      TypedList<XPathSegment> val = _cached;
      return(val);
    }

    /**
     * Gets an indivdual child ICacheNode by index.
     */
    public XPathSegment GetSegmentAt(int i) {
      XPathSegment val = _cached.GetElement(i);
      return(val);
    }
    /**
     * Adds an element to the tree and marks elements that repeat.
     */
    public void InsertPath(string localName, string dbcolName) {
      
      int depth = -1;

      // _arryIndexer is shared with every child made by AddChild, so a name's repeat state is
      // visible to the whole tree. It runs Absent (0), then Single (1), then Multiple (2).
      if (_arryIndexer.ContainsKey(localName) == true) {
        depth = _arryIndexer.GetItem(localName);
      }
      else {
        // Not found create it
        depth = Absent;
        _arryIndexer.SetItem(localName, Absent);
      }

      // Check to see if it is a new open of a recrusive element; however, check to see if this element 
      // is allowed to be recursed at this level before assigning
      if (_lastname.ContainsKey(localName) == true && depth <= _lastname.GetItem(localName)) {
        // A name still Absent exists as a plain node. goUp turns it into a buffered node, and only
        // then is the name promoted to Multiple.
        if (_lastname.GetItem(localName) == Absent) {

          if (goUp(_cached, localName) == true) {
            XPathTreeNode xparent = GetParent();
            if (xparent != null) {
              // The same conversion is tried on the parent's segments, because the earlier
              // occurrence may sit one tree level up.
              goUp(xparent.GetSegments(), localName);
            }
            depth = Multiple;
            _arryIndexer.SetItem(localName, Multiple);
            _lastname.SetItem(localName, Multiple);
          }
        }
        else {
          // With no active node, or when the active node already has a child of this name, a
          // second open means a repeating sibling.
          if (_activenode == null || _activenode.ContainsChild(localName)) {
            depth = Multiple;
            _arryIndexer.SetItem(localName, Multiple);
            _lastname.SetItem(localName, Multiple);
          }
       }
      }
      else {
        _lastname.SetItem(localName, depth);
      }

      // A parent that gains a child while still Absent is fixed at Single, so a later reopen of it
      // goes through the Multiple branch and not through goUp.
      if (_activenode != null && _lastname.ContainsKey(_activenode.GetName()) == true) {
        int lasttype = _lastname.GetItem(_activenode.GetName());
        if (lasttype == Absent) {
          _arryIndexer.SetItem(_activenode.GetName(), Single);
          _lastname.SetItem(_activenode.GetName(), Single);
        }
      }

      XPathSegment newnode = new XPathSegment(localName, dbcolName);

     // A repeating element starts its own preserve buffer, so each occurrence is captured as XML
     // and not as a plain value.
     if (depth == Multiple) {
        newnode.StartIndex(localName, _keepRecrusion);
        newnode.AddIndexedValue(dbcolName);
      }

      if (_activenode == null) {
        if (_cached == null) {
          _cached = new TypedList<XPathSegment>();
        }
        _cached.Add(newnode);
        _activenode = newnode;
      }
      else {
        _activenode.AddChild(newnode);
        newnode.SetParent(_activenode);
 
        // The parent is switched to buffered mode the first time it gets a child. Its value and
        // attributes are moved into the buffer so its XML holds what came before.
        if (_activenode.IsIndexed() == false) {
          _activenode.StartIndex(_activenode.GetName(), _keepRecrusion);
          _activenode.AddIndexedValue(_activenode.GetValue());
          if (_activenode.HasAttributes() == true) {
            // The arrays are cloned before ClearAttributes, because AddAttribute refills the same
            // lists while the loop reads them.
            string[] attr = (string[])_activenode.GetAttributeNames().ToArray().Clone();
            string[] val = (string[])_activenode.GetAttributeValues().ToArray().Clone();
            _activenode.ClearAttributes();
            for (int i = 0; i < attr.Length; i++) {
              _activenode.AddAttribute(attr[i], val[i]);
            }
          }
        }

        // The child is opened in the active node and in every ancestor's buffer, so each level's
        // XML contains the full subtree.
        _activenode.AddIndexedValue(dbcolName);

        XPathSegment p = _activenode.GetParent();
        while (p != null) {
          p.AddIndexedValue(dbcolName);
          p = p.GetParent();
        }
        _activenode = newnode;
      }
    }

    /**
     * Adds an attribute to all active nodes.
     */
    public void AddAttribute(string name, string value) {
      if (_activenode == null) {
        if (_cacheNode != null) {
          _cacheNode.AddAttribute(name, value);
        }
      }
      else {
        _activenode.AddAttribute(name, value);
        XPathSegment anode = _activenode.GetParent();
        while (anode != null) {
          anode.AddAttribute(name, value);
          anode = anode.GetParent();
        }
      }
    }

    /**
     * Add value to all active nodes.
     */
    public void AddText(string name, string value) {
      // Text that arrives with no open segment is dropped.
      if (_activenode == null) {
        return;
      }
      _activenode.AddValue(value);
      XPathSegment anode = _activenode.GetParent();
      while (anode != null) {
        anode.AddValue(value);
        // Each ancestor closes its buffered element right after its value is set, which keeps the
        // buffer depth in step with the element nesting.
        anode.EndIndex();
        anode = anode.GetParent();
      }
      // Moving to the parent means the next InsertPath attaches a sibling, not a grandchild.
      _activenode = _activenode.GetParent();
    }

    /**
     * Resets the current instance.
     */
    public void ReleaseAll() {
      _parent = null;
      _lastname.Clear();
      _activenode = null;
      if (innodes != null) {
        foreach (XPathTreeNode node in innodes) {
          node.ReleaseAll();
        }
        innodes.Clear();
        innodes = null;
      }
      if (_cached != null) {
        foreach (XPathSegment node in _cached) {
          node.Reset();
        }
        _cached.Clear();
        _cached = null;
      }
    }

    /**
     * Resets the current instance and all children instances.
     */
    public void Reset() {
      ReleaseAll();
      // This clears the indexer shared with all children, so every node built from this one loses
      // its repeat state too.
      _arryIndexer.Clear(); 
    }

    /// <summary>
    /// Searches from the most recent segment backwards. A match is converted to an indexed segment,
    /// and its first value and attributes are kept in the new buffer. When a segment's name is a
    /// prefix of the searched name, the search descends into that segment and returns what it finds
    /// there.
    /// </summary>
    bool goUp(TypedList<XPathSegment> nodes, string name) {
      if (nodes == null) {
        return(false);
      }
      else {
        int i = nodes.GetCount() - 1;
        while (i >= 0) {
          XPathSegment node = nodes.GetElement(i);
          if (node.GetName().Equals(name)) {
            string val = node.GetFirstValue();
            node.StartIndex(name, _keepRecrusion);
            node.AddIndexedValue(node.GetValue());
            // The value is re-added after StartIndex. With WriteCount at 1 it lands both in the
            // buffer and in the value list.
            node.AddValue(val);
            if (node.HasAttributes() == true) {
              string[] attr = (string[])node.GetAttributeNames().ToArray().Clone();
              string[] attrval = (string[])node.GetAttributeValues().ToArray().Clone();
              node.ClearAttributes(); // clear attributes
              for (int j = 0; j < attr.Length; j++) {
                node.AddAttribute(attr[j], attrval[j]);
              }
            }
              node.EndIndex();
              return(true);
          }
            if ((name.StartsWith(node.GetName()))) {
              bool found = goUp(node.GetChildren(), name);
              return(found);
            }
          i--;
        }
      }
      return(false);
    }
    
    public static readonly int Absent = 0;
    public static readonly int Single = 1;
    public static readonly int Multiple = 2;
    private string localName = "";
    private XPathTreeNode _parent = null;
    private TypedList<XPathTreeNode> innodes = null;
    private TypedHashtable<string, int> _arryIndexer = new TypedHashtable<string, int>();
    private TypedHashtable<string, int> _lastname = new TypedHashtable<string, int>();
    private TypedList<XPathSegment> _cached = null; 
    private XPathSegment _cacheNode = null;
    private XPathSegment _activenode = null;
    private bool _keepRecrusion = true;

    private XPathTreeNode(bool keepRecrusion, TypedHashtable<string, int> control) {
      _keepRecrusion = keepRecrusion;
      if (control != null) {
        _arryIndexer = control;
      }
    }
  }

}
