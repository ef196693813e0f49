/*
 * Holds one IValueList; Release stops it and clears the reference, so repeat calls do nothing.
 */
namespace SqlFunctions {
internal class ResourceHolder : ICleanable {
public void Release() {
bool isEmpty = Resource == null;
if (!isEmpty) {
Resource.Stop();
Resource = null;
}
}
public IValueList Resource = null;
public ResourceHolder() : base() {
}
}
}
