/*
 * Records where TryResolveObject found an object and what kind it is.
 */
namespace MongoDbProvider {
internal class ObjectLocation
{
	public string FileName;
	public string Directory;
	public string FullPath;
	public string ObjectName;
	public int ObjectKind;
}
}
