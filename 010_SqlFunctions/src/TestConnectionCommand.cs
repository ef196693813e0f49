/*
 * Tests a connection with a GET to the base URL. If that throws, it retries once against the base
 * URL with _mapping appended. Success pushes a single row with success set to true, and a second
 * failure throws a LogException carrying that error's message.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class TestConnectionCommand : CommandBase, ITextSource
	{
		public string GetText()
		{
			string tableNames = "";
			return tableNames;
		}

		public void Apply(IScriptContext context)
		{
			this.o(context);
			string text = ElasticsearchConnection2.GetBaseUrl(this.d);
			try
			{
				this.SendTestRequest(context, this.d, text);
				this.T.SetItemValue("success", "true");
				this.T.PushResult();
			}
			catch (Exception)
			{
				try
				{
					// _mapping is appended with no separator, so the retry URL depends on how
					// GetBaseUrl's result ends.
					text += "_mapping";
					this.SendTestRequest(context, this.d, text);
					this.T.SetItemValue("success", "true");
					this.T.PushResult();
				}
				catch (Exception ex2)
				{
					throw new LogException("Connection failed", ex2.Message);
				}
			}
		}

		private void SendTestRequest(IScriptContext context, IValueNode node, string url)
		{
			HttpRequestSettings request = new HttpRequestSettings(node);
			request.Url(url);
			// The request is signed with GET and an empty string before it is sent. Signing reads
			// this.d rather than node, and Apply passes this.d as node in both calls.
			ElasticsearchConnection2.SignAwsRequest(request, this.d, url, "GET", "");
			HttpRequestEngine http = new HttpRequestEngine(request);
			http.GetRequest();
		}
	}
}
