/*
 * Declares an internal class with only an empty public constructor.
 */
namespace MongoDbProvider
{
	internal class DefaultXmlSettings
	{
		public DefaultXmlSettings()
		{
		}
	}
}
