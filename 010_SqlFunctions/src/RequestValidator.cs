/*
 * Checks a submitted HTTP request against a line-based script held in the settings' post data,
 * then writes the scripted response to a ForwardingCacheWriter. ValidateRequest splits the script
 * into lines and reads one attribute line chosen by GetLineAttributes. ParseAttributes turns that
 * line into a ValidationContext. The URL, method, headers and body are then checked, and the
 * status, headers and body bytes are emitted. The chosen attribute line comes from a nextdata=
 * chain whose position lives in static fields shared by every instance. ResetIfRequestChanged,
 * called before ValidateRequest, restarts that chain whenever the post data differs from the
 * previous one.
 */
#define DEBUG
#define TRACE
using System;
using System.Text;

namespace SqlFunctions {
	internal class RequestValidator {

		private HttpRequestSettings settings;

        /// <summary>
        /// Read once in the constructor; every method below parses this same script text.
        /// </summary>
        private String postData;

		public RequestValidator(HttpRequestSettings requestSettings) {
			settings = requestSettings;
            postData = requestSettings.PostData();
		}

		/// <summary>
		/// Compares this instance's script with the one seen last by any instance, and restarts the
		/// nextdata= chain when they differ, so a new script always begins at its first line.
		/// </summary>
		public void ResetIfRequestChanged() {
			
			// lastPostData starts as "", so the first call with a non-empty script takes the reset
			// branch.
			bool bol = postData.Equals(lastPostData);

			if(!bol) {
				ResetNextDataCount();
			}

			lastPostData = postData;
		}

		/// <summary>
		/// Static, so it restarts the chain for all instances at once.
		/// </summary>
		public static void ResetNextDataCount() {
			nextDataCount = 0;
		}

        /// <summary>
        /// Runs the full check-then-respond sequence; any failure surfaces as an exception, and a
        /// disconnect request stops before anything but the disconnect key is written.
        /// </summary>
        public void ValidateRequest(ForwardingCacheWriter writer, String method, Object submittedData) {

            String encName = settings.Charset();
            
            String encStrPass1 = StringUtil.b(postData, "utf-8");

            // A separator is picked from the decoded script: CRLF by default or for byte data;
            // otherwise "\n" when present, or "" for a single-line script. For example, "a\nb"
            // with string data gives "\n".
            String lineSeparator = "\r\n";

            if(!settings.RequestDataIsBytes() && !encStrPass1.Contains("\r\n")) {
                lineSeparator = encStrPass1.Contains("\n") ? "\n" : "";
            }

            ValidationContext execActVars = new ValidationContext();

            // Lines keeps these split lines; every range attribute below is a 1-based index into
            // this array.
            String[] arrLinesPass1 = StringUtil.q(encStrPass1, false, lineSeparator, false);

            execActVars.Lines = arrLinesPass1;

            try {

                // With an empty separator no attribute line is parsed, so the context keeps its
                // defaults and every range stays -1.
                if(lineSeparator.Length > 0) {
                    String[] arrXmlLines = GetLineAttributes(arrLinesPass1);
                    ParseAttributes(execActVars, arrXmlLines);
                }
                
                String strProviderUrl = "";
                String strProviderResponse = "";
                
                // The URL is checked only when a validateurl= attribute supplied a value.
                if(!StringUtil.Xh(execActVars.UrlToValidate)) {
                    ValidateUrl(execActVars);
                }
                
                String strExpHttpMethod = execActVars.GetHttpMethod();

                // The method check is skipped when no validatehttpmethod= value was given;
                // otherwise StringUtil2.J must accept the pair or the request fails with the line
                // range in the message.
                if(!(StringUtil.Xh(strExpHttpMethod) || StringUtil2.J(strExpHttpMethod, method)))
                {
                    throw new MessageException("The submitted method does not match the expected method. Submitted " + method + ". Expected " + strExpHttpMethod + ".\r\nLines: " + execActVars.RequestLinesStart + "-" + execActVars.ResponseLinesStart);
                }

                if(execActVars.HasRequestHeaders()) {
                    ValidateRequestHeaders(execActVars);
                }

                if(execActVars.HasRequestLines()) {
                    // Despite its name, strProviderUrl holds the expected request body assembled
                    // from the RequestLines range, which ValidateData later compares.
                    strProviderUrl = GetRequestLines(execActVars);
                }

                // Returns before the status, headers, body and TouchEntry are written; the only
                // output is key 1 with the disconnect text.
                if(execActVars.FireDisconnect) {
                    writer.WriteKey(1, "Disconnect error");
                    return;
                }

                if(!StringUtil.Xh(execActVars.StatusCode))
                {
                    // The status code text and a fallback of 200 go to StringUtil.sv; the status
                    // is written before any response header, and RemoveEntry(1) runs only after
                    // the headers.
                    writer.WriteCount("1.1", StringUtil.sv(execActVars.StatusCode, 200), "");
                }

                if(execActVars.HasResponseHeaders())
                {
                    ApplyResponseHeaders(execActVars, writer);
                }

                if(!StringUtil.Xh(execActVars.StatusCode)) {
                    writer.RemoveEntry(1);
                }

                if(execActVars.HasResponseLines()) {
                    strProviderResponse = GetResponseLines(execActVars);
                }

                // The body check runs after the status and headers have already been handed to the
                // writer, so a mismatch is raised after that output.
                if(!StringUtil.Xh(strProviderUrl)) {
                    ValidateData(strProviderUrl, submittedData, execActVars);
                }

                // EncodeResponse selects StringUtil.nL; otherwise the text is converted with the
                // settings' charset.
                byte[] bytProviderResponse = execActVars.EncodeResponse ? StringUtil.nL(strProviderResponse) : StringUtil.Ka(strProviderResponse, encName);

                int intChunkIndex = 0;

                if(bytProviderResponse != null)
                {
                    // Sends the body in blocks of at most 1024 bytes; the increment step moves
                    // intChunkIndex to the end of the block just sent. For 2500 bytes, the counter
                    // goes 0→1024→2048→2500, giving writes of 1024, 1024 and 452 bytes.
                    for(int intChunkCounter = 0; intChunkCounter < bytProviderResponse.Length; intChunkIndex = intChunkCounter)
                    {

                        intChunkCounter += intChunkCounter + 1024 < bytProviderResponse.Length ? 1024 : bytProviderResponse.Length - intChunkCounter;
                        byte[] arrOutMessage = new byte[intChunkCounter - intChunkIndex];
                        for(int i = 0; i < arrOutMessage.Length; ++i)
                        {
                            arrOutMessage[i] = bytProviderResponse[intChunkIndex + i];
                        }
                        writer.WriteBlob(1, arrOutMessage.Length, 10, arrOutMessage);
                    }
                }
       
                // Reached for an empty or null response too, so TouchEntry runs once on every path
                // except disconnect.
                writer.TouchEntry(1);

            } catch(Exception e) {

                // FilterCondition2 passes through unchanged. Anything else, including the
                // MessageExceptions raised above unless they are FilterCondition2, restarts the
                // chain and becomes a LogException carrying only the message.
                if(e is FilterCondition2) {
                    throw (FilterCondition2)e;
                }
                else {
                    ResetNextDataCount();
                    throw new LogException("Validate HTTP Request", e.Message);
                }                
            }
        }

