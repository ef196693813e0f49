/*
 * Gives script code access to the current RequestContext: it runs operations by name or by path,
 * hands them off for asynchronous dispatch, runs queries, and reads or writes the header, request
 * and output items. The first constructor wraps whichever of those items the context has and makes
 * the header and output wrappers writable; the second takes the wrappers directly. The Call
 * variants check that an operation was given, swap a missing input for an empty item, require
 * RssItem arguments and writable outputs, then pass the unwrapped items to BindNamed or BindPath.
 * CountRows pushes the header item to the listener.
 */
namespace SqlFunctions {
  /**
   * Execute API operations from a script.
   */
  internal sealed class OperationCall : ISchemaEditor {
    /// <summary>
    /// Receives rows from CountRows; it comes from the context callback or from the second
    /// constructor.
    /// </summary>
    private IEventListener listener = null;

    private RequestContext source = null;
    private RssItem request = null;
    private RssItem output = null;
    private RssItem input = null;

    public OperationCall(RequestContext a) {
      this.source = a;

      // A wrapper is created only when the context supplies that item, so a field can stay null.
      // Members that use a field need that item to exist.
      MirorelItem ps = a.GetHeaderItem();
      if (ps != null) {
        input = new RssItem(ps);
        input.SetWritable(true);
      }

      ps = a.GetRequestItem();
      if (ps != null) {
        request = new RssItem(ps);
      }

      ps = a.GetOutputItem();
      if (ps != null) {
        output = new RssItem(ps);
        output.SetWritable(true);
      }

      listener = a.GetCallback();
    }

    /// <summary>
    /// inp and outp must not be null, because SetWritable is called on them directly; both are made
    /// writable whatever their prior state.
    /// </summary>
    public OperationCall(RequestContext a, RssItem req, RssItem inp, RssItem outp, IEventListener ef) {
      this.source = a;

      this.input = inp;
      input.SetWritable(true);

      this.request = req;

      this.output = outp;
      output.SetWritable(true);

      listener = ef;
    }

