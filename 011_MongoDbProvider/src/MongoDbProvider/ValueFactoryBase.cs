/*
 * Abstract factory contract that builds a BinaryValue from a connection, a column and a row.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
    internal abstract class ValueFactoryBase : GD {
        public abstract BinaryValue CreateValue(MongoDbConnection2 connection, EvdeFen.Sql.ColumnInfo column, ResultRow row);
        protected ValueFactoryBase() {
        }
    }
}
