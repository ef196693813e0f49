/*
 * Flattens each streamed XML record into path/value pairs by first building an XPathTreeNode tree
 * and writing it out once the record is complete. While writer.U() holds, WriteStartElement and
 * WriteEndElement grow the tree. A start tag whose currentPath.B() equals the length of writer.c()
 * opens a child node, and the matching end tag climbs back; deeper tags are inserted as paths into
 * the open node. Flush hands the top-level children to WriteNode, which writes one row per node
 * and expands repeated segments through WriteNodeEntry. Any exception is stored in Error, and
 * after that element events return at once.
 */
using System;

namespace SqlFunctions
{
  internal class XmlFlattenWriter : JsonXmlWriter
  {
    /// <summary>
    /// Caps how many indexed copies WriteNodeEntry writes per repeated path. 0 turns indexed output
    /// off and a negative value leaves it uncapped; with 2, only positions 0 and 1 are written.
    /// </summary>
    protected internal int MaxDepth;

    /// <summary>
    /// Nesting limit for indexed expansion: indexing stops once the depth argument reaches this
    /// value, so at 1 only the outermost repeated level is indexed.
    /// </summary>
    private int maxNestedDepth;

    /// <summary>
    /// When true, single and indexed segments with children expand into their child paths instead
    /// of contributing only their first value.
    /// </summary>
    protected internal bool CollapseArrays;

    /// <summary>
    /// Threshold that unforced flushes compare against rowIndex.
    /// </summary>
    protected internal int ArrayCount;

    /// <summary>
    /// When true, values joined for one repeated path are separated by CRLF; otherwise they are
    /// concatenated directly.
    /// </summary>
    private bool separateWithNewLines;

    /// <summary>
    /// Node that element events add to; it moves down on record-level start tags and back up on
    /// their end tags.
    /// </summary>
    protected internal XPathTreeNode CurrentNode;

    private TypedHashtable<string, string> aggregated;

    /// <summary>
    /// Counts the written nodes for which writer.A() returned true; Flush resets it to 0 before
    /// writing.
    /// </summary>
    protected internal int rowIndex;

    public override void Finish()
    {
      // With a root path, the writer moves up one level before the forced flush so that the flush
      // runs from the parent node.
      if (this.hasRootPath && this.writer.U() && this.CurrentNode.GetParent() != null)
        this.CurrentNode = this.CurrentNode.GetParent();
      this.Flush(true);
      this.CurrentNode.Reset();
      base.Finish();
    }

    public override TypedHashtable<string, string> GetFlattened() => this.writer.B();

    public override TypedHashtable<string, string> GetAggregated() => this.aggregated;

    public override void WriteRecord(PropertyMap map)
    {
      // Element maps are rejected by this writer; the exception message names the writers that
      // accept them.
      throw new DetailedException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
    }

    public override void WriteStartElement(string uri, string localName, string qName, bool empty)
    {
      if (this.Error != null)
        return;
      // With a root path, before writer.U() holds and while currentPath.B() is 0, a '/' child is
      // added and becomes the current node.
      if (this.hasRootPath && !this.writer.U() && this.currentPath.B() == 0)
        this.CurrentNode = this.CurrentNode.AddChild("/", "");
      base.WriteStartElement(uri, localName, qName, empty);
      if (!this.writer.U())
        return;
      try
      {
        if (this.currentPath.B() == this.writer.c().Length)
          this.CurrentNode = this.CurrentNode.AddChild(this.currentPath.ToString(), this.elementName);
        else
          this.CurrentNode.InsertPath(this.currentPath.ToString(), this.elementName);
        if (!this.emitRepeats)
          return;
        int length = this.parameters.g();
        for (int index = 0; index < length; ++index)
          this.CurrentNode.AddAttribute(this.parameters.B(index), this.parameters.f(index));
      }
      catch (Exception ex)
      {
        // The exception is stored instead of thrown, so the Error check at the top of each handler
        // makes later events no-ops.
        this.Error = ex;
      }
    }

