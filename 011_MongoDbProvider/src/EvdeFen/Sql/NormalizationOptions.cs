namespace EvdeFen.Sql
{
    /// <summary>
    /// Rewrite steps the query normalizer can apply. Values are implicit, so reordering members
    /// renumbers every later one.
    /// </summary>
    public enum NormalizationOptions
    {
        ImplicitCommaJoin, //convert table part list to join expression
        ImplicitNaturalJoin, //use natural join for table part list if join condition is not resolved
        ImplicitCrossJoin, //convert table part list to cross join
        ImplicitInnerJoin, //convert table part list to inner join
        TableExprWithQuery,  //convert sql query in table expr to derived table (virtual table)

        CriteriaWithSubQuery, //convert select in criteria to derived table with claused join, resolves correlated subquery
        CriteriaWithNot, //Normalizes the NOT in the subquery
        Criteria, //Fully normalizes the where clause

        ResolveTableAlias, //resolve table alias
        FixUniqueAlias, //replace duplicated column alias
        UniqueAlias, //add unique alias for anonymous formula column

        /// <summary>
        /// The pushdown also changes the join into a left join, so the join type does not survive
        /// this rewrite.
        /// </summary>
        CriteriaInJoin,  //pushdown criteria to each table in join expression, converts to left join
        OperationExpression,  //normalize formula column to basic column, function, operation
        AppendNestedQueryTableName,
        RightJoin, //convert right join to left join
        MinimizeCriteria, //Removes redundant OR

        ConstantColumn, //Rewrite column constant to formula using function
        FormulaAlias, //Auto assign relation column to formula column
        NestedJoin, //Resolve nested join
        /// <summary>
        /// Distinct covers a plain DISTINCT. Count_Distinct covers the separate case of DISTINCT
        /// inside COUNT.
        /// </summary>
        Distinct, //Rewrite distinct into GROUP BY
        Count_Distinct, //Rewrite distinct in COUNT into COUNT of sub query
        PredictTrue, //Pull up child OP_TRUE criteria to parent and converts OP_TRUE into TRUE literal
        EquiInnerJoin, //Change equi-join into easier WHERE criteria
        /// <summary>
        /// SemiAntiJoinIN and SemiAntiJoinEXISTS are alternative translations of the same semijoin.
        /// </summary>
        SemiAntiJoinIN, //translate semijoin to IN
        SemiAntiJoinEXISTS, //translate semijoin to EXISTS
        FunctionSubstitute, //Substitute function call
        RemoveDistinctIfColumnUnique, //Removes DISTINCT if SELECT columns contain unique column
        StrExprOrderBy, //Substitutes string order by constant with order by column index
        WrapSubExpr, //Wrap sub expr
        ConcatFlatten, //Flatten the concat function.
        ExpandAsterisk //expand asterisk column
    }
}
