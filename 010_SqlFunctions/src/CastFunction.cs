/*
 * Implements the SQL CAST scalar function. Evaluate converts a value to the target type named by
 * the second argument, with an optional precision and scale in the third and fourth. Prepare
 * describes the result column before any value is known. Evaluate, Prepare and the static
 * GetCastArguments all turn raw arguments into numbers through the shared GetTargetType,
 * GetPrecision and GetScale helpers. These read fixed array positions 1, 2 and 3 and use -1 when
 * precision or scale is absent. Evaluate then branches on the numeric type code, either building
 * the result itself or falling back to DataValueConverter's string conversion.
 */
namespace SqlFunctions {
    using System;
    using System.Text;
    using System.Data;
    using EvdeFen.Sql;
    
    /// <summary>CAST function class.</summary>
    internal class CastFunction : ScalarFunctionBase {
        /// <summary>
        /// Set once by the constructor and only reported by IsServerSideFunction; the parameterless
        /// constructor leaves it false.
        /// </summary>
        private bool isServerSide;
        
        /// <summary>Default constructor.</summary>
        public CastFunction() : 
                this(false) {
        }
        
        /// <summary>Constructor.</summary>
        /// <param name="serverSide">Whether the function is evaluated on the server.</param>
        public CastFunction(bool serverSide) : 
                base("CAST", -99, 2, 0xff) {
            this.isServerSide = serverSide;
        }
        
