/*
 * Node of a named, typed element tree, as filled by JSON parsing or BSON reading. The child list
 * is created only on the first AddChild, so a childless node reports zero children and gives null
 * from GetChild, GetChildList and FindChild. AddChild does not set Parent, so callers set it
 * themselves.
 */
using System;

namespace MongoDbProvider
{
  internal sealed class ElementNode
  {
    private ItemList<ElementNode> children;
    public ElementNode Parent;

    public string Name;
    public object Value;
    public byte Type;
    public byte Subtype;

    public int GetChildCount()
    {
      int a = children == null ? 0 : children.GetCount();
      return a;
    }

    public void AddChild(ElementNode a)
    {

      if (children == null)
      {
        children = new ItemList<ElementNode>();
      }

      children.Add(a);
    }

    public void ClearChildren()
    {
      if (children != null)
      {
        children.Clear();
      }
    }

    public ElementNode GetChild(int a)
    {
      if (children == null)
      {
        return null;
      }
      return children.GetAt(a);
    }

    public ItemList<ElementNode> GetChildList()
    {
      var c = children;
      return c;
    }

    public ElementNode FindChild(string a)
    {
      if (children == null)
      {
        return null;
      }

      // Linear search that returns the first child whose name equals a exactly; a must be
      // non-null.
      for (int b = 0; b < children.GetCount(); b = b + 1) { var c = children.GetAt(b);

        if (a.Equals(c.Name))
        {
          return c;
        }
      }

      return null;
    }

    public static ElementNode Parse(string a)
    {
      JsonParser b = new JsonParser(0);
      b.ParseText(a);
      // Null when the text holds no '{' or '[' for the parser to start on.
      ElementNode c = b.GetRootNode();
      return c;
    }

  }

}
