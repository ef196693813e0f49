using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Implementation of FileStorage for reading and writing to Google Storage
    /// </summary>
    internal sealed class GoogleStorage : S3Storage
    {
        public GoogleStorage(IDataConnection connection, String location) : base(connection, location, StorageLocation.GsPrefixes)
        {
        }

        /// <summary>
        /// Runs from the base constructor after settings and connection are assigned, so both are
        /// usable here.
        /// </summary>
        protected internal override void ConfigureS3Auth()
        {
            settings.SetProviderTypeByName("GOOGLE_STORAGE");
            GoogleAuthenticator qd = new GoogleAuthenticator(connection);
            qd.LoadMetadata();
            settings.Invoke("OAuthAuthorization=" + qd.GetAuthorization());
            settings.Invoke("GoogleProjectId=" + qd.GetProjectId());
        }

        internal sealed class GoogleAuthenticator
        {
            private readonly IDataConnection connection;
            private String tokenType;
            private int expiresIn;
            private String accessToken;
            private String projectId;
            private String serviceAccount;

            public GoogleAuthenticator(IDataConnection connection)
            {
                this.connection = connection;
            }
            public String GetAuthorization()
            {
                // Before LoadMetadata both parts are null, so the result is a single space; with
                // token type Bearer and token abc it is "Bearer abc".
                String c = tokenType + " " + accessToken;
                return c;
            }

            public String GetProjectId()
            {
                String c = projectId;
                return c;
            }

            public void LoadMetadata()
            {
                RequestOptions ri = DataTypeMapper.ko(((MongoDbConnection2)connection));
                // Every request carries the Metadata-Flavor: Google header; the same request
                // object is pointed at each endpoint in turn.
                ri.SetOption("Metadata-Flavor", "Google");
                HttpRequestInfo e = new HttpRequestInfo(ri);
                ri.SetDomain("http://metadata.google.internal/computeMetadata/v1/project/project-id");
                projectId = new ControlNode().J(e, "GET");
                ri.SetDomain("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
                String[] arr = StringUtil.te(new ControlNode().J(e, "GET"), '\n');
                // The last entry of the service-account listing is used, and an empty listing
                // falls back to default/; the template appends token directly, so default/ yields
                // default/token.
                if (arr.Length > 0)
                {
                    serviceAccount = arr[arr.Length - 1];
                }
                else
                {
                    serviceAccount = "default/";
                }
                ri.SetContentType("application/json");
                ri.SetLineSeparator("application/json");
                ri.SetDomain(StringUtil.th("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", new string[] { serviceAccount }));
                JsonParser2 ro = new JsonParser2();
                ro.L("StringProcessingOptions=1");
                ro.x(new ControlNode().J(e, "GET"));
                ro.T();
                ro.a("/json/token_type");
                tokenType = ro.M();
                ro.a("/json/expires_in");
                expiresIn = StringUtil.eD(ro.M(), 0);
                ro.a("/json/access_token");
                accessToken = ro.M();
            }
        }
    }
}
