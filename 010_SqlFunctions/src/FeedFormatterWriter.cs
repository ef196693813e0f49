/*
 * Feeds the text produced by a custom IFormatter to the response. Configure passes the request
 * item to formatter.LN. Handle wraps each item in an RssItem and passes it to formatter.Hm. Flush
 * takes closing text from formatter.HX. Each non-empty text is placed in the buffer and written
 * out at once through WriteBuffer.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Writes the output of a custom feed formatter to the response.
	/// </summary>
	sealed class FeedFormatterWriter : IRowSink, IRowWriter
	{
		IFormatter formatter = null;
		SqlTextBuilder buffer = new SqlTextBuilder();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="formatter"> the custom feed formatter</param>
		public FeedFormatterWriter(IFormatter formatter)
		{
			this.formatter = formatter;
		}

		public void Handle(RequestContext context, AttributeItem item)
		{
			RssItem rssItem = new RssItem(item);
			rssItem.SetRawValues(false);
			string text = formatter.Hm(rssItem);
			// A null or empty result writes nothing, so a formatter can produce no output for an
			// item.
			if (text != null && !text.Equals(""))
			{
				buffer.Ym(text);
				WriteBuffer(context);
			}
		}

		public void Flush(RequestContext context)
		{
			string text = formatter.HX();
			if (text != null && !text.Equals(""))
			{
				buffer.Ym(text);
				WriteBuffer(context);
			}
		}

		private void WriteBuffer(RequestContext context)
		{
			try
			{
				byte[] data = ByteConverter.G(buffer.ToString());
				if (context.bwp != null)
				{
					context.bwp.Write(data);
					context.bwp.Flush();
				}
				// Replacing the buffer after each write stops earlier text from being sent again.
				// If the write throws, the buffer is kept.
				buffer = new SqlTextBuilder();
			}
			catch (System.Exception ex)
			{
				throw new LogException("mirorel:repsonse", "Unable to write to the response.The write failed because of the following error." + ExceptionFormatter.T(ex));
			}
		}

		public void Fail(RequestContext context, LogException error)
		{
			throw error;
		}

		public void Configure(RequestContext context)
		{
			string text = formatter.LN(new RssItem(context.M()), null);
			if (text != null && !text.Equals(""))
			{
				buffer.Ym(text);
				WriteBuffer(context);
			}
		}
	}
}
