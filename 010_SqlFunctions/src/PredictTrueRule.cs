/*
 * Passes the WHERE and HAVING conditions of selects through a PredicateTruthVisitor and stores the
 * resulting conditions back on the statement. It applies to query statements with columns and a
 * table, recursing through both sides of unions. Exceptions go to the shared errors list.
 */
namespace SqlFunctions
{
    internal sealed class PredictTrueRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public PredictTrueRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.PredictTrue,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            try {
                // The rewrite mutates the statement, so the returned value is not needed.
                ApplyPredicateTruth((EvdeFen.Sql.SqlQueryStatement)statement);
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            return NormalizationRule.HasColumnsAndTable(statement);
        }

        private static EvdeFen.Sql.SqlQueryStatement ApplyPredicateTruth(EvdeFen.Sql.SqlQueryStatement query) {
            // A union is handled by recursing into its left and right operands, which may
            // themselves be unions.
            if(query is EvdeFen.Sql.SqlSelectUnionStatement) {
                EvdeFen.Sql.SqlSelectUnionStatement union=(EvdeFen.Sql.SqlSelectUnionStatement)query;
                ApplyPredicateTruth(union.GetLeft());
                ApplyPredicateTruth(union.GetRight());
                return query;
            }
            // Any query that is not a union is cast to SqlSelectStatement. A different query type
            // raises InvalidCastException here, which Apply collects.
            EvdeFen.Sql.SqlSelectStatement select=(EvdeFen.Sql.SqlSelectStatement)query;
            PredicateTruthVisitor visitor=new PredicateTruthVisitor();
            EvdeFen.Sql.SqlConditionNode criteria=select.GetCriteria();
            // Null clauses are skipped. A select with neither clause is returned unchanged.
            if(criteria!=null) {
                visitor.e(criteria);
                select.SetCriteria((EvdeFen.Sql.SqlConditionNode)visitor.J());
            }
            EvdeFen.Sql.SqlConditionNode having=select.GetHavingClause();
            if(having!=null) {
                // The same visitor instance serves both clauses. For each clause, e is called on
                // the clause and J is called just after, and J's result is cast to a condition
                // node before it replaces that clause.
                visitor.e(having);
                select.SetHavingClause((EvdeFen.Sql.SqlConditionNode)visitor.J());
            }
            return select;
        }
    }
}
