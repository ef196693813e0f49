/*
 * Groups several query statements into one. It passes visitors to each member in the order added
 * and clones each member when it is cloned itself.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class CompoundQueryStatement : SqlQueryStatement
    {
        private RecordList<SqlQueryStatement> queries = new RecordList<SqlQueryStatement>();

        /// <summary>
        /// Built with a null base argument; members come in afterward through AddQuery.
        /// </summary>
        public CompoundQueryStatement() : base(null)
        {
        }

        public void AddQuery(SqlQueryStatement s)
        {
            queries.Add(s);
        }

        public RecordList<SqlQueryStatement> GetQueries()
        {
            RecordList<SqlQueryStatement> ret = queries;
            return ret;
        }

        /// <summary>
        /// Ordering is ignored: setting it does nothing and GetOrderBy always returns null, so
        /// callers must cope with a null order list.
        /// </summary>
        public override void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy)
        {
        }

        public override SqlCollection<SqlOrderSpec> GetOrderBy()
        {
            SqlCollection<SqlOrderSpec> ret = null;
            return ret;
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
            using (ItemEnumerator<SqlQueryStatement> items = queries.CreateEnumerator())
            {
                while (items.MoveNext())
                {
                    items.Current.Accept(visitor);
                }
            }
        }

        /// <summary>
        /// Members are cloned one by one in order, and then Copy applies this statement's base
        /// state to the new instance.
        /// </summary>
        public override object Clone()
        {
            CompoundQueryStatement ret = new CompoundQueryStatement();
            using (ItemEnumerator<SqlQueryStatement> items = queries.CreateEnumerator())
            {
                while (items.MoveNext())
                {
                    ret.AddQuery((SqlQueryStatement)items.Current.Clone());
                }
            }
            ret.Copy(this);
            object retobj = ret;
            return retobj;
        }
    }
}
