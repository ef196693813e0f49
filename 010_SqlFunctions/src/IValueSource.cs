/*
 * The only public contract here, while the others are internal: an untyped value plus a presence
 * check.
 */
namespace SqlFunctions
{
    public interface IValueSource
    {
        object GetValue();

        bool HasValue();
    }
}
