using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A <see cref="CloudConnection"/> for Google Cloud Storage, authorized through the instance metadata server.
	/// </summary>
	internal sealed class GoogleStorageConnection : CloudConnection {

		/// <summary>
		/// Creates a new <see cref="GoogleStorageConnection"/> for a given <see cref="IDataConnection"/>.
		/// </summary>
		/// <param name="conn">The associated <see cref="IDataConnection"/> object.</param>
		/// <param name="uri">The source URI.</param>
		public GoogleStorageConnection(IDataConnection conn, string uri) : base(conn, uri, CloudConnection.CloudUrl.gsPrefixes) {
		}

		/// <summary>
		/// Sets the provider and the service authorization token.
		/// </summary>
		protected internal override void ConfigureService() {
			// Replaces the S3 provider and EC2 role credentials with a metadata-server OAuth
			// token.
			rpcClient.SetProvider("GOOGLE_STORAGE");

			// Create the OAuth token.
			GoogleStorageConnection.MetadataAuthorizer authToken = new GoogleStorageConnection.MetadataAuthorizer(dataConnection);
			// Makes three HTTP calls to the metadata server each time the client is initialized;
			// it fails off Google Compute.
			authToken.FetchMetadata();

			rpcClient.Transform("OAuthAuthorization=" + authToken.GetAuthorization());
			rpcClient.Transform("GoogleProjectId=" + authToken.GetProjectId());
		}

		/// <summary>
		/// Helper class to obtain Google OAuth access from the instance metadata server.
		/// </summary>
		internal sealed class MetadataAuthorizer {
			private readonly IDataConnection conn;

			private string tokenType;
			private int expiresIn;
			private string accessToken;
			private string projectId;

			private string accountType;

			/// <summary>
			/// Creates a new authorizer for the given connection.
			/// </summary>
			/// <param name="conn">The <see cref="IDataConnection"/> object.</param>
			public MetadataAuthorizer(IDataConnection conn) {
				this.conn = conn;
			}
			
			/// <summary>
			/// Returns the token to be used in the HTTP authorization header.
			/// </summary>
			/// <returns>The token to be used in the HTTP authorization header.</returns>
			public string GetAuthorization() {
				// Joins the token type and the access token with a space, for example "Bearer
				// abc".
				string accessHeader = tokenType + " " + accessToken;
				return accessHeader;
			}

			/// <summary>
			/// Returns the project id.
			/// </summary>
			/// <returns>The project id.</returns>
			public string GetProjectId() {
				return projectId;
			}

			/// <summary>
			/// Retrieves the project id, the service account and the OAuth token from the metadata server.
			/// </summary>
			public void FetchMetadata() {
				HttpRequestSettings cmd = DataConnectionHelper.BuildHttpSettings((DataConnection)conn);
				// The metadata server requires this header on each request.
				cmd.SetExtraParam("Metadata-Flavor", "Google");

				// Retrieve the Project ID.
				HttpRequestEngine jsonResult = new HttpRequestEngine(cmd);
				cmd.Url("http://metadata.google.internal/computeMetadata/v1/project/project-id");
				this.projectId = new ChunkHandlerLink().l(jsonResult, "GET");

				// Get the service account.
				cmd.Url("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
				// The listing holds one account per line; the last entry is used, or "default/"
				// when the list is empty.
				string[] accountTypes = StringUtil.KI(new ChunkHandlerLink().l(jsonResult, "GET"), '\n');
				if (accountTypes.Length > 0) {
					this.accountType = accountTypes[accountTypes.Length-1];
				} else {
					this.accountType = "default/";
				}

				// Retrieve the token object.
				cmd.ContentType("application/json");
				cmd.Body("application/json");
				String tokenURI = "http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token";
				// The account entry ends in a slash, so the template appends "token" directly
				// after it.
				cmd.Url(StringUtil.KM(tokenURI, new String[] { accountType }));

				LineTextSession tokenInformation = new LineTextSession();
				tokenInformation.Translate("StringProcessingOptions=1");
				tokenInformation.SetValue(new ChunkHandlerLink().l(jsonResult, "GET"));
				tokenInformation.Rewind();

				// Get the token.
				((TextSession)tokenInformation).SetKey("/json/token_type");
				this.tokenType = tokenInformation.GetRaw();
				((TextSession)tokenInformation).SetKey("/json/expires_in");
				// The lifetime is parsed as a number with 0 as fallback; it is not used elsewhere
				// in this class.
				this.expiresIn = StringUtil.sv(tokenInformation.GetRaw(), 0);
				((TextSession)tokenInformation).SetKey("/json/access_token");
				this.accessToken = tokenInformation.GetRaw();
			}
		}
	}
}
