/*
 * Obtains temporary Redshift database credentials through AWS. GetSamlCredentials fetches a SAML
 * assertion from an identity provider sign-on page and trades it through AssumeSamlRole for STS
 * session credentials. GetClusterCredentials then uses those credentials to call the Redshift
 * GetClusterCredentials action. Both AWS calls collect form-encoded POST parameters, and
 * SignRequest then attaches X-Amz-Date, the security token and a Signature Version 4 Authorization
 * value built by the helper methods below. Replies are XML read by absolute path through
 * SettingsWriter, and bad input, a failed request or a missing element ends in
 * DataConnectionException; the URL and content type must be set on RequestConfig before signing.
 */
using System;
using System.Data;

namespace RedshiftProvider
{
	internal class AuthUtils
	{
		/// <summary>
		/// Only providerType 2 is handled: it reads the assertion for the urn:amazon:webservices
		/// relying party from the stsurl setting's sign-on page and passes it to AssumeSamlRole;
		/// any other type throws DataConnectionException, possibly logging first.
		/// </summary>
		public static SessionCredentials GetSamlCredentials(int providerType, string user, string password, IValueTable settings)
		{
			string stsUrl = settings.Ik("stsurl");
			string logFile = settings.Ik("logfile");
			string assertion;
			
			if (providerType == 2) {
				assertion = GetSamlAssertion(stsUrl, user, password, "urn:amazon:webservices", settings);
			} else {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "The identity provider is not supported. Identity Provider Type:" + providerType);
				}
				throw new DataConnectionException("AuthUtils", "The identity provider is not supported. Identity Provider Type:" + providerType);
			}

