/*
 * Holds an access key, secret and session token; AssumeSamlRole signs its STS request with the
 * static Default instance.
 */
namespace RedshiftProvider
{
	internal class SessionCredentials
	{
		public static SessionCredentials Default;
		public string AccessKeyId;
		public string SecretAccessKey;
		public string SessionToken;
		
		static SessionCredentials()
		{
			Default = new SessionCredentials();
			Default.AccessKeyId = "a";
			Default.SecretAccessKey = "b";
			Default.SessionToken = "c";
		}
	}
}
