/*
 * Internal class containing only an empty public constructor.
 */
namespace MongoDbProvider
{
	internal class XmlStreamOptions
	{
		public XmlStreamOptions()
		{
		}
	}
}
