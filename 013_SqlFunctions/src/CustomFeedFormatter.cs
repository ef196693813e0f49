/*
 * Adapts an IDisplayFormatter to listener events. OnStart takes the formatter's header,
 * HandleChange formats each item, and OnFinish uses wq on the output item. Non-empty text from any
 * of these is appended to strBuffer and written at once through _write, so strBuffer only holds
 * text that has not yet been written.
 */
namespace SqlFunctions {
	using System;
	

	/// <summary>
	/// An implementation of the feed formatter which wraps a custom display formatter.
	/// </summary>
	internal sealed class CustomFeedFormatter : Mid, IEventListener {
		private IDisplayFormatter baseFormatter = null;
		private TextBuilder strBuffer = new TextBuilder();
		
		public CustomFeedFormatter(IDisplayFormatter baseFormatter) {
			this.baseFormatter = baseFormatter;
		}
		
		public void HandleChange(RequestContext rsc, MirorelItem item) {
			RssItem mybag = new RssItem(item);
			mybag.SetUseEncoding(false);
			
			string str = baseFormatter.FormatValue(mybag);

			if (str != null && !str.Equals("")) {
				strBuffer.uS(str);
				_write(rsc);
			}
		}
		
		public void OnStart(RequestContext rsc) {
			string str = baseFormatter.GetHeader();
			if (str != null && !str.Equals("")) {
				strBuffer.uS(str);
				_write(rsc);
			}
		}
		
		/// <summary>
		/// Encodes the buffer with Utf8Encoder.xt and, if rsc.a is set, writes and flushes it
		/// there. The buffer is then replaced even when rsc.a is null, which drops that text. A
		/// failure skips the reset and is rethrown as a DetailedException that carries the
		/// formatted cause.
		/// </summary>
		private void _write(RequestContext rsc) {
			try {
				byte[] data = Utf8Encoder.xt(strBuffer.ToString());
				if (rsc.a != null) {
					rsc.a.Write(data);
					rsc.a.Flush();
				}
				strBuffer = new TextBuilder();
			} catch (System.Exception se) {
				throw new DetailedException("mirorel:repsonse", "Unable to write to the response." + "The write failed because of the following error." + ExceptionFormatter.L(se));
			}
		}
		
		public void OnData(RequestContext rsc, DetailedException mirorelException) {
			throw mirorelException;
		}
		
		public void OnFinish(RequestContext rsc) {
			string str = baseFormatter.wq(new RssItem(rsc.GetOutputItem()), null);
			if (str != null && !str.Equals("")) {
				strBuffer.uS(str);
				_write(rsc);
			}
		}
	}
}