    public override void WriteEndElement(string uri, string localName, string qName, bool empty)
    {
      if (this.Error != null)
        return;
      try
      {
        if (this.writer.U())
        {
          // Buffered text is attached under the full path before the node may be closed below.
          this.CurrentNode.AddText(this.currentPath.ToString(), this.buffer.ToString());
          if (this.currentPath.B() == this.writer.c().Length)
            this.CurrentNode = this.CurrentNode.GetParent();
        }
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

    protected internal override void FlushResults() => this.Flush(false);

    protected internal virtual void Flush(bool force)
    {
      // An unforced flush waits until rowIndex reaches ArrayCount and the current node has no
      // parent; a forced flush from Finish skips both checks.
      if (!force && (this.rowIndex < this.ArrayCount || this.CurrentNode.GetParent() != null))
        return;
      this.rowIndex = 0;
      if (this.CurrentNode.HasChildren())
      {
        TypedList<XPathTreeNode> children = this.CurrentNode.GetChildren();
        int index = 0;
        while (index < children.GetCount())
        {
          this.WriteNode(children.GetElement(index));
          ++index;
        }
      }
      // Written children are then released from the current node.
      this.CurrentNode.ReleaseAll();
    }

    protected internal virtual void WriteNode(XPathTreeNode node)
    {
      this.writer.s(node.GetName());
      TypedHashtable<string, int> counts = node.GetCounts();
      // These tables start empty for each node: indexes numbers the repeats of each path and
      // values gathers joined text for multi-valued paths.
      TypedHashtable<string, int> indexes = new TypedHashtable<string, int>();
      TypedHashtable<string, TextBuilder> values = new TypedHashtable<string, TextBuilder>();
      this.WriteAttributes(node.GetName(), node.GetSegment());
      for (int segmentIndex = 0; segmentIndex < node.GetCount(); ++segmentIndex)
        this.WriteSegment(node.GetSegmentAt(segmentIndex), counts, indexes, values, 0);
      // Joined multi-valued text is written once per path, after all segments, so each path gets a
      // single combined value.
      if (values.GetCount2() > 0)
      {
        IObjectHolder keys = values.GetKeyList();
        while (keys.IsDirty())
        {
          string s = (string) keys.GetObject();
          this.WriteValue2(s, values.GetItem(s).ToString());
        }
      }
      if (node.HasChildren())
      {
        TypedList<XPathTreeNode> children = node.GetChildren();
        for (int index = 0; index < children.GetCount(); ++index)
          this.WriteNode(children.GetElement(index));
      }
      if (this.writer.A())
        ++this.rowIndex;
      this.writer.O();
      // Calls the base FlushResults rather than this class's override, so writing a node never
      // re-enters Flush.
      base.FlushResults();
    }

    private void WriteSegment(XPathSegment segment, TypedHashtable<string, int> counts, TypedHashtable<string, int> indexes, TypedHashtable<string, TextBuilder> values, int depth) => this.WriteNodeEntry(segment.GetName(), segment, counts, indexes, values, depth);

    protected internal virtual void WriteNodeEntry(string path, XPathSegment segment, TypedHashtable<string, int> counts, TypedHashtable<string, int> indexes, TypedHashtable<string, TextBuilder> values, int depth)
    {
      // A segment name missing from counts yields -1.
      int kind = counts.ContainsKey(segment.GetName()) ? counts.GetItem(segment.GetName()) : -1;
      if (kind == XPathTreeNode.Absent)
      {
        this.WriteValue2(path, segment.GetFirstValue());
        this.WriteAttributes(path, segment);
      }
      else if (kind == XPathTreeNode.Single)
      {
        if (this.CollapseArrays)
        {
          this.WriteAttributes(path, segment);
          if (segment.HasChildren())
          {
            foreach (XPathSegment child in segment.GetChildren())
              this.WriteNodeEntry(path + "/" + child.GetValue(), child, counts, indexes, values, depth);
          }
        }
        else
        {
          // A non-collapsed single segment is recorded in aggregated and contributes only its
          // first value.
          this.aggregated.SetItem(path, "");
          this.WriteValue2(path, segment.GetFirstValue());
        }
      }
      else if (kind == XPathTreeNode.Multiple)
      {
        this.aggregated.SetItem(path, "");
        if (!values.ContainsKey(path))
          values.SetItem(path, new TextBuilder());
        TextBuilder builder = values.GetItem(path);
        // Example: values a then b give a, CRLF, b with separateWithNewLines set, and ab without
        // it.
        if (this.separateWithNewLines && builder.B() > 0)
          builder.uS("\r\n");
        builder.uS(segment.GetFirstValue());
        // Indexed copies are written only when MaxDepth is nonzero and depth is below
        // maxNestedDepth; otherwise the joined value is all this path gets.
        if (!this.HasMaxDepth() || depth >= this.maxNestedDepth)
          return;
        int position = 0;
        // Positions are counted per path within the node: the first repeat gets 0, the next 1, and
        // so on.
        if (!indexes.ContainsKey(path))
          indexes.SetItem(path, position);
        else
          indexes.SetItem(path, position = indexes.GetItem(path) + 1);
        if (this.MaxDepth >= 0 && position >= this.MaxDepth)
          return;
        path = path + "[" + position + "]";
        // The indexed path, such as item[1], then gets a leaf value, an aggregated first value, or
        // its children expanded one level deeper.
        if (!segment.HasChildren())
        {
          this.WriteValue2(path, segment.GetValues().GetItem(0));
          this.WriteAttributes(path, segment);
        }
        else if (!this.CollapseArrays)
        {
          this.aggregated.SetItem(path, "");
          this.WriteValue2(path, segment.GetFirstValue());
        }
        else
        {
          this.WriteAttributes(path, segment);
          foreach (XPathSegment child in segment.GetChildren())
            this.WriteNodeEntry(path + "/" + child.GetValue(), child, counts, indexes, values, depth + 1);
        }
      }
    }

    protected internal override void WriteRepeatAttributes()
    {
    }

    /// <summary>
    /// This override and its empty neighbours make these base-class calls do nothing in this
    /// writer.
    /// </summary>
    protected internal override void FlushPath(string path)
    {
    }

    protected internal override void WriteEntry(string path, string name, string value, bool isAttribute)
    {
    }

    protected internal virtual void OnFlattened(string path, string value)
    {
    }

    /// <summary>
    /// Every value this class writes goes through this virtual, so a subclass can redirect all
    /// output here.
    /// </summary>
    protected internal virtual void WriteValue2(string path, string value) => this.writer.y(path, value);

    protected internal void WriteAttributes(string path, XPathSegment segment)
    {
      // Attributes are written only when emitRepeats is set, each under a path@name key.
      if (!this.emitRepeats || !segment.HasAttributes())
        return;
      int count = segment.GetAttributeNames().CountItems();
      for (int index = 0; index < count; ++index)
        this.WriteValue2(path + "@" + segment.GetAttributeNames().GetItem(index), segment.GetAttributeValues().GetItem(index));
    }

    private bool HasMaxDepth() => this.MaxDepth != 0;
  }
}
