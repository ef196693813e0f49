/*
 * Connects script code to a RequestContext. The items in the context are wrapped as RssItem: the
 * result and source items are writable, the output item is not. The Call and Invoke methods check
 * their arguments, put new empty items in place of missing ones, and then forward either by
 * operation name to context.F or by text source to context.l. The async paths go to context.E.
 * PushResult hands the result item's record to the callback and then clears it through Notify, and
 * the feed methods wrap each fetched record in a new RssItem.
 */
namespace SqlFunctions
{
  internal sealed class ItemCallHandler : IScriptContext
  {
    /// <summary>
    /// Receives records from PushResult; PushResult throws when it is null.
    /// </summary>
    private IRowWriter callback = null;
    private RequestContext context = null;
    /// <summary>
    /// Not made writable, so the Invoke methods reject it as an output; GetItemText and related
    /// methods read from it.
    /// </summary>
    private RssItem outputItem = null;
    /// <summary>
    /// Writable, and FetchItems passes its record with every feed fetch.
    /// </summary>
    private RssItem sourceItem = null;
    /// <summary>
    /// Writable; SetItemValue, SetItemPair and PushTitled fill it, and PushResult clears it after
    /// each push.
    /// </summary>
    private RssItem resultItem = null;
    public ItemCallHandler(RequestContext requestContext)
    {
      context = requestContext;
      AttributeItem item = requestContext.l();
      // Each item is wrapped only when the context returns one; otherwise the field stays null.
      if (item != null)
      {
        resultItem = new RssItem(item);
        resultItem.SetWritable(true);
      }
      item = requestContext.y();
      if (item != null)
      {
        outputItem = new RssItem(item);
      }
      item = requestContext.M();
      if (item != null)
      {
        sourceItem = new RssItem(item);
        sourceItem.SetWritable(true);
      }
      callback = requestContext.e();
    }
    public ItemCallHandler(RequestContext requestContext, RssItem output, RssItem result, RssItem source, IRowWriter writer)
    {
      context = requestContext;
      resultItem = result;
      // result and source are dereferenced here, so both must be non-null; output and writer may
      // be null.
      resultItem.SetWritable(true);
      outputItem = output;
      sourceItem = source;
      sourceItem.SetWritable(true);
      callback = writer;
    }
    public void CallOperation(string operation)
    {
      if (operation == null)
        throw new LogException("mirorel:call", "The operation must be specified.");
      // A call by name passes no input, no handler and no output records.
      context.F(operation, (AttributeItem)null, (IRowWriter)null, (AttributeItem)null, (AttributeItem)null);
    }
    public void CallOperation(ITextSource source)
    {
      if (source == null)
        throw new LogException("mirorel:call", "The operation must be specified.");
      context.l(source, (AttributeItem)null, (IRowWriter)null, (AttributeItem)null, (AttributeItem)null);
    }
    public void CallAndForget(string operation)
    {
      // Goes through CallAsyncCore, that is, through context.E rather than context.F.
      CallAsyncCore(operation, null, null, null, null);
    }
    public void CallWithInput(ITextSource source, IValueNode input)
    {
      InvokeCore(null, source, input);
    }
    public void CallWithInput(string operation, IValueNode input)
    {
      InvokeCore(operation, null, input);
    }
    /// <summary>
    /// At least one of operation and source is required, and operation wins when both are given. A
    /// missing input becomes a new empty item, and any input that is not an RssItem is rejected.
    /// </summary>
    public void InvokeCore(string operation, ITextSource source, IValueNode input)
    {
      RssItem inputItem = null;
      if (operation == null && source == null)
        throw new LogException("mirorel:call", "The operation must be specified.");
      if (input == null)
        input = new RssItem(new AttributeItem());
      if (input is RssItem)
      {
        inputItem = (RssItem)input;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (operation != null)
      {
        context.F(operation, inputItem.GetRecord(), (IRowWriter)null, (AttributeItem)null, (AttributeItem)null);
      }
      else
      {
        context.l(source, inputItem.GetRecord(), (IRowWriter)null, (AttributeItem)null, (AttributeItem)null);
      }
    }
    public void CallWithArgs(string operation, IValueNode input)
    {
      // Despite its name this uses the CallAsyncCore path with no handler or outputs.
      CallAsyncCore(operation, input, null, null, null);
    }
    public void CallWithCallback(string operation, IValueNode input, IRowHandler handler)
    {
      InvokeWithCallback(operation, (ITextSource)null, input, handler);
    }
    public void CallWithCallback(ITextSource source, IValueNode input, IRowHandler handler)
    {
      InvokeWithCallback((string)null, source, input, handler);
    }
    /// <summary>
    /// Same checks as InvokeCore, but the handler is wrapped in a new CacheResultHandler that is
    /// passed on as the row writer.
    /// </summary>
    public void InvokeWithCallback(string operation, ITextSource source, IValueNode input, IRowHandler handler)
    {
      RssItem inputItem = null;
      CacheResultHandler writer = null;
      if (operation == null && source == null)
        throw new LogException("mirorel:call", "The operation must be specified.");
      if (input == null)
        input = new RssItem(new AttributeItem());
      if (input is RssItem)
      {
        inputItem = (RssItem)input;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      writer = new CacheResultHandler(handler);
      if (operation != null)
      {
        context.F(operation, inputItem.GetRecord(), (IRowWriter)writer, (AttributeItem)null, (AttributeItem)null);
      }
      else
      {
        context.l(source, inputItem.GetRecord(), (IRowWriter)writer, (AttributeItem)null, (AttributeItem)null);
      }
    }
    public void CallAsync(string operation, IValueNode input, IRowHandler handler)
    {
      CallAsyncCore(operation, input, handler, null, null);
    }
    public void CallWithOutput(string operation, IValueNode input, IRowHandler handler, IValueNode output)
    {
      InvokeWithOutput(operation, null, input, handler, output);
    }
    public void CallWithOutput(ITextSource source, IValueNode input, IRowHandler handler, IValueNode output)
    {
      InvokeWithOutput(null, source, input, handler, output);
    }
    /// <summary>
    /// A missing output becomes a fresh writable item, so the writability check only rejects an
    /// output the caller supplied that is read-only, such as one wrapped without SetWritable(true).
    /// </summary>
    public void InvokeWithOutput(string operation, ITextSource source, IValueNode input, IRowHandler handler, IValueNode output)
    {
      RssItem inputItem = null;
      RssItem outputRssItem = null;
      if (operation == null && source == null)
        throw new LogException("mirorel:call", "The operation must be specified.");
      if (input == null)
        input = new RssItem(new AttributeItem());
      if (output == null)
      {
        output = new RssItem(new AttributeItem());
        ((RssItem)output).SetWritable(true);
      }
      if (input is RssItem)
      {
        inputItem = (RssItem)input;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (output is RssItem)
      {
        outputRssItem = (RssItem)output;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (!outputRssItem.IsWritable())
      {
        throw new LogException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }
      CacheResultHandler writer = null;
      writer = new CacheResultHandler(handler);
      if (operation != null)
      {
        context.F(operation, inputItem.GetRecord(), (IRowWriter)writer, outputRssItem.GetRecord(), (AttributeItem)null);
      }
      else
      {
        context.l(source, inputItem.GetRecord(), (IRowWriter)writer, outputRssItem.GetRecord(), (AttributeItem)null);
      }
    }
    public void CallAsyncWithOutput(string operation, IValueNode input, IRowHandler handler, IValueNode output)
    {
      CallAsyncCore(operation, input, handler, output, null);
    }
    public void CallWithTwoOutputs(string operation, IValueNode input, IRowHandler handler, IValueNode output, IValueNode secondOutput)
    {
      InvokeWithTwoOutputs(operation, (ITextSource)null, input, handler, output, secondOutput);
    }
    /// <summary>
    /// Unlike the other Invoke methods, this one requires the operation name to be non-null. Both
    /// outputs must be writable RssItems or null, and null ones become fresh writable items.
    /// </summary>
    public void InvokeWithTwoOutputs(string operation, ITextSource source, IValueNode input, IRowHandler handler, IValueNode output, IValueNode secondOutput)
    {
      RssItem inputItem = null;
      RssItem firstOutputItem = null;
      RssItem secondOutputItem = null;
      if (operation == null)
      {
        throw new LogException("mirorel:call", "The operation must be specified.");
      }
      if (input == null)
        input = new RssItem(new AttributeItem());
      if (output == null)
      {
        output = new RssItem(new AttributeItem());
        ((RssItem)output).SetWritable(true);
      }
      if (secondOutput == null)
      {
        secondOutput = new RssItem(new AttributeItem());
        ((RssItem)secondOutput).SetWritable(true);
      }
      if (input is RssItem)
      {
        inputItem = (RssItem)input;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (output is RssItem)
      {
        firstOutputItem = (RssItem)output;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (secondOutput is RssItem)
      {
        secondOutputItem = (RssItem)secondOutput;
      }
      else
        throw new LogException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      if (!firstOutputItem.IsWritable())
      {
        throw new LogException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }
      if (!secondOutputItem.IsWritable())
      {
        throw new LogException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }
      CacheResultHandler writer = null;
      writer = new CacheResultHandler(handler);
      if (operation != null)
      {
        context.F(operation, inputItem.GetRecord(), (IRowWriter)writer, firstOutputItem.GetRecord(), secondOutputItem.GetRecord());
      }
      else
      {
        context.l(source, inputItem.GetRecord(), (IRowWriter)writer, firstOutputItem.GetRecord(), secondOutputItem.GetRecord());
      }
    }
    /// <summary>
    /// No items are filled in here: a null input or output passes a null record, and a non-null
    /// argument that is not an RssItem fails its cast. The handler goes to context.E as given, not
    /// wrapped in CacheResultHandler.
    /// </summary>
    public void CallAsyncCore(string operation, IValueNode input, IRowHandler handler, IValueNode output, IValueNode secondOutput)
    {
      if (operation == null)
        throw new LogException("mirorel:callasync", "The operation must be specified.");
      AttributeItem inputRecord = null;
      AttributeItem outputRecord = null;
      AttributeItem secondOutputRecord = null;
      if (input != null)
      {
        inputRecord = ((RssItem)input).GetRecord();
      }
      if (output != null)
      {
        outputRecord = ((RssItem)output).GetRecord();
      }
      if (secondOutput != null)
      {
        secondOutputRecord = ((RssItem)secondOutput).GetRecord();
      }
      // The writability checks run after the records are taken, so a read-only output still throws
      // before context.E is called.
      if (output != null && !((RssItem)output).IsWritable())
      {
        throw new LogException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }
      if (secondOutput != null && !((RssItem)secondOutput).IsWritable())
      {
        throw new LogException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }
      context.E(operation, inputRecord, handler, outputRecord, secondOutputRecord);
    }
    public void Notify(string name)
    {
      // PushResult passes "*" here after each push.
      resultItem.RemoveField(name);
    }
    /// <summary>
    /// The new item is writable, so it can serve as an output for the Invoke methods.
    /// </summary>
    public IValueNode CreateItem()
    {
      AttributeItem record = new AttributeItem();
      RssItem item = new RssItem(record);
      item.SetWritable(true);
      IValueNode result = item;
      return result;
    }
    public RequestContext GetContext()
    {
      return context;
    }
    public IValueNode[] GetItems(string feed, IValueNode input)
    {
      // The feed cache is keyed by the context, by context.R.r() cast to a string, and by the feed
      // name.
      FeedCache cache = new FeedCache(context, (string)context.R.r(), feed);
      return this.FetchItems(cache, input, null);
    }
    public IValueNode[] GetItemsWithInput(string feed, IValueNode input, IValueNode output)
    {
      FeedCache cache = new FeedCache(context, (string)context.R.r(), feed);
      return this.FetchItems(cache, input, output);
    }
    public string GetItemText(string name)
    {
      // Reads from the output item, not from the result item that the setters change.
      return outputItem.GetValue(name);
    }
    public string GetItemTextAt(string name, int index)
    {
      return outputItem.GetIndexedValue(name, index);
    }
    public int GetItemCount(string name)
    {
      return outputItem.GetValueCount(name);
    }
    public IValueNode GetOutputItem()
    {
      return outputItem;
    }
    public IValueNode GetSourceItem()
    {
      return sourceItem;
    }
    public IValueNode GetResultItem()
    {
      return resultItem;
    }
    public string ResolveValue(string value)
    {
      // Null passes through as null without calling TextUtil2.mw.
      if (value != null)
      {
        return TextUtil2.mw(context, value);
      }
      else
      {
        return null;
      }
    }
    public void PushResult()
    {
      if (callback == null)
        throw new LogException("mirorel:push", "Callback can't be null.");
      try
      {
        AttributeItem record = resultItem.GetRecord();
        // When context.bwj.x is true the handler receives the record returned by
        // AttributeItem.CloneWithStorage instead of the result item's own record.
        if (context.bwj.x)
        {
          AttributeItem copy = AttributeItem.CloneWithStorage(record, true);
          record = copy;
        }
        callback.Handle(context, record);
      }
      finally
      {
        // Runs even when the handler throws, so the result item is reset after every push attempt.
        this.Notify("*");
      }
    }
    public void PushTitled(string title, string description)
    {
      resultItem.SetValue("rss:title", title);
      resultItem.SetValue("rss:description", description);
      this.PushResult();
    }
    public void SetItemValue(string name, string value)
    {
      resultItem.SetValue(name, value);
    }
    public void SetItemPair(string name, string value, int index)
    {
      // Unlike SetItemValue, this passes an index to InsertValue.
      resultItem.InsertValue(name, value, index);
    }
    public object GetContextValue(string name)
    {
      return context.ek(name);
    }
    public object GetContextObject(string name)
    {
      return context.ec(name);
    }
    public void SetContextValue(string name, object value)
    {
      context.l(name, value);
    }
    public IValueNode[] GetItems(ITextSource feed, IValueNode input)
    {
      FeedCache cache = new FeedCache(context, (string)context.R.r(), feed);
      return this.FetchItems(cache, input, null);
    }
    public IValueNode[] GetItemsWithInput(ITextSource feed, IValueNode input, IValueNode output)
    {
      FeedCache cache = new FeedCache(context, (string)context.R.r(), feed);
      return this.FetchItems(cache, input, output);
    }
    /// <summary>
    /// Null input or output becomes a null record, and the source item's record is sent whenever
    /// one exists. Each returned record is wrapped in a new RssItem that is not made writable, so
    /// these items cannot be used as outputs.
    /// </summary>
    private IValueNode[] FetchItems(FeedCache cache, IValueNode input, IValueNode output)
    {
      AttributeItem inputRecord = null;
      if (input != null)
      {
        inputRecord = ((RssItem)input).GetRecord();
      }
      AttributeItem outputRecord = null;
      if (output != null)
      {
        outputRecord = ((RssItem)output).GetRecord();
      }
      AttributeItem sourceRecord = null;
      if (sourceItem != null)
      {
        sourceRecord = sourceItem.GetRecord();
      }
      ValueList records = context.b(cache, inputRecord, outputRecord, sourceRecord);
      IValueNode[] result = new IValueNode[records.T()];
      for (int index = 0; index < records.T(); index++)
      {
        result[index] = new RssItem((AttributeItem)records.S(index));
      }
      return result;
    }
    public IValueList OpenItemList(ITextSource feed, IValueNode input)
    {
      // Returns an RssItemList built over this handler, the feed and the input instead of a
      // fetched array.
      IValueList list = new RssItemList(this, feed, input);
      return list;
    }
    public IValueList OpenItemList(string feed, IValueNode input)
    {
      IValueList list = new RssItemList(this, feed, input);
      return list;
    }
  }
}
