/*
 * Holds a bag of string options that all default to empty, plus an extra ColumnCollection,
 * together with two LogException types: one for edits to an item that may not be modified, and one
 * that copies another LogException's source and messages.
 */
namespace SqlFunctions
{
  internal sealed class ExecutionOptions
  {
    public string Name = "";
    public string Value = "";
    public string Label = "";
    public string Prefix = "";
    public string Kind = "";
    public string Source = "";
    public string Target = "";
    public string Filter = "";
    public string Format = "";
    public string Mode = "";
    public string Scope = "";
    public string Tag = "";
    public ColumnCollection extraOptions = new ColumnCollection();
  }
  internal sealed class ItemReadOnlyException : LogException
  {
    internal ItemReadOnlyException() : base("mirorel:item", "This item cannot be modified.")
    {
    }
  }
  internal sealed class WrappedRssException : LogException
  {
    /// <summary>
    /// Copying the source, the base message and the full message means the new exception reports
    /// exactly what the inner one did.
    /// </summary>
    internal WrappedRssException(LogException inner) : base(inner.GetSource(), inner.GetBaseMessage(), inner.GetFullMessage())
    {
    }
  }
}
