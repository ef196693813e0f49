/*
 * Builds an ordered list of normalizers from a NormalizationOption and applies each one in turn to
 * the same statement, changing it in place. Normalize first fills the list through AddNormalizers,
 * whose fixed sequence of checks is the order in which the stages run. It then calls Apply on each
 * normalizer, and that normalizer's own gate decides whether it transforms the statement. Every
 * normalizer is built with the same metadata and the same exception list, so failures from all
 * stages collect in the caller's list. When ColumnBinder.IsDebug is set, the statement is printed
 * before the run and after each stage.
 */
namespace MongoDbProvider {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal sealed class Normalizer {
        /// <summary>
        /// This is the flag set queried by AddNormalizers. Each enabled flag adds its stage.
        /// </summary>
        private readonly NormalizationOption option;
        /// <summary>
        /// This is the caller-owned list shared by every normalizer created here. Stages that catch
        /// errors append to it instead of throwing.
        /// </summary>
        private readonly IList<Exception> exception;
        private readonly IDataMetadata metadata;
        /// <summary>
        /// The list grows with every AddNormalizers call and is never cleared. A second Normalize
        /// on the same instance appends another full set and runs the earlier stages again too.
        /// </summary>
        private readonly ItemList<NormalizerBase> normalizers = new ItemList<NormalizerBase>();

        public Normalizer(NormalizationOption option, IDataMetadata metadata, IList<Exception> exceptions)
        {
            this.option = option;
            exception = exceptions;
            this.metadata = metadata;
        }

        /// <summary>
        /// Changes the statement in place and returns nothing. The caller reads the results from
        /// the statement and from the exception list.
        /// </summary>
        public void Normalize(SqlStatement statement)
        {
            // The list is built at call time, not in the constructor, so the option is read when
            // Normalize runs.
            AddNormalizers(option);
            bool isDebug = ColumnBinder.IsDebug;
            if (isDebug)
            {
                // The banner and statement text printed before any stage give a baseline to
                // compare with each stage's print below.
                Console.Out.WriteLine("***** Entering normalization *****");
                Console.Out.WriteLine(statement.ToString());
            }
            // Order matters: each stage sees the output of the stages before it.
            foreach (NormalizerBase normalizer in normalizers)
            {
                normalizer.Apply(statement);
                // IsDebug is read again after every stage, so switching it during a run changes
                // the output from the next stage on.
                isDebug = ColumnBinder.IsDebug;
                if (isDebug)
                {
                    // Each print is labelled with the option of the stage just applied, whether or
                    // not its gate let it transform the statement.
                    Console.Out.WriteLine("*****After <" + normalizer.GetOption() + "> *****");
                    Console.Out.WriteLine(statement.ToString());
                }
            }
        }

