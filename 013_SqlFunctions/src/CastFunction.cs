using System;
using System.Linq;

using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions {
    internal class CastFunction : ArgumentCheckedFunctionBase
    {
        private bool serverSide;
        public CastFunction() : this(false)
        {
        }
        public CastFunction(bool serverSide) : base("CAST", -99, 2, 255)
        {
            this.serverSide = serverSide;
        }
        public override object Evaluate(object[] args)
        {
            bool flag = args != null && args.Length > 1;
            object result;
            if (flag)
            {
                int num = CastFunction.ResolveTypeName(args);
                int num2 = CastFunction.ResolveScale(args);
                object obj = args[0];
                bool flag2 = obj == null;
                if (flag2)
                {
                    result = null;
                }
                else
                {
                    bool flag3 = num == 5;
                    if (flag3)
                    {
                        bool flag4 = !(obj is FlexibleDateTime);
                        if (flag4)
                        {
                            string str = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                            obj = SqlFunctions.ValueConverter.Default.ConvertValue(str, 6, 0);
                        }
                        FlexibleDateTime date = (FlexibleDateTime)obj;
                        result = SqlFunctions.ValueConverter.MakeDate(date.Year(), date.Month(), date.Day());
                    }
                    else
                    {
                        bool flag5 = num == 17;
                        if (flag5)
                        {
                            bool flag6 = !(obj is FlexibleDateTime);
                            if (flag6)
                            {
                                string str = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                obj = SqlFunctions.ValueConverter.Default.ConvertValue(str, 6, 0);
                            }
                            FlexibleDateTime date = (FlexibleDateTime)obj;
                            result = SqlFunctions.ValueConverter.MakeTimeValue(date.Hour(), date.Minute(), date.Second(), date.Millisecond());
                        }
                        else
                        {
                            bool flag7 = num == 12;
                            if (flag7)
                            {
                                string str2 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                double value = Convert.ToDouble(obj);
                                result = Convert.ToInt64(Math.Floor(value));
                            }
                            else
                            {
                                bool flag8 = num == 11;
                                if (flag8)
                                {
                                    string str3 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                    double value2 = Convert.ToDouble(obj);
                                    result = Convert.ToInt32(Math.Floor(value2));
                                }
                                else
                                {
                                    bool flag9 = num == 10;
                                    if (flag9)
                                    {
                                        string str4 = SqlFunctions.ValueConverter.Default.FormatValue(obj);
                                        double value3 = Convert.ToDouble(obj);
                                        result = Convert.ToInt16(Math.Floor(value3));
                                    }
                                    else
                                    {
                                        bool flag10 = num == 16 && obj is FlexibleDateTime;
                                        if (flag10)
                                        {
                                            FlexibleDateTime date2 = (FlexibleDateTime)obj;
                                            bool flag11 = date2.GetTag() == 1;
                                            if (flag11)
                                            {
                                                result = date2.Format("yyyy-MM-dd");
                                                return result;
                                            }
                                            bool flag12 = date2.GetTag() == 2;
                                            if (flag12)
                                            {
                                                bool flag13 = date2.Millisecond() != 0;
                                                if (flag13)
                                                {
                                                    result = date2.Format("HH:mm:ss.fff");
                                                    return result;
                                                }
                                                result = date2.Format("");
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
                                            bool flag14 = num == 9;
                                            if (flag14)
                                            {
                                                string text = SqlFunctions.ValueConverter.Default.FormatValue(obj).Trim();
                                                bool flag15 = text.Length == 32;
                                                if (flag15)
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
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int num = args.Length;
            object[] array = new object[args.Length];
            bool flag = false;
            bool flag2 = num >= 1 && args[0].GetDynamicBinding() != null;
            if (flag2)
            {
                flag = args[0].GetDynamicBinding().GetIsKey();
            }
            bool flag3 = num >= 2 && args[1].GetStaticBinding() != null;
            if (flag3)
            {
                array[1] = args[1].GetStaticBinding().GetOriginalValue();
            }
            bool flag4 = num >= 3 && args[2].GetStaticBinding() != null;
            if (flag4)
            {
                array[2] = args[2].GetStaticBinding().GetOriginalValue();
            }
            bool flag5 = num >= 4 && args[3].GetStaticBinding() != null;
            if (flag5)
            {
                array[3] = args[3].GetStaticBinding().GetOriginalValue();
            }
            int num2 = CastFunction.ResolveTypeName(array);
            int num3 = CastFunction.ResolveLength(array);
            bool flag6 = num3 < 0;
            if (flag6)
            {
                num3 = SchemaDefinitions.DefaultSize(num2);
            }
            int num4 = CastFunction.ResolveScale(array);
            bool flag7 = num4 < 0;
            if (flag7)
            {
                num4 = SchemaDefinitions.DefaultScale(num2);
            }
            ColumnInfo columnInfo = new MetaInfo(-1, "", "", "", "", "CAST", "CAST", num2, 0, num3, SchemaDefinitions.GetScale(num2, num3), num4, false, false, false, true, true, flag, false, null, null, null);
            IFunctionArg result = new FunctionArgument(columnInfo, null);
            return result;
        }
        public override bool IsServerSideFunction()
        {
            bool result = this.serverSide;
            return result;
        }
        public override bool IsStatelessFunction()
        {
            bool result = true;
            return result;
        }
        public static int[] GetCastArguments(SqlFormulaColumn column)
        {
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            object[] array = new object[parameters.Size()];
            bool flag = parameters.Size() >= 2;
            if (flag)
            {
                array[1] = parameters.Get(1).Evaluate().GetValueAsString(null);
            }
            bool flag2 = parameters.Size() >= 3;
            if (flag2)
            {
                array[2] = parameters.Get(2).Evaluate().GetValueAsInt(-1);
            }
            bool flag3 = parameters.Size() >= 4;
            if (flag3)
            {
                array[3] = parameters.Get(3).Evaluate().GetValueAsInt(-1);
            }
            int[] castArguments = new int[3];
            castArguments[0] = CastFunction.ResolveTypeName(array);
            castArguments[1] = CastFunction.ResolveLength(array);
            castArguments[2] = CastFunction.ResolveScale(array);
            return castArguments;
        }
        public static int ResolveTypeName(object[] args)
        {
            string text = ((string)args[1]).ToLower();
            string s;
            bool flag = text.Equals("varchar") || text.Equals("string") || text.Equals("nvarchar") || text.Equals("nchar") || text.Equals("char");
            if (flag)
            {
                s = "string";
            }
            else
            {
                bool flag2 = text.Equals("tinyint");
                if (flag2)
                {
                    s = "tinyint";
                }
                else
                {
                    bool flag3 = text.StartsWith("short") || text.Equals("smallint");
                    if (flag3)
                    {
                        s = "short";
                    }
                    else
                    {
                        bool flag4 = text.StartsWith("int");
                        if (flag4)
                        {
                            s = "int";
                        }
                        else
                        {
                            bool flag5 = text.Equals("long") || text.Equals("bigint");
                            if (flag5)
                            {
                                s = "long";
                            }
                            else
                            {
                                bool flag6 = text.Equals("float");
                                if (flag6)
                                {
                                    s = "float";
                                }
                                else
                                {
                                    bool flag7 = text.Equals("double") || text.Equals("real");
                                    if (flag7)
                                    {
                                        s = "double";
                                    }
                                    else
                                    {
                                        bool flag8 = text.Equals("decimal") || text.Equals("numeric");
                                        if (flag8)
                                        {
                                            s = "decimal";
                                        }
                                        else
                                        {
                                            bool flag9 = text.Equals("bool") || text.Equals("boolean");
                                            if (flag9)
                                            {
                                                s = "boolean";
                                            }
                                            else
                                            {
                                                bool flag10 = text.StartsWith("datetime") || text.Equals("timestamp");
                                                if (flag10)
                                                {
                                                    s = "datetime";
                                                }
                                                else
                                                {
                                                    bool flag11 = text.StartsWith("date");
                                                    if (flag11)
                                                    {
                                                        s = "date";
                                                    }
                                                    else
                                                    {
                                                        bool flag12 = text.Equals("time");
                                                        if (flag12)
                                                        {
                                                            s = "time";
                                                        }
                                                        else
                                                        {
                                                            bool flag13 = text.Equals("guid") || text.Equals("uuid");
                                                            if (flag13)
                                                            {
                                                                s = "uuid";
                                                            }
                                                            else
                                                            {
                                                                bool flag14 = text.Equals("binary") || text.Equals("varbinary") || text.Equals("longvarbinary");
                                                                if (flag14)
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
        public static int ResolveLength(object[] args)
        {
            int d;
            try
            {
                bool flag = args.Length >= 3;
                if (flag)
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
        public static int ResolveScale(object[] args)
        {
            int d;
            try
            {
                bool flag = args.Length >= 4;
                if (flag)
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