    public void Execute(string a) {
      if (a == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      // Runs the named operation with no input, handler or output items.
      source.BindNamed(a, null, null, null, null);
    }

    public void Execute(IQueryBuilder a) {
      if (a == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      source.BindPath(a, null, null, null, null);
    }

    public void ExecuteAsync(string a) {
      // The null check happens in DispatchAsync, which reports it under the mirorel:callasync
      // code.
      DispatchAsync(a, null, null, null, null);
    }

    public void Call(IQueryBuilder a, ResultRow b) {
      this.CallOperation(null, a, b);
    }

    public void Call(string a, ResultRow b) {
      this.CallOperation(a, null, b);
    }

    /// <summary>
    /// A null input becomes a new empty item, so the operation always receives one. A ResultRow of
    /// any other type than RssItem is rejected. When both a name and a path are given, the name is
    /// used.
    /// </summary>
    public void CallOperation(string a, IQueryBuilder e, ResultRow f) {
      RssItem p = null;
      if (a == null && e == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      if (f == null) {
        f = new RssItem(new MirorelItem());
      }

      if (f is RssItem) {
        p = (RssItem) f;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      if (a != null) {
        source.BindNamed(a, p.GetItem(), null, null, null);
      }
      else {
        source.BindPath(e, p.GetItem(), null, null, null);
      }
    }

    public void CallAsync(string a, ResultRow b) {
      DispatchAsync(a, b, null, null, null);
    }

    public void CallWithOptions(string a, ResultRow b, IRowVisitor c) {
      CallWithHandler(a, null, b, c);
    }

    public void CallWithOptions(IQueryBuilder a, ResultRow b, IRowVisitor c) {
      CallWithHandler(null, a, b, c);
    }

    public void CallWithHandler(string a, IQueryBuilder e, ResultRow f, IRowVisitor g) {
      RssItem p = null;
      CacheTagRenderer i = null;

      if (a == null && e == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      if (f == null) {
        f = new RssItem(new MirorelItem());
      }

      if (f is RssItem) {
        p = (RssItem) f;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      // The visitor is wrapped in a new CacheTagRenderer on every call, even when it is null.
      i = new CacheTagRenderer(g);

      if (a != null) {
        source.BindNamed(a, p.GetItem(), i, null, null);
      }
      else {
        source.BindPath(e, p.GetItem(), i, null, null);
      }
    }

    public void CallAsyncWithOptions(string a, ResultRow b, IRowVisitor c) {
      DispatchAsync(a, b, c, null, null);
    }

    public void CallWithOutput(string a, ResultRow b, IRowVisitor c, ResultRow e) {
      this.CallOperation(a, null, b, c, e);
    }

    public void CallWithOutput(IQueryBuilder a, ResultRow b, IRowVisitor c, ResultRow e) {
      this.CallOperation(null, a, b, c, e);
    }

    public void CallOperation(string a, IQueryBuilder e, ResultRow f, IRowVisitor g, ResultRow m) {
      RssItem p = null;
      RssItem i = null;
      CacheTagRenderer n;

      if (a == null && e == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      if (f == null) {
        f = new RssItem(new MirorelItem());
      }

      // A missing output gets a new writable item. Only the local parameter is replaced, so the
      // caller never sees that item.
      if (m == null) {
        m = new RssItem(new MirorelItem());
        ((RssItem) m).SetWritable(true);
      }

      if (f is RssItem) {
        p = (RssItem) f;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      if (m is RssItem) {
        i = (RssItem) m;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      // Only items marked writable may receive output; the header and output wrappers and
      // CreateReadOnlyItem results are marked writable.
      if (!i.IsWritable()) {
        throw new DetailedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }

      n = new CacheTagRenderer(g);

      if (a != null) {
        source.BindNamed(a, p.GetItem(), n, i.GetItem(), null);
      }
      else {
        source.BindPath(e, p.GetItem(), n, i.GetItem(), null);
      }
    }

    public void CallAsyncWithOutput(string a, ResultRow b, IRowVisitor c, ResultRow e) {
      DispatchAsync(a, b, c, e, null);
    }

    /// <summary>
    /// Name-only form; it forwards a null path, so the name must not be null.
    /// </summary>
    public void CallWithTwoOutputs(string a, ResultRow b, IRowVisitor c, ResultRow e, ResultRow f) {
      this.CallWithOutputs(a, null, b, c, e, f);
    }

    /// <summary>
    /// Accepts two output items, each defaulted, type-checked and checked for writability in the
    /// same way as the single output of CallOperation.
    /// </summary>
    public void CallWithOutputs(string a, IQueryBuilder e, ResultRow f, IRowVisitor g, ResultRow m, ResultRow n) {
      RssItem p = null;
      RssItem o = null;
      RssItem q = null;
      CacheTagRenderer s;

      if (a == null && e == null) {
        throw new DetailedException("mirorel:call", "The operation must be specified.");
      }

      if (f == null) {
        f = new RssItem(new MirorelItem());
      }

      if (m == null) {
        m = new RssItem(new MirorelItem());
        ((RssItem) m).SetWritable(true);
      }

      if (n == null) {
        n = new RssItem(new MirorelItem());
        ((RssItem) n).SetWritable(true);
      }

      if (f is RssItem) {
        p = (RssItem) f;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      if (m is RssItem) {
        o = (RssItem) m;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      if (n is RssItem) {
        q = (RssItem) n;
      }
      else {
        throw new DetailedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
      }

      if (!o.IsWritable()) {
        throw new DetailedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }

      if (!q.IsWritable()) {
        throw new DetailedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }

      s = new CacheTagRenderer(g);

      if (a != null) {
        source.BindNamed(a, p.GetItem(), s, o.GetItem(), q.GetItem());
      }
      else {
        source.BindPath(e, p.GetItem(), s, o.GetItem(), q.GetItem());
      }
    }

    /// <summary>
    /// Unlike the synchronous calls, a null input or output stays null rather than being replaced.
    /// Any non-null item must be an RssItem, or the cast throws. Items are unwrapped before
    /// writability is checked, and the visitor is passed to Register as given, without a
    /// CacheTagRenderer.
    /// </summary>
    public void DispatchAsync(string a, ResultRow b, IRowVisitor c, ResultRow e, ResultRow f) {
      MirorelItem g, m, n;

      if (a == null) {
        throw new DetailedException("mirorel:callasync", "The operation must be specified.");
      }

      g = null;
      m = null;
      n = null;

      if (b != null) {
        g = ((RssItem) b).GetItem();
      }

      if (e != null) {
        m = ((RssItem) e).GetItem();
      }

      if (f != null) {
        n = ((RssItem) f).GetItem();
      }

      if (e != null && !((RssItem) e).IsWritable()) {
        throw new DetailedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }

      if (f != null && !((RssItem) f).IsWritable()) {
        throw new DetailedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
      }

      source.Register(a, g, c, m, n);
    }

    public void DropTable(string a) {
      // Removes the named field from the header item.
      input.RemoveField(a);
    }

    /// <summary>
    /// Returns a new empty item that is marked writable.
    /// </summary>
    public ResultRow CreateReadOnlyItem() {
      MirorelItem o = new MirorelItem();
      RssItem u = new RssItem(o);
      u.SetWritable(true);

      ResultRow q = u;

      return q;
    }

    public RequestContext GetContext() {
      RequestContext q = source;

      return q;
    }

    public ResultRow[] Query(string a, ResultRow b) {
      // The FeedCache is named after the current script and carries the operation name.
      FeedCache o = new FeedCache(source, (string) source.ScriptInfo.GetName(), a);

      ResultRow[] aa = RunQuery(o, b, null);

      return aa;
    }

    public ResultRow[] QueryWithOutput(string a, ResultRow b, ResultRow c) {
      FeedCache e = new FeedCache(source, (string) source.ScriptInfo.GetName(), a);

      ResultRow[] p = RunQuery(e, b, c);

      return p;
    }

    public string GetMetadataValue(string a) {
      // The metadata readers all work on the request item, so they need the context to have
      // supplied one.
      string b = request.GetValueByName(a);

      return b;
    }

    public string GetMetadataValueAt(string a, int b) {
      string c = request.GetNamedOccurrence(a, b);

      return c;
    }

    public int GetMetadataInt(string a) {
      int b = request.CountByName(a);

      return b;
    }

    public ResultRow GetTable() {
      ResultRow a = request;

      return a;
    }

    public ResultRow GetOutputItem() {
      ResultRow a = output;

      return a;
    }

    public ResultRow GetInputItem() {
      ResultRow a = input;

      return a;
    }

    public string ResolveTemplate(string a) {
      string b;
      if (a == null) {
        b = null;
      }
      else {
        b = MelmeTroUtils.ResolvePath(source, a);
      }

      return b;
    }

    /// <summary>
    /// Sends the header item to the listener as one row. When the request sets CloneOnPush, a
    /// shallow clone is sent instead, so the listener gets an item separate from the one cleared
    /// next. The finally block calls DropTable("*") on the header item even when the listener
    /// throws.
    /// </summary>
    public void CountRows() {
      MirorelItem a, b;
      if (listener == null) {
        throw new DetailedException("mirorel:push", "Callback can't be null.");
      }

      try {
        a = input.GetItem();
        if (source.Request.CloneOnPush) {
          b = MirorelItem.CloneShallow(a, true);
          a = b;
        }
        listener.HandleChange(source, a);
      }
      finally {
        DropTable("*");
      }
    }

    /// <summary>
    /// Sets the feed title and description on the header item, then pushes it as a row.
    /// </summary>
    public void PushFeed(string a, string b) {
      input.SetField("rss:title", a);
      input.SetField("rss:description", b);
      this.CountRows();
    }

    public void SetAlias(string a, string b) {
      input.SetField(a, b);
    }

    public void SetFeedFieldLimited(string a, string b, int c) {
      // Sets the value at occurrence c of the named field rather than replacing all of its values.
      input.SetFieldOccurrence(a, b, c);
    }

    public object GetContextValue(string a) {
      // Creates a service from the context, while GetContextObject returns an object stored under
      // the name with SetContextValue.
      object b = source.CreateService(a);

      return b;
    }

    public object GetContextObject(string a) {
      object b = source.GetObject(a);

      return b;
    }

    public void SetContextValue(string a, object b) {
      source.SetObject(a, b);
    }

    public ResultRow[] Query(IQueryBuilder a, ResultRow b) {
      FeedCache o = new FeedCache(source, (string) source.ScriptInfo.GetName(), a);

      ResultRow[] aa = RunQuery(o, b, null);

      return aa;
    }

    public ResultRow[] QueryWithOutput(IQueryBuilder a, ResultRow b, ResultRow c) {
      FeedCache e = new FeedCache(source, (string) source.ScriptInfo.GetName(), a);

      ResultRow[] p = RunQuery(e, b, c);

      return p;
    }

    /// <summary>
    /// Unwraps the input and extra output when they are given, and always passes this caller's
    /// output item when one exists. Each result is rewrapped in a new RssItem; the array length
    /// equals the result count, so no results give an empty array.
    /// </summary>
    private ResultRow[] RunQuery(FeedCache scll, ResultRow ps, ResultRow qw) {
      MirorelItem sl = null;
      MirorelItem to;
      MirorelItem outp;

      if (ps != null) {
        sl = ((RssItem) ps).GetItem();
      }

      to = null;

      if (qw != null) {
        to = ((RssItem) qw).GetItem();
      }

      outp = null;

      if (output != null) {
        outp = output.GetItem();
      }

      ObjectList ii = source.Execute(scll, sl, to, outp);

      ResultRow[] implors = new ResultRow[ii.GetCount()];

      for (int i = 0; i < ii.GetCount(); i++) {
        implors[i] = new RssItem((MirorelItem) ii.GetItem(i));
      }

      ResultRow[] vv = implors;

      return vv;
    }

    public ICommandHandle CreateCursor(IQueryBuilder a, ResultRow b) {
      // Returns an OperationEnumerable bound to this caller, the operation path and the input
      // item.
      ICommandHandle c = new OperationEnumerable(this, a, b);

      return c;
    }

    public ICommandHandle CreateCursor(string a, ResultRow b) {
      ICommandHandle c = new OperationEnumerable(this, a, b);

      return c;
    }
  }
}