        /// <summary>
        /// The order of these checks is the order in which the stages run. Moving a check changes
        /// which rewritten form later stages see.
        /// </summary>
        private void AddNormalizers(NormalizationOption normalizationOption)
        {
            // At most one implicit-join stage is added. The else-if chain prefers comma, then
            // natural, then cross, then inner, so with comma and inner both enabled only the comma
            // join runs.
            if (normalizationOption.NormalizeImplicitCommaJoin())
            {
                AddNormalizer(NormalizationOptions.ImplicitCommaJoin);
            }
            else if (normalizationOption.NormalizeImplicitNaturalJoin())
            {
                AddNormalizer(NormalizationOptions.ImplicitNaturalJoin);
            }
            else if (normalizationOption.NormalizeImplicitCrossJoin())
            {
                AddNormalizer(NormalizationOptions.ImplicitCrossJoin);
            }
            else if (normalizationOption.NormalizeImplicitInnerJoin())
            {
                AddNormalizer(NormalizationOptions.ImplicitInnerJoin);
            }
            // From here on the checks are independent, and any combination of these stages may be
            // added.
            if (normalizationOption.NormalizeExpandAsterisk())
            {
                AddNormalizer(NormalizationOptions.ExpandAsterisk);
            }
            if (normalizationOption.NormalizeConcatFlatten())
            {
                AddNormalizer(NormalizationOptions.ConcatFlatten);
            }
            if (normalizationOption.NormalizeOperationExpression())
            {
                AddNormalizer(NormalizationOptions.OperationExpression);
            }
            if (normalizationOption.NormalizeNestedQueryTableName())
            {
                AddNormalizer(NormalizationOptions.AppendNestedQueryTableName);
            }
            if (normalizationOption.NormalizeRightJoin())
            {
                AddNormalizer(NormalizationOptions.RightJoin);
            }
            if (normalizationOption.NormalizeNestedJoin())
            {
                AddNormalizer(NormalizationOptions.NestedJoin);
            }
            if (normalizationOption.NormalizeEquiInnerJoin())
            {
                AddNormalizer(NormalizationOptions.EquiInnerJoin);
            }
            // RemoveDistinctIfColumnUnique is checked again after TableExprWithQuery. When the
            // flag is on, a RemoveDistinctNormalizer runs at both points.
            if (normalizationOption.NormalizeRemoveDistinctIfColumnUnique())
            {
                AddNormalizer(NormalizationOptions.RemoveDistinctIfColumnUnique);
            }
            if (normalizationOption.NormalizeStrExprOrderBy())
            {
                AddNormalizer(NormalizationOptions.StrExprOrderBy);
            }
            if (normalizationOption.NormalizeCriteriaWithSubQuery())
            {
                AddNormalizer(NormalizationOptions.CriteriaWithSubQuery);
            }
            // EXISTS semi/anti-join rewriting is added before the IN form, so it runs first.
            if (normalizationOption.NormalizedSemiAntiJoinEXISTS())
            {
                AddNormalizer(NormalizationOptions.SemiAntiJoinEXISTS);
            }
            if (normalizationOption.NormalizedSemiAntiJoinIN())
            {
                AddNormalizer(NormalizationOptions.SemiAntiJoinIN);
            }
            if (normalizationOption.NormalizeTableExprWithQuery())
            {
                AddNormalizer(NormalizationOptions.TableExprWithQuery);
            }
            // This repeats the check made before StrExprOrderBy and adds a second
            // RemoveDistinctNormalizer at this later point.
            if (normalizationOption.NormalizeRemoveDistinctIfColumnUnique())
            {
                AddNormalizer(NormalizationOptions.RemoveDistinctIfColumnUnique);
            }
            // ConstantColumn, Distinct and CountDistinct come after the subquery and
            // semi/anti-join stages, so they see statements those stages have already rewritten.
            if (normalizationOption.NormalizeConstantColumn())
            {
                AddNormalizer(NormalizationOptions.ConstantColumn);
            }
            if (normalizationOption.NormalizeDistinct())
            {
                AddNormalizer(NormalizationOptions.Distinct);
            }
            if (normalizationOption.NormalizeCountDistinct())
            {
                AddNormalizer(NormalizationOptions.Count_Distinct);
            }
            if (normalizationOption.NormalizeCriteriaInJoin())
            {
                AddNormalizer(NormalizationOptions.CriteriaInJoin);
            }
            if (normalizationOption.NormalizePredictTrue())
            {
                AddNormalizer(NormalizationOptions.PredictTrue);
            }
            // CriteriaWithNot is added before Criteria and MinimizeCriteria. The NOT rewrite sees
            // the criteria first, and the other two see its result.
            if (normalizationOption.NormalizeCriteriaWithNot())
            {
                AddNormalizer(NormalizationOptions.CriteriaWithNot);
            }
            if (normalizationOption.NormalizeCriteria())
            {
                AddNormalizer(NormalizationOptions.Criteria);
            }
            if (normalizationOption.NormalizeMinimizeCriteria())
            {
                AddNormalizer(NormalizationOptions.MinimizeCriteria);
            }
            if (normalizationOption.NormalizeFormulaAlias())
            {
                AddNormalizer(NormalizationOptions.FormulaAlias);
            }
            if (normalizationOption.NormalizeWrapSubExpr())
            {
                AddNormalizer(NormalizationOptions.WrapSubExpr);
            }
            // FixUniqueAlias comes before UniqueAlias, so the UniqueAliasRewriter sees aliases
            // already numbered by FixUniqueAliasNormalizer.
            if (normalizationOption.NormalizeFixUniqueAlias())
            {
                AddNormalizer(NormalizationOptions.FixUniqueAlias);
            }
            if (normalizationOption.NormalizeUniqueAlias())
            {
                AddNormalizer(NormalizationOptions.UniqueAlias);
            }
            if (normalizationOption.NormalizedFunctionSubstitute())
            {
                AddNormalizer(NormalizationOptions.FunctionSubstitute);
            }
            // ResolveTableAlias is the last check, so this stage runs after every other stage.
            if (normalizationOption.NormalizeResolveTableAlias())
            {
                AddNormalizer(NormalizationOptions.ResolveTableAlias);
            }
        }