			SessionCredentials credentials = AssumeSamlRole(assertion, settings);
			return credentials;
		}
		
		/// <summary>
		/// Checks clusterIdentifier and dbUser, adds the optional AutoCreate, DbName,
		/// DurationSeconds and DbGroups values, signs a POST to the Redshift endpoint for the
		/// server's region with the given session credentials, and reads DbUser, Expiration and
		/// DbPassword from the reply, each of which must be present.
		/// </summary>
		public static ClusterCredentials GetClusterCredentials(string dbName, string dbUser, string clusterIdentifier, SessionCredentials credentials, IValueTable settings)
		{
			RequestConfig config = new RequestConfig(settings);
			RequestParameters parameters = new RequestParameters(config);
			
			string logFile = settings.Ik("logfile");

			// This check comes before any parameter is added, so when it throws nothing has been
			// built or sent.
			if (StringHelper.Ro(clusterIdentifier) || StringHelper.Ro(dbUser)) {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "The DbUser or clusterIdentifier is empty.");
				}
				throw new DataConnectionException("AuthUtils", "The DbUser or clusterIdentifier is empty.");
			}
			
			parameters.R("ClusterIdentifier", clusterIdentifier);
			parameters.R("DbUser", dbUser);
			
			string autoCreate = settings.Ik("AutoCreate");
			if (!StringHelper.Ro(autoCreate)) {
				// The raw AutoCreate text is not sent as is: it goes through uE with default false
				// and the result through RH.
				parameters.R("AutoCreate", StringHelper.RH("" + StringHelper.uE(autoCreate, false)));
			}
			
			if (!StringHelper.Ro(dbName)) {
				parameters.R("DbName", dbName);
			}
			
			string duration = settings.Ik("DurationSeconds");
			if (!StringHelper.Ro(duration)) {
				// 900 is handed to uw with this setting, while AssumeSamlRole hands 3600 for the
				// same key.
				parameters.R("DurationSeconds", "" + StringHelper.uw(duration, 900));
			}
			
			// Groups are numbered from 1, so two entries become DbGroups.DbGroup.1 and
			// DbGroups.DbGroup.2, taken from indexes 0 and 1.
			int groupCount = settings.IX("DbGroups");
			if (groupCount > 0) {
				int index = 0;
				while (index < groupCount) {
					parameters.R("DbGroups.DbGroup." + (index + 1), settings.JY("DbGroups", index));
					index++;
				}
			}
			
			parameters.R("Action", "GetClusterCredentials");
			parameters.R("Version", "2012-12-01");

			string server = settings.Ik("server");
			if (StringHelper.Ro(server)) {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "The server is empty.");
				}
				throw new DataConnectionException("AuthUtils", "The server is empty.");
			}
			
			string url = BuildServiceUrl("redshift", GetRegion(server));
			config.SetUrl(url);
			config.SetContentType("application/x-www-form-urlencoded; charset=utf-8");
			// Signing must follow SetUrl and SetContentType, because the signed headers include
			// the host taken from the URL and the content type.
			SignRequest(config, parameters, "POST", "redshift", credentials, logFile);
			
			SettingsWriter parser = new SettingsWriter(null);
			HttpTransport transport = new HttpTransport();
			string response = null;
			string error;
			// On failure, the message text comes from ParseErrorResponse on transport.J() or from
			// the exception itself, chosen by the Ro check on that body; the original exception is
			// kept as the inner one, and parameters.A() runs on both paths.
			try {
				response = transport.v(parameters, "POST");
			} catch (Exception ex) {
				response = transport.J();
				if (StringHelper.Ro(response)) {
					error = StringHelper.Px(ex);
				} else {
					error = ParseErrorResponse(response);
				}
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "Executing GetClusterCredentials request is failed. " + error);
				}
				throw new DataConnectionException("AuthUtils", "Executing GetClusterCredentials request is failed. " + error, ex);
			} finally {
				parameters.A();
			}

			parser.fO(response);
			
			ClusterCredentials clusterCredentials = new ClusterCredentials();
			clusterCredentials.DbUser = GetXPathValue(parser, "/GetClusterCredentialsResponse/GetClusterCredentialsResult/DbUser", logFile);
			clusterCredentials.Expiration = DataValue.Q(GetXPathValue(parser, "/GetClusterCredentialsResponse/GetClusterCredentialsResult/Expiration", logFile));
			clusterCredentials.DbPassword = GetXPathValue(parser, "/GetClusterCredentialsResponse/GetClusterCredentialsResult/DbPassword", logFile);

			ClusterCredentials result = clusterCredentials;
			return result;
		}
		
		/// <summary>
		/// Builds an STS AssumeRoleWithSAML request. If either ARN setting fails the Ro check, both
		/// ARNs are taken from the assertion, and the reply supplies AccessKeyId, SecretAccessKey
		/// and SessionToken.
		/// </summary>
		public static SessionCredentials AssumeSamlRole(string assertion, IValueTable settings)
		{
			string logFile = settings.Ik("logfile");
			RequestConfig config = new RequestConfig(settings);
			RequestParameters parameters = new RequestParameters(config);
			parameters.R("Action", "AssumeRoleWithSAML");
			
			string duration = settings.Ik("DurationSeconds");
			if (!StringHelper.Ro(duration)) {
				parameters.R("DurationSeconds", "" + StringHelper.uw(duration, 3600));
			}
			
			string policy = settings.Ik("Policy");
			if (!StringHelper.Ro(policy)) {
				parameters.R("Policy", policy);
			}
			
			string principalArn = settings.Ik("principalArn");
			string roleArn = settings.Ik("roleArn");
			// Both ARNs are replaced together, even when only one of them failed the check.
			// GetArns splits each Role value at the comma into role (part 0) and principal (part
			// 1), and any pair count other than one throws here.
			if (StringHelper.Ro(principalArn) || StringHelper.Ro(roleArn)) {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(5, "The PrincipalArn or RoleArn is empty. Trying to get arn from assertion.");
				}
				string decodedAssertion = StringHelper.CF(assertion);
				TypedList<string[]> arns = GetArns(decodedAssertion);
				if (arns.GetCount() == 1) {
					string[] arn = arns.GetItem(0);
					roleArn = arn[0];
					principalArn = arn[1];
				} else {
					if (!StringHelper.Ro(logFile)) {
						LogFactory.d(logFile).v(2, "The Arn for the account is more than one. Please set PrincipalArn and RoleArn manually.");
					}
					throw new DataConnectionException("AuthUtils", "The Arn for the account is more than one. Please set PrincipalArn and RoleArn manually.");
				}
			}
			
			parameters.R("PrincipalArn", principalArn);
			parameters.R("RoleArn", roleArn);
			
			parameters.R("SAMLAssertion", assertion);
			parameters.R("Version", "2011-06-15");
			config.SetContentType("application/x-www-form-urlencoded; charset=utf-8");
			config.SetUrl(BuildServiceUrl("sts", null));
			// The request is signed with SessionCredentials.Default, so its token fills
			// X-Amz-Security-Token and its secret keys the signature.
			SignRequest(config, parameters, "POST", "sts", SessionCredentials.Default, logFile);

			string response = null;
			HttpTransport transport = new HttpTransport();
			string error;
			try {
				response = transport.v(parameters, "POST");
			} catch (Exception ex) {
				response = transport.J();
				if (StringHelper.Ro(response)) {
					error = StringHelper.Px(ex);
				} else {
					error = ParseErrorResponse(response);
				}
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "Executing AssumeRoleWithSAML request is failed. " + error);
				}
				throw new DataConnectionException("AuthUtils", "Executing AssumeRoleWithSAML request is failed. " + error, ex);
			} finally {
				parameters.A();
			}
			
			string responseText = response;
			SettingsWriter parser = new SettingsWriter(null);
			parser.fO(responseText);

			SessionCredentials credentials = new SessionCredentials();
			credentials.AccessKeyId = GetXPathValue(parser, "/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/AccessKeyId", logFile);
			credentials.SecretAccessKey = GetXPathValue(parser, "/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SecretAccessKey", logFile);
			credentials.SessionToken = GetXPathValue(parser, "/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SessionToken", logFile);
			SessionCredentials result = credentials;
			return result;
		}
		
		/// <summary>
		/// Starts from us-east-1 and checks every entry by substring, so when the RH form of server
		/// contains several names the one listed last wins. Text containing us-west-2 yields
		/// us-west-2, and text matching none keeps the default.
		/// </summary>
		private static string GetRegion(string server)
		{
			ObjectList regions = new ObjectList();
			string host = StringHelper.RH(server);
			string region = "us-east-1";
			regions.Add("ap-northeast-1");
			regions.Add("ap-northeast-2");
			regions.Add("ap-south-1");
			regions.Add("ap-southeast-1");
			regions.Add("ap-southeast-2");
			regions.Add("ca-central-1");
			regions.Add("cn-north-1");
			regions.Add("eu-central-1");
			regions.Add("eu-west-1");
			regions.Add("eu-west-2");
			regions.Add("sa-east-1");
			regions.Add("us-east-1");
			regions.Add("us-east-2");
			regions.Add("us-west-1");
			regions.Add("us-west-2");
			int index = 0;
			while (index < regions.GetCount()) {
				if (host.Contains((string) regions.GetItemAt(index))) {
					region = (string) regions.GetItemAt(index);
				}
				index++;
			}

			string result = region;
			return result;
		}
		
		/// <summary>
		/// Headers are the config variables, with keys passed through RH, plus content-type and
		/// host. headerNames comes from StringHelper.RR over them, and that order is used both for
		/// the signed list and for the canonical block; the query is always empty and the payload
		/// hash covers parameters.D().
		/// </summary>
		private static string BuildAuthorizationHeader(RequestConfig config, RequestParameters parameters, string method, string service, string region, string amzDate, SessionCredentials credentials)
		{
			SqlTextBuilder signedHeaders = new SqlTextBuilder();
			string url = config.GetUrl();
			ObjectDictionary headers = LowerCaseKeys(config.GetVariables());
			headers.SetValue("content-type", config.GetContentType());
			headers.SetValue("host", StringHelper.RC(url));
			
			string[] headerNames = StringHelper.RR(headers);
			int index = 0;

			while (index < headerNames.Length) {
				if (index > 0) {
					signedHeaders.IT(";");
				}
				signedHeaders.IT(StringHelper.RH(headerNames[index]));
				index++;
			}
			
			string path = GetPath(url);
			int queryIndex = path.IndexOf("?");
			if (queryIndex > 0) {
				StringUtil3.x(path, 0, queryIndex);
			}
			
			string query = "";
			if (!StringHelper.uf("POST", method)) {
				throw new DataConnectionException("AuthUtils", "Calculating signature header is only supported in POST method.");
			}
			string payloadHash = HashSha256Hex(parameters.D());
			string credentialScope = BuildCredentialScope(amzDate, region, service);
			// This is the same StringUtil3.x(amzDate, 0, 8) call that BuildCredentialScope makes,
			// so the signing key and the scope use the same date part.
			string date = StringUtil3.x(amzDate, 0, 8);
			string canonicalRequestHash = HashSha256Hex(BuildCanonicalRequest(method, path, query, payloadHash, headers, headerNames));
			string stringToSign = BuildStringToSign(amzDate, credentialScope, canonicalRequestHash);
			string signature = CalculateSignature(credentials, date, region, service, stringToSign);
			string authorization = BuildAuthorizationValue(credentials, credentialScope, signedHeaders.ToString(), signature);

			string result = authorization;
			return result;
		}
		
		/// <summary>
		/// Hashes the DG bytes of text under the UTF-8 name and returns them in hex; a hashing
		/// failure becomes DataConnectionException that carries only the cause's text.
		/// </summary>
		private static string HashSha256Hex(string text)
		{
			byte[] hash;
			try {
				hash = Sha256Hasher.ComputeSha256(StringHelper.DG(text, "UTF-8"));
			} catch (Exception ex) {
				throw new DataConnectionException("AuthUtils", "Error hashing data with 'sha-256'. Error:" + StringHelper.Px(ex));
			}
			string result = ToHex(hash);
			return result;
		}

		private static byte[] HmacSha256(byte[] key, string data)
		{
			try {
				HmacSha256Engine hmac = new HmacSha256Engine();
				hmac.i(13);
				hmac.u(key);
				hmac.e(data);
				hmac.g(false);
				hmac.f();

				return hmac.K();
			} catch (Exception ex) {
				throw new DataConnectionException("AuthUtils", "Invoking sha256HMAC method is failed. Error:" + StringHelper.Px(ex));
			}
		}
		
		private static string ToHex(byte[] data)
		{
			try {
				HexEncoder encoder = new HexEncoder(null);
				encoder.y(8);
				encoder.i(data);
				encoder.o();

				return StringHelper.CW(encoder.v());
			} catch (Exception ex) {
				throw new DataConnectionException("AuthUtils", "Encoding HEX is failed. Error:" + StringHelper.Px(ex));
			}
		}
		
		/// <summary>
		/// X-Amz-Date and X-Amz-Security-Token are set as config variables first, because
		/// BuildAuthorizationHeader reads the variables back as signed headers. The region comes
		/// from the URL already set, and any failure is wrapped in DataConnectionException.
		/// </summary>
		private static void SignRequest(RequestConfig config, RequestParameters parameters, string method, string service, SessionCredentials credentials, string logFile)
		{
			try {
				DataValue now = DataValue.a();
				string amzDate = now.fn("");
				string region = GetRegion(config.GetUrl());
				config.SetVariable("X-Amz-Date", amzDate);
				config.SetVariable("X-Amz-Security-Token", credentials.SessionToken);
				
				string authorization = BuildAuthorizationHeader(config, parameters, method, service, region, amzDate, credentials);
				config.SetAuthenticationMethod(authorization);

			} catch (Exception ex) {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "Signature header is failed. Error:" + StringHelper.Px(ex));
				}
				throw new DataConnectionException("AuthUtils", "Signature header is failed.", ex);
			}
		}
		
		/// <summary>
		/// The lines are method, path, query, the header block and the payload hash. The header
		/// block ends with a blank line and the semicolon-joined names, so these sit between the
		/// last header line and the hash.
		/// </summary>
		private static string BuildCanonicalRequest(string method, string path, string query, string payloadHash, ObjectDictionary headers, string[] headerNames)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.IT(method);
			builder.IT("\n");
			builder.IT(path);
			builder.IT("\n");
			builder.IT(query);
			builder.IT("\n");
			builder.IT(BuildCanonicalHeaders(headers, headerNames));
			builder.IT("\n");
			builder.IT(payloadHash);

			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// Four lines: the algorithm name, the full amzDate, the credential scope and the hex hash
		/// of the canonical request.
		/// </summary>
		private static string BuildStringToSign(string amzDate, string credentialScope, string canonicalRequestHash)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.IT("AWS4-HMAC-SHA256\n");
			builder.IT(amzDate);
			builder.IT("\n");
			builder.IT(credentialScope);
			builder.IT("\n");
			builder.IT(canonicalRequestHash);

			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// Produces date/region/service/aws4_request, for example
		/// YYYYMMDD/us-east-1/redshift/aws4_request.
		/// </summary>
		private static string BuildCredentialScope(string amzDate, string region, string service)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			string date = StringUtil3.x(amzDate, 0, 8);
			builder.IT(date);
			builder.IT("/");
			builder.IT(region);
			builder.IT("/");
			builder.IT(service);
			builder.IT("/aws4_request");

			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// Each HMAC result keys the next one: the secret prefixed with AWS4, then date, region,
		/// service and aws4_request. The final HMAC over stringToSign is the signature, returned in
		/// hex.
		/// </summary>
		private static string CalculateSignature(SessionCredentials credentials, string date, string region, string service, string stringToSign)
		{
			byte[] key = StringHelper.DG("AWS4" + credentials.SecretAccessKey, "UTF-8");
			key = HmacSha256(key, date);
			key = HmacSha256(key, region);
			key = HmacSha256(key, service);
			key = HmacSha256(key, "aws4_request");
			key = HmacSha256(key, stringToSign);

			string result = ToHex(key);
			return result;
		}
		
		/// <summary>
		/// Result looks like AWS4-HMAC-SHA256
		/// Credential=&lt;AccessKeyId&gt;/&lt;scope&gt;,SignedHeaders=&lt;names&gt;,Signature=&lt;hex&gt;,
		/// with no spaces after the commas.
		/// </summary>
		private static string BuildAuthorizationValue(SessionCredentials credentials, string credentialScope, string signedHeaders, string signature)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.IT("AWS4-HMAC-SHA256 Credential=");
			builder.IT(credentials.AccessKeyId);
			builder.IT("/");
			builder.IT(credentialScope);
			builder.IT(",SignedHeaders=");
			builder.IT(signedHeaders);
			builder.IT(",Signature=");
			builder.IT(signature);

			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// If two source keys give the same RH result, the one visited later overwrites the earlier
		/// value.
		/// </summary>
		private static ObjectDictionary LowerCaseKeys(ObjectDictionary source)
		{
			ObjectDictionary target = new ObjectDictionary();
			IBoxedValue keys = source.GetKeys();

			while (keys.HasNext()) {
				string key = (string) keys.Next();
				target.SetValue(StringHelper.RH(key), source.GetValue(key));
			}

			ObjectDictionary result = target;
			return result;
		}
		
		/// <summary>
		/// Emits name:value for each header in headerNames order, then a blank line and the same
		/// names joined by semicolons.
		/// </summary>
		private static string BuildCanonicalHeaders(ObjectDictionary headers, string[] headerNames)
		{
			SqlTextBuilder canonical = new SqlTextBuilder();
			SqlTextBuilder signedHeaders = new SqlTextBuilder();
			int index = 0;
			while (index < headerNames.Length) {
				if (index != 0) {
					signedHeaders.IT(";");
				}
				canonical.IT(headerNames[index]);
				canonical.IT(":");
				canonical.IT(headers.GetValue(headerNames[index]));
				canonical.IT("\n");
				signedHeaders.IT(headerNames[index]);
				index++;
			}
			canonical.IT("\n");
			canonical.IT(signedHeaders);

			string result = canonical.ToString();
			return result;
		}
		
		/// <summary>
		/// The JU writes to settings happen before RequestConfig is built from settings. A GET then
		/// goes to the IdpInitiatedSignon page under stsUrl, with a slash inserted when stsUrl does
		/// not already end in one.
		/// </summary>
		private static string GetSamlAssertion(string stsUrl, string user, string password, string relyingParty, IValueTable settings)
		{
			string logFile = settings.Ik("logfile");
			settings.JU("user", user);
			settings.JU("password", password);
			settings.JU("authscheme", "negotiate");
			RequestConfig config = new RequestConfig(settings);
			RequestParameters parameters = new RequestParameters(config);
			SqlTextBuilder urlBuilder = new SqlTextBuilder();
			urlBuilder.IT(stsUrl);
			if (!stsUrl.EndsWith("/")) {
				urlBuilder.IT("/");
			}
			string response = null;
			urlBuilder.IT("adfs/ls/IdpInitiatedSignon.aspx?loginToRp=").IT(relyingParty);
			config.SetUrl(urlBuilder.ToString());
			try {
				response = new HttpTransport().v(parameters, "GET");
			} catch (DataConnectionException ex) {
				throw new DataConnectionException("AuthUtils", "Retrieve assertion response is failed. Error:" + StringHelper.Px(ex));
			} finally {
				parameters.A();
			}
			
			// Looks for SAMLResponse, then the next value=" after it, then the closing quote; a
			// match at index 0 counts as not found, and the assertion is the x slice from
			// valueStart to valueEnd.
			int responseIndex = response.IndexOf("SAMLResponse");
			int valueStart = -1;
			int valueEnd = -1;
			if (responseIndex > 0) {
				valueStart = response.IndexOf("value=\"", responseIndex + "SAMLResponse".Length);
				if (valueStart > 0) {
					valueStart = valueStart + "value=\"".Length;
					valueEnd = response.IndexOf('"', valueStart);
				}
			}
			
			string assertion;
			if (valueStart > 0 && valueEnd > 0) {
				assertion = StringUtil3.x(response, valueStart, valueEnd);
			} else {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "Parsing assertion response is failed.");
				}
				throw new DataConnectionException("AuthUtils", "Parsing assertion response is failed.");
			}

			string result = assertion;
			return result;
		}
		
		private static string GetPath(string url)
		{
			string path;
			string remainder = "/";
			if (!StringHelper.Ro(url)) {
				string lowerUrl = StringHelper.RH(url);
				if (lowerUrl.StartsWith("http://")) {
					remainder = StringUtil3.N(url, 7);
				} else {
					if (lowerUrl.StartsWith("https://")) {
						remainder = StringUtil3.N(url, 8);
					}
				}
				
				int slashIndex = remainder.IndexOf("/");
				if (slashIndex == -1) {
					path = "/";
				} else {
					path = StringUtil3.N(remainder, slashIndex);
				}
			} else {
				path = remainder;
			}
			
			string result = path;
			return result;
		}
		
		/// <summary>
		/// Adds Code: and Message: parts only for paths that parser.fD accepts, so a body with
		/// neither part yields an empty string.
		/// </summary>
		private static string ParseErrorResponse(string response)
		{
			SettingsWriter parser = new SettingsWriter(null);
			parser.fO(response);
			
			SqlTextBuilder builder = new SqlTextBuilder();
			if (parser.fD("/ErrorResponse/Error/Code")) {
				parser.fP("/ErrorResponse/Error/Code");
				builder.IT("Code:" + parser.o()).IT(" ");
			}
			if (parser.fD("/ErrorResponse/Error/Message")) {
				parser.fP("/ErrorResponse/Error/Message");
				builder.IT("Message:" + parser.o());
			}

			string result = builder.ToString();
			return result;
		}
		
		/// <summary>
		/// An absent path is an error rather than an empty value, so every field read through here
		/// is required.
		/// </summary>
		private static string GetXPathValue(SettingsWriter parser, string xpath, string logFile)
		{
			string value;
			if (!parser.fD(xpath)) {
				if (!StringHelper.Ro(logFile)) {
					LogFactory.d(logFile).v(2, "The xpath is invalid. XPath: " + xpath);
				}
				throw new DataConnectionException("AuthUtils", "The xpath is invalid. XPath: " + xpath);
			}
			parser.fP(xpath);
			value = parser.o();

			string result = value;
			return result;
		}
		
		private static string BuildServiceUrl(string service, string region)
		{
			string url;
			if (StringHelper.Ro(region)) {
				url = "https://" + service + ".amazonaws.com";
			} else {
				url = "https://" + service + "." + region + ".amazonaws.com";
			}

			string result = url;
			return result;
		}
		
		/// <summary>
		/// Finds the first AttributeStatement child, numbered from 1 in the path, that has an
		/// attribute matching Name and the AWS SAML Role URI. Each value of that child must split
		/// at the comma into exactly two parts. A missing AttributeStatement, no matching child or
		/// a badly formed value each throws.
		/// </summary>
		private static TypedList<string[]> GetArns(string assertion)
		{
			TypedList<string[]> arns = new TypedList<string[]>();
			SettingsWriter parser = new SettingsWriter(null);
			parser.fO(assertion);
			
			if (!parser.fD("/samlp:Response/Assertion/AttributeStatement")) {
				throw new DataConnectionException("AuthUtils", "Getting Arn is failed. The XPath is not found. XPath:/samlp:Response/Assertion/AttributeStatement.");
			}
			parser.fP("/samlp:Response/Assertion/AttributeStatement");
			
			int statementCount = parser.w();
			bool found = false;
			int statementIndex = 0;
			while (statementIndex < statementCount) {
				// found is reset for each child, and break skips the increment, so after the loop
				// statementIndex points at the matching child.
				found = false;
				parser.fP("/samlp:Response/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]");
				int attributeCount = parser.i();

				int attributeIndex = 0;
				while (attributeIndex < attributeCount) {
					if (StringHelper.uf("Name", parser.L(attributeIndex)) && StringHelper.uf("https://aws.amazon.com/SAML/Attributes/Role", parser.w(attributeIndex))) {
						found = true;
						break;
					}
					attributeIndex++;
				}
				if (found) {
					break;
				}
				statementIndex++;
			}
			if (!found) {
				throw new DataConnectionException("AuthUtils", "Getting Arn is failed. The Arn Attribute is not found.");
			}
			parser.fP("/samlp:Response/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]");
			
			int valueCount = parser.w();
			int valueIndex = 0;
			while (valueIndex < valueCount) {
				parser.fP("/samlp:Response/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]/[" + (valueIndex + 1) + "]");
				
				string value = parser.o();
				string[] parts = StringHelper.uk(value, ",");
				if (parts == null || parts.Length != 2) {
					throw new DataConnectionException("AuthUtils", "Getting Arn is failed. The Arn format is incorrect. arns:" + value);
				}
				
				arns.Add(parts);
				valueIndex++;
			}

			TypedList<string[]> result = arns;
			return result;
		}
	}
}
