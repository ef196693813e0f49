/*
 * Writes the service document as JSON, keeping the base writer's flow. The first call initializes
 * the base URL and writes a JSON header instead of XML. Each HandleChange call appends one array
 * element per named item, with commas tracked by writtenCount. OnStart closes the array and
 * object. The output layout depends on the version: Version4 adds a context URL and a kind field,
 * Version3 uses odata.metadata, and older versions use a plain EntitySets array of name strings.
 */
using System;


namespace SqlFunctions
{
	internal sealed class JsonServiceDocumentWriter : AtomServiceDocumentWriter
	{
		/// <summary>
		/// Counts the elements already written, so that every element after the first is preceded
		/// by a comma.
		/// </summary>
		private int writtenCount = 0;

		public override void HandleChange(RequestContext context, MirorelItem item)
		{

			if (!this.Initialized)
			{
				this.InitializeBaseUrl(context);
			}

			// Named items are written whatever their kind, unless the kind matches FunctionImport.
			if (item != null && !Utilities.IsNullOrEmpty(item.GetAttribute("odata:name")) && !MelmeTroUtils.IsMatch(item.GetAttribute("odata:kind"), "FunctionImport"))
			{
				if (this.writtenCount > 0)
				{
					this.Output.Append(",");
				}
				// Above Version3 each element carries name, kind and url. Above Version2 it
				// carries name and url. Otherwise it is only the URL-encoded name as a string.
				if (Version > FeedWriterBase.Version3)
				{
					this.Output.Append("{\"name\":\"" + StringEscaper.Escape(item.GetAttribute("odata:name")) + "\",\"kind\":\"" + StringEscaper.Escape(item.GetAttribute("odata:kind")) + "\",\"url\":\"" + StringEscaper.Escape(Utilities.EncodeUrlQuotes(item.GetAttribute("odata:name"))) + "\"}");
				}
				else
					if (this.Version > FeedWriterBase.Version2)
				{
					this.Output.Append("{\"name\":\"" + StringEscaper.Escape(item.GetAttribute("odata:name")) + "\",\"url\":\"" + StringEscaper.Escape(Utilities.EncodeUrlQuotes(item.GetAttribute("odata:name"))) + "\"}");
				}
				else
				{
					this.Output.Append("\"").Append(StringEscaper.Escape(Utilities.EncodeUrlQuotes(item.GetAttribute("odata:name")))).Append("\"");
				}
				this.writtenCount++;
			}

			this.FlushBuffer(context);
		}

		protected internal override bool CanWriteEntries()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// The JSON content type is always returned, whatever the request's format or Accept
		/// header.
		/// </summary>
		protected internal override string GetContentType(RequestContext context)
		{
			string contentType = "application/json;charset=utf-8";
			return contentType;
		}

		/// <summary>
		/// The header leaves a JSON array open for HandleChange to fill. The title argument is not
		/// used.
		/// </summary>
		protected internal override void WriteServiceHeader(string title)
		{
            if (this.Version >= FeedWriterBase.Version4)
            {
                this.Output.Append("{\"@odata.context\":\"" + baseUrl + "$metadata\",\"value\":[");
            }
            else if (this.Version > FeedWriterBase.Version2)
            {
                this.Output.Append("{\"odata.metadata\":\"" + baseUrl + "$metadata\",\"value\":[");
            }
            else
            {
                this.Output.Append("{\r\n");
                this.Output.Append("");
                this.Output.Append("\"EntitySets\" : [\r\n");
            }
		}

		/// <summary>
		/// Above Version2 this closes the value array and the outer object. Otherwise it closes the
		/// EntitySets array and appends two closing braces.
		/// </summary>
		protected internal override void WriteServiceFooter()
		{
			if (this.Version > FeedWriterBase.Version2)
			{
				this.Output.Append("]}");
			}
			else
			{
				this.Output.Append("\r\n]"); // End of the collection
				this.Output.Append("\r\n}");
				this.Output.Append("\r\n}");
			}
		}
	}
}
