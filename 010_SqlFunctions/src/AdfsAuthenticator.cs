/*
 * Gets a SAML assertion for a single sign-on login from an identity provider, and also defines an
 * AES cipher and the block-transform base beneath it. Each authenticator class has an
 * Authenticate(IScriptContext) method that makes HTTP calls with HttpRequestSettings and
 * HttpRequestEngine, then scrapes or parses the replies to return the assertion text.
 * AuthSchemeResolver maps connection and credential properties to an AuthScheme value, and copies
 * SSO properties into a credentials node. SymmetricCipherBase, AesCipher and CipherTransformBase
 * form a SymmetricAlgorithm and ICryptoTransform stack. Its TransformBlock trims the input to
 * whole blocks, except in the stream-like modes, and then dispatches on the cipher mode to
 * abstract per-mode routines.
 */
using EvdeFen.Sql;
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
	/// <summary>
	/// Logs in through the identity provider's IdP-initiated sign-on page with the current Windows
	/// account. It fetches the page, finds the sign-on form and the relying-party option, posts
	/// that form with negotiate authentication, and pulls the SAMLResponse value out of the reply.
	/// </summary>
	internal class AdfsAuthenticator : INameResolver
	{
		/// <summary>
		/// Base address of the provider. A trailing slash is tolerated because Authenticate trims
		/// it before appending the fixed page path.
		/// </summary>
		private string serverUrl;

		private IValueNode credentials;

		/// <summary>
		/// Text of the relying-party option to pick from the page's RelyingParty select list. If no
		/// option matches, the post is sent with an empty form body.
		/// </summary>
		private string relyingParty;

		public AdfsAuthenticator(string serverUrl, string relyingParty, IValueNode credentials)
		{
			this.serverUrl = serverUrl;
			this.credentials = credentials;
			this.relyingParty = relyingParty;
		}

		/// <summary>
		/// Makes two requests in order, because the second needs what the first returns. A GET
		/// loads the sign-on page, and ParseLoginPage turns its form into loginPath and loginData.
		/// A POST of that form then returns a page holding a SAMLResponse field. The field's value
		/// is URL-encoded and returned. Every failure throws LogException.
		/// </summary>
		public string Authenticate(IScriptContext profile)
		{
			// The "Logfile" item only picks the log sink that receives the full page text on
			// failure. When it is empty, failures are thrown without being logged.
			string messageId = profile.GetItemText("Logfile");
			HttpRequestSettings request = new HttpRequestSettings(credentials);
			SqlTextBuilder text = new SqlTextBuilder();
			text.Append(serverUrl);
			// A URL ending in '/' is cut at its last character, so the path appended next, which
			// starts with '/', does not produce a double slash.
			if (serverUrl.EndsWith("/"))
			{
				text.Remove(text.GetLength() - 1, text.GetLength());
			}
			string responseText = null;
			HttpRequestEngine response = null;
			string responsePageLink = text.ToString();
			SqlTextBuilder loginPageLink = new SqlTextBuilder();
			loginPageLink.Append(responsePageLink).Append("/adfs/ls/IdpInitiatedSignOn.aspx");
			request.Url(loginPageLink.ToString());
			try
			{
				response = new HttpRequestEngine(request);
				responseText = new ChunkHandlerLink().Get(response);
			}
			catch (Exception e)
			{
				// The wrapped message names the page URL that was requested, so the failing host
				// shows in the error.
				throw new LogException("ADFSAuthUtils", StringUtil.Format("Retrieve the login page from '{0}' is failed. Error: {1}.", new string[]
				{
					loginPageLink.ToString(),
					StringUtil.GetErrorMessage(e)
				}), e);
			}
			finally
			{
				response.ResetState();
			}
			SqlTextBuilder loginPath = new SqlTextBuilder();
			SqlTextBuilder loginData = new SqlTextBuilder();
			// The trimmed base URL goes in as the domain that the form's relative action path is
			// joined to.
			bool flag2 = ParseLoginPage(responseText, relyingParty, text.ToString(), loginPath, loginData);
			if (!flag2)
			{
				flag2 = StringUtil.IsNullOrEmpty(messageId);
				if (!flag2)
				{
					// Log level 2 carries the whole page, so a layout the parser did not expect
					// can be inspected.
					LogSink.Peek(messageId).LogMessage(2, "Login via windows account failed. Page:" + "\r\n" + responseText);
				}
				throw new LogException("ADFSAuthUtils", "Login via windows account failed.");
			}
			// The POST uses a new settings object built from the same credentials, rather than the
			// one used for the GET.
			request = new HttpRequestSettings(credentials);
			request.Url(loginPath.ToString());
			// The negotiate scheme lets the running Windows account authenticate the form post.
			// That is why the failure messages speak of a Windows account login.
			request.AuthScheme("negotiate");
			request.UserAgent("Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko");
			responseText = null;
			response = new HttpRequestEngine(request);
			response.LoadFile(loginData.ToString());
			try
			{
				responseText = new ChunkHandlerLink().Send(response, "POST");
			}
			catch (LogException e2)
			{
				throw new LogException("AuthUtils", "Retrieve assertion response is failed. Error:" + StringUtil.GetErrorMessage(e2));
			}
			finally
			{
				response.ResetState();
			}
			// The value is found by plain text search, not HTML parsing. For example, if
			// "SAMLResponse" starts at index 100, the search for value=" starts at 112. If that is
			// found at 114, startPos becomes 121, and endPos is the next double quote after it.
			int pos = responseText.IndexOf("SAMLResponse");
			int startPos = -1;
			int endPos = -1;
			bool flag3 = pos > 0;
			if (flag3)
			{
				startPos = responseText.IndexOf("value=\"", pos + "SAMLResponse".Length);
				flag3 = startPos > 0;
				if (flag3)
				{
					startPos += "value=\"".Length;
					endPos = responseText.IndexOf('"', startPos);
				}
			}
			// Both markers must have been found, and the closing quote must come after the opening
			// one. Otherwise the reply is logged and the call throws.
			bool flag4 = startPos > 0 && endPos > startPos;
			string response2;
			if (flag4)
			{
				string s = StringUtil2.Slice(responseText, startPos, endPos);
				// The base64 assertion is URL-encoded before it is returned, so it can be placed
				// in a form or query string as it is.
				response2 = StringUtil.UrlEncode(s);
			}
			else
			{
				bool flag5 = StringUtil.IsNullOrEmpty(messageId);
				if (!flag5)
				{
					LogSink.Peek(messageId).LogMessage(2, "Parsing assertion response is failed. Response: " + "\r\n" + responseText);
				}
				throw new LogException("AuthUtils", "Parsing assertion response is failed.");
			}
			return response2;
		}

		/// <summary>
		/// Walks a fixed chain of nested elements: body, the div ids fullPage, contentWrapper and
		/// content, an optional main, the div ids workArea and idpSignonArea, then form idpForm.
		/// From there it goes through div class sectionMargin, div idp_OtherRpPanel, select
		/// RelyingParty and its options. Paths look like "/html/body/[2]/[1]", with 1-based child
		/// indexes. tagPages is both the input and the output of each step. The method returns true
		/// or throws.
		/// </summary>
		private static bool ParseLoginPage(string responseText, string relyingParty, string domain, SqlTextBuilder loginPathBuilder, SqlTextBuilder loginDataBuilder)
		{
			MetadataAdapter pageParser = new MetadataAdapter();
			// The page text is handed to the parser before any pattern is set.
			pageParser.RemoveEntry(responseText);
			pageParser.SetPattern("/html/body/");
			SqlTextBuilder tagPages = new SqlTextBuilder();
			string strLoginForm = null;
			string strRelyingParty = null;
			string strRpList;
			bool flag = FindTagWithAttribute(pageParser, "/html/body", "div", "id", "fullPage", tagPages);
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "id", "contentWrapper", tagPages);
			}
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "id", "content", tagPages);
			}
			if (flag)
			{
				// The result of FindTag is ignored on purpose here. FindTag only writes tagPages
				// when it finds a match, so a page without a main element keeps searching from the
				// content div.
				FindTag(pageParser, tagPages.ToString(), "main", tagPages);
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "id", "workArea", tagPages);
			}
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "id", "idpSignonArea", tagPages);
			}
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "form", "id", "idpForm", tagPages);
			}
			if (flag)
			{
				// The form's action is read while tagPages still points at the form, before the
				// next step moves it deeper.
				strLoginForm = GetAttribute(pageParser, tagPages.ToString(), "action");
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "class", "sectionMargin", tagPages);
			}
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "div", "id", "idp_OtherRpPanel", tagPages);
			}
			if (flag)
			{
				flag = FindTagWithAttribute(pageParser, tagPages.ToString(), "select", "name", "RelyingParty", tagPages);
			}
			if (flag)
			{
				// The select's path is saved because FindTag overwrites tagPages with the option's
				// path, and FindOptionValue must scan the select's children.
				strRpList = tagPages.ToString();
				flag = FindTag(pageParser, strRpList, "option", tagPages);
				if (flag)
				{
					strRelyingParty = FindOptionValue(pageParser, strRpList, relyingParty);
				}
			}
			// Only a missing form action is fatal. A missing relying party just leaves the form
			// body empty.
			flag = StringUtil.IsNullOrEmpty(strLoginForm);
			if (flag)
			{
				throw new LogException("CoreException", "Parse login page failed.");
			}
			// loginPath becomes the domain without its trailing slash, followed by the form
			// action. For example, domain "X/" and action "/ls/" give "X/ls/".
			loginPathBuilder.SetLength(0);
			loginPathBuilder.Append(domain);
			flag = domain.EndsWith("/");
			if (flag)
			{
				loginPathBuilder.Remove(loginPathBuilder.GetLength() - 1, loginPathBuilder.GetLength());
			}
			loginPathBuilder.Append(strLoginForm);
			loginDataBuilder.SetLength(0);
			flag = StringUtil.IsNullOrEmpty(strRelyingParty);
			if (!flag)
			{
				// The form-encoded body selects the other-site sign-in with the chosen relying
				// party. strRelyingParty is the option's value attribute and is added as it is.
				loginDataBuilder.Append("SignInOtherSite=SignInOtherSite&RelyingParty=").Append(strRelyingParty).Append("&SignInSubmit=Sign+in&SingleSignOut=SingleSignOut");
			}
			return true;
		}

		/// <summary>
		/// Sets the parser to the parent path and returns the first child whose name matches. For
		/// example, a match at i = 2 writes parent + "/[3]". On no match it returns false and
		/// leaves strOutForm unchanged. The parser is left pointing at the parent.
		/// </summary>
		private static bool FindTag(MetadataAdapter page, string parentTagPath, string tagName, SqlTextBuilder strOutForm)
		{
			bool find = false;
			page.SetPattern(parentTagPath);
			int count = page.GetIndexCount();
			for (int i = 0; i < count; i++)
			{
				if (StringUtil.TextEquals(tagName, page.GetIndexNameAt(i)))
				{
					find = true;
					strOutForm.SetLength(0);
					strOutForm.Append(parentTagPath).Append("/[").Append(i + 1).Append("]");
					break;
				}
			}
			return find;
		}

		/// <summary>
		/// Like FindTag, but a child with a matching name must also have the attribute value. Each
		/// candidate is checked by moving the parser onto it. On success the parser is left on the
		/// match, so callers can read its attributes right away.
		/// </summary>
		private static bool FindTagWithAttribute(MetadataAdapter page, string parentTagPath, string tagName, string attributeName, string attributeValue, SqlTextBuilder strOutForm)
		{
			bool find = false;
			page.SetPattern(parentTagPath);
			int count = page.GetIndexCount();
			for (int i = 0; i < count; i++)
			{
				bool flag = StringUtil.TextEquals(tagName, page.GetIndexNameAt(i));
				if (flag)
				{
					page.SetPattern(parentTagPath + "/[" + (i + 1) + "]");
					flag = HasAttribute(page, attributeName, attributeValue);
					if (flag)
					{
						strOutForm.SetLength(0);
						strOutForm.Append(parentTagPath + "/[" + (i + 1) + "]");
						find = true;
						break;
					}
					// Moves the pattern back to the parent. Without this, GetIndexNameAt for the
					// next index would read the candidate's own children instead of its siblings.
					page.SetPattern(parentTagPath);
				}
			}
			return find;
		}

		/// <summary>
		/// Attributes are exposed as columns: GetColumnLabelAt gives the name and GetColumnTypeName
		/// the value. It returns the first match, or null. The parser is left on tagPath.
		/// </summary>
		private static string GetAttribute(MetadataAdapter page, string tagPath, string attributeName)
		{
			page.SetPattern(tagPath);
			int count = page.GetColumnCount();
			for (int i = 0; i < count; i++)
			{
				if (StringUtil.TextEquals(attributeName, page.GetColumnLabelAt(i)))
				{
					return page.GetColumnTypeName(i);
				}
			}
			return null;
		}

		/// <summary>
		/// Compares idaValue with GetIndexSort for each child of the select and returns that
		/// child's value attribute. Only the first match counts. It returns null when nothing
		/// matches or the matching child has no value.
		/// </summary>
		private static string FindOptionValue(MetadataAdapter page, string parentTagPath, string idaValue)
		{
			page.SetPattern(parentTagPath);
			int count = page.GetIndexCount();
			int i = 0;
			while (i < count)
			{
				if (StringUtil.TextEquals(idaValue, page.GetIndexSort(i)))
				{
					string strInputTag = GetAttribute(page, parentTagPath + "/[" + (i + 1) + "]", "value");
					return strInputTag;
				}
				i++;
			}
			return null;
		}

		/// <summary>
		/// Reads attributes of whatever element the parser currently points at, so the caller must
		/// set the pattern first. It returns true only when an attribute with that name also has
		/// the given value. Both are compared with TextEquals.
		/// </summary>
		private static bool HasAttribute(MetadataAdapter page, string attributeName, string attributeValue)
		{
			bool find = false;
			int count = page.GetColumnCount();
			for (int i = 0; i < count; i++)
			{
				string name = page.GetColumnLabelAt(i);
				bool flag = StringUtil.TextEquals(attributeName, name);
				if (flag)
				{
					string value = page.GetColumnTypeName(i);
					flag = StringUtil.TextEquals(value, attributeValue);
					if (flag)
					{
						find = true;
						break;
					}
				}
			}
			return find;
		}
	}
	/// <summary>
	/// Gets a SAML assertion through a REST session service. It reads the service's cookie name,
	/// opens a session with the SSO user's credentials, then requests the SSO login URL with the
	/// session token sent in a header named after that cookie.
	/// </summary>
	internal class CrowdAuthenticator : INameResolver
	{
		private IScriptContext context;

		private IValueNode settings;

		/// <summary>
		/// One request settings object is shared by every call. Each method overwrites its URL and
		/// authentication type before use, so values left by an earlier call must be reset.
		/// RequestSamlResponse does this by clearing the authentication type.
		/// </summary>
		private HttpRequestSettings browserRequest;

		/// <summary>
		/// Holds the response headers from the last assertion request.
		/// </summary>
		private ColumnCollection receivedCookies;

		/// <summary>
		/// Session expiry as returned by the session service's "expiry-date" field, parsed as a
		/// long.
		/// </summary>
		private long validUntil;

		/// <summary>
		/// The order is fixed: the cookie name and the session token must both exist before the
		/// assertion request, which sends the token under that name. The extracted value is
		/// HTML-decoded, because it was taken from an attribute inside the page.
		/// </summary>
		public string Authenticate(IScriptContext profile)
		{
			string cookieName = this.GetCookieName();
			string token = this.CreateSession();
			string samlResponse = this.RequestSamlResponse(cookieName, token);
			string saml = StringUtil.HtmlDecode(samlResponse);
			return saml;
		}

		private string RequestSamlResponse(string cookieName, string token)
		{
			// StringUtil.Format fills the numbered placeholders from the array by position: {1} is
			// the UTC issue instant, {2} the SSOLoginUrl destination, {3} the ACSUrl, and {4} the
			// "url" setting as issuer.
			string samlRequestXml = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
			string samlRequestContent = StringUtil.Format(samlRequestXml, new string[]
			{
				StringUtil.NewId(),
				FlexibleDateTime.UtcNow().Format("yyyy-MM-dd'T'HH:mm:ssZ"),
				settings.GetValue("SSOLoginUrl"),
				settings.GetValue("ACSUrl"),
				settings.GetValue("url")
			});
			// The XML is written to a byte stream, then deflated and base64-encoded. This is the
			// usual encoding for a SAML request sent in a query string.
			BinaryStreamAdapter writer = new BinaryStreamAdapter();
			writer.SetPosition(0);
			writer.WriteText(samlRequestContent);
			writer.Flush();
			string requestData = StringUtil.DeflateBase64(writer.GetBytes());
			// Base64 text can contain '+', '/' and '=', so it is URL-encoded before it goes into
			// the query.
			string address = settings.GetValue("SSOLoginUrl") + "?SAMLRequest=" + StringUtil.UrlEncode(requestData);
			browserRequest.Url(address);
			// Clears the Basic header that GetCookieName and CreateSession left on the shared
			// settings. This request is authenticated by the session token header instead.
			browserRequest.AuthenticationType(null);
			browserRequest.AddRequestHeader(cookieName, token);
			HttpRequestEngine response = new HttpRequestEngine(browserRequest);
			string respStr = new ChunkSink().Get(response);
			receivedCookies = response.GetResponseHeaders();
			string result = this.ExtractSamlResponse(respStr);
			return result;
		}

		/// <summary>
		/// Posts {"username":...,"password":...} to the session endpoint. The call itself is
		/// authenticated with Basic credentials built from AppName and AppPassword. The "token"
		/// returned is the session token. The "expiry-date" is stored, and long.Parse throws if
		/// that field is missing or not numeric.
		/// </summary>
		private string CreateSession()
		{
			JsonXPathWriter jsonBuilder = new JsonXPathWriter();
			jsonBuilder.AddPathWithOptions("/json/username", settings.GetValue("SSOUser"), JsonNodeBase<JsonNode>.StringValueKind);
			jsonBuilder.AddPathWithOptions("/json/password", settings.GetValue("SSOPassword"), JsonNodeBase<JsonNode>.StringValueKind);
			browserRequest.Url(GetBaseUrl(settings.GetValue("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
			// The header text is "Basic: " followed by base64 of "AppName:AppPassword".
			browserRequest.AuthenticationType("Basic: " + StringUtil.Base64Encode(settings.GetValue("AppName") + ":" + settings.GetValue("AppPassword")));
			HttpRequestEngine postPage = new HttpRequestEngine(browserRequest);
			postPage.LoadFile(jsonBuilder.ToString());
			string respCon = new ChunkSink().Post(postPage);
			validUntil = long.Parse(this.ReadJsonValue(respCon, "expiry-date"));
			string token = this.ReadJsonValue(respCon, "token");
			return token;
		}

		/// <summary>
		/// Asks the service's cookie configuration endpoint for the cookie name.
		/// RequestSamlResponse uses that name as the header that carries the session token.
		/// </summary>
		private string GetCookieName()
		{
			browserRequest.Url(GetBaseUrl(settings.GetValue("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
			browserRequest.AuthenticationType("Basic: " + StringUtil.Base64Encode(settings.GetValue("AppName") + ":" + settings.GetValue("AppPassword")));
			HttpRequestEngine response = new HttpRequestEngine(browserRequest);
			string str = new ChunkSink().Get(response);
			string cookieName = this.ReadJsonValue(str, "name");
			return cookieName;
		}

		/// <summary>
		/// Walks each "&lt;input" tag up to its "/&gt;" and takes the value of the first one named
		/// SAMLResponse. For example, in `&lt;input name="SAMLResponse" value="abc"/&gt;` the value
		/// starts 7 characters after value=", and ends at the next quote. It returns "" when no
		/// such tag exists, or when a tag has no "/&gt;".
		/// </summary>
		private string ExtractSamlResponse(string inputForm)
		{
			string result = "";
			string htmlContent = inputForm;
			int startPos = htmlContent.IndexOf("<input");
			while (startPos != -1)
			{
				htmlContent = StringUtil2.Slice(htmlContent, startPos, htmlContent.Length);
				int endPos = htmlContent.IndexOf("/>");
				bool flag = endPos != -1;
				if (!flag)
				{
					break;
				}
				string inputTag = StringUtil2.Slice(htmlContent, 0, endPos + 2);
				int pos = inputTag.IndexOf("name=\"SAMLResponse\"");
				if (pos != -1)
				{
					int posBegin = inputTag.IndexOf("value=\"") + 7;
					int posEnd = inputTag.IndexOf("\"", posBegin);
					result = StringUtil2.Slice(inputTag, posBegin, posEnd);
					break;
				}
				// The rest of the text keeps the "/>", so the next search for "<input" starts
				// there and cannot find the same tag again.
				htmlContent = StringUtil2.Slice(htmlContent, endPos, htmlContent.Length);
				startPos = htmlContent.IndexOf("<input");
			}
			return result;
		}

		/// <summary>
		/// Names are lower-cased while parsing, so propName must be lower case, as every caller's
		/// is. Only the first parsed item under "/json" is read.
		/// </summary>
		private string ReadJsonValue(string responseStr, string propName)
		{
			JsonTreeParser parser = new JsonTreeParser(context);
			parser.SetLowerCaseNames(true);
			parser.Prepare(null, "/json", true);
			parser.ParseText(responseStr);
			string result = parser.TakeItems().GetAt(0).GetValue(propName);
			return result;
		}

		private static string GetBaseUrl(string url)
		{
			string baseUrl = "";
			try
			{
				UriWrapper urlParser = new UriWrapper(url);
				object[] array = new object[5];
				array[0] = urlParser.GetScheme();
				array[1] = "://";
				array[2] = urlParser.GetHost();
				array[3] = ":";
				array[4] = urlParser.GetPort();
				baseUrl = string.Concat(array);
			}
			catch (Exception)
			{
			}
			string result = baseUrl;
			return result;
		}
	}
	/// <summary>
	/// Gets a SAML assertion in three chained steps. It posts the user's credentials to get a
	/// session token, exchanges that for a cookie token, then opens the app URL with the cookie
	/// token as a one-time token and scrapes the SAMLResponse input.
	/// </summary>
	internal class OktaAuthenticator : INameResolver
	{
		private string domain;

		private string apiKey;

		/// <summary>
		/// Holds the constructor's awsQueryAppId argument. GetSamlAssertion uses it as the page to
		/// request with the one-time token.
		/// </summary>
		private string appUrl;

		private string password;

		private string user;

		private IValueNode settings;

		/// <summary>
		/// Set from the session reply's expiresAt whenever that field is present.
		/// </summary>
		private FlexibleDateTime expiration;

		public OktaAuthenticator(string shibolethUser, string shibolethPassword, string idpDomain, string awsQueryAppId, string apiKey)
		{
			this.domain = idpDomain;
			this.apiKey = apiKey;
			this.appUrl = awsQueryAppId;
			this.user = shibolethUser;
			this.password = shibolethPassword;
		}

		/// <summary>
		/// The settings come from profile.GetOutputItem() unless UseSettings has already supplied
		/// them. A single request, engine and reader are reused for all three steps, and each step
		/// changes the request before sending. The assertion is HTML-decoded, then URL-encoded.
		/// Only a LogException is caught, and it is rethrown with the reader's fetched text when
		/// there is any, or else with the original error message.
		/// </summary>
		public string Authenticate(IScriptContext profile)
		{
			bool flag = this.settings == null;
			if (flag)
			{
				this.settings = profile.GetOutputItem();
			}
			HttpRequestSettings shibRequest = new HttpRequestSettings(this.settings);
			HttpRequestEngine shibResponse = new HttpRequestEngine(shibRequest);
			ChunkSink reader = new ChunkSink();
			string result;
			try
			{
				string strFormPages = this.GetSessionToken(reader, shibRequest, shibResponse, profile);
				string strFormData = this.GetCookieToken(reader, shibRequest, shibResponse, profile, strFormPages);
				string strAssertion = this.GetSamlAssertion(reader, shibRequest, shibResponse, strFormData, this.appUrl);
				strAssertion = StringUtil.HtmlDecode(strAssertion);
				string assertionresult = StringUtil.UrlEncode(strAssertion);
				result = assertionresult;
			}
			catch (LogException oe)
			{
				string oeMsg = reader.Fetch();
				flag = !StringUtil.IsNullOrEmpty(oeMsg);
				if (!flag)
				{
					oeMsg = StringUtil.GetErrorMessage(oe);
				}
				throw new LogException("", StringUtil.FormatValue("[LoginException] Failed to get SAMLResponse Assertion: '{0}'", oeMsg));
			}
			finally
			{
				shibResponse.ResetState();
			}
			return result;
		}

		/// <summary>
		/// Posts the username and password as JSON with the authentication header cleared. It
		/// returns "/sessionToken" from the reply, or "" when the reply has no records or no token.
		/// </summary>
		private string GetSessionToken(ChunkSink reader, HttpRequestSettings request, HttpRequestEngine response, IScriptContext profile)
		{
			string payload = "{\"username\": \"" + this.user + "\",\"password\": \""
				+ this.password + "\",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";
			request.Body("application/json");
			request.ContentType("application/json; charset=UTF-8");
			request.AuthenticationType(null);
			request.Url("https://" + this.domain + "/api/v1/authn");
			response.LoadFile(payload);
			string respStr = reader.Send(response, "POST");
			JsonTreeParser parser = new JsonTreeParser(profile);
			ColumnCollection sessionIds = new ColumnCollection();
			sessionIds.AddMapping("/sessionToken", "sessionToken");
			sessionIds.AddMapping("/_embedded/user/id", "userId");
			parser.Configure(sessionIds, new RecordList<string>(), false);
			parser.ParseText(respStr);
			RecordList<IValueNode> recordset = parser.TakeItems();
			string strSessionToken = "";
			if (recordset != null && recordset.CountItems() > 0)
			{
				strSessionToken = StringUtil.DefaultIfNull(recordset.GetAt(0).GetValue("sessionToken"), "");
			}
			string result = strSessionToken;
			return result;
		}

		/// <summary>
		/// Exchanges the session token for a cookie token. The SSWS API-key header is set only when
		/// apiKey is not empty. Otherwise the header cleared by GetSessionToken stays cleared. It
		/// returns "" when the reply has no records or no cookieToken.
		/// </summary>
		private string GetCookieToken(ChunkSink reader, HttpRequestSettings request, HttpRequestEngine response, IScriptContext profile, string sessionToken)
		{
			string payload = "{\"sessionToken\": \"" + sessionToken + "\"}";
			request.Body("application/json");
			request.ContentType("application/json; charset=UTF-8");
			bool flag = !StringUtil.IsNullOrEmpty(this.apiKey);
			if (flag)
			{
				request.AuthenticationType("SSWS " + this.apiKey);
			}
			response.LoadFile(payload);
			request.Url("https://" + this.domain + "/api/v1/sessions?additionalFields=cookieToken");
			string respStr = reader.Send(response, "POST");
			JsonTreeParser parser = new JsonTreeParser(profile);
			ColumnCollection cookies = new ColumnCollection();
			cookies.AddMapping("/cookieToken", "cookieToken");
			cookies.AddMapping("/expiresAt", "expiresAt");
			parser.Configure(cookies, new RecordList<string>(), false);
			parser.ParseText(respStr);
			RecordList<IValueNode> recordset = parser.TakeItems();
			string strCookieToken = "";
			flag = (recordset != null && recordset.CountItems() > 0);
			if (flag)
			{
				strCookieToken = StringUtil.DefaultIfNull(recordset.GetAt(0).GetValue("cookieToken"), "");
				string strDateTime = recordset.GetAt(0).GetValue("expiresAt");
				flag = !StringUtil.IsNullOrEmpty(strDateTime);
				if (flag)
				{
					this.expiration = FlexibleDateTime.Parse(strDateTime);
				}
			}
			string result = strCookieToken;
			return result;
		}

		/// <summary>
		/// For example, redirectPage "P" and token "T" give "P?onetimetoken=T". That page is
		/// fetched with GET, and the SAMLResponse input is scraped from the returned HTML.
		/// </summary>
		private string GetSamlAssertion(ChunkSink reader, HttpRequestSettings request, HttpRequestEngine response, string oktaCookie, string redirectPage)
		{
			string address = "{0}?onetimetoken={1}";
			string addr = StringUtil.Format(address, new string[]
			{
				redirectPage,
				oktaCookie
			});
			request.Body("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");
			request.Url(addr);
			string respStr = reader.Send(response, "GET");
			string samlAssertion = this.ExtractSamlResponse(respStr);
			return samlAssertion;
		}

		/// <summary>
		/// Only tags that begin exactly with "&lt;input name" are collected, so name must be the
		/// first attribute. Every collected tag is checked, and the last one named SAMLResponse
		/// wins. The value runs from 7 characters after value=" to 3 characters before the tag's
		/// end. For a tag ending in `"/&gt;`, that stops just before the closing quote. It returns
		/// "" when no such tag is found.
		/// </summary>
		private string ExtractSamlResponse(string inputForm)
		{
			string htmlContent = inputForm;
			RecordList<string> inputTags = new RecordList<string>();
			int startPos = htmlContent.IndexOf("<input name");
			while (startPos != -1)
			{
				htmlContent = StringUtil2.Slice(htmlContent, startPos, htmlContent.Length);
				int endPos = htmlContent.IndexOf("/>");
				bool flag = endPos != -1;
				if (!flag)
				{
					break;
				}
				string inputTag = StringUtil2.Slice(htmlContent, 0, endPos + 2);
				inputTags.Add(inputTag);
				htmlContent = StringUtil2.Slice(htmlContent, endPos, htmlContent.Length);
				startPos = htmlContent.IndexOf("<input name");
			}
			string sRespValue = "";
			ItemEnumerator<string> enumerator = inputTags.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string v = enumerator.Current;
					int pos = v.IndexOf("name=\"SAMLResponse\"");
					if (pos != -1)
					{
						int posValue = v.IndexOf("value=\"");
						sRespValue = StringUtil2.Slice(v, posValue + 7, v.Length - 3);
					}
				}
			}
			finally
			{
				// Disposes the enumerator if it supports IDisposable, as a foreach loop would.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			string result = sRespValue;
			return result;
		}

		/// <summary>
		/// Must be called before Authenticate to take effect. Otherwise Authenticate fills settings
		/// from the profile on its first call.
		/// </summary>
		public void UseSettings(IValueNode value)
		{
			this.settings = value;
		}
	}
	/// <summary>
	/// Gets a SAML assertion from a single REST call. It posts an API key, username, password and
	/// app id as JSON, and returns the reply's "/data" field URL-encoded.
	/// </summary>
	internal class OneLoginAuthenticator : INameResolver
	{
		private string userName;

		private string password;

		private string appPath;

		private IValueNode credentials;

		/// <summary>
		/// The app id is the last "/"-separated segment of appPath. For example, "a/b/123" gives
		/// "123". When appPath is empty, the id is "". Each JSON value goes through JsonQuote.
		/// </summary>
		public string Authenticate(IScriptContext profile)
		{
			string key = this.credentials.GetValue("OneLoginAPIKey");
			string idXml = "";
			string strSamlResponse = "";
			bool flag = !StringUtil.IsNullOrEmpty(this.appPath);
			if (flag)
			{
				string[] appUrls = StringUtil.Split(this.appPath, "/");
				flag = (appUrls != null && appUrls.Length > 0);
				if (flag)
				{
					idXml = appUrls[appUrls.Length - 1];
				}
			}
			SqlTextBuilder jsonparamBuilder = new SqlTextBuilder();
			jsonparamBuilder.Append("{");
			jsonparamBuilder.Append(StringUtil.JsonQuote("api_key")).Append(":").Append(StringUtil.JsonQuote(key)).Append(",");
			jsonparamBuilder.Append(StringUtil.JsonQuote("username")).Append(":").Append(StringUtil.JsonQuote(this.userName)).Append(",");
			jsonparamBuilder.Append(StringUtil.JsonQuote("password")).Append(":").Append(StringUtil.JsonQuote(this.password)).Append(",");
			jsonparamBuilder.Append(StringUtil.JsonQuote("app_id")).Append(":").Append(StringUtil.JsonQuote(idXml));
			jsonparamBuilder.Append("}");
			IValueNode request = OptionsFactory.Create();
			IValueNode netCred = this.credentials;
			// The request node starts from the credential options. Then user and password are set
			// to null on it, so the login credentials travel only inside the JSON body.
			StringUtil.CopyValues(netCred, request, false);
			request.SetValue("user", null);
			request.SetValue("password", null);
			string respStr = null;
			try
			{
				request.SetValue("url", "https://api.onelogin.com/api/v3/saml/assertion");
				request.SetValue("contenttype", "application/json");
				respStr = this.PostAssertionRequest(jsonparamBuilder.ToString(), request);
				JsonTreeParser parser = new JsonTreeParser(profile);
				ColumnCollection sessionIds = new ColumnCollection();
				sessionIds.AddMapping("/data", "samlResponse");
				parser.Configure(sessionIds, new RecordList<string>(), false);
				parser.ParseText(respStr);
				RecordList<IValueNode> recordset = parser.TakeItems();
				if (recordset != null && recordset.CountItems() > 0)
				{
					strSamlResponse = StringUtil.DefaultIfNull(recordset.GetAt(0).GetValue("samlResponse"), "");
				}
			}
			catch (Exception e)
			{
				string oeMsg = respStr;
				flag = !StringUtil.IsNullOrEmpty(oeMsg);
				if (!flag)
				{
					oeMsg = StringUtil.GetErrorMessage(e);
				}
				throw new LogException("", StringUtil.FormatValue("[LoginException] Failed to get SAMLResponse Assertion: '{0}'", oeMsg));
			}
			string value = StringUtil.UrlEncode(strSamlResponse);
			return value;
		}

		/// <summary>
		/// Posts the JSON text and returns the raw reply. ResetState runs in finally. Exceptions
		/// are not caught here; Authenticate wraps them.
		/// </summary>
		protected internal string PostAssertionRequest(string jsonparam, IValueNode request)
		{
			HttpRequestSettings apiReq = new HttpRequestSettings(request);
			apiReq.EncodingSensitivePostData(true);
			HttpRequestEngine apiResponse = new HttpRequestEngine(apiReq, false);
			string strResponse = null;
			try
			{
				apiResponse.LoadFile(jsonparam);
				strResponse = new ChunkHandlerLink().Post(apiResponse);
			}
			finally
			{
				apiResponse.ResetState();
			}
			string result = strResponse;
			return result;
		}
	}
	/// <summary>
	/// The private constructor means the class cannot be created from outside.
	/// </summary>
	internal class AuthConstants
	{
		private AuthConstants()
		{
		}
	}
	internal class AuthSchemeResolver
	{
		private AuthSchemeResolver()
		{
		}

		/// <summary>
		/// The connection's "authscheme" property wins. Its values AwsOKTA, AwsADFS, AwsAzureAD and
		/// ADFSIntegrated map to Okta, Adfs, AzureAD and AdfsIntegrated. Only while the result is
		/// still None is the credential's IdProvider checked, for OKTA, ADFS or AzureAD, and no
		/// IdProvider value gives AdfsIntegrated. For example, authscheme "Other" with IdProvider
		/// "ADFS" gives Adfs. Unknown or empty values give None.
		/// </summary>
		public static AuthScheme ResolveScheme(IDataConnection connection, IValueNode authCred)
		{
			AuthScheme authMode = AuthScheme.None;
			string strAuthScheme = connection.GetConnectionProperty("authscheme");
			string strIdProvider = authCred.GetValue("IdProvider");
			bool flag = !StringUtil.IsNullOrEmpty(strAuthScheme);
			if (flag)
			{
				flag = StringUtil.TextEquals(strAuthScheme, "AwsOKTA");
				if (flag)
				{
					authMode = AuthScheme.Okta;
				}
				else
				{
					flag = StringUtil.TextEquals(strAuthScheme, "AwsADFS");
					if (flag)
					{
						authMode = AuthScheme.Adfs;
					}
					else
					{
						flag = StringUtil.TextEquals(strAuthScheme, "AwsAzureAD");
						if (flag)
						{
							authMode = AuthScheme.AzureAD;
						}
						else
						{
							flag = StringUtil.TextEquals(strAuthScheme, "ADFSIntegrated");
							if (flag)
							{
								authMode = AuthScheme.AdfsIntegrated;
							}
						}
					}
				}
			}
			flag = (authMode == AuthScheme.None && !StringUtil.IsNullOrEmpty(strIdProvider));
			if (flag)
			{
				flag = StringUtil.TextEquals(strIdProvider, "OKTA");
				if (flag)
				{
					authMode = AuthScheme.Okta;
				}
				else
				{
					flag = StringUtil.TextEquals(strIdProvider, "ADFS");
					if (flag)
					{
						authMode = AuthScheme.Adfs;
					}
					else
					{
						flag = StringUtil.TextEquals(strIdProvider, "AzureAD");
						if (flag)
						{
							authMode = AuthScheme.AzureAD;
						}
					}
				}
			}
			return authMode;
		}

		/// <summary>
		/// Gives the IdProvider spelling that ResolveScheme accepts: Okta gives "OKTA", Adfs gives
		/// "ADFS", AzureAD gives "AzureAD". Any other value, including AdfsIntegrated and None,
		/// gives "".
		/// </summary>
		public static string SchemeToName(AuthScheme authMode)
		{
			string result = "";
			bool flag = authMode == AuthScheme.Okta;
			string result2;
			if (flag)
			{
				result = "OKTA";
			}
			else
			{
				flag = (authMode == AuthScheme.Adfs);
				if (flag)
				{
					result = "ADFS";
				}
				else
				{
					flag = (authMode == AuthScheme.AzureAD);
					if (flag)
					{
						result = "AzureAD";
					}
				}
			}
			result2 = result;
			return result2;
		}

		/// <summary>
		/// Reads the "SSOProperties" connection property as a list of name and value pairs, and
		/// sets each one on authParam in the order parsed. Any failure is rethrown as a
		/// LogException that keeps the original as its inner exception.
		/// </summary>
		public static void ApplySsoProperties(IDataConnection conn, IValueNode authParam)
		{
			try
			{
				ConnectionStringParser parser = new ConnectionStringParser(conn.GetConnectionProperty("SSOProperties"));
				ColumnOptions item;
				while ((item = parser.ParseNext()) != null)
				{
					authParam.SetValue(item.Name, item.Label);
				}
			}
			catch (Exception e)
			{
				throw new LogException("", StringUtil.GetErrorMessage(e), e);
			}
		}
	}
	internal abstract class SymmetricCipherBase : SymmetricAlgorithm
	{
		public virtual int GetKeySize()
		{
			int value = KeySize;
			return value;
		}

		public virtual void SetKeySize(int value)
		{
			KeySize = value;
		}

		public virtual int GetBlockSize()
		{
			int value = BlockSize;
			return value;
		}

		public virtual void SetBlockSize(int value)
		{
			BlockSize = value;
		}

		public virtual int GetFeedbackSize()
		{
			int value = FeedbackSize;
			return value;
		}

		public virtual void SetFeedbackSize(int value)
		{
			FeedbackSize = value;
		}

		public virtual byte[] GetIV()
		{
			byte[] value = IV;
			return value;
		}

		/// <summary>
		/// Clone gives the algorithm its own array, so later changes to the caller's array do not
		/// reach it. A null argument throws when Clone is called.
		/// </summary>
		public virtual void SetIV(byte[] value)
		{
			IV = (byte[])value.Clone();
		}

		public virtual byte[] GetKey()
		{
			byte[] value = Key;
			return value;
		}

		public virtual void SetKey(byte[] value)
		{
			Key = (byte[])value.Clone();
		}

		public override CipherMode Mode
		{
			get
			{
				CipherMode value = base.Mode;
				return value;
			}
			set
			{
				// Every mode from CBC through CTS, and the mode value 6, skips base.Mode and is
				// written straight to ModeValue. Any other value goes through the base setter,
				// which may reject it, and is then stored as well.
				bool flag = value == CipherMode.CTS || value == (CipherMode)6 || (value >= CipherMode.CBC && value <= CipherMode.CFB);
				if (!flag)
				{
					base.Mode = value;
				}
				ModeValue = value;
			}
		}
	}
	internal class AesCipher : SymmetricCipherBase
	{
		internal static byte[] sharedBuffer;

		/// <summary>
		/// Legal key sizes run from 128 to 256 bits in steps of 64, which allows 128, 192 or 256.
		/// The block size is fixed at 128 bits. The defaults are a 256-bit key, CBC mode, no
		/// padding and a 128-bit feedback size.
		/// </summary>
		public AesCipher()
		{
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 64)
			};
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The key size is in bits, so the default 256 gives 32 random bytes. GenerateIV works
			// the same way: 128 bits gives 16 bytes.
			SetKey(CipherFactory.GetRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			SetIV(CipherFactory.GetRandomBytes(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// The mode, padding and feedback size are passed by value. A transform keeps the
			// settings it was created with, even if Mode changes afterwards.
			AesDecryptor iceAlgo = new AesDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return iceAlgo;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			AesEncryptor iceAlgo = new AesEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return iceAlgo;
		}
	}
	/// <summary>
	/// Shared driver for the encrypt and decrypt transforms. TransformBlock checks bounds, trims to
	/// whole blocks where the mode needs it, and dispatches through TransformByMode to the abstract
	/// per-mode routines that subclasses implement. CTS input is buffered in carryBuffer between
	/// calls.
	/// </summary>
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
	{
		protected bool canReuse;

		protected bool canTransformMultiple;

		protected int inputBlockSize;

		protected int outputBlockSize;

		protected int feedbackByteSize;

		protected byte[] inputBuffer;

		protected byte[] iv;

		protected CipherMode cipherMode = CipherMode.ECB;

		protected PaddingMode paddingMode = PaddingMode.None;

		/// <summary>
		/// When set, TransformBlock hands all input to ProcessFinalDirect and skips mode dispatch
		/// and trimming.
		/// </summary>
		protected bool usesDirectPath;

		/// <summary>
		/// Holds up to two blocks of input that ProcessCts has not yet processed. carryLength is
		/// how many of its bytes are in use.
		/// </summary>
		protected byte[] carryBuffer;

		protected int carryLength;

		protected int bufferOffset;

		private bool disposed;

		/// <summary>
		/// The first argument is cloned into iv, and a null argument leaves iv null. carryBuffer is
		/// sized to two input blocks, because ProcessCts never keeps more than that.
		/// </summary>
		protected CipherTransformBase(byte[] key, int blockSize, int iceBlockSize, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize)
		{
			this.inputBlockSize = blockSize;
			this.outputBlockSize = iceBlockSize;
			this.feedbackByteSize = feedbackSize;
			this.cipherMode = cipherMode;
			this.paddingMode = paddingMode;
			if (key != null)
			{
				this.iv = (byte[])key.Clone();
			}
			else
			{
				this.iv = null;
			}
			this.inputBuffer = new byte[this.inputBlockSize];
			this.carryBuffer = new byte[this.inputBlockSize * 2];
			this.carryLength = 0;
			this.bufferOffset = 0;
		}

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void ProcessEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessOfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessFinalDirect(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract byte[] FinalizeBlocks(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void ProcessCustomMode(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		public virtual bool IsReusable()
		{
			bool value = this.canReuse;
			return value;
		}

		public virtual bool IsMultiBlock()
		{
			bool value = this.canTransformMultiple;
			return value;
		}

		public virtual int GetInputBlockSize()
		{
			int value = this.inputBlockSize;
			return value;
		}

		public virtual int GetOutputBlockSize()
		{
			int value = this.outputBlockSize;
			return value;
		}

		/// <summary>
		/// Each ICryptoTransform property calls its virtual getter method, so overriding the method
		/// changes the property too.
		/// </summary>
		public virtual bool CanReuseTransform
		{
			get
			{
				bool flag = this.IsReusable();
				return flag;
			}
		}

		public virtual bool CanTransformMultipleBlocks
		{
			get
			{
				bool flag = this.IsMultiBlock();
				return flag;
			}
		}

		public virtual int InputBlockSize
		{
			get
			{
				int num = this.GetInputBlockSize();
				return num;
			}
		}

		public virtual int OutputBlockSize
		{
			get
			{
				int num = this.GetOutputBlockSize();
				return num;
			}
		}

		/// <summary>
		/// The disposed flag makes a second call, whether from Dispose or the finalizer, return at
		/// once.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
			bool c = this.disposed;
			if (c)
			{
				return;
			}
			this.disposed = true;
		}

		~CipherTransformBase()
		{
			this.ReleaseResources(false);
		}

		public void Dispose()
		{
			this.ReleaseResources(true);
		}

		/// <summary>
		/// The output check uses the untrimmed inputCount. Except in CFB, OFB, and mode value 6
		/// without padding, the count is cut to whole blocks. For example, a 16-byte block and 40
		/// input bytes give 32, and the 8 leftover bytes are neither processed nor counted in the
		/// result.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int result;
			if ((inputOffset + inputCount) > inputBuffer.Length)
			{
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if ((outputOffset + inputCount) > outputBuffer.Length)
			{
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			bool cme = this.usesDirectPath;
			if (cme)
			{
				this.ProcessFinalDirect(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				result = inputCount;
			}
			else
			{
				if (this.cipherMode != CipherMode.CFB && this.cipherMode != CipherMode.OFB && (this.cipherMode != (CipherMode)6 || this.paddingMode != PaddingMode.None))
				{
					inputCount = inputCount / this.inputBlockSize * this.inputBlockSize;
				}
				result = this.TransformByMode(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return result;
		}

		/// <summary>
		/// Returns inputCount for every mode except CTS, which returns the bytes ProcessCts
		/// actually wrote. For OFB, feedbackByteSize 8 goes to ProcessOfb and any other size to
		/// ProcessOfb8. For CFB, 8 goes to ProcessCfb8 and any other size to ProcessCfb.
		/// </summary>
		public int TransformByMode(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int result;
			if (this.cipherMode == CipherMode.ECB)
			{
				this.ProcessEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else
			{
				if (this.cipherMode == CipherMode.CBC)
				{
					this.ProcessCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				else
				{
					if (this.cipherMode == CipherMode.OFB)
					{
						if (this.feedbackByteSize == 8)
						{
							this.ProcessOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
						else
						{
							this.ProcessOfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
					}
					else
					{
						if (this.cipherMode == CipherMode.CFB)
						{
							if (this.feedbackByteSize == 8)
							{
								this.ProcessCfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
							else
							{
								this.ProcessCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
						else
						{
							if (this.cipherMode == CipherMode.CTS)
							{
								result = this.ProcessCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
								return result;
							}
							if (this.cipherMode == (CipherMode)6)
							{
								this.ProcessCustomMode(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
					}
				}
			}
			result = inputCount;
			return result;
		}

		protected int ProcessCts(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int nOutputSize;
			int nCryptBytes;
			// Finds the largest multiple of the block size that leaves at most two blocks
			// unprocessed. For example, with a 16-byte block, no carry and 50 input bytes, n goes
			// 16 and then 32. It stops because 18 is at most 32, so 32 bytes are processed with
			// CBC and 18 are carried.
			for (nOutputSize = 0; this.carryLength + inputCount - nOutputSize > 2 * this.inputBlockSize; nOutputSize += this.inputBlockSize)
			{
			}
			// When the total fits in two blocks, nothing is written and everything is appended to
			// the carry. Since the total is at most two blocks, it always fits carryBuffer.
			if (nOutputSize > 0)
			{
				byte[] sArray = new byte[this.carryLength + inputCount];
				Array.Copy(this.carryBuffer, 0, sArray, 0, this.carryLength);
				Array.Copy(inputBuffer, inputOffset, sArray, this.carryLength, inputCount);
				this.ProcessCbc(sArray, 0, nOutputSize, outputBuffer, outputOffset);
				this.carryLength = sArray.Length - nOutputSize;
				Array.Copy(sArray, nOutputSize, this.carryBuffer, 0, this.carryLength);
			}
			else
			{
				Array.Copy(inputBuffer, inputOffset, this.carryBuffer, this.carryLength, inputCount);
				this.carryLength += inputCount;
			}
			nCryptBytes = nOutputSize;
			return nCryptBytes;
		}

		/// <summary>
		/// Adds one to the array as a big-endian number, carrying leftward. For example, {0x00,
		/// 0xFF} becomes {0x01, 0x00}. An array of all 0xFF wraps to all zeros.
		/// </summary>
		protected void IncrementCounter(byte[] array)
		{
			for (int i = array.Length - 1; i >= 0; i--)
			{
				array[i] = (byte)((array[i] + 1) & 255);
				if (array[i] != 0)
				{
					break;
				}
			}
		}
	}
}
