/*
 * Sends each changed item of a request to an output writer. When no sourceFormatStream was given,
 * the first change picks a writer from the format name in rsc.bol.v: a fixed set of names,
 * otherwise a provider found by rsc.FindProvider, otherwise RSS. It then applies any operation
 * named by the output item's _opname attribute and calls the writer's OnFinish once. Each item
 * then goes to sourceFormatStream if one exists, otherwise to the writer. It also goes to
 * dataItemTracker whenever that is non-null.
 */
namespace SqlFunctions {
	using System;
	

	internal sealed class FeedWriter : IEventListener {
		/// <summary>
		/// When non-null, every item goes here and _setupFormatter is never called.
		/// </summary>
		private IRowVisitor sourceFormatStream = null;
		/// <summary>
		/// Only set once a writer exists, so with a supplied stream the _opname step repeats on
		/// every change.
		/// </summary>
		private bool bInternalDone = false;
		private DetailedException assertSetup = null;
		private Mid subFormatter = null;
		private ObjectList dataItemTracker = null;
		private EntityDefinition internalOperation = null;
		
		public FeedWriter(IRowVisitor stream) {
			this.sourceFormatStream = stream;
		}
		
		public void HandleChange(RequestContext rsc, MirorelItem di) {
			MirorelItem item = null;
			if (bInternalDone == false) {
				if (sourceFormatStream == null) {
					_setupFormatter(rsc);
				}
				
				// internalOperation keeps the last operation found, so a later output item without
				// _opname still has it applied.
				item = rsc.GetOutputItem();
				string opname = item.TryGetAttr("_opname",false);
				if (opname != null) {
					internalOperation = (EntityDefinition)rsc.bol.q.p(opname);
				}
				if (internalOperation != null) {
					internalOperation.t(item);
				}
				// OnFinish on the writer runs before the first item reaches it, and only once.
				if (subFormatter != null) {
					bInternalDone = true;
					subFormatter.OnFinish(rsc);
				}
			}
			
			MirorelItem dupbag = null;
			// With rsc.bol.bin set, a shallow clone replaces di for tracking and forwarding, and
			// di's attributes are cleared with "*".
			if (rsc.bol.bin) {
				dupbag = MirorelItem.CloneShallow(di, false);
				di.ClearAttr("*");
			}
			
			if (this.dataItemTracker != null) {
				// Without a clone, a fresh item switches to hashtable storage when di uses it and
				// then copies di, so the tracked item matches di's storage kind.
				if (dupbag == null) {
					MirorelItem mm = new MirorelItem();
					if (di.IsHashtable()) {
						mm.SwitchStorage(true);
					}
					mm.CopyFrom(di,false);
					RssItem mb = new RssItem(mm);
					dataItemTracker.Add(mb);
				} else {
					dataItemTracker.Add(dupbag);
				}
			}
			
			if (sourceFormatStream != null) {
				RssItem mb = null;
				if (dupbag == null) {
					mb = new RssItem(di);
				} else {
					mb = new RssItem(dupbag);
				}
				sourceFormatStream.Visit(mb);
			} else if (subFormatter != null) {
				subFormatter.HandleChange(rsc, dupbag == null ? di : dupbag);
			}
		}
		
		private void _setupFormatter(RequestContext rsc) {
			// Nothing is chosen when rsc.a is null; the item then reaches only dataItemTracker, if
			// that is set.
			if (subFormatter == null && rsc.a != null) {
				string output = rsc.bol.v;
				if (output != null && !output.Equals("")) {
					if (output.Equals("html")) {
						subFormatter = new HtmlWriter();
					} else if (output.Equals("json")) {
						subFormatter = new JsonResponseWriter();
					} else if (output.Equals("jsonp")) {
						subFormatter = new JsonpTableWriter();
					} else if (output.Equals("atom")) {
						subFormatter = new AtomFeedWriter();
					} else if (output.Equals("rss")) {
						subFormatter = new RssResponseWriter();
					} else if (output.Equals("iqy")) {
						// Several names, among them iqy, infoxml, wsdl, phoneinfo and "null", all
						// map to the plain ResponseWriter; csv and tsv share CsvResponseWriter.
						subFormatter = new ResponseWriter();
					} else if (output.Equals("infoxml")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("info-j")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("raw_response_bytes")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("console")) {
						subFormatter = new ConsoleResponse();
					} else if (output.Equals("dsmetadata")) {
						subFormatter = new EdmxMetadataWriter();
					} else if (output.Equals("wsdl")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("googlegadgetinfo")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("csv") || output.Equals("tsv")) {
						subFormatter = new CsvResponseWriter();
					} else if (output.Equals("soap")) {
						subFormatter = new SoapResponseWriter();
					} else if (output.Equals("odata")) {
						subFormatter = new AtomFeedWriter2();
					} else if (output.Equals("odata_json")) {
						subFormatter = new JsonEntryWriter();
					} else if (output.Equals("dsdefault")) {
						subFormatter = new AtomServiceDocumentWriter();
					} else if (output.Equals("dsdefault_json")) {
						subFormatter = new JsonServiceDocumentWriter();
					} else if (output.Equals("odata_action")) {
						subFormatter = new ODataActionFormatter();
					} else if (output.Equals("odata_action_json")) {
						subFormatter = new JsonCollectionWriter();
					} else if (output.Equals("phone")) {
						subFormatter = new MobilePageWriter();
					} else if (output.Equals("phoneinfo") || output.Equals("null")) {
						subFormatter = new ResponseWriter();
					} else if (output.Equals("sharepoint")) {
						subFormatter = new ODataSchemaGenerator();
					} else if (output.Equals("swagger")) {
						subFormatter = new SwaggerGenerator();
					} else if (output.Equals("oas")) {
						subFormatter = new OpenApiDocumentWriter();
					} else {
						// A lookup exception is swallowed and handled like "not found", which
						// records assertSetup and leaves the writer unset.
						IDisplayFormatter fmt = null;
						try {
							fmt = rsc.FindProvider(output);
						} catch (System.Exception) { }
						if (fmt != null) {
							subFormatter = new CustomFeedFormatter(fmt);
						} else {
							assertSetup = new DetailedException("format", "Feed formatter " + output + " could not be found. Using rss to report error.");
						}
					}
				}
				// An empty name or an unresolved one both fall back to RSS. For example, an
				// unregistered "xml" sets assertSetup, creates RssResponseWriter and rewrites
				// rsc.bol.v to "rss". The content type is set only after this choice.
				if (subFormatter == null) {
					subFormatter = new RssResponseWriter();
					rsc.bol.v = "rss";
				}
				MelmeTroUtils.SetContentType(rsc);
			}
		}
	}
}
