/*
 * Holds the database user, password and expiry read by GetClusterCredentials.
 */
namespace RedshiftProvider
{
	internal class ClusterCredentials
	{
		public string DbUser;
		public string DbPassword;
		public DataValue Expiration;
	}
}