        /// <summary>
        /// Maps one option to its normalizer and appends it. An option with no case here adds
        /// nothing and raises no error.
        /// </summary>
        private void AddNormalizer(NormalizationOptions normalizationOptions)
        {
            NormalizationOptions selectedOption = normalizationOptions;
            switch (selectedOption)
            {
                // The four implicit-join options share one class, which receives the option and
                // picks its join type from it.
                case NormalizationOptions.ImplicitCommaJoin:
                case NormalizationOptions.ImplicitNaturalJoin:
                case NormalizationOptions.ImplicitCrossJoin:
                case NormalizationOptions.ImplicitInnerJoin:
                    normalizers.Add(new ImplicitJoinNormalizer(normalizationOptions, metadata, exception));
                    break;

                case NormalizationOptions.TableExprWithQuery:
                    normalizers.Add(new TableExprWithQueryNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.CriteriaWithSubQuery:
                    normalizers.Add(new CriteriaWithSubQueryNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.CriteriaWithNot:
                    normalizers.Add(new CriteriaWithNotNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.Criteria:
                    normalizers.Add(new CriteriaNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.ResolveTableAlias:
                    normalizers.Add(new TableAliasResolveNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.FixUniqueAlias:
                    normalizers.Add(new FixUniqueAliasNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.UniqueAlias:
                    normalizers.Add(new UniqueAliasNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.CriteriaInJoin:
                    normalizers.Add(new CriteriaInJoinNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.OperationExpression:
                    normalizers.Add(new OperationExpressionNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.AppendNestedQueryTableName:
                    normalizers.Add(new NestedQueryTableNameNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.RightJoin:
                    normalizers.Add(new RightJoinNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.MinimizeCriteria:
                    normalizers.Add(new MinimizeCriteriaNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.ConstantColumn:
                    normalizers.Add(new ConstantColumnNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.FormulaAlias:
                    normalizers.Add(new FormulaAliasNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.NestedJoin:
                    normalizers.Add(new NestedJoinNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.Distinct:
                    normalizers.Add(new DistinctNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.Count_Distinct:
                    normalizers.Add(new CountDistinctNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.PredictTrue:
                    normalizers.Add(new PredictTrueNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.EquiInnerJoin:
                    normalizers.Add(new EquiInnerJoinNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.SemiAntiJoinIN:
                    normalizers.Add(new SemiAntiJoinInNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.SemiAntiJoinEXISTS:
                    normalizers.Add(new SemiAntiJoinExistsNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.FunctionSubstitute:
                    normalizers.Add(new FunctionSubstitutionNormalizer(metadata, exception));
                    break;

                // When its flag is on, this case is reached twice, once from each check in
                // AddNormalizers.
                case NormalizationOptions.RemoveDistinctIfColumnUnique:
                    normalizers.Add(new RemoveDistinctNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.StrExprOrderBy:
                    normalizers.Add(new StrExprOrderByNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.WrapSubExpr:
                    normalizers.Add(new WrapSubExprNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.ConcatFlatten:
                    normalizers.Add(new ConcatFlattenNormalizer(metadata, exception));
                    break;

                case NormalizationOptions.ExpandAsterisk:
                    normalizers.Add(new ExpandAsteriskNormalizer(metadata, exception));
                    break;
            }
        }
    }
}
