/*
 * Builds an ElementNode tree from BSON reader callbacks and passes each callback on, unchanged, to
 * an optional downstream binder. The constructor creates a BsonReader that reports back to this
 * instance, so bytes given to FeedBytes return as BeginElement, value-setter and CloseContainer
 * calls. BeginElement hangs a new node under the current one and makes it current. Value setters
 * write into the current node, and CloseContainer steps back to its parent. GetChildren then reads
 * the child list under the top node.
 */
using System;


namespace MongoDbProvider
{
  internal sealed class DocumentBuilder : IParameterBinder
  {
    private BsonReader reader;
    /// <summary>
    /// Node the value setters write into; it starts as an unnamed placeholder that becomes the
    /// parent of the first element.
    /// </summary>
    private ElementNode current;

    private IParameterBinder downstream = null;

    public DocumentBuilder(IParameterBinder a)
    {
      reader = new BsonReader(this);
      this.current = new ElementNode();
      downstream = a;
    }

    public DocumentBuilder() : this(null)
    {
    }

    public void FeedBytes(byte[] a, int b, int c)
    {
      reader.Feed(a, b, c);
    }

    public ItemList<ElementNode> GetChildren()
    {
      bool cz = this.current == null;
      if (cz)
      {
        ItemList<ElementNode> ret = new ItemList<ElementNode>();
        return ret;
      }

      // If current has a parent, that parent's children are returned, otherwise current's own; the
      // list can be null when that node never received a child.
      var it = TopOf(this.current);
      return it.GetChildList();
    }

    public void SetStringValue(string a)
    {

      this.current.Value = a;

      // Type 5 is the BSON binary type, whose subtype the reader reports separately and which is
      // kept on the node.
      if (reader.CurrentType() == 5)
      {
        this.current.Subtype = (byte)reader.CurrentSubtype();
      }

      if (downstream != null)
      {
        downstream.SetStringValue(a);
      }
    }

    public void CloseContainer(string a)
    {
      // Steps up one level; closing past the placeholder root leaves current null, after which
      // GetChildren returns a new empty list and value setters need a BeginElement first.
      this.current = this.current.Parent;
      if (downstream != null)
      {
        downstream.CloseContainer(a);
      }
    }

    public void WriteTypedValue(int a, string b)
    {
      if (downstream != null)
      {
        downstream.WriteTypedValue(a, b);
      }
    }

    public void BeginElement(string a, int b)
    {
      ElementNode c = new ElementNode();
      c.Name = a;
      c.Type = (byte)b;

      if (this.current != null)
      {

        Attach(this.current, c);
      }

      this.current = c;

      if (downstream != null)
      {
        downstream.BeginElement(a, b);
      }
    }

    public void SetInt64Value(long a)
    {
      this.current.Value = a;
      if (downstream != null)
      {
        downstream.SetInt64Value(a);
      }
    }

    public void SetInt32Value(int a)
    {
      this.current.Value = a;
      if (downstream != null)
      {
        downstream.SetInt32Value(a);
      }
    }

    public void SetDecimalValue(decimal? a)
    {
      // A null decimal leaves the node's value as it was but is still forwarded downstream;
      // SetDoubleValue behaves the same way.
      if (a != null)
      {
        this.current.Value = a;
      }
      if (downstream != null)
      {
        downstream.SetDecimalValue(a);
      }
    }

    public void SetDoubleValue(double? a)
    {
      if (a != null)
      {
        this.current.Value = a;
      }
      if (downstream != null)
      {
        downstream.SetDoubleValue(a);
      }
    }

    public void SetBooleanValue(bool a)
    {
      this.current.Value = a;
      if (downstream != null)
      {
        downstream.SetBooleanValue(a);
      }
    }

    private static ElementNode TopOf(ElementNode a)
    {

      if (a.Parent != null)
      {
        return a.Parent;
      }

      return a;
    }

    private static void Attach(ElementNode a, ElementNode b)
    {
      a.AddChild(b);
      b.Parent = a;
    }

  }

}