        /// <summary>Convert operation.</summary>
        /// <param name="context">FunctionEvaluationContext.</param>
        /// <param name="arguments">Target value, target type, precision and scale.</param>
        /// <returns>Converted value.</returns>
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] arguments) {
            // With fewer than two arguments there is no type name to read, so control drops to the
            // final return null.
            if (((arguments != null) 
                        && (arguments.Length > 1))) {
                // Resolved before the null check below, so an unknown or unsupported type name
                // still fails even when the value is null.
                int targetType = GetTargetType(arguments);
                // The scale is -1 when the fourth argument is absent; the decimal branch later
                // treats -1 as 0 before rounding.
                int scale = GetScale(arguments);
                object value = arguments[0];
                // A null value casts to null for every target type, matching HandlesNullArguments
                // reporting true.
                if ((value == null)) {
                    return null;
                }
                else {
                    // This code yields a date built only from the year, month and day, dropping
                    // any time of day.
                    if ((targetType == 5)) {
                        // Values that are not already a FlexibleDateTime are formatted to text and
                        // reparsed with ConvertString using code 6 and scale 0. The cast on the
                        // next line assumes that parse produced a FlexibleDateTime and throws
                        // InvalidCastException otherwise.
                        if ((value is FlexibleDateTime) 
                                    == false) {
                            string text = DataValueConverter.Instance.FormatValue(value);
                            value = DataValueConverter.Instance.ConvertString(text, 6, 0);
                        }
                        FlexibleDateTime dateTime = ((FlexibleDateTime)(value));
                        return DataValueConverter.CreateDate(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
                    }
                    else {
                        // This code keeps only the hour, minute, second and millisecond, using the
                        // same reparse path as the date branch above.
                        if ((targetType == 17)) {
                            if ((value is FlexibleDateTime) 
                                        == false) {
                                string text = DataValueConverter.Instance.FormatValue(value);
                                value = DataValueConverter.Instance.ConvertString(text, 6, 0);
                            }
                            FlexibleDateTime dateTime = ((FlexibleDateTime)(value));
                            return DataValueConverter.CreateTimeSpan(dateTime.GetHour(), dateTime.GetMinute(), dateTime.GetSecond(), dateTime.GetMillisecond());
                        }
                        else {
                            // A FlexibleDateTime is returned unchanged; any other value is handed
                            // to the context's client converter instead of DataValueConverter.
                            if ((targetType == 6)) {
                                if ((value is FlexibleDateTime) == false) {
                                    value = context.GetClientConverter().GetValueAsMIRORELDateTime(value, null);
                                }
                                return value;
                            }
                            else {
                                if ((targetType == 7)) {
                                    // The precision is read only in this branch. The
                                    // scale-versus-precision check runs before the -1 test below,
                                    // so it applies even when no precision was given.
                                    int precision = GetPrecision(arguments);
                                    if ((scale > precision)) {
                                        throw ErrorFactory.o("CAST", "The scale should be less than or equals to the precision.");
                                    }
                                    // With a precision, the number of integer digits in the
                                    // formatted value is counted and checked against it. Without
                                    // one, the value goes straight to ConvertString.
                                    if ((precision > -1)) {
                                        string text = DataValueConverter.Instance.FormatValue(value);
                                        if ((text == null) 
                                                    || text.Equals("")) {
                                            // An empty formatted value casts to decimal zero
                                            // instead of being parsed.
                                            return new decimal(0);
                                        }
                                        else {
                                            bool isPositive = true;
                                            if ((text[0] == '-')) {
                                                isPositive = false;
                                            }
                                            int length = text.Length;
                                            int integerDigits = 0;
                                            bool beforePoint = true;
                                            // A leading minus sign is skipped so it is not counted
                                            // as an integer digit.
                                            int index = ((isPositive == true) ? 0 : 1);
                                            for (
                                            ; (index < length); 
                                            index = (index + 1)) {
                                                char ch = text[index];
                                                if ((ch == '.')) {
                                                    // A single zero before the point is not counted, so
                                                    // "0.5" and "-0.5" both give zero integer digits.
                                                    // For "123.45", the digits 1, 2 and 3 before the
                                                    // point give three.
                                                    if (((integerDigits == 1) 
                                                                && ((index - 1) >= 0) 
                                                                && (text[(index - 1)] == '0'))) {
                                                        integerDigits = 0;
                                                    }
                                                    beforePoint = false;
                                                }
                                                else {
                                                    // Every character before the point counts, and
                                                    // nothing after it does.
                                                    if (beforePoint) {
                                                        integerDigits = (integerDigits + 1);
                                                    }
                                                }
                                            }
                                            // Example: precision 5 and text "123.456" give three
                                            // integer digits, so 5 >= 3 passes. Scale 2 then meets
                                            // 2 <= 5 - 3 and the value rounds to 123.46. Scale 3
                                            // would exceed 2 and throw.
                                            if ((precision >= integerDigits)) {
                                                decimal decimalValue = ((decimal)(DataValueConverter.Instance.ConvertString(text, targetType, scale)));
                                                // An absent scale becomes 0 here, so the value is
                                                // rounded to a whole number and also checked against
                                                // the room left by the precision.
                                                if ((scale == -1)) {
                                                    scale = 0;
                                                }
                                                if ((scale > (precision - integerDigits))) {
                                                    throw ErrorFactory.o("CAST", "The scale \'{0}\' specified in the CAST function is invalid.", scale);
                                                }
                                                // Math.Round on a decimal uses round-half-to-even by
                                                // default, so 2.5 at scale 0 gives 2 and 3.5 gives
                                                // 4.
                                                return Math.Round(decimalValue, scale);
                                            }
                                            else {
                                                // More integer digits than the precision allows, for
                                                // example "12345.6" with precision 4, is rejected
                                                // rather than truncated.
                                                throw ErrorFactory.o("CAST", "The precision \'{0}\' specified in the CAST function is invalid.", precision);
                                            }
                                        }
                                    }
                                    else {
                                        string text = DataValueConverter.Instance.FormatValue(value);
                                        return DataValueConverter.Instance.ConvertString(text, targetType, scale);
                                    }
                                }
                                else {
                                    if ((targetType == 12)) {
                                        string text = DataValueConverter.Instance.FormatValue(value);
                                        double number = Convert.ToDouble(value);
                                        return Convert.ToInt64(Math.Truncate(number));
                                    }
                                    else {
                                        if ((targetType == 11)) {
                                            string text = DataValueConverter.Instance.FormatValue(value);
                                            // Same truncate-then-convert path as above, with a
                                            // 32-bit result; Convert.ToInt32 throws
                                            // OverflowException beyond its range.
                                            double number = Convert.ToDouble(value);
                                            return Convert.ToInt32(Math.Truncate(number));
                                        }
                                        else {
                                            if ((targetType == 10)) {
                                                string text = DataValueConverter.Instance.FormatValue(value);
                                                // Same path with a 16-bit result, so values such as
                                                // 40000.7 throw OverflowException from
                                                // Convert.ToInt16.
                                                double number = Convert.ToDouble(value);
                                                return Convert.ToInt16(Math.Truncate(number));
                                            }
                                            else {
                                                if ((targetType == 16)) {
                                                    // Non-date values become text. Byte arrays are
                                                    // decoded one byte per character with code page
                                                    // 1252, and everything else goes through
                                                    // FormatValue.
                                                    if ((value is FlexibleDateTime) == false) {
                                                        if ((value is byte[])) {
                                                            return Encoding.GetEncoding(1252).GetString(((byte[])(value)));
                                                        }
                                                        else {
                                                            return DataValueConverter.Instance.FormatValue(value);
                                                        }
                                                    }
                                                    else {
                                                        FlexibleDateTime dateTime = ((FlexibleDateTime)(value));
                                                        // The tag chooses the text form: tag 1 gives the
                                                        // date only, tag 2 gives the time only, and any
                                                        // other tag uses FormatValue.
                                                        if ((1 == dateTime.GetTag())) {
                                                            return dateTime.Format("yyyy-MM-dd");
                                                        }
                                                        else {
                                                            if ((2 == dateTime.GetTag())) {
                                                                // Milliseconds appear only when nonzero:
                                                                // 10:05:03.250 gives "10:05:03.250", while
                                                                // 10:05:03.000 gives "10:05:03".
                                                                if ((dateTime.GetMillisecond() != 0)) {
                                                                    return dateTime.Format("HH:mm:ss.fff");
                                                                }
                                                                else {
                                                                    return dateTime.Format("HH:mm:ss");
                                                                }
                                                            }
                                                            else {
                                                                return DataValueConverter.Instance.FormatValue(dateTime);
                                                            }
                                                        }
                                                    }
                                                }
                                                else {
                                                    if ((targetType == 9)) {
                                                        // The formatted value is trimmed first, so
                                                        // surrounding spaces neither count toward the
                                                        // 32-character test nor reach the result.
                                                        string text = DataValueConverter.Instance.FormatValue(value).Trim();
                                                        // Only trimmed text of exactly 32 characters is
                                                        // regrouped. It is rebuilt from the pieces selected
                                                        // by offsets 0, 8, 12, 16 and 20, joined with
                                                        // hyphens into an 8-4-4-4-12 layout. Other lengths
                                                        // are returned as trimmed.
                                                        if ((text.Length == 32)) {
                                                            string part1 = StringUtil2.U(text, 0, 8);
                                                            string part2 = StringUtil2.U(text, 8, 12);
                                                            string part3 = StringUtil2.U(text, 12, 16);
                                                            string part4 = StringUtil2.U(text, 16, 20);
                                                            string part5 = StringUtil2.d(text, 20);
                                                            text = (part1 + "-" 
                                                                        + part2 + "-" 
                                                                        + part3 + "-" 
                                                                        + part4 + "-" 
                                                                        + part5);
                                                        }
                                                        return text;
                                                    }
                                                    else {
                                                        // Codes without a branch of their own go through
                                                        // ConvertString with the requested scale.
                                                        string text = DataValueConverter.Instance.FormatValue(value);
                                                        return DataValueConverter.Instance.ConvertString(text, targetType, scale);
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
            return null;
        }
        
        /// <summary>The cast function does not know the precision and scale of the output value which depends on the input value. So make a pseudo context for the function. Binding information is for the upper function.</summary>
        /// <param name="functionArguments">Arguments.</param>
        /// <returns>Changed parameters.</returns>
        public override EvdeFen.Sql.IFunctionArg Prepare(EvdeFen.Sql.IFunctionArg[] functionArguments) {
            // Only arguments 1 to 3 are copied, and only from their static bindings. Slot 0 stays
            // null because the value is unknown here, and GetTargetType, GetPrecision and GetScale
            // never read it.
            int count = functionArguments.Length;
            object[] values = new object[functionArguments.Length];
            bool isKey = false;
            if (((count >= 1) 
                        && (functionArguments[0].GetDynamicBinding() != null))) {
                // The only fact taken from the value argument is whether it is a key, which is
                // carried into the result's metadata.
                isKey = functionArguments[0].GetDynamicBinding().GetIsKey();
            }
            if (((count >= 2) 
                        && (functionArguments[1].GetStaticBinding() != null))) {
                values[1] = functionArguments[1].GetStaticBinding().GetOriginalValue();
            }
            if (((count >= 3) 
                        && (functionArguments[2].GetStaticBinding() != null))) {
                values[2] = functionArguments[2].GetStaticBinding().GetOriginalValue();
            }
            if (((count >= 4) 
                        && (functionArguments[3].GetStaticBinding() != null))) {
                values[3] = functionArguments[3].GetStaticBinding().GetOriginalValue();
            }
            // values[1] must hold the type name as a string; without a static binding it stays
            // null and GetTargetType fails.
            int dataType = GetTargetType(values);
            int precision = GetPrecision(values);
            // A missing precision is replaced by the schema's default length for the resolved
            // type.
            if ((precision < 0)) {
                precision = SchemaDefinitions.GetDefaultLength(dataType);
            }
            int scale = GetScale(values);
            // A missing scale is replaced by SchemaDefinitions.GetDefaultPrecision for the type,
            // keeping that method's name as it stands.
            if ((scale < 0)) {
                scale = SchemaDefinitions.GetDefaultPrecision(dataType);
            }
            // The column size is derived from the type and the final precision, after defaults
            // have been applied.
            int size = SchemaDefinitions.GetSizeFor(dataType, precision);
            // The metadata names the column CAST and carries the resolved type, precision, size,
            // scale and the key flag taken from the value argument.
            MetaInfo metaInfo = new MetaInfo(-1, "", "", "", "", "CAST", "CAST", dataType, 0, precision, size, scale, false, false, false, true, true, isKey, false, null, null, null);
            IFunctionArg result = new FunctionArgument(metaInfo, null);
            return result;
        }
        
        /// <summary>IsServerSideFunction flag returned.</summary>
        public override bool IsServerSideFunction() {
            // Reports the flag chosen at construction.
            bool result = this.isServerSide;
            return result;
        }
        
        public override bool HandlesNullArguments() {
            // Reports true; Evaluate itself returns null whenever the value argument is null.
            bool result = true;
            return result;
        }
        
        /// <summary>Get the target type, precision and scale of a CAST expression.</summary>
        /// <param name="column">Formula column of the CAST expression.</param>
        /// <returns>Target type, precision and scale.</returns>
        public static int[] GetCastArguments(EvdeFen.Sql.SqlFormulaColumn column) {
            // The parameter expressions are evaluated here, so GetCastArguments works from a
            // parsed CAST expression instead of runtime arguments.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = column.GetParameters();
            // Slot 0 is left null, as in Prepare, because only the type, precision and scale are
            // wanted.
            object[] values = new object[parameters.Size()];
            if ((parameters.Size() >= 2)) {
                values[1] = parameters.Get(1).Evaluate().GetValueAsString(((string)(null)));
            }
            if ((parameters.Size() >= 3)) {
                // Precision and scale fall back to -1 when the evaluated value cannot supply an
                // integer. These are the same sentinels GetPrecision and GetScale return for
                // missing positions.
                values[2] = parameters.Get(2).Evaluate().GetValueAsInt(-1);
            }
            if ((parameters.Size() >= 4)) {
                values[3] = parameters.Get(3).Evaluate().GetValueAsInt(-1);
            }
            // The result is ordered type code, precision, scale.
            int[] result = new int[] {
                    GetTargetType(values),
                    GetPrecision(values),
                    GetScale(values)};
            return result;
        }
        
        /// <summary>Get data type.</summary>
        /// <param name="arguments">Parameters</param>
        /// <returns>Data type.</returns>
        public static int GetTargetType(object[] arguments) {
            // The cast requires a string at position 1: null throws NullReferenceException and any
            // other type throws InvalidCastException. Matching ignores case through ToLower.
            string typeName = ((string)(arguments[1])).ToLower();
            string normalized;
            if ((typeName.Equals("varchar") 
                        || (typeName.Equals("string") 
                        || (typeName.Equals("nvarchar") 
                        || (typeName.Equals("nchar") 
                        || typeName.Equals("char")))))) {
                normalized = "string";
            }
            else {
                if (typeName.Equals("tinyint")) {
                    normalized = "tinyint";
                }
                else {
                    // Prefix tests accept longer names, so for example "integer" maps to int.
                    if ((typeName.StartsWith("short") 
                                || typeName.Equals("smallint"))) {
                        normalized = "short";
                    }
                    else {
                        if (typeName.StartsWith("int")) {
                            normalized = "int";
                        }
                        else {
                            if ((typeName.Equals("long") 
                                        || typeName.Equals("bigint"))) {
                                normalized = "long";
                            }
                            else {
                                if (typeName.Equals("float")) {
                                    normalized = "float";
                                }
                                else {
                                    if ((typeName.Equals("double") 
                                                || typeName.Equals("real"))) {
                                        normalized = "double";
                                    }
                                    else {
                                        if ((typeName.Equals("decimal") 
                                                    || (typeName.Equals("numeric") 
                                                    || typeName.Equals("number")))) {
                                            normalized = "decimal";
                                        }
                                        else {
                                            if ((typeName.Equals("bool") 
                                                        || typeName.Equals("boolean"))) {
                                                normalized = "boolean";
                                            }
                                            else {
                                                // The datetime prefix must be tested before the date
                                                // prefix, because "datetime" also starts with "date"
                                                // and would otherwise resolve to a plain date.
                                                if ((typeName.StartsWith("datetime") 
                                                            || typeName.Equals("timestamp"))) {
                                                    normalized = "datetime";
                                                }
                                                else {
                                                    if (typeName.StartsWith("date")) {
                                                        normalized = "date";
                                                    }
                                                    else {
                                                        if (typeName.Equals("time")) {
                                                            normalized = "time";
                                                        }
                                                        else {
                                                            if ((typeName.Equals("guid") 
                                                                        || typeName.Equals("uuid"))) {
                                                                normalized = "uuid";
                                                            }
                                                            else {
                                                                // The binary family gets its own message so the
                                                                // error can tell a known-but-unsupported type from
                                                                // an unknown name.
                                                                if ((typeName.Equals("binary") 
                                                                            || (typeName.Equals("varbinary") 
                                                                            || typeName.Equals("longvarbinary")))) {
                                                                    throw ErrorFactory.o("sql:function", "{0} is not supported as a target type for CAST.", typeName);
                                                                }
                                                                else {
                                                                    throw ErrorFactory.o("sql:function", "Unknown datatype: {0}.", typeName);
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
            }
            // The canonical name chosen above, not the caller's spelling, is what SqlSchemaHelper
            // turns into the numeric code used by Evaluate and Prepare.
            int code = SqlSchemaHelper.GetDataTypeCode(normalized);
            return code;
        }
        
        /// <summary>Get the precision(length) in the arguments.</summary>
        /// <param name="arguments">Parameters</param>
        /// <returns>Precision.</returns>
        public static int GetPrecision(object[] arguments) {
            int result;
            try {
                // The precision sits at position 2. A shorter array gives -1, and any conversion
                // failure is rethrown as a plain Exception whose message comes from
                // ExceptionFormatter.
                if ((arguments.Length >= 3)) {
                    return ScalarFunctionBase.Converter.GetValueAsInt(arguments[2], -1);
                }
                result = -1;
            }
            catch (Exception ex) {
                throw new Exception(ExceptionFormatter.T(ex));
            }
            return result;
        }
        
        /// <summary>Get the scale in the arguments.</summary>
        /// <param name="arguments">Parameters</param>
        /// <returns>Scale.</returns>
        public static int GetScale(object[] arguments) {
            int result;
            try {
                // The scale sits at position 3, with the same -1 default and the same rewrapping
                // of conversion failures as GetPrecision.
                if ((arguments.Length >= 4)) {
                    return ScalarFunctionBase.Converter.GetValueAsInt(arguments[3], -1);
                }
                result = -1;
            }
            catch (Exception ex) {
                throw new Exception(ExceptionFormatter.T(ex));
            }
            return result;
        }
    }
}
