/*
 * Routes report items either to a client handler or to an output sink chosen from the request's
 * format name. On the first Handle call, Initialize picks the sink if there is no handler. The
 * request item's _opname attribute may name an operation object that is applied to the request.
 * The sink's Configure then runs once. After that, each item may be cloned when context.bwj.x is
 * set, is added to items when that list exists, and is passed to handler.Register as an RssItem or
 * else to sink.Handle.
 */
using System;
using System.Resources;

namespace SqlFunctions
{
	/// <summary>
	/// Passes the report items to the client handler or to the requested feed formatter.
	/// </summary>
	sealed class FeedOutputHandler : IRowWriter
	{
		IRowHandler handler = null;
		/// <summary>
		/// This is set only when a sink exists. With a handler and no sink, the first-call block,
		/// including the _opname lookup, runs for every item.
		/// </summary>
		bool started = false;
		LogException formatError = null;
		IRowSink sink = null;
		ValueList items = null;

		/// <summary>
		/// the opeation
		/// </summary>
		ColumnInfo2 operation = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="handler"> the client pump</param>
		public FeedOutputHandler(IRowHandler handler)
		{
			this.handler = handler;
		}

		/// <summary>
		/// begin an report item
		/// </summary>
		/// <param name="context"> the request</param>
		/// <param name="item"> the previous item</param>
		public void Handle(RequestContext context, AttributeItem item)
		{
			// Initialize runs only when there is no client handler, so a handler and a sink are
			// never both chosen by this block.
			if (!started)
			{
				if (handler == null)
					Initialize(context);
				AttributeItem request = context.M();

				//resolve the underline object if necessary
				string opName = request.TryGetAttr("_opname", false);
				if (opName != null)
				{
					// The operation is looked up by name through context.bwj.f.W and cast. Without
					// _opname, the operation object from an earlier call is reused.
					operation = (ColumnInfo2)context.bwj.f.W(opName);
				}
				if (operation != null)
				{
					operation.b(request);
				}

				// Configure runs before the first item reaches sink.Handle, so any opening output
				// comes first.
				if (sink != null) {
					started = true;
					sink.Configure(context);
				}
			}

			AttributeItem copy = null;
			// When context.bwj.x is set, a clone keeps the item's data and the original has its
			// child attributes cleared with "*". All later steps then use the clone.
			if (context.bwj.x)
			{
				copy = AttributeItem.CloneWithStorage(item, false);
				item.ClearAttr("*");//strip the child items
			}

			if (items != null)
			{
				// Without a clone, a fresh AttributeItem is filled from item with the same
				// hash-based storage and added wrapped in an RssItem. With a clone, the clone is
				// added unwrapped.
				if (copy == null) {
					// create a copy of current item
					AttributeItem clone = new AttributeItem();
					if (item.IsHashBased()) {
						clone.SwitchStorage(true);
					}
					clone.CopyFrom(item, false);
					RssItem rssItem = new RssItem(clone);
					items.Add(rssItem);
				} else {
					items.Add(copy);
				}
			}
			// The handler takes precedence. The sink only sees items when no handler was given.
			if (handler != null)
			{
				RssItem rssItem = null;
				if (copy == null) {
					rssItem = new RssItem(item);
				} else {
					rssItem = new RssItem(copy);
				}
				handler.Register(rssItem);
			}
			else //generate the xml element formatted output
			{
				if (sink != null)
				{
					sink.Handle(context, copy == null ? item : copy);
				}
			}
		}

		/// <summary>
		/// initialize the requested feeds formatter
		/// </summary>
		/// <param name="context"> the request</param>
		private void Initialize(RequestContext context)
		{
			// This needs both an unset sink and a response stream in context.bwp. Without bwp, no
			// sink is chosen and Handle writes nothing.
			if (sink == null && context.bwp != null)
			{
				// select the report type
				string format = context.bwj.t;
				// These two names return before the rss fallback and before TextUtil2.GT, leaving
				// the sink null.
				if (format != null && (format.Equals("odata_skip") || format.Equals("rest_skip"))) {
					// do nothing. legacy formatter
					return;
				}

				// Names are matched with case-sensitive Equals. For example, "JSON" matches none
				// of these and falls through to the custom formatter lookup.
				if (!(format == null) && !format.Equals(""))
				{
					if (format.Equals("html"))
					{
						sink = new HtmlRssWriter();
					}
					else if (format.Equals("json")) {
						sink = new JsonResponseWriter();
					}
					else if (format.Equals("jsonp")) {
						sink = new JsonpTableWriter();
					}
					else if (format.Equals("atom")) {
						sink = new AtomFormatter();
					}
					else if (format.Equals("rss"))
					{
						// The global:: prefix picks the top-level FeedWriter. The unqualified
						// FeedWriter used for odata is resolved inside the SqlFunctions namespace
						// first.
						sink = new global::FeedWriter();
					}
					else if (format.Equals("iqy"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("infoxml"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("info-j"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("raw_response_bytes"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("console"))
					{
						sink = new ConsoleResponse();
					}
					else if (format.Equals("dsmetadata"))
					{
						sink = new DsMetadataFormatter();
					}
					else if (format.Equals("wsdl"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("googlegadgetinfo"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("csv") || format.Equals("tsv"))
					{
						sink = new CsvResultWriter();
					}
					else if (format.Equals("soap"))
					{
						sink = new SoapFormatter();
					}
					else if (format.Equals("odata"))
					{
						sink = new FeedWriter();
					}
					else if (format.Equals("odata_json"))
					{
						sink = new JsonFeedWriter();
					}
					else if (format.Equals("dsdefault"))
					{
						sink = new AtomServiceWriter();
					}
					else if (format.Equals("dsdefault_json"))
					{
						sink = new JsonServiceWriter();
					}
					else if (format.Equals("odata_action"))
					{
						sink = new ODataActionFormatter();
					}
					else if (format.Equals("odata_action_json"))
					{
						sink = new CollectionResponseWriter();
					}
					else if (format.Equals("phone"))
					{
						sink = new PhoneFormatter();
					}
					else if (format.Equals("phoneinfo") || format.Equals("null"))
					{
						sink = new RawFormatter();
					}
					else if (format.Equals("sharepoint"))
					{
						sink = new SharePointFormatter();
					}
					else if (format.Equals("swagger"))
					{
						sink = new SwaggerFormatter();
					}
					else if (format.Equals("oas"))
					{
						sink = new OasFormatter();
					}
					else
					{
						// call custom feed handler
						IFormatter formatter = null;
						try
						{
							// Any exception from the lookup is swallowed, so a failing lookup is
							// handled like one that finds nothing.
							formatter = context.v(format);
						}
						catch (System.Exception)
						{
						}

						if (formatter != null) {
							sink = new FeedFormatterWriter(formatter);
						} else
						{
							// The error is only recorded. The rss fallback below still supplies a
							// sink.
							formatError = new LogException("format", "Feed formatter " + format +
								" could not be found. Using rss to report error.");
						}
					}
				}

				// For an unknown name such as "xyz" with no custom formatter, the sink becomes the
				// rss writer and bwj.t is rewritten to "rss" so later code sees the format
				// actually used.
				if (sink == null) {	// no handler attached, default is rss
					sink = new global::FeedWriter();
					context.bwj.t = "rss";
				}

				TextUtil2.GT(context); // check if there is special data that need converting
			}
		}
	}
}
