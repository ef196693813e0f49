/*
 * Streams result items to the response as one JSON object holding an "items" array. OnFinish must
 * run first: it reads the flags, sets a download file name and buffers the opening text. Each
 * HandleChange then buffers one object per item through WriteItem and flushes it, and OnData does
 * the same for an error object. OnStart closes the array and the object. All of them share the
 * Output buffer, which Flush encodes, writes and empties, so the response goes out in pieces
 * rather than all at the end.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Used to write out the results as a JSON.
	/// </summary>
	internal class JsonResponseWriter : ResponseWriterBase
	{
		/// <summary>
		/// Text written before each object. It is empty for the first one and becomes ",\n" once
		/// HandleChange has run, so objects come out comma-separated.
		/// </summary>
		private string separator = "";
		/// <summary>
		/// Shared by every writer method. Flush empties it after each write, so it only ever holds
		/// text not yet sent.
		/// </summary>
		protected internal TextBuilder Output = new TextBuilder();
		private ObjectList columns;
		private bool excludeNonRss = false; // Set when ex_non_rss is requested.


		// Writes the fields of a single item to the buffer.
		private void WriteItem(MirorelItem item)
		{
			// Column names come either from the base writer's column info, which is the same for
			// every item, or from the item's own fields, so items can produce different keys.
			if (this.useColumnInfo)
			{
				this.columns = base.GetColumnNames();
			}
			else
			{
				this.columns = item.ResolveAllValues(null, false);
			}
			if (this.columns.GetCount() > 0)
			{
				this.columns.Sort();
			}
			// Stays true until the first field is written; every later field gets a leading comma.
			bool flag = true;
			for (int i = 0; i < this.columns.GetCount(); i++)
			{
				string name = (string)this.columns.GetAt(i);
				FieldInfo2 field = MelmeTroUtils.ParseItemName(name);
				// Skips names that can't be parsed, and rss fields when ex_non_rss is set.
				if (field == null || (field.Prefix != null && field.Prefix.Equals("rss") && this.excludeNonRss))
				{
					continue;
				}
				// A field is written when no columns were selected, when its parsed name was
				// selected, or when "*" was selected.
				if (this.selectedColumns.GetCount() <= 0 || this.selectedColumns.ContainsKey( field.Name) || this.selectedColumns.ContainsKey("*"))
				{
					if (!flag)
					{
						this.Output.Append(",");
					}
					else
					{
						flag = false;
					}
					// The key is the column alias if there is a non-empty one, otherwise the raw
					// name. Values are still looked up by the raw name.
					this.Output.Append(string.Concat(new string[]
					{
						"\"",
						this.EscapeJson(Utilities.FirstNonEmpty(base.GetColumnAlias(field.Name), name)),
						"\":"
					}));
					
					ObjectList values = item.FindValues(name, true);
					// No value list gives JSON null and exactly one value gives a plain string.
					// Any other count gives an array, so ["a","b"] is written as an array and an
					// empty list as [].
					if (values == null)
					{
						this.Output.Append("null");
					}
					else
					{
						if (values.GetCount() == 1)
						{
							this.Output.Append("\"" + this.EscapeJson((string)values.GetAt(0)) + "\"");
						}
						else
						{
							this.Output.Append("[");
							for (int j = 0; j < values.GetCount(); j++)
							{
								if (j != 0)
								{
									this.Output.Append(",");
								}

								this.Output.Append("\"" + this.EscapeJson((string)values.GetAt(j)) + "\"");
								
							}
							this.Output.Append("]");
						}
					}
				}
			}
		}

		// Writes the actual data out.
		public override void HandleChange(RequestContext ctx, MirorelItem item)
		{
			// Each item becomes one object, and it is flushed at once so rows reach the client
			// while the operation still runs.
			this.Output.Append(this.separator + "{");
			this.WriteItem(item);
			this.Output.Append("}");
			this.separator = ",\n";
			this.Flush(ctx);
		}

		// Writes the epilog out to the response.
		public override void OnStart(RequestContext ctx)
		{
			//Add a paren if specified.
			if (MelmeTroUtils.ContainsText("addparen", ctx.Flags))
			{
				// The closing ")" pairs with the "(" that OnFinish writes under the same addparen
				// flag.
				this.Output.Append("]})");
			}
			else
			{
				this.Output.Append("]}");
			}
			this.Flush(ctx);
		}

		// Does the actual writing.
		protected internal void Flush(RequestContext ctx)
		{
			try
			{
				byte[] bytes = Utf8Encoder.Encode(this.Output.ToString());
				// With no output stream, the bytes are not written but the buffer is still
				// cleared, so that text is dropped.
				if (ctx.Output != null)
				{
					ctx.Output.Write(bytes);
					ctx.Output.Flush();
				}
				this.Output.SetLength(0);
			}
			catch (Exception ex)
			{
				// Any failure, including the encoding, is rethrown as a DetailedException that
				// carries the formatted cause.
				throw new DetailedException("mirorel:json_repsonse", "Unable to write JSON to the response.The write failed because of the following error." + ExceptionFormatter.Format(ex));
			}
		}

		// Writes the single error message to the screen as JSON.
		public override void OnData(RequestContext ctx, DetailedException error)
		{
			// An error object takes the current separator, so one written after items is joined
			// with a comma. The separator itself is left unchanged.
			this.Output.Append(this.separator + "{");
			this.Output.Append(string.Concat(new string[]
			{
				"\"",
				this.EscapeJson("mirorel:ecode"),
				"\":\"",
				this.EscapeJson(error.GetContext()),
				"\","
			}));
			this.Output.Append(string.Concat(new string[]
			{
				"\"",
				this.EscapeJson("mirorel:emessage"),
				"\":\"",
				this.EscapeJson(error.GetMessage()),
				"\""
			}));
			if (!MelmeTroUtils.IsEmpty(error.GetFullMessage()))
			{
				this.Output.Append(string.Concat(new string[]
				{
					",\"",
					this.EscapeJson("mirorel:edetails"),
					"\":\"",
					this.EscapeJson(error.GetFullMessage()),
					"\""
				}));
			}
			this.Output.Append("}");
			this.Flush(ctx);
		}


		// Returns a JSON encoded string.
		protected internal string EscapeJson(string text)
		{
			// Null and empty text both give an empty string.
			if (text == null || text.Length <= 0)
			{
				return "";
			}
			char c = '\0';
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char previous = c;
				c = text[i];
				switch (c)
				{
					case '"':
					case '\\':
						builder.Append('\\').Append(c); //Commit it.
						break;
					// A slash is escaped only after "<", so "</" becomes "<\/" and other slashes
					// pass through.
					case '/':
						if (previous == '<')
						{
							builder.Append('\\');
						}
						builder.Append(c);
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					default:
						if (c < ' ' || (c >= '\u0080' && c < '\u00a0') || (c >= '\u2000' && c < '\u2100'))
						{
							string hex = "000" + MelmeTroUtils.EncodeBytesToText(Utf8Encoder.ToHexBytes((int)c, 4));
							builder.Append("\\u" + StringSlicer.Substring(hex, hex.Length - 4));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			return builder.ToString();
		}

		// Writes the preamble to the stream.
		public override void OnFinish(RequestContext ctx)
		{
			// With jsonp only the base preamble is written.
			if (Utilities.ParseBoolStrict(ctx.PeekItem().GetAttribute("jsonp"), false))
			{
				base.OnFinish(ctx);
				return;
			}
			base.OnFinish(ctx);
			// ex_non_rss is read only here, so WriteItem skips rss fields only when this has run
			// before the items.
			if (MelmeTroUtils.ContainsText("ex_non_rss", ctx.Flags))
			{
				this.excludeNonRss = true;
			}
			
			//Set the filename...
			string fileName = "melmetro.json";
			// The download name is the item's rss:title plus ".json", so a title of Sales gives
			// Sales.json. Without a title, the fixed default is kept.
			MirorelItem item = ctx.PeekItem();
			string title = item.GetAttribute("rss:title");
			if (title != null)
			{
				fileName = title + ".json";
			}
			// Check to see if we aren't in MIROREL mode and then add the content disposition.
			if (ctx.GetItem("") != null)
			{
				ctx.GetItem("").SetAttr("Content-Disposition", "attachment; filename=" + fileName);
			}
			
			// Add a paren if specified.
			if (MelmeTroUtils.ContainsText("addparen", ctx.Flags))
			{
				this.Output.Append("({\"items\":[");
			}
			else
			{
				this.Output.Append("{\"items\":[");
			}
		}
	}
}
