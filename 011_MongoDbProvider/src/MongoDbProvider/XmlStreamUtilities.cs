/*
 * Internal class with an empty public constructor and no members.
 */
namespace MongoDbProvider
{
	internal class XmlStreamUtilities
	{
		public XmlStreamUtilities()
		{
		}
	}
}
