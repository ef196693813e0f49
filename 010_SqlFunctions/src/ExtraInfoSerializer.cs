/*
 * Turns an IExtraInfo's name/value pairs into one braced text, and parses query text into a flat
 * list of names and values. Serialize walks the names from ListExtraInfoNames and reuses one
 * SqlTextBuilder across calls. ParseNames reuses one LineTextSession, configured on first use, and
 * gives it a fresh ParseCollector as listener for each call. Because of these two fields, an
 * instance keeps state between calls.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
	sealed class ExtraInfoSerializer {
		#region Fields
		private SqlTextBuilder builder = null;
		private LineTextSession session = null;
		#endregion

		#region Implementation
		public string Serialize(IExtraInfo extraInfo) {
			string[] req;
			int num;
			string text;
			string rep;

			// A null source yields null, not empty braces, and a null name list is treated like an
			// empty one.
			if (extraInfo == null) {
				rep = null;
			}
			else {
				if (builder == null) {
					builder = new SqlTextBuilder(100);
				}
				else {
					builder.C(0);
				}
				builder.Ym('{');
				req = extraInfo.ListExtraInfoNames();
				num = 0;
				while (req != null && num < req.Length) {
					text = req[num];
					string name = extraInfo.GetExtraInfo(text);
					// Names whose value is null produce no output at all, so they never cause a
					// separator either.
					if (name != null) {
						if (builder.U() > 1) {
							builder.Ym(',');
						}
						StringUtil.of(text, true, builder);
						builder.Ym(':');
						StringUtil.of(name, true, builder);
					}
					num++;
				}
				// When this U() test fails, null is returned instead of the braced text.
				if (builder.U() > 1) {
					builder.Ym('}');
					rep = builder.ToString();
				}
				else {
					rep = null;
				}
			}
			return rep;
		}

		public IList<string> ParseNames(string query) {
			ParseCollector ac;
			Exception exception;
			IList<string> rep;

			// Query text flagged by StringUtil.Xh yields null without touching the session.
			if (StringUtil.Xh(query)) {
				rep = null;
			}
			else {
				// The three Translate options are applied only when the session is first created;
				// later calls call Skip() on the existing session instead.
				if (session == null) {
					session = new LineTextSession();
					session.SetFlag(false);
					session.Translate("CacheContent=false");
					session.Translate("FireEventsOnBrackets=false");
					session.Translate("StringProcessingOptions=3");
				}
				else {
					session.Skip();
				}
				ac = new ParseCollector();
				session.SetListener(ac);
				session.SetKey(query);
				// The collector is read as soon as SetKey returns; a recorded error is rethrown as
				// is, and names are returned only when there is none.
				exception = ac.GetError();
				if (exception != null) {
					throw exception;
				}
				rep = ac.GetNames();
			}
			return rep;
		}

		#endregion

		#region Inner Classes
		internal sealed class ParseCollector : IListener, IEventHandler {
			#region Fields
			private readonly IList<string> names;
			private readonly SqlTextBuilder buffer;

			private Exception error = null;
			private string currentKey;
			#endregion

			#region Constructors
			public ParseCollector() {
				names = new List<string>();
				buffer = new SqlTextBuilder(100);
			}
			#endregion

			#region Implementation
			public Exception GetError() {
				return error;
			}

			public IList<string> GetNames() {
				return names;
			}

			public void AppendText(string query) {
				buffer.Ym(query);
			}

			public void OnStart() {
			}

			/// <summary>
			/// Adds the current key and then the buffer's text, so the list alternates key, value;
			/// two pairs give four entries.
			/// </summary>
			public void AddPair(string query) {
				names.Add(currentKey);
				names.Add(buffer.ToString());
			}

			/// <summary>
			/// Only the message is kept; the code is dropped and a later error replaces an earlier
			/// one.
			/// </summary>
			public void SetError(int code, string message) {
				error = new Exception(message);
			}

			public void OnIgnored(string text) {
			}

			public void OnComment(string text) {
			}

			public void OnEnd() {
			}

			/// <summary>
			/// Starts a new pair: the key is kept for AddPair and the buffer is given C(0) before
			/// any text for this key arrives.
			/// </summary>
			public void SetKey(string key) {
				currentKey = key;
				buffer.C(0);
			}
			#endregion
		}
		#endregion
	}
}
