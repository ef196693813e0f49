/*
 * Supplies the texts behind the provider's formatted messages and exceptions. The shared Instance
 * holds a table filled in the constructor, where each message template is its own key. Format and
 * CreateException hand Instance, a template and arguments to ResourceFormatter.K or
 * ResourceFormatter.J. Localize maps a resource name and a template to the text to use, returning
 * the template when no table text applies.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
internal class MessageResources : IPathResolver {
		/// <summary>
		/// Maps each template to the text Localize returns for it. Only the constructor writes to
		/// it.
		/// </summary>
		private TypedHashtable<string, string> messages = null;

		/// <summary>
		/// Keys must match the templates callers pass character for character, such as "Create
		/// Client Request Message Failure: {0}." from MessageBuilder or "Error code: [{0}] -
		/// \"{1}\"." from QueryExecutor3. A new message needs its own Replace call here before
		/// Localize can return table text for it. Most entries map a template to identical text, so
		/// the table decides which templates are recognised more than how they read.
		/// </summary>
		protected internal MessageResources() : base() {
			this.messages = new TypedHashtable<string, string>();
			this.messages.Replace("This feature has not yet been implemented.", "This feature has not yet been implemented.");
			this.messages.Replace("The message header is invalid.", "The message header is invalid.");
			this.messages.Replace("The reply message is invalid.", "The reply message is invalid.");
			this.messages.Replace("The reply message can't be null.", "The reply message can't be null.");
			this.messages.Replace("The nonce is invalid key for user authentication, {0}, {1}.", "The nonce is invalid key for user authentication, {0}, {1}.");
			this.messages.Replace("The 'payload' is invalid key for user authentication, {0}, {1}.", "The 'payload' is invalid key for user authentication.");
			this.messages.Replace("The 'done' is invalid key for user authentication.", "The 'done' is invalid key for user authentication.");
			this.messages.Replace("The 'maxWireVersion' is invalid key for user authentication.", "The 'maxWireVersion' is invalid key for user authentication.");
			this.messages.Replace("The 'conversation' is invalid key for user authentication.", "The 'conversation' is invalid key for user authentication.");
			this.messages.Replace("The 's'(salt) is invalid key for user authentication.", "The 's'(salt) is invalid key for user authentication.");
			this.messages.Replace("The 'v'(verifier) is invalid key for user authentication.", "The 'v'(verifier) is invalid key for user authentication.");
			this.messages.Replace("The 'i'(iteration count) is invalid key for user authentication.", "The 'i'(iteration count) is invalid key for user authentication.");
			this.messages.Replace("The 'e'(server error) is invalid key for user authentication.", "The 'e'(server error) is invalid key for user authentication.");
			this.messages.Replace("Authentication failed, {0}, {1}.", "Authentication failed, {0}, {1}.");
			this.messages.Replace("The reply message contains no records.", "The reply message contains no records.");
			this.messages.Replace("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
			this.messages.Replace("Two different length byte[] occur in XOR computing.", "Two different length byte[] occur in XOR computing.");
			this.messages.Replace("Fast Response Handler Err: {0}.", "Fast Response Handler Err: {0}.");
			this.messages.Replace("The query '{0}' is not supported.", "The query '{0}' is not supported.");
			this.messages.Replace("The document is invalid format.", "The document is invalid format.");
			this.messages.Replace("The selector document is invalid format.", "The selector document is invalid format.");
			this.messages.Replace("The pipeline document is invalid format.", "The pipeline document is invalid format.");
			this.messages.Replace("The fields document is invalid format.", "The fields document is invalid format.");
			this.messages.Replace("The connection fails.", "The connection fails.");
			this.messages.Replace("The connection is opened.", "The connection is opened.");
			this.messages.Replace("The connection is not opened.", "The connection is not opened.");
			this.messages.Replace("The command is timeout.", "The command is timeout.");
			this.messages.Replace("The Database can't be empty.", "The Database can't be empty.");
			this.messages.Replace("Sending message fails.", "Sending message fails.");
			this.messages.Replace("Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.", "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.");
			this.messages.Replace("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
			this.messages.Replace("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".");
			this.messages.Replace("The collection '{0}' doesn't exist.", "The collection '{0}' doesn't exist.");
			this.messages.Replace("Create Client Request Message Failure: {0}.", "Create Client Request Message Failure: {0}.");
			this.messages.Replace("Unable to find the requestID {0}.", "Unable to find the requestID {0}.");
			this.messages.Replace("Unable to read the header of reply message response to {0}.", "Unable to read the header of reply message response to {0}.");
			this.messages.Replace("Unable to read the documents of reply message response to {0}.", "Unable to read the documents of reply message response to {0}.");
			this.messages.Replace("The sasl start is invalid for user authentication, {0}, {1}.", "The sasl start is invalid for user authentication, {0}, {1}.");
			this.messages.Replace("The sasl continue is invalid for user authentication, {0}, {1}.", "The sasl continue is invalid for user authentication, {0}, {1}.");
			this.messages.Replace("The sasl server signature verification is failure, {0}, {1}.", "The sasl server signature verification is failure, {0}, {1}.");
			this.messages.Replace("Unable to parse the shell command, {0}, {1}.", "Unable to parse the shell command, {0}, {1}.");
			this.messages.Replace("Unable to parse the json input, {0}, {1}.", "Unable to parse the json input, {0}, {1}.");
			this.messages.Replace("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
			this.messages.Replace("Failed to authenticate database '{0}', {1}.", "Failed to authenticate database '{0}', {1}.");
			this.messages.Replace("Failed to write bson, {0}", "Failed to write bson, {0}");
			this.messages.Replace("Failed to get replica status from {0}:{1}, {2}.", "Failed to get replica status from {0}:{1}, {2}.");
			this.messages.Replace("Get replica status from {0}:{1}.", "Get replica status from {0}:{1}.");
			this.messages.Replace("Replica member status, _id '{0}', name '{1}', stateStr '{2}'.", "Replica member status, _id '{0}', name '{1}', stateStr '{2}'.");
			this.messages.Replace("Invalid Property Setting for {0}, {1}", "Invalid Property Setting for {0}, {1}");
			this.messages.Replace("The MongoDB server version is {0}.", "The MongoDB server version is {0}.");
			this.messages.Replace("Invalid batch operation.", "Invalid batch operation.");
			this.messages.Replace("Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.", "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.");
			this.messages.Replace("Receiving response packet has timed out.", "Receiving response packet has timed out.");
		}

		/// <summary>
		/// Returns the template b unchanged unless a equals ResourceFormatter.ResourceName and the
		/// table holds a text for b that StringUtil.IsEmpty does not reject, in which case it
		/// returns that text. A null a throws, because Equals is called on it.
		/// </summary>
		public string Localize(string a, string b) {
			string text = b;
			// flag is true when the names differ, and the table lookup runs only when they match.
			bool flag = !a.Equals(ResourceFormatter.ResourceName);
			if (!flag)
			{
				string text2 = this.messages.Get(b);
				flag = StringUtil.IsEmpty(text2);
				if (!flag)
				{
					text = text2;
				}
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Formats template a with arguments b through the shared Instance. QueryExecutor3 logs the
		/// resulting string rather than throwing.
		/// </summary>
		public static string Format(string a, params object[] b) {
			string result = ResourceFormatter.K(MessageResources.Instance, a, b);
			return result;
		}

		/// <summary>
		/// Returns the ProviderException for context a (a method name such as
		/// "createQueryMessage"), template b and arguments c without throwing it. Callers throw it
		/// themselves, as MessageBuilder and QueryExecutor3 do.
		/// </summary>
		public static ProviderException CreateException(string a, string b, params object[] c) {
			ProviderException result = ResourceFormatter.J(MessageResources.Instance, a, b, c);
			return result;
		}

		/// <summary>
		/// Created once on first use of the class. Format and CreateException both resolve through
		/// it, so the constructor's table applies to every message built by either.
		/// </summary>
		public static MessageResources Instance = new MessageResources();
	}
}