        private string[] GetLineAttributes(String[] arrLines) {

            string[] lineAttrs;

            int actSfLineCounter = 0;
            int tmpLoopCounter = 0;
            
            while(true)
            {

                if(actSfLineCounter >= arrLines.Length)
                {
                    // A jump target past the last line ends the search with an error naming that
                    // line index.
                    throw new MessageException("The working line: " + actSfLineCounter + " is greater than file lines.");
                }

                lineAttrs = StringUtil.KJ(arrLines[actSfLineCounter], "|");

                for(int i2 = 0; i2 < lineAttrs.Length; ++i2)
                {
                    lineAttrs[i2] = StringUtil.os(lineAttrs[i2], "%7C", "|");
                    lineAttrs[i2] = StringUtil.os(lineAttrs[i2], " =", "=");
                }

                // The jump branch is taken while fewer jumps than nextDataCount have been made on
                // this call and the current line holds a nextdata= marker, matched in lower case.
                if(nextDataCount > 0 && tmpLoopCounter != nextDataCount && arrLines[actSfLineCounter].ToLower().Contains("nextdata="))
                {
                    string[] array = lineAttrs;
                    for(int i3 = 0; i3 < array.Length; ++i3)
                    {
                        string strLAttr = array[i3].Trim();
                        if(strLAttr.ToLower().StartsWith("nextdata="))
                        {
                            // 9 is the length of "nextdata="; the number after it is a 1-based
                            // line number, so subtracting 1 gives the array index.
                            actSfLineCounter = StringUtil.XM(StringUtil2.d(strLAttr, 9)) - 1;
                            ++tmpLoopCounter;
                            break;
                        }
                    }
                }
                else {
                    if(tmpLoopCounter == nextDataCount && arrLines[actSfLineCounter].ToLower().Contains("nextdata="))
                    {
                        ++nextDataCount;
                    }
                    else {
                        ResetNextDataCount();
                    }
                    break;
                }
            }
            return lineAttrs;
        }

/// <summary>
/// Fills the context from one attribute line; keys match case-insensitively, and unknown pieces are
/// ignored. Each numeric offset below is the length of its matched key, e.g. 15 for
/// "requestheaders=".
/// </summary>
private void ParseAttributes(ValidationContext context, string[] attributes)
{
	foreach (string attribute in attributes)
	{
		string value = attribute.Trim();
		string lowerValue = value.ToLower();
		if (lowerValue.StartsWith("requestheaders="))
		{
			value = StringUtil2.d(value, 15);
			// A range needs a comma after its first character, as in "RequestHeaders=2,4"; without
			// one both ends stay -1 and the range counts as absent.
			if (value.IndexOf(",") > 0)
			{
				context.RequestHeadersStart = StringUtil.XM(StringUtil2.U(value, 0, value.IndexOf(",")).Trim());
				context.RequestHeadersEnd = StringUtil.XM(StringUtil2.d(value, value.IndexOf(",") + 1).Trim());
			}
		}
		else if (lowerValue.StartsWith("requestlines="))
		{
			value = StringUtil2.d(value, 13);
			if (value.IndexOf(",") > 0)
			{
				context.RequestLinesStart = StringUtil.XM(StringUtil2.U(value, 0, value.IndexOf(",")).Trim());
				context.RequestLinesEnd = StringUtil.XM(StringUtil2.d(value, value.IndexOf(",") + 1).Trim());
			}
		}
		else if (lowerValue.StartsWith("responselines="))
		{
			value = StringUtil2.d(value, 14);
			if (value.IndexOf(",") > 0)
			{
				context.ResponseLinesStart = StringUtil.XM(StringUtil2.U(value, 0, value.IndexOf(",")).Trim());
				context.ResponseLinesEnd = StringUtil.XM(StringUtil2.d(value, value.IndexOf(",") + 1).Trim());
			}
		}
		else if (lowerValue.StartsWith("responseheaders="))
		{
			value = StringUtil2.d(value, 16);
			if (value.IndexOf(",") > 0)
			{
				context.ResponseHeadersStart = StringUtil.XM(StringUtil2.U(value, 0, value.IndexOf(",")).Trim());
				context.ResponseHeadersEnd = StringUtil.XM(StringUtil2.d(value, value.IndexOf(",") + 1).Trim());
			}
		}
		else if (lowerValue.StartsWith("validaterequest="))
		{
			context.BodyFormat = StringUtil2.d(value, 16).Trim();
		}
		else if (lowerValue.Equals("caseinsensitive"))
		{
			// The flag sets this field to false, and ValidateXml and ValidateJson receive it as
			// their caseSensitive argument, so the default is case-sensitive matching.
			context.CaseInsensitive = false;
		}
		else if (lowerValue.Equals("ignoreorder"))
		{
			context.IgnoreOrder = true;
		}
		else if (lowerValue.Equals("encoderequest"))
		{
			context.EncodeRequest = true;
		}
		else if (lowerValue.Equals("encoderesponse"))
		{
			context.EncodeResponse = true;
		}
		else if(lowerValue.StartsWith("statuscode="))
		{
			context.StatusCode = StringUtil2.d(value, 11).Trim();
		}
		else if (lowerValue.StartsWith("validateurl="))
		{
			context.UrlToValidate = StringUtil2.d(value, 12).Trim();
		}
		else if (lowerValue.StartsWith("validatehttpmethod="))
		{
			context.SetHttpMethod(StringUtil2.d(value, 19).Trim());
		}
		else if (lowerValue.Equals("firedisconnect"))
		{
			context.FireDisconnect = true;
		}
		else if (lowerValue.StartsWith("skipheaders="))
		{
			// Taken from the lowercased text, so the entries are lowercase, matching the
			// lowercased header names they are compared with.
			context.SkipHeaders = StringUtil.KJ(StringUtil2.d(lowerValue, 12), ",");
		}
	}
}
/// <summary>
/// The script's expected URL is compared with the URL held in the settings.
/// </summary>
private void ValidateUrl(ValidationContext context)
{
	ValidateUrl(context, context.UrlToValidate, settings.Url());
}
//
// Summary:
//     Validate URL
private static void ValidateUrl(ValidationContext context, string expected, string submitted)
{
	// Each URL is split at its first '?'. The query parts go through StringUtil.Xk, while parts
	// for which StringUtil.Xh reports true go through M.
	GrowList<string> submittedParams = new GrowList<string>();
	GrowList<string> expectedParams = new GrowList<string>();
	string expectedBase = expected;
	string submittedBase = submitted;

    // A '?' at position 0 does not count, so the whole string is then treated as the base with no
    // parameters.
    if (expected.IndexOf('?') > 0 && expected.Length > expected.IndexOf('?'))
    {
        string query = StringUtil2.d(expected, expected.IndexOf('?') + 1);
        expectedParams = StringUtil.np(StringUtil.KJ(query, "&"));
        for (int i = 0; i < expectedParams.I(); i++)
        {
            if (!StringUtil.Xh(expectedParams.W(i)))
            {
                expectedParams.a(StringUtil.Xk((string)expectedParams[i]), i);
            }
            else
            {
                expectedParams.M(i);
            }
        }
        expectedBase = StringUtil2.U(expected, 0, expected.IndexOf('?'));
    }
    if (submitted.IndexOf('?') > 0 && submitted.Length > submitted.IndexOf('?'))
    {
        string query2 = StringUtil2.d(submitted, submitted.IndexOf('?') + 1);
        submittedParams = StringUtil.np(StringUtil.KJ(query2, "&"));
        for (int j = 0; j < submittedParams.I(); j++)
        {
            if (!StringUtil.Xh(submittedParams.W(j)))
            {
                submittedParams.a(StringUtil.Xk((string)submittedParams[j]), j);
                continue;
            }
            submittedParams.M(j);
        }
        submittedBase = StringUtil2.U(submitted, 0, submitted.IndexOf('?'));
    }
    // Bases must match after StringUtil.Xk. Then the parameter counts must be equal.
    if (!StringUtil.Xk(submittedBase).Equals(StringUtil.Xk(expectedBase)))
    {
        throw new MessageException("The submitted url does not match the expected url.\r\nSubmitted " + submitted + ".\r\nExpected " + expected + ".\r\nLines: " + context.RequestLinesStart + "-" + context.ResponseLinesStart);
    }
    if (submittedParams.I() != expectedParams.I())
    {
        throw new MessageException("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + submitted + ".\r\nExpected " + expected + ".\r\nLines: " + context.RequestLinesStart + "-" + context.ResponseLinesStart);
    }
    SqlTextBuilder missing = new SqlTextBuilder();
    // Every expected parameter must appear somewhere among the submitted ones, so order is not
    // compared. All that are absent are joined with "&" into one error message.
    foreach (string item in expectedParams)
    {
        if (!submittedParams.Contains(item))
        {
            missing.Ym((missing.U() > 0) ? "&" : "").Ym(item);
        }
    }
    if (missing.U() > 0)
    {
        throw new MessageException("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + missing.ToString() + ".\r\nLines: " + context.RequestLinesStart + "-" + context.ResponseLinesStart);
    }
}
/// <summary>
/// Compares script header lines with the headers the component submitted (the settings'
/// ExtraParams).
/// </summary>
private void ValidateRequestHeaders(ValidationContext context)
{
	// A range is valid when 1 ≤ Start ≤ End ≤ Lines.Length; e.g. "2,4" checks Lines[1] through
	// Lines[3]. Anything else is reported as a badly set range.
	if (context.RequestHeadersEnd > context.RequestHeadersStart - 1 && context.RequestHeadersStart - 1 > -1 && context.RequestHeadersEnd <= context.Lines.Length)
	{
		TypedHashtable<string, string> headers = new TypedHashtable<string, string>();
		// The submitted headers are copied into a table keyed by name so that script lines can be
		// matched against them.
		IValueSource keys = settings.ExtraParams().G();
		while (keys.YO())
		{
			string key = (string)keys.Yi();
			headers.Put(key, (string)settings.ExtraParams().W(key));
		}
		int i;
		for (i = context.RequestHeadersStart - 1; i < context.RequestHeadersEnd; i++)
		{
			string line = context.Lines[i];
			// A line without ':' is allowed only when it contains "HTTP"; any other line without a
			// colon is rejected.
			if (line.IndexOf(':') < 0)
			{
				if (!line.Contains("HTTP"))
				{
					throw new MessageException("The request header (" + line + ") is not valid.");
				}
				continue;
			}
			string name = StringUtil2.U(line, 0, line.IndexOf(":"));
			string expectedValue = StringUtil2.d(line, line.IndexOf(":") + 1).Trim();
			// Headers listed in SkipHeaders are ignored; the name is lowercased to match how that
			// list was stored.
			if (StringUtil.sb(context.SkipHeaders, name.ToLower()))
			{
				continue;
			}
			// Only headers the component actually sent are compared; a script header it did not
			// send produces no error.
			if (headers.ContainsKey(name))
			{
				string actualValue = headers.GetItem(name);
				// For an Authorization header whose expected value mentions OAuth, both sides are
				// normalized before the exact string compare.
				if (name.Equals("Authorization") && expectedValue.Contains("OAuth"))
				{
					expectedValue = NormalizeOAuth(expectedValue);
					actualValue = NormalizeOAuth(actualValue);
				}
				if (!actualValue.Equals(expectedValue))
				{
					throw new MessageException("The request header (" + name + ") value does not match: \r\nExpected: " + expectedValue + "\r\nActual: " + actualValue);
				}
			}
		}
	}
	else
	{
		throw new MessageException("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
	}
}
/// <summary>
/// Joins the RequestLines range into the expected request body. With "\n" separators, the lines are
/// rejoined with CRLF.
/// </summary>
private string GetRequestLines(ValidationContext context)
{
	SqlTextBuilder builder = new SqlTextBuilder();

	if(context.RequestLinesEnd > context.RequestLinesStart - 1 && context.RequestLinesStart - 1 > -1 && context.RequestLinesEnd <= context.Lines.Length)
	{
		for(int i = context.RequestLinesStart - 1; i < context.RequestLinesEnd; ++i)
		{
			builder.Ym(context.Lines[i]);
			// Each line, including the last, gets a CRLF unless the request data is bytes, so the
			// script's separator is not preserved.
			if(!settings.RequestDataIsBytes()) {
                builder.Ym("\r\n");
            }
		}
  	}
	else {
		throw new MessageException("There is a problem with the test. Please make sure the RequestLines are set properly.");
	}
	return builder.ToString();
}
/// <summary>
/// Sends each "Name: value" line in the ResponseHeaders range to the writer; the separator must be
/// a colon followed by a space.
/// </summary>
private void ApplyResponseHeaders(ValidationContext context, ForwardingCacheWriter writer)
{
	if (context.ResponseHeadersEnd > context.ResponseHeadersStart - 1 && context.ResponseHeadersStart - 1 > -1 && context.ResponseHeadersEnd <= context.Lines.Length)
	{
		for (int i = context.ResponseHeadersStart - 1; i < context.ResponseHeadersEnd; i++)
		{
			string line = context.Lines[i];
			try
			{
				string name = StringUtil2.U(line, 0, line.IndexOf(": "));
				string value = StringUtil2.d(line, line.IndexOf(": ") + 2);
				// For Set-Cookie, the text before the first "=" is passed to WriteAll as the
				// cookie name and the rest as its value.
				if (StringUtil.sx(name, "Set-Cookie"))
				{
					int num = value.IndexOf("=");
					string cookieName = StringUtil2.U(value, 0, num);
					writer.WriteAll(cookieName, StringUtil2.d(value, num + 1), null, null, null, false);
				}
				// Every header, including Set-Cookie, is also written as text under its lowercased
				// name.
				writer.WriteText(name.ToLower(), value);
			}
			catch (Exception)
			{
				// Any failure on a line is replaced by a generic message about the ResponseHeaders
				// lines, so the original exception text is lost.
				throw new MessageException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
			}
		}
	}
	else
	{
		throw new MessageException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
	}
}
/// <summary>
/// Builds the response body from the ResponseLines range using the same rules as GetRequestLines.
/// </summary>
private string GetResponseLines(ValidationContext context)
{
	SqlTextBuilder builder = new SqlTextBuilder();
	if (context.ResponseLinesEnd > context.ResponseLinesStart - 1 && context.ResponseLinesStart - 1 > -1 && context.ResponseLinesEnd <= context.Lines.Length)
	{
		for (int i = context.ResponseLinesStart - 1; i < context.ResponseLinesEnd; i++)
		{
			builder.Ym(context.Lines[i]);
			// The request data flag also decides whether response lines get CRLF endings.
			if (!settings.RequestDataIsBytes())
			{
				builder.Ym("\r\n");
			}
		}
	}
	else
	{
		throw new MessageException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
	}
	return builder.ToString();
}
//
// Summary:
//     Validate Data
private void ValidateData(string submitted, Object submittedObj, ValidationContext expObj)
{
	// The parameter submitted holds the expected body from the script; submittedObj is what the
	// component sent, and a null here means no body was sent at all.
	if (submittedObj == null)
	{
		throw new MessageException("Component failed to submit postdata when postdata was expected.");
	}
    byte[] bsubm = submittedObj is byte[] ? (byte[])submittedObj : null;
	// Byte data is converted to text with StringUtil.qq, so every format except text compares
	// strings.
	string submittedText = submittedObj is string ? (string)submittedObj : StringUtil.qq(bsubm);
	string format = expObj.BodyFormat.ToLower();
	if (format.Equals("url"))
	{
		// Prefixing both bodies with the same "URL?" gives them equal bases, so the form body is
		// checked only as query parameters.
		ValidateUrl(expObj, "URL?" + submitted.Trim(), "URL?" + submittedText.Trim());
	}
	else if (format.Equals("xml"))
	{
		MetadataAdapter submittedXml = new MetadataAdapter();
		MetadataAdapter expectedXml = new MetadataAdapter();
		// Both documents get the same setup and are positioned on the path /[1] before the
		// recursive comparison starts.
		submittedXml.ResolveAlias("ResolveXPathOnSet=false");
		expectedXml.ResolveAlias("ResolveXPathOnSet=false");
		submittedXml.RemoveEntry(submittedText);
		expectedXml.RemoveEntry(submitted);
		submittedXml.SetPattern("/[1]");
		expectedXml.SetPattern("/[1]");
		try
		{
			ValidateXml(submittedXml, expectedXml, expObj.CaseInsensitive, expObj.IgnoreOrder);
		}
		catch (LogException ex)
		{
			// Comparison failures raised as LogException are rethrown with the script's line range
			// appended.
			throw new LogException("", ex.GetBaseMessage() + " Lines: " + expObj.RequestLinesStart + "-" + expObj.ResponseLinesStart + ".");
		}
	}
	else if (format.Equals("json"))
	{
		LineTextSession submittedJson = new LineTextSession();
		LineTextSession expectedJson = new LineTextSession();
		submittedJson.SetKey(submittedText);
		expectedJson.SetKey(submitted);
		((TextSession)submittedJson).SetKey("/");
		((TextSession)expectedJson).SetKey("/");
		try
		{
			ValidateJson(submittedJson, expectedJson, expObj.CaseInsensitive, expObj.IgnoreOrder);
		}
		catch (LogException ex)
		{
			throw new LogException("", ex.GetBaseMessage() + " Lines: " + expObj.RequestLinesStart + "-" + expObj.ResponseLinesStart + ".");
		}
	}
	else if (format.Equals("ndjson") || format.Equals("ldjson") || format.Equals("jsonlines") || format.Equals("jsonl"))
	{
		// Each body is split on "\n", and every line is compared as its own JSON document; the
		// failing index is added to the message.
		string[] submittedLines = StringUtil.oV(submittedText, true, "\n");
		string[] expectedLines = StringUtil.oV(submitted, true, "\n");
		if (submittedLines.Length != expectedLines.Length)
		{
			throw new MessageException("Unable to validate " + expObj.BodyFormat + " request.  The number of submitted lines does not match the number of lines in the file.");
		}
		for (int i = 0; i < submittedLines.Length; i++)
		{
			LineTextSession submittedJson = new LineTextSession();
			LineTextSession expectedJson = new LineTextSession();
			submittedJson.SetKey(submittedLines[i]);
			expectedJson.SetKey(expectedLines[i]);
			((TextSession)submittedJson).SetKey("/");
			((TextSession)expectedJson).SetKey("/");
			try
			{
				ValidateJson(submittedJson, expectedJson, expObj.CaseInsensitive, expObj.IgnoreOrder);
				continue;
			}
			catch (LogException ex)
			{
				throw new LogException("", ex.GetBaseMessage() + " Lines: " + expObj.RequestLinesStart + "-" + expObj.ResponseLinesStart + "; Index: " + i + ".");
			}
		}
	}
	else if (format.Equals("text"))
	{
		string actualText = null;
		// With EncodeRequest, raw bytes go to StringUtil.nS; without bytes, the trimmed text goes
		// to StringUtil.nu.
		if (expObj.EncodeRequest)
		{
			if (bsubm != null)
			{
				actualText = StringUtil.nS(bsubm);
			}
			else
			{
				actualText = StringUtil.nu(submittedText.Trim());
			}
		}
		else
		{
			// Otherwise the bytes are decoded with the settings' charset, falling back to the
			// trimmed text when StringUtil.Xh reports true for the result.
			actualText = StringUtil.Kg(bsubm, settings.Charset());
			if (StringUtil.Xh(actualText))
			{
				actualText = submittedText.Trim();
			}
		}
		string value = submitted;
		// The expected text is trimmed only for string request data, so trailing CRLFs added by
		// GetRequestLines stay for byte data.
		if (!settings.RequestDataIsBytes())
		{
			value = value.Trim();
		}
		// With the default CaseInsensitive=true, exact Equals is used; after the caseinsensitive
		// flag, StringUtil.sx decides.
		bool flag = expObj.CaseInsensitive && value.Equals(actualText) || !expObj.CaseInsensitive && StringUtil.sx(value, actualText);
		if (!flag)
		{
			throw new MessageException("The submitted request text does not match the expected request text.\r\nSubmitted: " + actualText + ".\r\nExpected: " + submitted.Trim());
		}
	}
	else
	{
		// Any format outside url, xml, json, the NDJSON names or text is rejected; the default is
		// xml.
		throw new MessageException("Unable to validate a request of type " + expObj.BodyFormat + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
	}
}
//
// Summary:
//     Validate XML Data
private void ValidateXml(MetadataAdapter submitted, MetadataAdapter expected, bool caseSensitive, bool ignoreOrder)
{
	// Recursively compares the current node of each document. It checks the name, prefix, child
	// count, attribute count, each attribute, the value and then every child, and throws on the
	// first difference.
	if ((!caseSensitive && !expected.GetCatalogName().ToLower().Equals(submitted.GetCatalogName().ToLower())) || (caseSensitive && !expected.GetCatalogName().Equals(submitted.GetCatalogName())))
	{
		throw new MessageException(new StringBuilder(String.Concat(String.Concat(String.Concat("Element names do not match. Expected ", expected.GetCatalogName()), " but found "), submitted.GetCatalogName())).ToString());
	}
	if ((!caseSensitive && !expected.GetKeyword().ToLower().Equals(submitted.GetKeyword().ToLower())) || (caseSensitive && !expected.GetKeyword().Equals(submitted.GetKeyword())))
	{
		throw new MessageException("Prefixes do not match. For element " + expected.GetCatalogName() + " expected prefix " + expected.GetKeyword() + " but found " + submitted.GetKeyword());
	}
	if (expected.GetIndexCount() != submitted.GetIndexCount())
	{
		throw new MessageException("Children count does not match for element " + expected.GetCatalogName() + ".");
	}
	if (expected.GetColumnCount() != submitted.GetColumnCount())
	{
		throw new MessageException("Attribute count does not match for element " + expected.GetCatalogName() + ".");
	}
	// Attributes are matched by name and prefix through StringUtil.sx, not by position, so
	// attribute order does not matter.
	for (int i = 0; i < expected.GetColumnCount(); i++)
	{
		string attrName = expected.GetColumnLabelAt(i);
		string attrPrefix = expected.GetColumnDescription(i);
		string attrValue = expected.GetColumnTypeName(i);
		string foundName = null;
		string foundPrefix = null;
		string foundValue = null;
        for (int j = 0; j < submitted.GetColumnCount(); j++)
        {
            if (StringUtil.sx(attrName, submitted.GetColumnLabelAt(j))) {
                if (StringUtil.sx(attrPrefix, submitted.GetColumnDescription(j)))
                {
                    foundName = submitted.GetColumnLabelAt(j);
                    foundPrefix = submitted.GetColumnDescription(j);
                    foundValue = submitted.GetColumnTypeName(j);
                    break;
                }
            }       
        }
		if (foundName == null)
		{
			throw new MessageException("Provider missing attribute [" + attrName + "] for element [" + expected.GetCatalogName() + "]");
		}
		if (caseSensitive && !attrName.Equals(foundName))
		{
			throw new MessageException("Attributes do not match for element " + expected.GetCatalogName() + ". Expected attribute named " + expected.GetColumnLabelAt(i) + " but instead found " + submitted.GetColumnLabelAt(i) + ".");
		}
		if ((!caseSensitive || !attrPrefix.Equals(foundPrefix)) && (caseSensitive || !StringUtil.sx(attrPrefix, foundPrefix)))
		{
			throw new MessageException("Attribute prefixes do not match for element " + expected.GetCatalogName() + " attribute " + expected.GetColumnLabelAt(i) + ". Expected prefix " + expected.GetColumnDescription(i) + " but instead found " + submitted.GetColumnDescription(i) + ".");
		}
		if (!attrValue.Equals(foundValue))
		{
			throw new MessageException("Attribute values do not match for element " + expected.GetCatalogName() + " attribute " + expected.GetColumnLabelAt(i) + ". Expected value " + expected.GetColumnTypeName(i) + " but instead found " + submitted.GetColumnTypeName(i) + ".");
		}
	}
	// An expected value of "*" accepts any submitted value.
	if (!expected.GetIdentifierQuote().Equals("*") && !expected.GetIdentifierQuote().Equals(submitted.GetIdentifierQuote()))
	{
		throw new MessageException("Element values do not match. Expected element " + expected.GetCatalogName() + " to have value " + expected.GetIdentifierQuote() + ", but instead found " + submitted.GetIdentifierQuote() + ".");
	}
	// Each child is visited by extending both paths with "/[k+1]" and restoring them afterward, so
	// the caller's position is unchanged when this returns.
	for (int k = 0; k < expected.GetIndexCount(); k++)
	{
		string expectedPath = expected.GetColumnPattern();
		string submittedPath = submitted.GetColumnPattern();
		expected.SetPattern(expectedPath + "/[" + (k + 1) + "]");
		// The submitted child count is read while it still points at the parent; after SetPattern
		// it would describe the child.
		int num = submitted.GetIndexCount();
		submitted.SetPattern(submittedPath + "/[" + (k + 1) + "]");
		// With ignoreOrder, a differently named child is replaced by the first submitted sibling
		// whose name matches under StringUtil.sx. Siblings sharing a name therefore all compare
		// against that first one.
		if (ignoreOrder && !StringUtil.sx(submitted.GetCatalogName(), expected.GetCatalogName()))
		{
			bool flag = false;
			for (int l = 0; l < num; l++)
			{
				submitted.SetPattern(submittedPath + "/[" + (l + 1) + "]");
				if (StringUtil.sx(submitted.GetCatalogName(), expected.GetCatalogName()))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				throw new MessageException("Element name not found in submitted xml. Expected " + expected.GetCatalogName() + " but could not find it.");
			}
		}
		ValidateXml(submitted, expected, caseSensitive, ignoreOrder);
		expected.SetPattern(expectedPath);
		submitted.SetPattern(submittedPath);
	}
}
//
// Summary:
//     Validate JSON Data
private void ValidateJson(LineTextSession submitted, LineTextSession expected, bool caseSensitive, bool ignoreOrder)
{
	// Recursively compares JSON nodes: name (respecting caseSensitive), child count, exact raw
	// value, then each child by path.
	if ((!caseSensitive && !expected.GetText().ToLower().Equals(submitted.GetText().ToLower())) || (caseSensitive && !expected.GetText().Equals(submitted.GetText())))
	{
		throw new MessageException(new StringBuilder(String.Concat(String.Concat(String.Concat("Element names do not match. Expected ", expected.GetText()), " but found "), submitted.GetText())).ToString());
	}
	if (expected.GetCount() != submitted.GetCount())
	{
		throw new MessageException(new StringBuilder(String.Concat(String.Concat("Children count does not match for element ", expected.GetText()), ".")).ToString());
	}
	if (!expected.GetRaw().Equals(submitted.GetRaw()))
	{
		throw new MessageException("Element values do not match. Expected element " + expected.GetText() + " to have value " + expected.GetRaw() + ", but instead found " + submitted.GetRaw() + ".");
	}
	// Both sessions are moved to the same child path k/[i+1], built from the expected key; each is
	// reset to k after the recursive call.
	for (int i = 0; i < expected.GetCount(); i++)
	{
		string k = expected.GetKey();
		LineTextSession bc = expected;
		LineTextSession bc2 = submitted;
		((TextSession)bc).SetKey(k + "/[" + (i + 1) + "]");
		((TextSession)bc2).SetKey(k + "/[" + (i + 1) + "]");
		// When ignoreOrder is set, a search runs if the names differ under ByteConverter.G, or if
		// both names are empty and the raw values differ under StringUtil.sx.
		if (ignoreOrder && (!ByteConverter.G(submitted.GetText(), expected.GetText()) || submitted.GetText().Equals("") && expected.GetText().Equals("") && !StringUtil.sx(submitted.GetRaw(), expected.GetRaw())))
		{
			((TextSession)submitted).SetKey(k);
			for (int j = 0; j < submitted.GetCount(); j++)
			{
				((TextSession)submitted).SetKey(k + "/[" + (j + 1) + "]");
				// The search takes the first submitted child with a matching name. For an empty
				// name, the raw value must also match. If none matches, submitted is left on the
				// parent path k.
				if (ByteConverter.G(submitted.GetText(), expected.GetText()) && (!expected.GetText().Equals("") || StringUtil.sx(submitted.GetRaw(), expected.GetRaw())))
				{
					if (!StringUtil.sx(submitted.GetRaw(), expected.GetRaw()))
					{
						throw new MessageException("Element values do not match. Expected element " + expected.GetText() + " to have value " + expected.GetRaw() + ", but instead found " + submitted.GetRaw() + ".");
					}
					break;
				}
				((TextSession)submitted).SetKey(k);
			}
		}
		ValidateJson(submitted, expected, caseSensitive, ignoreOrder);
		((TextSession)expected).SetKey(k);
		((TextSession)submitted).SetKey(k);
	}
}
/// <summary>
/// Each of the three oauth_ fields is passed to StringUtil.og with a pattern and fixed placeholder
/// text. Both sides of the Authorization compare receive this same treatment.
/// </summary>
private string NormalizeOAuth(string value)
{
	string substitute = @"oauth_timestamp=""TIMESTAMP""";
	string substitute2 = @"oauth_nonce=""NONCE""";
	string substitute3 = @"oauth_signature=""CONSTANT_SIGNATURE""";
	value = StringUtil.og(value, @"oauth_timestamp=""\d*?""", substitute);
	value = StringUtil.og(value, @"oauth_nonce="".*?""", substitute2);
	value = StringUtil.og(value, @"oauth_signature="".*?""", substitute3);
	string ret = value;
	return ret;
}
/// <summary>
/// The number of nextdata= jumps the next GetLineAttributes call makes, shared across all instances
/// and reset to 0 on failures or a changed script.
/// </summary>
private static int nextDataCount = 0;
/// <summary>
/// The script seen by the last ResetIfRequestChanged call, shared across all instances.
/// </summary>
private static String lastPostData = "";
}
/// <summary>
/// Holds everything parsed from one attribute line, plus the split script lines, for a single
/// ValidateRequest call.
/// </summary>
internal sealed class ValidationContext {

        internal String[] Lines;
	internal bool HasRequestHeaders()
	{
		// A section counts as present once either end was set by a range attribute that has a
		// comma.
		bool result = this.RequestHeadersStart > -1 || this.RequestHeadersEnd > -1;
		return result;
	}
	internal bool HasRequestLines()
	{
		bool result = this.RequestLinesStart > -1 || RequestLinesEnd > -1;
		return result;
	}
	internal bool HasResponseHeaders()
	{
		bool result = ResponseHeadersStart > -1 || ResponseHeadersEnd > -1;
		return result;
	}
	internal bool HasResponseLines()
	{
		bool result = ResponseLinesStart > -1 || ResponseLinesEnd > -1;
		return result;
	}
	public string GetHttpMethod()
	{
		string text = httpMethod;
		return text;
	}
	public void SetHttpMethod(string a)
	{
		httpMethod = a;
	}
	/// <summary>
	/// Used when no validaterequest= attribute is given.
	/// </summary>
	internal string BodyFormat = "xml";
	/// <summary>
	/// Range ends are 1-based and inclusive; -1 means not set.
	/// </summary>
	internal int RequestHeadersStart = -1;
	internal int RequestHeadersEnd = -1;
	internal int RequestLinesStart = -1;
	internal int RequestLinesEnd = -1;
	internal int ResponseHeadersStart = -1;
	internal int ResponseHeadersEnd = -1;
	internal int ResponseLinesStart = -1;
	internal int ResponseLinesEnd = -1;
	internal string StatusCode = "";
	internal string UrlToValidate = "";
	private string httpMethod = "";
	/// <summary>
	/// Passed on as caseSensitive, so true (the default) means exact-case comparison.
	/// </summary>
	internal bool CaseInsensitive = true;
	internal bool IgnoreOrder = false;
	internal bool EncodeRequest = false;
	internal bool EncodeResponse = false;
	internal bool FireDisconnect = false;
	/// <summary>
	/// Lowercased header names whose comparison is skipped; empty unless skipheaders= is given.
	/// </summary>
	internal String[] SkipHeaders = new string[0];
}
}
