/*
 * Provides a virtual Handle(connection) that does nothing unless overridden.
 */
namespace MongoDbProvider {
    internal class RowHandlerBase {
        public virtual void Handle(MongoDbConnection2 connection) {
        }
    }
}
