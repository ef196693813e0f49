/*
 * Derives the result type of CAST(value, typeName[, length[, precision]]) from the type-name
 * argument and caches it. The name picks a type code, and the optional length and precision are
 * routed into one of the three size slots passed to SqlSchemaHelper.GetColumnSizes. Its three
 * results become the size, precision and scale of the ResultDataType. Binary names and unknown
 * names throw, and a call with fewer than two arguments leaves no type and reaches the final
 * error.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class CastFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public CastFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "CAST", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                // Arguments 2 and 3 are evaluated with a null row, so they must be resolvable
                // without row data. With exactly three arguments only the length is read and
                // precision stays null.
                int n = this.GetArgumentCount();

                Object len = null;
                Object prec = null;

                if (n >= 4) {
                    len = this.GetArgumentFormula(2).Evaluate(c, null);
                    prec = this.GetArgumentFormula(3).Evaluate(c, null);
                } else {
                    if (n >= 3) {
                        len = this.GetArgumentFormula(2).Evaluate(c, null);
                    }
                }

                int type = -99;

                // lp, ls and ly are the first, second and third size slots of GetColumnSizes. Each
                // type family fills a different mix, and a slot left null is passed as null.
                Object lp = null;
                Object ls = null;
                Object ly = null;

                if (n >= 2) {
                    // The type name comes from evaluating argument 1 without a row and is cast to
                    // string, so a non-string result throws InvalidCastException.
                    string targetType = (string) this.GetArgumentFormula(1).Evaluate(c, null);

                    // The branches are tried in order and the first whose test passes sets the
                    // code, so a name is never matched by a later branch. Character names give 16
                    // with the length in the first slot; for example CAST(x, 'varchar', 20) yields
                    // type 16 with lp "20" and ls and ly null.
                    if (StringUtil.sx(targetType, "varchar") || StringUtil.sx(targetType, "string") || StringUtil.sx(targetType, "nvarchar") || StringUtil.sx(targetType, "nchar") || StringUtil.sx(targetType, "char")) {
                        type = 16;
                        lp = len;
                    } else {
                        if (StringUtil.sx(targetType, "tinyint")) {
                            type = 2;
                            ls = len;
                        } else {
                            if (StringUtil.sx(targetType, "short") || StringUtil.sx(targetType, "smallint")) {
                                type = 10;
                                ls = len;
                            } else {
                                if (StringUtil.Q(targetType, "int", true)) {
                                    type = 11;
                                    ls = len;
                                } else {
                                    if (StringUtil.sx(targetType, "long") || StringUtil.sx(targetType, "bigint")) {
                                        type = 12;
                                        ls = len;
                                    } else {
                                        // Floating and decimal names carry both length and
                                        // precision: CAST(x, 'decimal', 10, 2) gives type 7 with
                                        // ls "10", ly "2" and lp null.
                                        if (StringUtil.sx(targetType, "float")) {
                                            type = 15;
                                            ls = len;
                                            ly = prec;
                                        } else {
                                            if (StringUtil.sx(targetType, "double") || StringUtil.sx(targetType, "real")) {
                                                type = 8;
                                                ls = len;
                                                ly = prec;
                                            } else {
                                                if (StringUtil.sx(targetType, "decimal") || StringUtil.sx(targetType, "numeric") || StringUtil.sx(targetType, "number")) {
                                                    type = 7;
                                                    ls = len;
                                                    ly = prec;
                                                } else {
                                                    // Boolean targets pass no sizes, so all three slots
                                                    // go to GetColumnSizes as null.
                                                    if (StringUtil.sx(targetType, "bool") || StringUtil.sx(targetType, "boolean")) {
                                                        type = 3;
                                                    } else {
                                                        // Date and time names put the length into the third
                                                        // slot, the same slot precision uses for the numeric
                                                        // types.
                                                        if (StringUtil.Q(targetType, "datetime", true) || StringUtil.sx(targetType, "timestamp")) {
                                                            type = 6;
                                                            ly = len;
                                                        } else {
                                                            if (StringUtil.Q(targetType, "date", true)) {
                                                                type = 5;
                                                                ly = len;
                                                            } else {
                                                                if (StringUtil.sx(targetType, "time")) {
                                                                    type = 17;
                                                                    ly = len;
                                                                } else {
                                                                    if (StringUtil.sx(targetType, "guid") || StringUtil.sx(targetType, "uuid")) {
                                                                        type = 9;
                                                                        lp = len;
                                                                    } else {
                                                                        // Binary names get their own not-supported error,
                                                                        // and any other unmatched name gets the
                                                                        // unknown-datatype error; neither caches a type.
                                                                        if (StringUtil.sx(targetType, "binary") || StringUtil.sx(targetType, "varbinary") || StringUtil.sx(targetType, "longvarbinary")) {
                                                                            throw ErrorFactory.o("sql:function", "{0} is not supported as a target type for CAST.", new Object[] {
                                                                                        targetType
                                                                                    });
                                                                        }

                                                                        throw ErrorFactory.o("sql:function", "Unknown datatype: {0}.", new Object[] {
                                                                                    targetType
                                                                                });
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each non-null size object is turned into a string by concatenation with "",
                    // so a length of 20 arrives as "20".
                    int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), type, lp == null ? null : lp + "", ls == null ? null : ls + "", ly == null ? null : ly + "", false);

                    this.resultDataType = new ResultDataType(type, p[0], p[1], p[2]);
                }

                // Reached with a null type only when fewer than two arguments were given.
                if (this.resultDataType == null) {
                    throw ErrorFactory.o("Formula", "Invalid CASE expression.", new Object[] {
                    });
                }
            }

            ResultDataType tmp0202 = this.resultDataType;

            return tmp0202;
        }
    }
}
