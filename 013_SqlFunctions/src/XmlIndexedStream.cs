/*
 * Collects the text of configured paths while XML is streamed and writes each path's pieces as one
 * joined value. Aggregate registers the requested keys and records how they use brackets and [0]
 * indexes. Start tags push matching paths onto elementStack and add the element name and
 * attributes to every open entry. End tags hand the buffered text to the stack, and completed
 * entries move into the collected lists. With aggregation on, TrackElement and FlushHolder follow
 * repeated elements through an XmlNodeHolder and repeatRoots. FlushCollected writes and clears
 * collected at the record path's end tag, in FlushResults, and in Finish.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
  internal class XmlIndexedStream : JsonXmlFlattenWriter
  {
    /// <summary>
    /// Set by SetAggregate. It enables holder tracking on start tags and keeps pending-path state
    /// across Begin.
    /// </summary>
    private bool aggregate;

    /// <summary>
    /// Passed unchanged to each new XmlNodeHolder.
    /// </summary>
    private bool holderOption;

    /// <summary>
    /// True only when Aggregate built a non-empty key map; it gates stack matching and the flush in
    /// Finish.
    /// </summary>
    private bool hasAggregateMap;

    private PropertyMap aggregateMap;

    /// <summary>
    /// Set when any aggregate key has a '[' after its first character.
    /// </summary>
    protected internal bool IsIndexed;

    /// <summary>
    /// Set by keys that pass the [0] test in Aggregate; array paths are then translated through
    /// flatMap before lookup.
    /// </summary>
    protected internal bool HasZeroIndex;

    /// <summary>
    /// Set when any aggregate key ends in ']'; it enables matching the bracketed form of the array
    /// path.
    /// </summary>
    protected internal bool HasBracketSuffix;

    /// <summary>
    /// Open matches whose text is still being built; a path already on the stack is never pushed
    /// again.
    /// </summary>
    private ElementStack elementStack;

    /// <summary>
    /// Maps each path to the text pieces gathered for it; the pieces are joined with no separator
    /// when flushed.
    /// </summary>
    private TypedHashtable<string, TypedList<string>> collected;

    /// <summary>
    /// Paths still expected in the current record; entries are removed as they are seen, and the
    /// map is dropped once empty.
    /// </summary>
    private PropertyMap pendingPaths;

    /// <summary>
    /// True while pendingPaths is being followed; it gates PrunePending, TrackElement, FlushHolder
    /// and the repeat-root check in FlushPath.
    /// </summary>
    private bool trackingPending;

    /// <summary>
    /// Paths found to repeat, each mapped to the writer.c() value at the moment it was registered.
    /// </summary>
    private TypedHashtable<string, string> repeatRoots;

    /// <summary>
    /// Holder building the text of the current repeated element; null when none is open.
    /// </summary>
    private XmlNodeHolder currentHolder;

    /// <summary>
    /// Parallel to attributeValues: entry i of each list is one attribute of the last tracked
    /// element, kept for use on the next start tag.
    /// </summary>
    private TypedList<string> attributeNames;

    private TypedList<string> attributeValues;

    public override void Begin(ItemList<string> items)
    {
      base.Begin(items);
      // In aggregate mode, pending-path state survives Begin; otherwise tracking is switched off
      // and the map is dropped.
      if (this.aggregate)
        return;
      this.trackingPending = false;
      if (this.pendingPaths != null)
        this.pendingPaths.Clear();
      this.pendingPaths = null;
    }

    public override void Finish()
    {
      if (this.hasAggregateMap)
      {
        this.FlushCollected();
      }
      base.Finish();
    }

    public override void SetAggregate(bool value) => this.aggregate = value;

    public override void WriteRecord(PropertyMap map)
    {
      base.WriteRecord(map);
      // With a filter, every PathMap key becomes a pending path, and PrunePending removes each one
      // as it appears.
      if (this.hasFilter)
      {
        this.pendingPaths = new PropertyMap(this.PathMap.GetCount());
        IObjectHolder keys = this.PathMap.GetKeys();
        while (keys.IsDirty())
          this.pendingPaths.ReplaceValue((string) keys.GetObject(), "");
        this.trackingPending = true;
      }
      else
        this.trackingPending = false;
    }

    public override void Aggregate(PropertyMap map)
    {
      this.aggregateMap = this.BuildKeyMap(map, this.LowerCaseKeys, false);
      this.hasAggregateMap = this.aggregateMap != null && this.aggregateMap.GetCount() > 0;
      if (!this.hasAggregateMap)
        return;
      IObjectHolder keys = this.aggregateMap.GetKeys();
      while (keys.IsDirty())
      {
        string key = (string) keys.GetObject();
        string attribute = "";
        int at = key.IndexOf('@');
        // Only an '@' after the first character causes slicing at that position; a leading '@'
        // leaves the key whole.
        if (at > 0)
        {
          attribute = StringSlicer.c(key, at);
          key = StringSlicer.g(key, 0, at);
        }
        if (!this.HasBracketSuffix && key.EndsWith("]"))
          this.HasBracketSuffix = true;
        if (key.IndexOf('[') > 0)
        {
          this.IsIndexed = true;
          // This holds when [0] is absent from a key longer than two characters, or appears before
          // the end. For a[0]/b, 1 < 3 holds; for a/b[0], 3 < 3 fails and the key is skipped.
          if (key.IndexOf("[0]") < key.Length - 3)
          {
            this.HasZeroIndex = true;
            string unindexed = Utilities.ReplaceIfNotEmpty(key, "[0]", "");
            if (key.EndsWith("[0]"))
              key = StringSlicer.g(key, 0, key.Length - 3);
            // flatMap maps the unindexed path plus attribute part to the key, so later lookups by
            // plain array path find the configured form.
            this.flatMap.SetItem(unindexed + attribute, key + attribute);
          }
        }
      }
    }

    public override void WriteStartElement(string uri, string localName, string qName, bool empty)
    {
      if (this.Error != null)
        return;
      // Captured before the base call updates arrayPath, so TrackElement receives the previous
      // element's array path.
      string str = this.arrayPath.ToString();
      try
      {
        // The previous holder may be written before the base sees the new start tag; an error here
        // skips the base call too.
        if (this.aggregate)
          this.FlushHolder(uri, localName, qName, empty);
      }
      catch (Exception ex)
      {
        this.Error = ex;
        return;
      }
      base.WriteStartElement(uri, localName, qName, empty);
      if (!this.writer.U())
        return;
      try
      {
        if (this.hasAggregateMap)
        {
          string s1 = this.currentPath.ToString();
          // Pushed only if it is an aggregate key not already stacked, so nested repeats of one
          // path keep a single entry.
          if (this.aggregateMap.ContainsKey(s1) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(s1)))
            this.elementStack.Push(s1);
          if (this.IsIndexed)
          {
            string s2 = this.arrayPath.ToString();
            if (this.HasZeroIndex && this.flatMap.ContainsKey(s2))
              s2 = this.flatMap.GetItem(s2);
            if (this.aggregateMap.ContainsKey(s2) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(s2)))
              this.elementStack.Push(s2);
            if (this.HasBracketSuffix)
            {
              // The bracketed candidate is built from nameStack and matched as a separate
              // aggregate key.
              string indexed = s2 + "[" + this.nameStack.g(this.nameStack.f() - 2) + "]";
              if (this.aggregateMap.ContainsKey(indexed) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(indexed)))
                this.elementStack.Push(indexed);
            }
          }
          if (!this.elementStack.IsEmpty())
          {
            // Every open entry records this element's name, plus its attributes when emitRepeats
            // is set.
            this.elementStack.AddNameToAll(localName);
            if (this.emitRepeats)
            {
              int length = this.parameters.g();
              for (int index = 0; index < length; ++index)
                this.elementStack.AddAttributeToAll(this.parameters.B(index), this.parameters.f(index));
            }
          }
        }
        if (!this.aggregate)
          return;
        this.TrackElement(str, uri, localName, qName, empty);
      }
      catch (Exception ex)
      {
        this.Error = ex;
      }
    }

    public override void WriteEndElement(string uri, string localName, string qName, bool empty)
    {
      if (this.Error != null)
        return;
      try
      {
        if (!this.elementStack.IsEmpty())
        {
          // Buffered text goes to all open entries; then each entry reported as pending is
          // appended to collected under its name, creating the list on first use, and popped.
          this.elementStack.SetTextOnAll(this.buffer.ToString());
          this.elementStack.ClearAll();
          while (this.elementStack.CurrentIsPending())
          {
            if (this.collected.ContainsKey(this.elementStack.CurrentName()))
              this.collected.GetItem(this.elementStack.CurrentName()).Add(this.elementStack.CurrentText());
            else
              this.collected.SetItem(this.elementStack.CurrentName(), new TypedList<string>()
              {
                this.elementStack.CurrentText()
              });
            this.elementStack.Pop();
          }
        }
        // Holder text is added to an existing list for its name, or starts a new list only when
        // the name is a registered repeat root.
        if (this.currentHolder != null)
        {
          this.currentHolder.SetText(this.buffer.ToString());
          this.currentHolder.Pop();
          if (this.collected.ContainsKey(this.currentHolder.GetName()))
            this.collected.GetItem(this.currentHolder.GetName()).Add(this.currentHolder.ToString());
          else if (this.repeatRoots.ContainsKey(this.currentHolder.GetName()))
            this.collected.SetItem(this.currentHolder.GetName(), new TypedList<string>()
            {
              this.currentHolder.ToString()
            });
        }
        // At the end tag whose path equals writer.c(), collected text is written before the base
        // handles the end tag.
        if (this.writer.U() && this.collected.GetCount2() > 0 && this.currentPath.ToString().Equals(this.writer.c()))
          this.FlushCollected();
        base.WriteEndElement(uri, localName, qName, empty);
      }
      catch (Exception ex)
      {
        this.Error = ex;
      }
      finally
      {
      }
    }

    protected internal override void FlushResults()
    {
      if (this.writer.U() && this.collected.GetCount2() > 0)
        this.FlushCollected();
      base.FlushResults();
    }

    protected internal override void FlushPath(string path)
    {
      // Pending paths are pruned first; a repeat-root array path is then written through
      // FlushValue instead of the base FlushPath.
      this.PrunePending();
      if (this.trackingPending)
      {
        string s = this.arrayPath.ToString();
        if (this.flatMap.ContainsKey(s))
          s = this.flatMap.GetItem(s);
        if (this.repeatRoots.ContainsKey(s))
        {
          base.FlushValue(path, true);
          return;
        }
      }
      base.FlushPath(path);
    }

    /// <summary>
    /// Example: a path whose list holds A and B is written as AB together with that path's PathMap
    /// value; collected is cleared afterwards.
    /// </summary>
    private void FlushCollected()
    {
      IObjectHolder keys = this.collected.GetKeyList();
      while (keys.IsDirty())
      {
        string str = (string) keys.GetObject();
        TypedList<string> values = this.collected.GetItem(str);
        TextBuilder builder = new TextBuilder();
        foreach (string s in values)
          builder.uS(s);
        this.writer.j(str, (string) this.PathMap.GetValue(str), builder.ToString());
      }
      this.collected.Clear();
    }

    private void PrunePending()
    {
      if (!this.trackingPending || this.pendingPaths == null)
        return;
      string s1 = this.currentPath.ToString();
      if (this.pendingPaths.ContainsKey(s1))
        this.pendingPaths.Remove(s1);
      string s2 = this.arrayPath.ToString();
      if (this.hasZeroIndex && this.flatMap.ContainsKey(s2))
        s2 = this.flatMap.GetItem(s2);
      if (this.hasArray)
      {
        string s3 = s2 + "[" + this.nameStack.A() + "]";
        if (this.pendingPaths.ContainsKey(s3))
          this.pendingPaths.Remove(s3);
      }
      if (this.hasArrayIndex && this.pendingPaths.ContainsKey(s2))
        this.pendingPaths.Remove(s2);
      // Once every pending path has been seen, tracking turns off and FlushPath stops checking
      // repeat roots.
      if (this.pendingPaths.GetCount() != 0)
        return;
      this.pendingPaths = null;
      this.trackingPending = false;
    }

    private void FlushHolder(string uri, string localName, string qName, bool empty)
    {
      // Acts only while tracking, with repeat roots registered and a holder whose name already has
      // collected text.
      if (!this.trackingPending || this.repeatRoots.GetCount2() <= 0 || (this.currentHolder == null || !this.collected.ContainsKey(this.currentHolder.GetName())))
        return;
      // str1 is the path of the new element: the current path plus localName, or the array path
      // plus localName, with a bracket suffix when nameStack.A() is positive.
      string str1 = this.arrayPath.B() <= 0 ? this.currentPath.ToString() + "/" + localName : this.arrayPath.ToString() + (this.nameStack.A() > 0 ? "[" + this.nameStack.A() + "]" : "") + "/" + localName;
      // A start tag on the holder's own path keeps collecting; any other tag writes the holder's
      // joined text, removes it from collected and drops the holder.
      if (this.currentHolder.GetName().Equals(str1) || !this.collected.ContainsKey(this.currentHolder.GetName()))
        return;
      TypedList<string> values = this.collected.GetItem(this.currentHolder.GetName());
      TextBuilder builder = new TextBuilder();
      foreach (string s in values)
        builder.uS(s);
      this.writer.j(this.currentHolder.GetName(), (string) this.PathMap.GetValue(this.currentHolder.GetName()), builder.ToString());
      this.collected.RemoveItem(this.currentHolder.GetName());
      this.currentHolder.Release();
      this.currentHolder = null;
    }

    private void TrackElement(string previousPath, string uri, string localName, string qName, bool empty)
    {
      if (!this.trackingPending)
        return;
      bool flag = false;
      // Only when currentBase is longer than writer.c() is the element checked against paths
      // already emitted.
      if (this.currentBase.Length > this.writer.c().Length)
      {
        if (this.emittedPaths.ContainsKey(this.currentBase))
        {
          // Up to three candidates are pushed: currentBase, the previous array path, and its
          // bracketed form. Each gets the last segment of currentBase as its name and the
          // attributes remembered from the previous start tag.
          if (this.PathMap.ContainsKey(this.currentBase) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(this.currentBase)))
          {
            this.elementStack.Push(this.currentBase);
            this.elementStack.AddNameAt(StringSlicer.c(this.currentBase, this.currentBase.LastIndexOf('/') + 1), this.elementStack.Count() - 1);
            if (this.attributeNames.GetCount() > 0)
            {
              for (int index = 0; index < this.attributeNames.GetCount(); ++index)
                this.elementStack.AddAttributeAt(this.attributeNames.GetElement(index), this.attributeValues.GetElement(index), this.elementStack.Count() - 1);
            }
            // A match hands collection to elementStack, so pending paths are dropped and flag
            // blocks the holder branch below.
            this.pendingPaths = null;
            flag = true;
          }
          if (this.hasArrayIndex)
          {
            if (this.hasZeroIndex && this.flatMap.ContainsKey(previousPath))
              previousPath = this.flatMap.GetItem(previousPath);
            if (this.PathMap.ContainsKey(previousPath) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(previousPath)))
            {
              this.elementStack.Push(previousPath);
              this.elementStack.AddNameAt(StringSlicer.c(this.currentBase, this.currentBase.LastIndexOf('/') + 1), this.elementStack.Count() - 1);
              if (this.attributeNames.GetCount() > 0)
              {
                for (int index = 0; index < this.attributeNames.GetCount(); ++index)
                  this.elementStack.AddAttributeAt(this.attributeNames.GetElement(index), this.attributeValues.GetElement(index), this.elementStack.Count() - 1);
              }
              this.pendingPaths = null;
              flag = true;
            }
            if (this.hasArray)
            {
              string indexed = previousPath + "[" + this.nameStack.g(this.nameStack.f() - 2) + "]";
              if (this.PathMap.ContainsKey(indexed) && (this.elementStack.IsEmpty() || !this.elementStack.ContainsName(indexed)))
              {
                this.elementStack.Push(indexed);
                this.elementStack.AddNameAt(StringSlicer.c(this.currentBase, this.currentBase.LastIndexOf('/') + 1), this.elementStack.Count() - 1);
                if (this.attributeNames.GetCount() > 0)
                {
                  for (int index = 0; index < this.attributeNames.GetCount(); ++index)
                    this.elementStack.AddAttributeAt(this.attributeNames.GetElement(index), this.attributeValues.GetElement(index), this.elementStack.Count() - 1);
                }
                this.pendingPaths = null;
                flag = true;
              }
            }
          }
        }
        // This element's attributes are remembered for the next start tag.
        if (this.emitRepeats)
        {
          this.attributeNames.Clear();
          this.attributeValues.Clear();
          int length = this.parameters.g();
          for (int index = 0; index < length; ++index)
          {
            this.attributeNames.Add(this.parameters.B(index));
            this.attributeValues.Add(this.parameters.f(index));
          }
        }
        // Once the stack has taken over, the open holder is reset and discarded.
        if (flag && this.currentHolder != null)
        {
          this.currentHolder.ResetAll();
          this.currentHolder = null;
        }
      }
      if (!flag)
      {
        string key = this.arrayPath.ToString();
        if (this.flatMap.ContainsKey(key))
          key = this.flatMap.GetItem(key);
        // A configured path not yet emitted starts a new holder. If nameStack.A() is positive, the
        // path is first registered as a repeat root, writer.g is called with it, and any open
        // holder's text moves into collected.
        if (this.PathMap.ContainsKey(key) && !this.emittedPaths.ContainsKey(this.currentPath.ToString()))
        {
          if (this.nameStack.A() > 0 && !this.repeatRoots.ContainsKey(key))
          {
            this.repeatRoots.SetItem(key, this.writer.c());
            this.writer.g(key);
            if (this.currentHolder != null)
            {
              // SetItem replaces any list already stored under the holder's name with this single
              // entry.
              this.collected.SetItem(this.currentHolder.GetName(), new TypedList<string>()
              {
                this.currentHolder.ToString()
              });
              this.currentHolder.ResetAll();
            }
            this.pendingPaths = null;
          }
          this.currentHolder = new XmlNodeHolder(key, this.holderOption);
          this.currentHolder.Start(localName);
          if (this.emitRepeats)
          {
            this.attributeNames.Clear();
            this.attributeValues.Clear();
            int num = this.parameters.g();
            for (int index = 0; index < num; ++index)
            {
              this.currentHolder.AddAttribute(this.parameters.B(index), this.parameters.f(index));
              this.attributeNames.Add(this.parameters.B(index));
              this.attributeValues.Add(this.parameters.f(index));
            }
          }
        }
        else if (this.PathMap.ContainsKey(this.currentPath.ToString()) && this.emitRepeats)
        {
          // A configured current path that gets no holder still has its attributes remembered.
          this.attributeNames.Clear();
          this.attributeValues.Clear();
          int length = this.parameters.g();
          for (int index = 0; index < length; ++index)
          {
            this.attributeNames.Add(this.parameters.B(index));
            this.attributeValues.Add(this.parameters.f(index));
          }
        }
      }
      // Whichever branch ran, open stack entries record this element's name and attributes.
      if (this.elementStack.IsEmpty())
        return;
      this.elementStack.AddNameToAll(localName);
      if (!this.emitRepeats)
        return;
      int length1 = this.parameters.g();
      for (int index = 0; index < length1; ++index)
        this.elementStack.AddAttributeToAll(this.parameters.B(index), this.parameters.f(index));
    }
  }
}
