/*
 * Wraps two DirectoryEngine instances and exposes XPath-style navigation of a parsed response
 * through named settings. A response passed to ReportResponse is loaded into Secondary and parsed,
 * and the accessors then read children, element, parent, path, subtree and text from Secondary's
 * current position. Primary is only reset and set to build a DOM here. Init runs at construction
 * and again on Restart, so both engines start each run freshly configured.
 */
namespace SqlFunctions
{
  internal abstract class XPathExpressionBase : TransferBase
  {
    protected internal DirectoryEngine Primary;
    protected internal DirectoryEngine Secondary;
    private ByteBuffer4 numberBuffer = new ByteBuffer4();

    /// <summary>
    /// The engines are created before Init runs because Init resets and configures both of them.
    /// </summary>
    public XPathExpressionBase(object paramObject1, object paramObject2)
      : base(paramObject1, paramObject2)
    {
      this.Primary = new DirectoryEngine(paramObject1, paramObject2);
      this.Secondary = new DirectoryEngine(paramObject1, paramObject2);
      Init();
    }

    private void Init()
    {
      GetFragmentSize();
      IsOverwrite();
      this.numberBuffer.Clear();
    }

    /// <summary>
    /// Despite its name, this returns Secondary's children at the current path.
    /// </summary>
    public HeaderList GetLocalFilePath()
    {
      return this.Secondary.GetChildren();
    }

    public int ChildCount()
    {
      return this.Secondary.GetChildCount();
    }

    public string ElementValue()
    {
      return this.Secondary.GetElement();
    }

    public string HasPendingData()
    {
      return this.Secondary.GetParent();
    }

    public string PathValue()
    {
      return this.Secondary.GetPath();
    }

    public void SetPath(string paramString)
    {
      this.Secondary.SetPath(paramString);
    }

    public string CreateCryptor()
    {
      return this.Secondary.GetSubtree();
    }

    public string GetEncryptionKey()
    {
      return this.Secondary.GetText();
    }

    public override void Restart()
    {
      base.Restart();
      Init();
    }

    /// <summary>
    /// Settings whose key matches none of the X keys go to the base class; matched keys are
    /// read-only unless the key is XPath.
    /// </summary>
    protected internal override string ApplySetting(IniSetting paramSetting)
    {
      int index;
      if (paramSetting.KeyMatches("XChildCount"))
      {
        // A matched key given with an assignment skips its return and falls through to the empty
        // string at the end.
        if (paramSetting.HasNoAssignment())
          return ChildCount().ToString();
      }
      else if (paramSetting.KeyMatches("XChildName"))
      {
        if (paramSetting.HasNoAssignment())
        {
          index = paramSetting.GetIndex();
          // An index outside 0 to ChildCount()-1 returns the empty string instead of reading a
          // child; with 3 children, index 3 gives "".
          if ((index >= 0) && (index < ChildCount()))
            return ((DomNode)GetLocalFilePath().GetItem(index)).GetName();
        }
      }
      else if (paramSetting.KeyMatches("XChildXText"))
      {
        if (paramSetting.HasNoAssignment())
        {
          index = paramSetting.GetIndex();
          if ((index >= 0) && (index < ChildCount()))
            return ((DomNode)GetLocalFilePath().GetItem(index)).GetText();
        }
      }
      else if (paramSetting.KeyMatches("XElement"))
      {
        if (paramSetting.HasNoAssignment())
          return ElementValue();
      }
      else if (paramSetting.KeyMatches("XParent"))
      {
        if (paramSetting.HasNoAssignment())
          return HasPendingData();
      }
      else if (paramSetting.KeyMatches("XPath"))
      {
        if (paramSetting.HasNoAssignment())
          return PathValue();
        // Assigning XPath moves Secondary to the given path and returns the empty string.
        SetPath(paramSetting.GetValue());
      }
      else if (paramSetting.KeyMatches("XSubTree"))
      {
        if (paramSetting.HasNoAssignment())
          return CreateCryptor();
      }
      else if (paramSetting.KeyMatches("XText"))
      {
        if (paramSetting.HasNoAssignment())
          return GetEncryptionKey();
      }
      else
      {
        return base.ApplySetting(paramSetting);
      }
      return "";
    }

    /// <summary>
    /// Secondary is reset and reconfigured before the length check, so an empty response leaves it
    /// reset with nothing parsed.
    /// </summary>
    protected internal override void ReportResponse(ByteBuffer4 paramBuffer)
    {
      IsOverwrite();
      if (paramBuffer.GetLength() == 0)
        return;
      this.Secondary.SetInput(paramBuffer.GetString());
      this.Secondary.Parse();
    }

    internal void GetFragmentSize()
    {
      this.Primary.Reset();
      this.Primary.SetBuildDom(true);
    }

    /// <summary>
    /// Reset clears Secondary's earlier configuration, so the two Config options are applied again
    /// after every reset.
    /// </summary>
    internal void IsOverwrite()
    {
      this.Secondary.Reset();
      this.Secondary.SetBuildDom(true);
      ((CryptoSettingsBase)this.Secondary).Config("StringProcessingOptions=1");
      ((CryptoSettingsBase)this.Secondary).Config("ResolveXPathOnSet=False");
    }

    /// <summary>
    /// True when CompareText returns 0 for "true" against the text at the current path.
    /// </summary>
    internal bool Abort()
    {
      return CompareText("true", GetEncryptionKey()) == 0;
    }

    /// <summary>
    /// The text at the current path is copied into the shared number buffer, which converts it;
    /// ParseLong works the same way.
    /// </summary>
    internal int ParseInt()
    {
      this.numberBuffer.SetString(GetEncryptionKey());
      return this.numberBuffer.ToInt();
    }

    internal long ParseLong()
    {
      this.numberBuffer.SetString(GetEncryptionKey());
      return this.numberBuffer.ToLong();
    }

    /// <summary>
    /// Builds the path as prefix, "/[", index, "]" and suffix; e.g. "a", 2, "/b" gives "a/[2]/b".
    /// </summary>
    internal void SetIndexedPath(string paramString, int paramInt, string paramString1)
    {
      SetPath(paramString + "/[" + paramInt + "]" + paramString1);
    }

    internal bool HasValue(string paramString)
    {
      return this.Secondary.LoadXml(paramString);
    }

    /// <summary>
    /// On a match the text at the matched path is copied into paramBuffer, and the path saved
    /// before the check is put back so the caller's position is kept.
    /// </summary>
    internal bool TryCapture(string paramString, ByteBuffer4 paramBuffer)
    {
      string str = this.Secondary.GetPath();
      bool result;
      if (!MatchesName(paramString))
      {
        result = false;
      }
      else
      {
        paramBuffer.SetString(this.Secondary.GetText());
        this.Secondary.SetPath(str);
        result = true;
      }
      return result;
    }

    internal bool MatchesName(string paramString)
    {
      return this.Secondary.HasXPath(paramString);
    }

    /// <summary>
    /// The two strings are joined with no separator, e.g. "ns:" and "item" are checked as
    /// "ns:item".
    /// </summary>
    internal bool MatchesPrefixed(string paramString1, string paramString2)
    {
      bool matched = MatchesName(paramString1 + paramString2);
      return matched;
    }
  }
}
