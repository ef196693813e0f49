/*
 * Declares an empty internal class with only a public parameterless constructor.
 */
namespace MongoDbProvider {
#pragma warning disable 109, 162, 219, 414

    #region Declaration
    internal class BsonPlaceholder {
        public BsonPlaceholder() {
        }
    }
    #endregion
}
