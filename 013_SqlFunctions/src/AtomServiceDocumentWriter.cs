/*
 * Writes an AtomPub XML service document. The first call to OnStart or HandleChange runs
 * InitializeBaseUrl. That call takes the base URL from the current item, writes the service and
 * workspace header, and sets Initialized so the header is written only once. Each HandleChange
 * call then appends one collection (entity set) or singleton element. OnStart appends the closing
 * workspace and service tags. Every step flushes the buffer afterwards, so output leaves in pieces
 * in call order.
 */
using System;


namespace SqlFunctions
{
	internal class AtomServiceDocumentWriter : FeedWriterBase
	{

		/// <summary>
		/// Appends the closing workspace and service tags, after making sure the header and base
		/// URL were written first.
		/// </summary>
		public override void OnStart(RequestContext context)
		{
			if (!this.Initialized)
			{
				this.InitializeBaseUrl(context);
			}


			this.WriteServiceFooter();
			this.FlushBuffer(context);
		}

		// to recognize the start of a collection
		public override void HandleChange(RequestContext context, MirorelItem item)
		{
			if (!this.Initialized)
			{
				this.InitializeBaseUrl(context);
			}

			if (item != null && !Utilities.IsNullOrEmpty(item.GetAttribute("odata:kind")) && !Utilities.IsNullOrEmpty(item.GetAttribute("odata:name")) && item.GetAttribute("odata:kind").ToLower().Equals("entityset"))
			{
				this.WriteCollectionElement(item.GetAttribute("odata:name"));
			}
			else
				if (item != null && !Utilities.IsNullOrEmpty(item.GetAttribute("odata:kind")) && !Utilities.IsNullOrEmpty(item.GetAttribute("odata:name")) && item.GetAttribute("odata:kind").ToLower().Equals("singleton") && this.Version >= FeedWriterBase.Version4)
			{
				this.WriteResourceElement("metadata:singleton", item.GetAttribute("odata:name"));
			}

			this.FlushBuffer(context);
		}

		/// <summary>
		/// The title falls back to "Default" when null. The xml:base attribute is filled from
		/// baseUrl, so InitializeBaseUrl must set that field before this runs. From Version4 on,
		/// the metadata namespace and context attributes are added.
		/// </summary>
		protected internal virtual void WriteServiceHeader(string title)
		{
			this.Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
			this.Output.Append("<service xml:base=\"");
			if (title == null)
			{
				// It doesn't matter what the base rss title is as AtomPub-JSON doesn't care. 
				// Need to do this for ATOM-XML making "", ideally need to get host-name+path and convert it. 
				title = "Default";
			}
			this.Output.Append(baseUrl);
			this.Output.Append("\" ");
			this.Output.Append("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
			this.Output.Append("xmlns:app=\"http://www.w3.org/2007/app\" ");
			if (this.Version >= FeedWriterBase.Version4)
			{
				this.Output.Append("xmlns:metadata=\"").Append("http://docs.oasis-open.org/odata/ns/metadata").Append("\" ");
				this.Output.Append("metadata:context=\"$metadata\" ");
			}
			this.Output.Append("xmlns=\"http://www.w3.org/2007/app\">\r\n");
			this.Output.Append(FeedWriterBase.IndentLevel1 + "<workspace>\r\n");
			this.Output.Append(FeedWriterBase.IndentLevel2 + "<atom:title>" + title + "</atom:title>\r\n");

		}

		protected internal virtual void WriteCollectionElement(string name)
		{

			this.WriteResourceElement("collection", name);

		}

		/// <summary>
		/// Writes both the href and the atom:title from the same name, XML-escaped. For example,
		/// name "A&amp;B" becomes href="A&amp;amp;B".
		/// </summary>
		protected internal virtual void WriteResourceElement(string elementName, string name)
		{

			this.Output.Append(FeedWriterBase.IndentLevel2 + "<" + elementName + " href=\"");
			this.Output.Append(MelmeTroUtils.XmlEscape(name));
			this.Output.Append("\">\r\n");
			this.Output.Append(FeedWriterBase.IndentLevel3 + "<atom:title>");
			this.Output.Append(MelmeTroUtils.XmlEscape(name));
			this.Output.Append("</atom:title>\r\n");
			this.Output.Append(FeedWriterBase.IndentLevel2 + "</" + elementName + ">\r\n");

		}

		protected internal virtual void WriteServiceFooter()
		{
			this.Output.Append(FeedWriterBase.IndentLevel1 + "</workspace>\r\n</service>\r\n");
		}

		protected internal void InitializeBaseUrl(RequestContext context)
		{
			// Initialized is set first, so later callers skip this method even if it fails
			// partway.
			this.Initialized = true;
			MirorelItem item = context.PeekItem();
			this.baseUrl = item.GetAttribute("rss:link");

			// An odata:link value replaces rss:link.
			if (item != null && (item.GetAttribute("odata:link") != null))
			{
				this.baseUrl = item.GetAttribute("odata:link");
				if (this.baseUrl == null)
				{
					this.baseUrl = "";
				}
				int i = this.baseUrl.IndexOf(".rsc");
				if (i > -1)
				{
					this.baseUrl = this.baseUrl.Substring(0, i + 4) + "/";
				}
				String pathKey = RestrictFilter.ExtractPathKey(NullProviderFactory.Create());
				if (!Utilities.IsNullOrEmpty(pathKey))
				{
					this.baseUrl = this.baseUrl + "@" + pathKey + "/";
				}
			}

			this.WriteServiceHeader(this.ResourceName);
			this.FlushBuffer(context);
		}

		/// <summary>
		/// An explicit odata:format wins over the Accept header. "xml" or "application/atom+xml"
		/// (any case) gives application/xml. An empty format falls back to Accept, where any
		/// mention of application/xml or application/atom+xml also gives application/xml. Every
		/// other case, including a missing Accept, gives application/atomsvc+xml.
		/// </summary>
		protected internal override string GetContentType(RequestContext context)
		{
			MirorelItem item = context.PeekItem();
			string format = item.GetAttribute("odata:format");

			string contentType;
			if (MelmeTroUtils.IsEmpty(format))
			{
				string accept = context.GetItem("").GetAttribute("Accept");
				if (!MelmeTroUtils.IsEmpty(accept))
				{
					if (accept.IndexOf("application/xml") > -1 || accept.IndexOf("application/atom+xml") > -1)
					{
						contentType = "application/xml;charset=utf-8";
					}
					else
					{
						contentType = "application/atomsvc+xml;charset=utf-8";
					}
				}
				else
				{
					contentType = "application/atomsvc+xml;charset=utf-8";
				}
			}
			else
				if (StringSlicer.EqualsIgnoreCase(format, "xml") || StringSlicer.EqualsIgnoreCase(format, "application/atom+xml"))
			{
				contentType = "application/xml;charset=utf-8";
			}
			else
			{
				contentType = "application/atomsvc+xml;charset=utf-8";
			}

			return contentType;
		}

		protected internal string baseUrl = "";
	}
}
