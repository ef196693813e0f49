/*
 * Presents the request item of a RequestContext as a MirorelItem. Every override calls
 * pRsc.GetRequestItem() afresh, passes its arguments through unchanged, and returns that item's
 * result where there is one. The wrapper keeps no attribute or child state of its own. Reads and
 * writes made through it therefore land on whatever item the context returns at the moment of the
 * call, so a change to the context's current item shows up on the next call. Each call
 * dereferences pRsc, so the wrapper works only with a non-null context.
 */
using System.Data.CData.Snowflake;

namespace SqlFunctions {
  #region RSC Wrapper Classes
  /// <summary>
  /// Can be handed to any code that takes a MirorelItem, letting that code work on the context's
  /// request item without fetching it itself.
  /// </summary>
  internal sealed class ForwardingRequestParameters : MirorelItem
  {
    #region Private vars
    /// <summary>
    /// Set once by the constructor and the only link to the data, since no override keeps a copy of
    /// the request item.
    /// </summary>
    private RequestContext pRsc = null;
    private string P="_";
    #endregion Private vars
    public ForwardingRequestParameters(RequestContext aRsc)
    {
      this.pRsc = aRsc;
    }

    public override void AddExtraAttr(string name, string value)
    {
      pRsc.GetRequestItem().AddExtraAttr(name, value);
    }

    public override void AddChild(MirorelItem child)
    {
      pRsc.GetRequestItem().AddChild(child);
    }

    public override void AppendAttr(string name, string value)
    {
      pRsc.GetRequestItem().AppendAttr(name, value);
    }

    public override void ClearAttr(string name)
    {
      pRsc.GetRequestItem().ClearAttr(name);
    }

    public override void ClearChildren()
    {
      pRsc.GetRequestItem().ClearChildren();
    }

    /// <summary>
    /// The request item creates the view, and it is returned as is rather than wrapped in another
    /// forwarding item.
    /// </summary>
    public override MirorelItem CreateView(string name, bool flag)
    {
      MirorelItem result=pRsc.GetRequestItem().CreateView(name, flag);
      return result;
    }

    /// <summary>
    /// The copy is written into the request item itself, not into this wrapper.
    /// </summary>
    public override void CopyFrom(MirorelItem source, bool flag)
    {
      pRsc.GetRequestItem().CopyFrom(source, flag);
    }

    public override string ResolveAttr(string name, bool flag)
    {
      string result=pRsc.GetRequestItem().ResolveAttr(name, flag);
      return result;
    }

    public override string GetIndexedAttr(string name, bool flag, int index)
    {
      string result=pRsc.GetRequestItem().GetIndexedAttr(name, flag, index);
      return result;
    }

    public override int CountValues(string name, bool flag)
    {
      int result=pRsc.GetRequestItem().CountValues(name, flag);
      return result;
    }

    public override ObjectList FindValues(string name, bool flag)
    {
      ObjectList result=pRsc.GetRequestItem().FindValues(name, flag);
      return result;
    }

    public override string TryGetAttr(string name, bool flag)
    {
      string result=pRsc.GetRequestItem().TryGetAttr(name, flag);
      return result;
    }

    public override ObjectList EnsureChildren()
    {
      ObjectList result=pRsc.GetRequestItem().EnsureChildren();
      return result;
    }

    public override string GetExtraAttr(string name)
    {
      string result=pRsc.GetRequestItem().GetExtraAttr(name);
      return result;
    }

    public override PropertyMap EnsureExtraAttrs()
    {
      PropertyMap result=pRsc.GetRequestItem().EnsureExtraAttrs();
      return result;
    }

    public override ObjectList ResolveAllValues(string name, bool flag)
    {
      ObjectList result=pRsc.GetRequestItem().ResolveAllValues(name, flag);
      return result;
    }

    public override void RemoveExtraAttr(string name, string value)
    {
      pRsc.GetRequestItem().RemoveExtraAttr(name, value);
    }

    public override bool TrySetAttr(string name, string value)
    {
      bool result=pRsc.GetRequestItem().TrySetAttr(name, value);
      return result;
    }

    public override void SetAttr(string name, string value)
    {
      pRsc.GetRequestItem().SetAttr(name, value);
    }

    public override void SetAttribute(string name, string value)
    {
      pRsc.GetRequestItem().SetAttribute(name, value);
    }
    public override void SetAttributeValues(string name, ObjectList values)
    {
      pRsc.GetRequestItem().SetAttributeValues(name, values);
    }

    public override void AssignChildren(ObjectList children)
    {
      pRsc.GetRequestItem().AssignChildren(children);
    }
  }
  #endregion RSC Wrapper Classes
}
