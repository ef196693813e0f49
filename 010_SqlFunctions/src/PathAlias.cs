/*
 * Pairs a path token with the folder path that ResolvePath puts in its place.
 */
namespace SqlFunctions
{
    internal sealed class PathAlias
    {
        public PathAlias(string token, string target)
        {
            this.Token = token;
            this.Target = target;
        }

        public readonly string Token;
        public readonly string Target;
    }
}
