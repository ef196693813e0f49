/*
 * Reads the JSON response envelope, capturing the success flag, error code, message and result URL
 * as the values at their paths arrive. Once the computed depth reaches zero, an unsuccessful
 * response becomes a pending error. GetResultUrl exposes the captured URL after parsing.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class JsonResponseParser : JsonStream
	{
		private string success = default(string);

		private string code = default(string);

		private string message = default(string);

		private string resultUrl = default(string);

		public JsonResponseParser(ISchemaEditor editor)
			: base(editor)
		{
		}

		public override void LogWarning(string text)
		{
			bool flag = Path.U();
			if (!flag)
			{
				string path = PathBuffer.ToString();
				flag = !path.Equals("/json/success");
				if (!flag)
				{
					success = PendingValue;
				}
				else
				{
					flag = !path.Equals("/json/code");
					if (!flag)
					{
						code = PendingValue;
						try
						{
							// Code 2003 is reported as "404"; an unparseable code is kept as it
							// was received.
							int number = Utilities.ParseIntOrDefault(code, 0);
							flag = !(number == 2003);
							if (!flag)
							{
								code = "404";
							}
						}
						catch (DetailedException)
						{
						}
					}
					else
					{
						flag = !path.Equals("/json/message");
						if (!flag)
						{
							message = PendingValue;
						}
						else
						{
							flag = !path.Equals("/json/data/getResultUrl");
							if (!flag)
							{
								resultUrl = PendingValue;
							}
						}
					}
				}
			}
			int depth = Reader.Q() - 1;
			flag = !(depth == 0);
			if (!flag)
			{
				// A missing or unparseable success value counts as success. Example: success
				// false, code 1234 and message "bad" produce a DetailedException with code 1234
				// and text "[1234] bad".
				bool succeeded = Utilities.ParseBoolOrDefault(success, true);
				flag = succeeded;
				if (!flag)
				{
					JsonResponseParser parser = this;
					string errorCode = ((!Utilities.IsNullOrEmpty(code)) ? code : "CoreException");
					string format = "[{0}] {1}";
					string[] args = new string[2];
					args[0] = code;
					args[1] = message;
					parser.PendingError = new DetailedException(errorCode, Utilities.FormatWithArgs(format, args));
				}
			}
			base.LogWarning(text);
		}

		public string GetResultUrl()
		{
			string url = resultUrl;
			return url;
		}
	}
}
