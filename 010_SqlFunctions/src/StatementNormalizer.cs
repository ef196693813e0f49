/*
 * Builds an ordered list of normalization rules from the NormalizationOption flags and runs them
 * one after another over a single statement. Normalize first fills the list through AddRules,
 * which turns each enabled flag into a NormalizationOptions value. AddRule then maps that value to
 * a concrete rule that shares this instance's metadata and errors list. Each rule gets Process on
 * the same statement object, so the tree as left by one rule is what the next rule sees. When
 * Normalizer.TraceEnabled is set, the statement text is written to the console before the first
 * rule and after each one.
 */
namespace SqlFunctions
{
    internal sealed class StatementNormalizer {
        /// <summary>
        /// The flag set read by AddRules, which alone decides which rules are created and in what
        /// order.
        /// </summary>
        private readonly EvdeFen.Sql.NormalizationOption option;

        /// <summary>
        /// Shared by reference with every rule created in AddRule; rules that catch exceptions
        /// append them here instead of throwing.
        /// </summary>
        private readonly System.Collections.Generic.IList<System.Exception> errors;

        /// <summary>
        /// Passed unchanged to each rule's constructor, where it is reachable as
        /// NormalizationRule.Metadata.
        /// </summary>
        private readonly EvdeFen.Sql.IDataMetadata metadata;

        /// <summary>
        /// Filled by AddRule in the order AddRules calls it, and that order is the execution order
        /// in Normalize.
        /// </summary>
        private RecordList<NormalizationRule> rules=new RecordList<NormalizationRule>();

        public StatementNormalizer(EvdeFen.Sql.NormalizationOption option, EvdeFen.Sql.IDataMetadata metadata, System.Collections.Generic.IList<System.Exception> errors) {
            this.option=option;
            this.errors=errors;
            this.metadata=metadata;
        }

