using System.Security.Cryptography;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Pairs a statement with the clause under evaluation; both fields are readonly and set only
    /// here.
    /// </summary>
    public class SqlModifierStatus
    {
        /// <summary>The Clause that is being evaluated</summary>
        public readonly CLAUSE_TYPE Clause;
        /// <summary>The Statement that is being evaluated</summary>
        public readonly SqlStatement Statement;

        /// <summary>
        /// Lets the caller know what the current Clause and 
        ///   SqlStatement being evaluated are.
        /// </summary>
        /// <param name="stmt">The statement being evaluated</param>
        /// <param name="clause">The clause of a statement being evaluated</param>
        public SqlModifierStatus(SqlStatement stmt, CLAUSE_TYPE clause)
        {
            Statement = stmt;
            Clause = clause;
        }
    }
}
