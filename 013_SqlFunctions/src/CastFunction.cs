/*
 * Implements the SQL CAST function, both when a call is prepared and when each value is evaluated.
 * Prepare reads the constant type name, length and scale arguments, fills in schema defaults for
 * the missing ones and describes the result column. Evaluate resolves the same arguments for each
 * value. It then either builds the target value directly (date, time, truncated integer and
 * 32-character regrouping branches) or formats the value as text and hands it to
 * ValueConverter.ConvertValue. Prepare, Evaluate and GetCastArguments all use ResolveTypeName,
 * ResolveLength and ResolveScale, so all three read the type name at position 1, the length at 2
 * and the scale at 3.
 */
using System;
using System.Linq;

using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions {
    internal class CastFunction : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// The parameterless constructor passes false. IsServerSideFunction returns this value
        /// unchanged.
        /// </summary>
        private bool serverSide;
        public CastFunction() : this(false)
        {
        }
        public CastFunction(bool serverSide) : base("CAST", -99, 2, 255)
        {
            this.serverSide = serverSide;
        }
        /// <summary>
        /// Needs at least two arguments, the value and the type name; a null array or fewer
        /// arguments yields null. The type and scale are resolved before the null-value check, so
        /// an unknown type name throws even when the value is null.
        /// </summary>
        public override object Evaluate(object[] args)
        {
            bool flag = args != null && args.Length > 1;
            object result;
            if (flag)
            {
                int num = CastFunction.ResolveTypeName(args);
                int num2 = CastFunction.ResolveScale(args);
                object obj = args[0];
                if (obj == null)
                {
                    result = null;
                }
                else
                {
                    // A value that is not a FlexibleDateTime is first formatted as text and
                    // converted with code 6. The result is then cast to FlexibleDateTime, so a
                    // conversion that produces any other type fails the cast. Only year, month and
                    // day are kept.
                    if (num == 5)
                    {
                        if (!(obj is FlexibleDateTime))
                        {
                            string str = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                            obj = SqlFunctions.ValueConverter.Default.ConvertValue(str, 6, 0);
                        }
                        FlexibleDateTime date = (FlexibleDateTime)obj;
                        result = SqlFunctions.ValueConverter.MakeDate(date.Year(), date.Month(), date.Day());
                    }
                    else
                    {
                        // Same conversion as the branch above, but only hour, minute, second and
                        // millisecond are kept.
                        if (num == 17)
                        {
                            if (!(obj is FlexibleDateTime))
                            {
                                string str = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                obj = SqlFunctions.ValueConverter.Default.ConvertValue(str, 6, 0);
                            }
                            FlexibleDateTime date = (FlexibleDateTime)obj;
                            result = SqlFunctions.ValueConverter.MakeTimeValue(date.Hour(), date.Minute(), date.Second(), date.Millisecond());
                        }
                        else
                        {
                            // The three integer targets go through double and Math.Truncate, which
                            // drops the fraction toward zero: 3.9 gives 3 and -3.7 gives -3. A
                            // value outside the target range makes Convert throw an
                            // OverflowException; for example, 40000 under code 10 fails in
                            // ToInt16.
                            if (num == 12)
                            {
                                string str2 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                double value = Convert.ToDouble(obj);
                                result = Convert.ToInt64(Math.Truncate(value));
                            }
                            else
                            {
                                if (num == 11)
                                {
                                    string str3 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                    double value2 = Convert.ToDouble(obj);
                                    result = Convert.ToInt32(Math.Truncate(value2));
                                }
                                else
                                {
                                    if (num == 10)
                                    {
                                        string str4 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                        double value3 = Convert.ToDouble(obj);
                                        result = Convert.ToInt16(Math.Truncate(value3));
                                    }
                                    else
                                    {
                                        // Only FlexibleDateTime values take this branch. Other
                                        // values with code 16 fall through to the general
                                        // conversion at the end. Tag 1 prints the date part, tag 2
                                        // prints the time part, and any other tag uses the default
                                        // formatting.
                                        if (num == 16 && obj is FlexibleDateTime)
                                        {
                                            FlexibleDateTime date2 = (FlexibleDateTime)obj;
                                            if (date2.GetTag() == 1)
                                            {
                                                result = date2.Format("yyyy-MM-dd");
                                                return result;
                                            }
                                            if (date2.GetTag() == 2)
                                            {
                                                // Milliseconds appear only when nonzero:
                                                // 10:05:03.250 prints as "10:05:03.250" and
                                                // 10:05:03.000 prints as "10:05:03".
                                                if (date2.Millisecond() != 0)
                                                {
                                                    result = date2.Format("HH:mm:ss.fff");
                                                    return result;
                                                }
                                                result = date2.Format("HH:mm:ss");
                                                return result;
                                            }
                                            else
                                            {
                                                result = SqlFunctions.ValueConverter.Default.FormatValue(date2);
                                                return result;
                                            }
                                        }
                                        else
                                        {
                                            // The trimmed text is regrouped only when it is
                                            // exactly 32 characters long. It is cut with
                                            // StringSlicer at offsets 8, 12, 16 and 20, and the
                                            // five pieces are joined with dashes. Text of any
                                            // other length is returned trimmed but otherwise
                                            // unchanged.
                                            if (num == 9)
                                            {
                                                string text = SqlFunctions.ValueConverter.Default.FormatValue(obj).Trim();
                                                if (text.Length == 32)
                                                {
                                                    string str5 = StringSlicer.g(text, 0, 8);
                                                    string str6 = StringSlicer.g(text, 8, 12);
                                                    string str7 = StringSlicer.g(text, 12, 16);
                                                    string str8 = StringSlicer.g(text, 16, 20);
                                                    string str9 = StringSlicer.c(text, 20);
                                                    string[] parts = new string[9];
                                                    parts[0] = str5;
                                                    parts[1] = "-";
                                                    parts[2] = str6;
                                                    parts[3] = "-";
                                                    parts[4] = str7;
                                                    parts[5] = "-";
                                                    parts[6] = str8;
                                                    parts[7] = "-";
                                                    parts[8] = str9;
                                                    text = string.Concat(parts);
                                                }
                                                result = text;
                                            }
                                            else
                                            {
                                                // Every remaining type goes through text: the value
                                                // is formatted, then converted to the resolved type
                                                // code with the resolved scale. The scale is -1 when
                                                // no scale argument was given.
                                                string str10 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                                result = SqlFunctions.ValueConverter.Default.ConvertValue(str10, num, num2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Describes the result column when the call is prepared, without evaluating any value.
        /// array keeps the argument positions so the shared Resolve methods can read it. Slot 0
        /// stays null, because from the value argument only its key flag is used. The type name
        /// must have a static binding, since ResolveTypeName reads array[1] as a string.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int num = args.Length;
            object[] array = new object[args.Length];
            bool flag = false;
            // The result column is marked as a key only when the value being cast comes from a key
            // column.
            if (num >= 1 && args[0].GetDynamicBinding() != null)
            {
                flag = args[0].GetDynamicBinding().GetIsKey();
            }
            if (num >= 2 && args[1].GetStaticBinding() != null)
            {
                array[1] = args[1].GetStaticBinding().GetOriginalValue();
            }
            if (num >= 3 && args[2].GetStaticBinding() != null)
            {
                array[2] = args[2].GetStaticBinding().GetOriginalValue();
            }
            if (num >= 4 && args[3].GetStaticBinding() != null)
            {
                array[3] = args[3].GetStaticBinding().GetOriginalValue();
            }
            int num2 = CastFunction.ResolveTypeName(array);
            int num3 = CastFunction.ResolveLength(array);
            // A length or scale that is missing or has no static binding resolves to -1 and is
            // replaced by the schema default for the target type.
            if (num3 < 0)
            {
                num3 = SchemaDefinitions.DefaultSize(num2);
            }
            int num4 = CastFunction.ResolveScale(array);
            if (num4 < 0)
            {
                num4 = SchemaDefinitions.DefaultScale(num2);
            }
            // The result column is named CAST and is nullable and read-only. Its precision slot is
            // filled from SchemaDefinitions.GetScale for the type and length, and the computed
            // scale goes into the scale slot.
            ColumnInfo columnInfo = new MetaInfo(-1, "", "", "", "", "CAST", "CAST", num2, 0, num3, SchemaDefinitions.GetScale(num2, num3), num4, false, false, false, true, true, flag, false, null, null, null);
            IFunctionArg result = new FunctionArgument(columnInfo, null);
            return result;
        }
        public override bool IsServerSideFunction()
        {
            bool result = this.serverSide;
            return result;
        }
        /// <summary>
        /// Returns true unconditionally; Evaluate reads only its arguments and keeps nothing
        /// between calls.
        /// </summary>
        public override bool IsStatelessFunction()
        {
            bool result = true;
            return result;
        }
        /// <summary>
        /// Builds the same argument layout as Evaluate from a parsed CAST column: parameter 1 as a
        /// string, parameters 2 and 3 as ints that default to -1. Returns {type code, length,
        /// scale}, with -1 for a length or scale that is absent.
        /// </summary>
        public static int[] GetCastArguments(SqlFormulaColumn column)
        {
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            object[] array = new object[parameters.Size()];
            if (parameters.Size() >= 2)
            {
                array[1] = parameters.Get(1).Evaluate().GetValueAsString(null);
            }
            if (parameters.Size() >= 3)
            {
                array[2] = parameters.Get(2).Evaluate().GetValueAsInt(-1);
            }
            if (parameters.Size() >= 4)
            {
                array[3] = parameters.Get(3).Evaluate().GetValueAsInt(-1);
            }
            int[] castArguments = new int[3];
            castArguments[0] = CastFunction.ResolveTypeName(array);
            castArguments[1] = CastFunction.ResolveLength(array);
            castArguments[2] = CastFunction.ResolveScale(array);
            return castArguments;
        }
        /// <summary>
        /// Matches the lowercased name against known spellings and maps each family to one
        /// canonical name, which SqlMetadataHelper turns into a code. Matching is case-insensitive,
        /// and args[1] must be a non-null string.
        /// </summary>
        public static int ResolveTypeName(object[] args)
        {
            string text = ((string)args[1]).ToLower();
            string s;
            if (text.Equals("varchar") || text.Equals("string") || text.Equals("nvarchar") || text.Equals("nchar") || text.Equals("char"))
            {
                s = "string";
            }
            else
            {
                if (text.Equals("tinyint"))
                {
                    s = "tinyint";
                }
                else
                {
                    // The prefix checks also accept longer spellings, so "integer" and "int32"
                    // both map to int.
                    if (text.StartsWith("short") || text.Equals("smallint"))
                    {
                        s = "short";
                    }
                    else
                    {
                        if (text.StartsWith("int"))
                        {
                            s = "int";
                        }
                        else
                        {
                            if (text.Equals("long") || text.Equals("bigint"))
                            {
                                s = "long";
                            }
                            else
                            {
                                if (text.Equals("float"))
                                {
                                    s = "float";
                                }
                                else
                                {
                                    if (text.Equals("double") || text.Equals("real"))
                                    {
                                        s = "double";
                                    }
                                    else
                                    {
                                        if (text.Equals("decimal") || text.Equals("numeric"))
                                        {
                                            s = "decimal";
                                        }
                                        else
                                        {
                                            if (text.Equals("bool") || text.Equals("boolean"))
                                            {
                                                s = "boolean";
                                            }
                                            else
                                            {
                                                // The datetime test must come before the date prefix
                                                // test. Otherwise "datetime" and "datetime2" would
                                                // match the "date" prefix and resolve to date.
                                                if (text.StartsWith("datetime") || text.Equals("timestamp"))
                                                {
                                                    s = "datetime";
                                                }
                                                else
                                                {
                                                    if (text.StartsWith("date"))
                                                    {
                                                        s = "date";
                                                    }
                                                    else
                                                    {
                                                        if (text.Equals("time"))
                                                        {
                                                            s = "time";
                                                        }
                                                        else
                                                        {
                                                            if (text.Equals("guid") || text.Equals("uuid"))
                                                            {
                                                                s = "uuid";
                                                            }
                                                            else
                                                            {
                                                                // Binary types get their own message; every other
                                                                // unmatched name is reported as an unknown datatype.
                                                                if (text.Equals("binary") || text.Equals("varbinary") || text.Equals("longvarbinary"))
                                                                {
                                                                    throw ErrorFactory.O("sql:function", "{0} is not supported as a target type for CAST.", new object[]
                                                                    {
                                                                        text
                                                                    });
                                                                }
                                                                throw ErrorFactory.O("sql:function", "Unknown datatype: {0}.", new object[]
                                                                {
                                                                    text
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
            int result = SqlMetadataHelper.MapSqlTypeToCode(s);
            return result;
        }
        /// <summary>
        /// Passes the optional length argument at position 2 to ValueConverter.K with -1 as the
        /// default; with fewer than three arguments the result is -1. Any exception is replaced by
        /// a new Exception that carries only the message from ExceptionFormatter.L.
        /// </summary>
        public static int ResolveLength(object[] args)
        {
            int d;
            try
            {
                if (args.Length >= 3)
                {
                    d = ArgumentCheckedFunctionBase.ValueConverter.K(args[2], -1);
                }
                else
                {
                    d = -1;
                }
            }
            catch (Exception innerException)
            {
                throw new Exception(ExceptionFormatter.L(innerException));
            }
            return d;
        }
        /// <summary>
        /// Works like ResolveLength, but for the scale at position 3.
        /// </summary>
        public static int ResolveScale(object[] args)
        {
            int d;
            try
            {
                if (args.Length >= 4)
                {
                    d = ArgumentCheckedFunctionBase.ValueConverter.K(args[3], -1);
                }
                else
                {
                    d = -1;
                }
            }
            catch (Exception innerException)
            {
                throw new Exception(ExceptionFormatter.L(innerException));
            }
            return d;
        }
    }
}