        /// <summary>
        /// Runs the rules in list order. A rule whose IsApplicable rejects the statement changes
        /// nothing, yet the trace still prints a block after it.
        /// </summary>
        public void Normalize(EvdeFen.Sql.SqlStatement statement) {
            // The rule list is built here, on the call, from the option stored at construction.
            AddRules(this.option);
            if(Normalizer.TraceEnabled) {
                System.Console.Out.WriteLine("***** Entering normalization *****");
                System.Console.Out.WriteLine(statement.ToString());
            }
            // The using block disposes the enumerator even if a rule throws out of Process.
            using(ItemEnumerator<NormalizationRule> enumerator=rules.CreateEnumerator()) {
                while(enumerator.MoveNext()) {
                    NormalizationRule rule=enumerator.Current;
                    rule.Process(statement);
                    if(Normalizer.TraceEnabled) {
                        // GetOption labels each trace block with the rule's NormalizationOptions
                        // value, for example "After <MinimizeCriteria>".
                        System.Console.Out.WriteLine("*****After <"+rule.GetOption()+"> *****");
                        System.Console.Out.WriteLine(statement.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Queues rules in the fixed sequence written below. Moving an if block changes when that
        /// rule runs relative to the others, because every rule acts on the same statement in turn.
        /// </summary>
        private void AddRules(EvdeFen.Sql.NormalizationOption option) {
            // At most one implicit-join rule is queued. The else-if chain prefers comma, then
            // natural, then cross, then inner, so with both the comma and cross flags set only
            // ImplicitCommaJoin runs.
            if(option.NormalizeImplicitCommaJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ImplicitCommaJoin);
            } else if(option.NormalizeImplicitNaturalJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ImplicitNaturalJoin);
            } else if(option.NormalizeImplicitCrossJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ImplicitCrossJoin);
            } else if(option.NormalizeImplicitInnerJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ImplicitInnerJoin);
            }
            // ExpandAsterisk comes right after the implicit-join choice and ahead of every later
            // rule.
            if(option.NormalizeExpandAsterisk()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ExpandAsterisk);
            }
            if(option.NormalizeConcatFlatten()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ConcatFlatten);
            }
            if(option.NormalizeOperationExpression()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.OperationExpression);
            }
            if(option.NormalizeAnonymousAlias()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.AnonymousAlias);
            }
            // The nested-query table name rule sits after AnonymousAlias and before RightJoin,
            // NestedJoin and EquiInnerJoin.
            if(option.NormalizeNestedQueryTableName()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.AppendNestedQueryTableName);
            }
            if(option.NormalizeRightJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.RightJoin);
            }
            if(option.NormalizeNestedJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.NestedJoin);
            }
            if(option.NormalizeEquiInnerJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.EquiInnerJoin);
            }
            // This flag is tested here and again after TableExprWithQuery. When it is on, two
            // RemoveDistinctIfColumnUniqueRule instances are queued.
            if(option.NormalizeRemoveDistinctIfColumnUnique()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.RemoveDistinctIfColumnUnique);
            }
            if(option.NormalizeStrExprOrderBy()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.StrExprOrderBy);
            }
            // Subquery rules run in this order: CriteriaWithSubQuery, then the EXISTS and IN
            // semi/anti-join rules, then TableExprWithQuery.
            if(option.NormalizeCriteriaWithSubQuery()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery);
            }
            if(option.NormalizedSemiAntiJoinEXISTS()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS);
            }
            if(option.NormalizedSemiAntiJoinIN()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN);
            }
            if(option.NormalizeTableExprWithQuery()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.TableExprWithQuery);
            }
            if(option.NormalizeRemoveDistinctIfColumnUnique()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.RemoveDistinctIfColumnUnique);
            }
            // ConstantColumn, Distinct, ReplaceAliasInGroupBy and Count_Distinct follow, all after
            // the subquery rules.
            if(option.NormalizeConstantColumn()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ConstantColumn);
            }
            if(option.NormalizeDistinct()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.Distinct);
            }
            if(option.NormalizeReplaceAliasInGroup()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ReplaceAliasInGroupBy);
            }
            if(option.NormalizeCountDistinct()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.Count_Distinct);
            }
            // The criteria rules are queued as CriteriaInJoin, PredictTrue, CriteriaWithNot,
            // Criteria, MinimizeCriteria, so MinimizeCriteria sees the statement as the other four
            // left it.
            if(option.NormalizeCriteriaInJoin()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.CriteriaInJoin);
            }
            if(option.NormalizePredictTrue()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.PredictTrue);
            }
            if(option.NormalizeCriteriaWithNot()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.CriteriaWithNot);
            }
            if(option.NormalizeCriteria()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.Criteria);
            }
            if(option.NormalizeMinimizeCriteria()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.MinimizeCriteria);
            }
            // FormulaAlias and WrapSubExpr precede the alias rules, and FixUniqueAlias is queued
            // ahead of UniqueAlias.
            if(option.NormalizeFormulaAlias()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.FormulaAlias);
            }
            if(option.NormalizeWrapSubExpr()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.WrapSubExpr);
            }
            if(option.NormalizeFixUniqueAlias()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.FixUniqueAlias);
            }
            if(option.NormalizeUniqueAlias()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.UniqueAlias);
            }
            if(option.NormalizedFunctionSubstitute()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.FunctionSubstitute);
            }
            // When enabled, ResolveTableAlias is queued last and so sees the output of every other
            // rule.
            if(option.NormalizeResolveTableAlias()) {
                AddRule(EvdeFen.Sql.NormalizationOptions.ResolveTableAlias);
            }
        }

        /// <summary>
        /// Creates one rule for a NormalizationOptions value, passing this normalizer's metadata
        /// and errors list, and appends it. A value without a case adds nothing. Every value
        /// AddRules passes has a case.
        /// </summary>
        private void AddRule(EvdeFen.Sql.NormalizationOptions option) {
            switch(option) {
                case EvdeFen.Sql.NormalizationOptions.ImplicitCommaJoin:
                case EvdeFen.Sql.NormalizationOptions.ImplicitNaturalJoin:
                case EvdeFen.Sql.NormalizationOptions.ImplicitCrossJoin:
                case EvdeFen.Sql.NormalizationOptions.ImplicitInnerJoin:
                    // The four implicit-join values share ImplicitJoinRule, which keeps the value
                    // as Option and picks its join type from it in Apply.
                    rules.Add(new ImplicitJoinRule(option,metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.TableExprWithQuery:
                    rules.Add(new TableExprWithQueryRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery:
                    rules.Add(new CriteriaWithSubQueryRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.CriteriaWithNot:
                    rules.Add(new CriteriaWithNotRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.Criteria:
                    rules.Add(new CriteriaRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.ResolveTableAlias:
                    rules.Add(new ResolveTableAliasRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.FixUniqueAlias:
                    rules.Add(new FixUniqueAliasRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.UniqueAlias:
                    rules.Add(new UniqueAliasRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.CriteriaInJoin:
                    rules.Add(new CriteriaInJoinRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.OperationExpression:
                    rules.Add(new OperationExpressionRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.AppendNestedQueryTableName:
                    rules.Add(new AppendNestedQueryTableNameRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.RightJoin:
                    rules.Add(new RightJoinRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.MinimizeCriteria:
                    rules.Add(new MinimizeCriteriaRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.ConstantColumn:
                    rules.Add(new ConstantColumnRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.FormulaAlias:
                    rules.Add(new FormulaAliasRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.NestedJoin:
                    rules.Add(new NestedJoinRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.Distinct:
                    rules.Add(new DistinctRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.Count_Distinct:
                    rules.Add(new CountDistinctRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.PredictTrue:
                    rules.Add(new PredictTrueRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.EquiInnerJoin:
                    rules.Add(new EquiInnerJoinRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN:
                    rules.Add(new SemiAntiJoinInRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS:
                    rules.Add(new SemiAntiJoinExistsRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.FunctionSubstitute:
                    rules.Add(new FunctionSubstituteRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.RemoveDistinctIfColumnUnique:
                    rules.Add(new RemoveDistinctIfColumnUniqueRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.StrExprOrderBy:
                    rules.Add(new StrExprOrderByRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.WrapSubExpr:
                    rules.Add(new WrapSubExprRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.ConcatFlatten:
                    rules.Add(new ConcatFlattenRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.ExpandAsterisk:
                    rules.Add(new ExpandAsteriskRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.AnonymousAlias:
                    rules.Add(new AnonymousAliasRule(metadata,errors));
                    break;
                case EvdeFen.Sql.NormalizationOptions.ReplaceAliasInGroupBy:
                    // GroupByAliasRule is the only rule here that also receives the option value
                    // as an extra argument.
                    rules.Add(new GroupByAliasRule(metadata,errors,option));
                    break;
            }
        }
    }
}
