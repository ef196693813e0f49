/*
 * Exposes a held object and a dirty flag. It is public, unlike the internal interfaces around it.
 */
namespace SqlFunctions {
    public interface IObjectHolder {
        object GetObject();
        bool IsDirty();
    }
}
