/*
 * Obtains a SAML assertion from an ADFS server. It posts the configured user name and password as
 * a form to the IdP-initiated sign-on page for one relying party, then reads the SAMLResponse
 * hidden input from the returned HTML. Authenticate builds the request options from a stored
 * property node, which SetCookieJar can supply beforehand or which the first call takes from the
 * script context, and PostForm performs the HTTP exchange. The assertion is returned URL-encoded,
 * and a missing input or an empty value raises a LogException.
 */
using System.Data.Common;
using System.IO;
using System.Security.Permissions;

namespace SqlFunctions
{
    internal class AdfsSamlCredentialProvider : INameResolver
    {
        private readonly string userName;

        private readonly string password;

        private readonly string adfsServer;

        private readonly string relyingParty;

        /// <summary>
        /// Source of request settings that is copied into every call's options. It stays null until
        /// SetCookieJar or the first Authenticate assigns it, and later calls reuse it.
        /// </summary>
        private IValueNode inputProperties;

        public AdfsSamlCredentialProvider(string userName, string password, string adfsServer, string relyingParty)
        {
            this.userName = userName;
            this.password = password;
            this.adfsServer = adfsServer;
            this.relyingParty = relyingParty;
        }

        /// <summary> Gets the encoded SAML assertion through the ADFS authentication server. </summary>
        public string Authenticate(IScriptContext context)
        {
            // The relying party identifier is URL-encoded because it travels as the loginToRp
            // query value of the sign-on page.
            string url = adfsServer + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + StringUtil.UrlEncode(relyingParty);

            IValueNode options = OptionsFactory.Create();
            if (inputProperties == null)
            {
                inputProperties = context.GetOutputItem();
            }

            StringUtil.CopyValues(inputProperties, options, false);
            // User and password are nulled after the copy, so any values held in the shared
            // properties are not applied to this request; the credentials travel only in the form
            // body.
            options.SetValue("user", null);
            options.SetValue("password", null);
            string body = "UserName=" + StringUtil.UrlEncode(userName)
                       + "&Password=" + StringUtil.UrlEncode(password)
                       + "&AuthMethod=FormsAuthentication";
            options.SetValue("contenttype", "application/soap+xml");
            options.SetValue("url", url);

            string response = PostForm(body, options);
            MetadataAdapter adapter = new MetadataAdapter();
            adapter.RemoveEntry(response);

            string assertion = "";
            // If there is no SAMLResponse input, the method throws at once. If the input exists
            // but has no column labelled value, assertion stays empty and the emptiness check
            // below throws instead.
            if (adapter.HasEntry("/html/body/form/input[@name='SAMLResponse']"))
            {
                adapter.SetPattern("/html/body/form/input[@name='SAMLResponse']");
                for (int index = 0; index < adapter.GetColumnCount(); index++)
                {
                    if (StringUtil.EqualsIgnoreCase(adapter.GetColumnLabelAt(index), "value"))
                    {
                        assertion = adapter.GetColumnTypeName(index);
                        break;
                    }
                }
            }
            else
            {
                throw new LogException("", "Error:Could not obtain SAML token from ADFS server. Please verify that the username and password are correct, and that the ReplyingParty parameter is valid.");
            }

            if (StringUtil.IsNullOrEmpty(assertion))
            {
                throw new LogException("", "Failed to parse SAML assertion response.");
            }

            string encoded = StringUtil.UrlEncode(assertion);
            return encoded;
        }

        private string PostForm(string body, IValueNode options)
        {
            // Redirects are followed so the exchange ends at the page that carries the
            // SAMLResponse form. ResetState runs in finally, so the engine is reset whether Post
            // returns or throws.
            HttpRequestSettings settings = new HttpRequestSettings(options);
            settings.FollowRedirects(true);
            settings.EncodingSensitivePostData(true);
            HttpRequestEngine engine = new HttpRequestEngine(settings, false);
            string response;
            try
            {
                engine.LoadFile(body);
                response = new ChunkHandlerLink().Post(engine);
            }
            finally
            {
                engine.ResetState();
            }

            string result = response;
            return result;
        }

        /// <summary> Sets the input properties. </summary>
        public void SetCookieJar(IValueNode properties)
        {
            inputProperties = properties;
        }
    }
}
