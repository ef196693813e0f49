/*
 * Builds and evaluates SQL-style expression trees (CAST, CASE, NOT, AND/OR, comparisons and
 * arithmetic) against one row at a time. Each node's Evaluate pulls child values through a context
 * that supplies a value converter and a comparer. Nodes that mix operand types work out one result
 * type, cache it on first request, and use TypeCompatibility's precedence list to pick the winning
 * type code. ValueComparer first sorts each operand pair into text, integer, floating or date
 * handling, then compares them in that form. FormulaContext builds the converters and comparer
 * from a database session's formatters.
 */
namespace MongoDbProvider {
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Works out the result type of a CAST call from the constant arguments that follow the value,
    /// and caches it after the first call.
    /// </summary>
    internal sealed class CastFormula : FunctionFormula {
        /// <summary>
        /// Stays null until GetResultDataType succeeds once; after that the same instance is
        /// returned without evaluating the arguments again.
        /// </summary>
        private ResultDataType resultType;
        public CastFormula(SqlFormulaColumn column, ItemList<IFormula> arguments) : base(column, "CAST", arguments) {
        }

        /// <summary>
        /// Argument 1 names the target type, and arguments 2 and 3 are optional size, precision or
        /// scale parameters. For example, CAST(x, 'decimal', 10, 2) has four arguments, so
        /// firstParameter is 10 and secondParameter is 2, and type code 7 is built with precision
        /// "10" and scale "2". Arguments are evaluated with a null row, so they must not depend on
        /// row data.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (this.resultType == null) {
                int argumentCount = this.GetArgumentCount();
                object firstParameter = null;
                object secondParameter = null;
                // Four or more arguments fill both parameters, three fill only the first, and two
                // or fewer leave both null.
                if (argumentCount >= 4) {
                    firstParameter = base.GetArgument(2).Evaluate(context, null);
                    secondParameter = base.GetArgument(3).Evaluate(context, null);
                }
                else if (argumentCount >= 3) {
                    firstParameter = base.GetArgument(2).Evaluate(context, null);
                }
                if (argumentCount >= 2) {
                    // A type-name argument that is not a string fails this cast, so the name must
                    // be a string literal or a string-valued constant.
                    string typeName = (string) base.GetArgument(1).Evaluate(context, null);
                    int dataType;
                    object sizeValue = null;
                    object precisionValue = null;
                    object scaleValue = null;
                    // The target family decides which slot the parameters fill: size for text and
                    // guid types, precision and possibly scale for numbers, and scale for date and
                    // time types.
                    if (StringUtil.eq(typeName, "varchar") || StringUtil.eq(typeName, "string") || StringUtil.eq(typeName, "nvarchar") || StringUtil.eq(typeName, "nchar") || StringUtil.eq(typeName, "char")) {
                        dataType = 0x10;
                        sizeValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "tinyint")) {
                        dataType = 2;
                        precisionValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "short") || StringUtil.eq(typeName, "smallint")) {
                        dataType = 10;
                        precisionValue = firstParameter;
                    }
                    else if (StringUtil.f(typeName, "int", true)) {
                        dataType = 11;
                        precisionValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "long") || StringUtil.eq(typeName, "bigint")) {
                        dataType = 0xc;
                        precisionValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "float")) {
                        dataType = 15;
                        precisionValue = firstParameter;
                        scaleValue = secondParameter;
                    }
                    else if (StringUtil.eq(typeName, "double") || StringUtil.eq(typeName, "real")) {
                        dataType = 8;
                        precisionValue = firstParameter;
                        scaleValue = secondParameter;
                    }
                    else if (StringUtil.eq(typeName, "decimal") || StringUtil.eq(typeName, "numeric")) {
                        dataType = 7;
                        precisionValue = firstParameter;
                        scaleValue = secondParameter;
                    }
                    else if (StringUtil.eq(typeName, "bool") || StringUtil.eq(typeName, "boolean")) {
                        // Boolean targets take no parameters, so size, precision and scale all go
                        // on as null.
                        dataType = 3;
                    }
                    else if (StringUtil.f(typeName, "datetime", true) || StringUtil.eq(typeName, "timestamp")) {
                        dataType = 6;
                        scaleValue = firstParameter;
                    }
                    else if (StringUtil.f(typeName, "date", true)) {
                        dataType = 5;
                        scaleValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "time")) {
                        dataType = 0x11;
                        scaleValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "guid") || StringUtil.eq(typeName, "uuid")) {
                        dataType = 9;
                        sizeValue = firstParameter;
                    }
                    else if (StringUtil.eq(typeName, "binary") || StringUtil.eq(typeName, "varbinary") || StringUtil.eq(typeName, "longvarbinary")) {
                        // Binary type names are recognised but rejected with their own message,
                        // kept apart from truly unknown names.
                        throw MessageFormatter.n("sql:function", "{0} is not supported as a target type for CAST.", new object[] { typeName });
                    }
                    else {
                        throw MessageFormatter.n("sql:function", "Unknown datatype: {0}.", new object[] { typeName });
                    }
                    // Non-null parameters are turned into text by appending an empty string, so 10
                    // becomes "10". The first three entries of the returned array are passed to
                    // the result type in the order the call returns them.
                    int[] sizes = ColumnTypeInfo.M(context.GetConnection(), dataType, (sizeValue == null) ? null : (sizeValue + ""), (precisionValue == null) ? null : (precisionValue + ""), (scaleValue == null) ? null : (scaleValue + ""), false);
                    this.resultType = new ResultDataType(dataType, sizes[0], sizes[1], sizes[2]);
                }
                // With fewer than two arguments the type name is never read, resultType stays null
                // and this error is thrown.
                if (this.resultType == null) {
                    throw MessageFormatter.n("Formula", "Invalid CASE expression.", new object[0]);
                }
            }
            return this.resultType;
        }
    }

    /// <summary>
    /// Evaluates both CASE forms. When an input formula is present, each WHEN value is compared for
    /// equality against the input. When there is none, each WHEN condition is tested as a boolean.
    /// The base class receives a null argument list, because the parts are kept in this class's own
    /// fields.
    /// </summary>
    internal sealed class CaseFormula : FunctionFormula {
        private readonly IFormula input;
        private readonly IFormula elseFormula;
        private readonly ItemList<WhenBranch> branches;
        /// <summary>
        /// Cached combined type of all THEN results and the ELSE result; it is filled on first use
        /// and reused for every later row.
        /// </summary>
        private ResultDataType resultType;
        public CaseFormula(SqlFormulaColumn column, IFormula input, ItemList<WhenBranch> branches, IFormula elseFormula) : base(column, "CASE", null) {
            this.input = input;
            this.branches = branches;
            this.elseFormula = elseFormula;
        }

        /// <summary>
        /// A null branch result comes back as null without conversion. Any other result is
        /// converted to the combined CASE type, so all branches return one type. For example, with
        /// int and double branches, an int result comes back through the converter as type 8.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object value = this.EvaluateBranches(context, row);
            object result;
            if (value == null) {
                result = null;
            }
            else {
                ResultDataType type = this.GetResultDataType(context);
                result = context.GetConverter().GetValueAsObject(value, type.DataType, type.Scale, null);
            }
            return result;
        }

        /// <summary>
        /// The first branch sets the type, and each later branch replaces it only when its type
        /// code comes earlier in TypeCompatibility's precedence list. For example, branch types 0xb
        /// then 8 give 8, because 8 ranks earlier. An ELSE of type 0x10 then leaves 8 in place,
        /// because 0x10 ranks later.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (this.resultType == null) {
                for (int i = 0; i < this.branches.MW(); i++) {
                    ResultDataType branchType = this.branches.sV(i).GetResultDataType(context);
                    if (this.resultType == null || TypeCompatibility.AreCompatible(this.resultType.DataType, branchType.DataType)) {
                        this.resultType = branchType;
                    }
                }
                // When there are no branches, no type is set, so this error is thrown.
                if (this.resultType == null) {
                    throw MessageFormatter.n("Formula", "Unable to read the WHEN expression.", new object[0]);
                }
                if (this.elseFormula != null) {
                    ResultDataType elseType = this.elseFormula.GetResultDataType(context);
                    if (TypeCompatibility.AreCompatible(this.resultType.DataType, elseType.DataType)) {
                        this.resultType = elseType;
                    }
                }
            }
            return this.resultType;
        }

        /// <summary>
        /// Branches are tried in list order and the first match wins. The input is evaluated once
        /// up front, not once per branch. If nothing matches, the ELSE result is used, or null when
        /// there is no ELSE.
        /// </summary>
        private object EvaluateBranches(FormulaEvaluationContext context, IResultSet row) {
            bool hasInput;
            object inputValue;
            if (this.input != null) {
                inputValue = this.input.Evaluate(context, row);
                hasInput = true;
            }
            else {
                inputValue = null;
                hasInput = false;
            }
            if (this.branches != null) {
                for (int i = 0; i < this.branches.MW(); i++) {
                    WhenBranch branch = this.branches.sV(i);
                    if (hasInput) {
                        object conditionValue = branch.GetCondition().Evaluate(context, row);
                        // Simple form: the input is compared with each WHEN value by EQUAL through
                        // the context's comparer. ValueComparer, for one, never matches when the
                        // WHEN value is null.
                        if (context.GetComparer().Compare(inputValue, conditionValue, ComparisonType.EQUAL)) {
                            return branch.GetResult().Evaluate(context, row);
                        }
                    }
                    else {
                        // Searched form: the branch returns the NoMatch sentinel when its
                        // condition fails. It is checked by reference, so a branch that matches
                        // and yields null still ends the search and returns null.
                        object branchValue = branch.Evaluate(context, row);
                        if (WhenBranch.NoMatch != branchValue) {
                            return branchValue;
                        }
                    }
                }
            }
            if (this.elseFormula != null) {
                return this.elseFormula.Evaluate(context, row);
            }
            return null;
        }
    }

    /// <summary>
    /// Compares two runtime values for any ComparisonType. Each call picks a comparison kind from
    /// the operand types, then converts both operands with one shared converter and compares them
    /// in that form.
    /// </summary>
    internal sealed class ValueComparer : IValueComparer {
        private readonly ValueConverter2 converter;
        public ValueComparer(ValueProvider provider) {
            this.converter = new ValueConverter2(provider);
        }

        /// <summary>
        /// Negated operators reuse their positive form, for example NOT_IN is !IsIn. Any comparison
        /// type not listed here yields false.
        /// </summary>
        public bool Compare(object left, object right, ComparisonType comparison) {
            bool result;
            switch (comparison) {
                case ComparisonType.EQUAL:
                    result = this.AreEqual(left, right);
                    break;
                case ComparisonType.NOT_EQUAL:
                    result = !this.AreEqual(left, right);
                    break;
                case ComparisonType.BIGGER:
                    result = this.IsGreater(left, right, false);
                    break;
                case ComparisonType.BIGGER_EQUAL:
                    result = this.IsGreater(left, right, true);
                    break;
                case ComparisonType.SMALLER:
                    result = this.IsLess(left, right, false);
                    break;
                case ComparisonType.SMALLER_EQUAL:
                    result = this.IsLess(left, right, true);
                    break;
                case ComparisonType.IN:
                    result = this.IsIn(left, right);
                    break;
                case ComparisonType.NOT_IN:
                    result = !this.IsIn(left, right);
                    break;
                case ComparisonType.CONTAINS:
                    result = this.Contains(left, right);
                    break;
                case ComparisonType.LIKE:
                    result = this.IsLike(left, right);
                    break;
                case ComparisonType.IS:
                    result = this.IsSame(left, right);
                    break;
                case ComparisonType.IS_NOT:
                    result = !this.IsSame(left, right);
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Whichever side has the higher-priority type decides the kind for both. The order is
        /// boolean, then date, then floating point, then integer, and text otherwise. For example,
        /// 5 against "5" is kind 2, so both sides become longs and compare equal. 1.5 against 2 is
        /// kind 3, and true against 1 is also kind 2, so booleans are compared as longs.
        /// </summary>
        private int GetComparisonKind(object left, object right) {
            int kind;
            if (this.IsBoolean(left) || this.IsBoolean(right)) {
                kind = 2;
            }
            else if (this.IsDate(left) || this.IsDate(right)) {
                kind = 4;
            }
            else if (this.IsFloating(left) || this.IsFloating(right)) {
                kind = 3;
            }
            else if (this.IsInteger(left) || this.IsInteger(right)) {
                kind = 2;
            }
            else {
                kind = 1;
            }
            return kind;
        }

        /// <summary>
        /// All eight built-in integral types count; decimal is left to IsFloating.
        /// </summary>
        private bool IsInteger(object value) {
            return (value is sbyte) || (value is byte) || (value is short) || (value is ushort) || (value is int) || (value is uint) || (value is long) || (value is ulong);
        }

        /// <summary>
        /// Decimal counts as floating, so decimals are compared as doubles.
        /// </summary>
        private bool IsFloating(object value) {
            return (value is float) || (value is double) || (value is decimal);
        }

        private bool IsDate(object value) {
            return value is DateTimeValue;
        }

        private bool IsBoolean(object value) {
            return value is bool;
        }

        /// <summary>
        /// In every kind, a null right side gives false, even when the left side is also null. IS
        /// is the comparison that matches nulls. The left side is not null-checked; it goes to the
        /// converter with the default shown.
        /// </summary>
        private bool AreEqual(object left, object right) {
            int kind = this.GetComparisonKind(left, right);
            bool result;
            if (kind == 1) {
                if (right != null) {
                    string leftText = this.converter.GetValueAsString(left, "");
                    string rightText = this.converter.GetValueAsString(right, "");
                    // Text equality goes through StringUtil.eX on the converted strings, with an
                    // empty string as the conversion default.
                    result = StringUtil.eX(leftText, rightText);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 2) {
                if (right != null) {
                    long leftNumber = this.converter.GetValueAsLong(left, 0L);
                    long rightNumber = this.converter.GetValueAsLong(right, 0L);
                    result = leftNumber == rightNumber;
                }
                else {
                    result = false;
                }
            }
            else if (kind == 3) {
                if (right != null) {
                    double leftNumber = this.converter.GetValueAsDouble(left, 0d);
                    double rightNumber = this.converter.GetValueAsDouble(right, 0d);
                    result = leftNumber == rightNumber;
                }
                else {
                    result = false;
                }
            }
            else if (kind == 4) {
                if (right != null) {
                    DateTimeValue leftDate = this.converter.GetValueAsMIRORELDateTime(left, null);
                    DateTimeValue rightDate = this.converter.GetValueAsMIRORELDateTime(right, null);
                    // Dates are equal only when both sides convert and the long values from q()
                    // match; a side that fails to convert gives false.
                    if ((leftDate != null) && (rightDate != null)) {
                        result = leftDate.q() == rightDate.q();
                    }
                    else {
                        result = false;
                    }
                }
                else {
                    result = false;
                }
            }
            else {
                result = left == right;
            }
            return result;
        }

        /// <summary>
        /// Mirrors AreEqual's kinds, and orEqual turns &gt; into &gt;=. Text is ordered with
        /// String.CompareTo, which is culture-sensitive rather than ordinal.
        /// </summary>
        private bool IsGreater(object left, object right, bool orEqual) {
            int kind = this.GetComparisonKind(left, right);
            bool result;
            if (kind == 1) {
                if (right != null) {
                    string leftText = this.converter.GetValueAsString(left, "");
                    string rightText = this.converter.GetValueAsString(right, "");
                    result = orEqual ? (leftText.CompareTo(rightText) >= 0) : (leftText.CompareTo(rightText) > 0);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 2) {
                if (right != null) {
                    long leftNumber = this.converter.GetValueAsLong(left, 0L);
                    long rightNumber = this.converter.GetValueAsLong(right, 0L);
                    result = orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 3) {
                if (right != null) {
                    double leftNumber = this.converter.GetValueAsDouble(left, 0d);
                    double rightNumber = this.converter.GetValueAsDouble(right, 0d);
                    result = orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 4) {
                // Unlike the other kinds, there is no separate right-null check here; a null
                // conversion result on either side gives false.
                DateTimeValue leftDate = this.converter.GetValueAsMIRORELDateTime(left, null);
                DateTimeValue rightDate = this.converter.GetValueAsMIRORELDateTime(right, null);
                if ((leftDate != null) && (rightDate != null)) {
                    long leftTicks = leftDate.q();
                    long rightTicks = rightDate.q();
                    result = orEqual ? (leftTicks >= rightTicks) : (leftTicks > rightTicks);
                }
                else {
                    result = false;
                }
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same structure as IsGreater with the comparisons reversed; orEqual turns &lt; into
        /// &lt;=.
        /// </summary>
        private bool IsLess(object left, object right, bool orEqual) {
            int kind = this.GetComparisonKind(left, right);
            bool result;
            if (kind == 1) {
                if (right != null) {
                    string leftText = this.converter.GetValueAsString(left, "");
                    string rightText = this.converter.GetValueAsString(right, "");
                    result = orEqual ? (leftText.CompareTo(rightText) <= 0) : (leftText.CompareTo(rightText) < 0);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 2) {
                if (right != null) {
                    long leftNumber = this.converter.GetValueAsLong(left, 0L);
                    long rightNumber = this.converter.GetValueAsLong(right, 0L);
                    result = orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 3) {
                if (right != null) {
                    double leftNumber = this.converter.GetValueAsDouble(left, 0d);
                    double rightNumber = this.converter.GetValueAsDouble(right, 0d);
                    result = orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber);
                }
                else {
                    result = false;
                }
            }
            else if (kind == 4) {
                DateTimeValue leftDate = this.converter.GetValueAsMIRORELDateTime(left, null);
                DateTimeValue rightDate = this.converter.GetValueAsMIRORELDateTime(right, null);
                if ((leftDate != null) && (rightDate != null)) {
                    long leftTicks = leftDate.q();
                    long rightTicks = rightDate.q();
                    result = orEqual ? (leftTicks <= rightTicks) : (leftTicks < rightTicks);
                }
                else {
                    result = false;
                }
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only applies to text pairs; a number, date or boolean on either side gives false.
        /// String.Contains is ordinal and case-sensitive.
        /// </summary>
        private bool Contains(object left, object right) {
            int kind = this.GetComparisonKind(left, right);
            bool result;
            if (kind == 1) {
                string leftText = this.converter.GetValueAsString(left, "");
                string rightText = this.converter.GetValueAsString(right, "");
                result = leftText.Contains(rightText);
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only applies to text pairs. The pattern passes through StringUtil.cI before
        /// LikePattern.n checks the text against it.
        /// </summary>
        private bool IsLike(object left, object right) {
            int kind = this.GetComparisonKind(left, right);
            bool result;
            if (kind == 1) {
                string text = this.converter.GetValueAsString(left, "");
                string pattern = this.converter.GetValueAsString(right, "");
                result = LikePattern.n(text, StringUtil.cI(pattern));
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The right side must be an object array, and each element is tested with AreEqual until
        /// one matches. Any other right value gives false, so NOT_IN on a non-array is true.
        /// </summary>
        private bool IsIn(object left, object right) {
            if (right is object[]) {
                object[] values = (object[]) right;
                for (int i = 0; i < values.Length; i++) {
                    if (this.AreEqual(left, values[i])) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles IS NULL and IS TRUE/FALSE. A null right matches only a null left. A boolean
        /// right compares both sides as booleans, with false as the default. Any other right value
        /// gives false.
        /// </summary>
        private bool IsSame(object left, object right) {
            bool result;
            if (right == null) {
                result = left == null;
            }
            else if (right is bool) {
                bool leftFlag = this.converter.GetValueAsBoolean(left, false);
                bool rightFlag = this.converter.GetValueAsBoolean(right, false);
                result = leftFlag == rightFlag;
            }
            else {
                result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// Decides whether a candidate type code should replace the current one when two operand or
    /// branch types meet.
    /// </summary>
    internal sealed class TypeCompatibility {
        /// <summary>
        /// Walks the precedence list and returns false if current appears first, true if candidate
        /// appears first, and false if neither appears. Equal codes return false, because current
        /// is checked first. For example, current 0xb with candidate 8 reaches 8 first and returns
        /// true, while current 8 with candidate 0xb returns false.
        /// </summary>
        public static bool AreCompatible(int current, int candidate) {
            for (int i = 0; i < TypeCompatibility.precedence.Length; i++) {
                int dataType = TypeCompatibility.precedence[i];
                if (dataType == current) {
                    return false;
                }
                if (dataType == candidate) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Earlier entries win against later ones.
        /// </summary>
        private static readonly int[] precedence = new int[] {
                5,
                0x11,
                8,
                0xf,
                7,
                0x15,
                0xc,
                0xb,
                10,
                2,
                3,
                0x10,
                6,
                1,
                1,
                1,
                1,
                9
            };
    }

    /// <summary>
    /// One WHEN/THEN pair of a CASE. It can test its own condition, or hand its parts to
    /// CaseFormula for the simple form.
    /// </summary>
    internal sealed class WhenBranch : FormulaBase {
        private readonly IFormula condition;
        private readonly IFormula result;
        public WhenBranch(IFormula condition, IFormula result) {
            this.condition = condition;
            this.result = result;
        }

        public IFormula GetCondition() {
            return this.condition;
        }

        public IFormula GetResult() {
            return this.result;
        }

        /// <summary>
        /// A boxed true skips the converter. Any other condition value goes through the converter
        /// with false as the default. A condition that is not true gives the NoMatch sentinel
        /// instead of null, so a null THEN result stays distinct from a miss.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object conditionValue = this.condition.Evaluate(context, row);
            object value;
            if ((conditionValue is bool) && ((bool) conditionValue)) {
                value = this.result.Evaluate(context, row);
            }
            else if (context.GetConverter().GetValueAsBoolean(conditionValue, false)) {
                value = this.result.Evaluate(context, row);
            }
            else {
                value = WhenBranch.NoMatch;
            }
            return value;
        }

        /// <summary>
        /// Reports only the THEN result's type; CaseFormula combines these across branches.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            return this.result.GetResultDataType(context);
        }

        /// <summary>
        /// A fresh, private object instance that no evaluated value can be identical to, so
        /// reference comparison against it is unambiguous.
        /// </summary>
        public static object NoMatch = new object();
    }


    internal sealed class NotFormula : FormulaBase {
        private readonly IFormula operand;
        public NotFormula(IFormula operand) {
            this.operand = operand;
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object value = this.operand.Evaluate(context, row);
            object result;
            // A null operand gives null, so NOT null never comes out true.
            if (value == null) {
                result = null;
            }
            else {
                // A non-null value is read as a boolean with false as the default and then
                // negated.
                result = !context.GetConverter().GetValueAsBoolean(value, false);
            }
            return result;
        }

        /// <summary>
        /// Always boolean, even though Evaluate can return null.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            return ResultDataType.BOOLEAN;
        }
    }


    /// <summary>
    /// Applies AND or OR to two operands read as booleans.
    /// </summary>
    internal sealed class LogicalFormula : FormulaBase {
        private readonly IFormula left;
        private readonly IFormula right;
        private readonly SqlLogicalOperator logicalOperator;
        public LogicalFormula(IFormula left, SqlLogicalOperator logicalOperator, IFormula right) {
            this.left = left;
            this.logicalOperator = logicalOperator;
            this.right = right;
        }

        /// <summary>
        /// Both sides are evaluated before the operator is applied, so the right side always runs,
        /// and any error it throws surfaces even when the left side alone decides. Null operands go
        /// to the converter with false as the default, so, unlike NotFormula, the result is always
        /// a bool. Any operator other than And is treated as OR.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object leftValue = this.left.Evaluate(context, row);
            object rightValue = this.right.Evaluate(context, row);
            object result;
            if (this.logicalOperator == SqlLogicalOperator.And) {
                result = context.GetConverter().GetValueAsBoolean(leftValue, false) && context.GetConverter().GetValueAsBoolean(rightValue, false);
            }
            else {
                result = context.GetConverter().GetValueAsBoolean(leftValue, false) || context.GetConverter().GetValueAsBoolean(rightValue, false);
            }
            return result;
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            return ResultDataType.BOOLEAN;
        }
    }


    /// <summary>
    /// Evaluates a binary comparison, or an IN/NOT_IN test against a list of formulas.
    /// </summary>
    internal sealed class ComparisonFormula : FormulaBase {
        private readonly IFormula left;
        private readonly IFormula right;
        private readonly ItemList<IFormula> values;
        private readonly ComparisonType comparison;
        /// <summary>
        /// The scalar constructor sets right and leaves values null, so it serves the non-list
        /// comparisons.
        /// </summary>
        public ComparisonFormula(IFormula left, ComparisonType comparison, IFormula right) {
            this.left = left;
            this.comparison = comparison;
            this.right = right;
            this.values = null;
        }

        /// <summary>
        /// The list constructor sets values and leaves right null, so IN and NOT_IN need this
        /// constructor.
        /// </summary>
        public ComparisonFormula(IFormula left, ComparisonType comparison, ItemList<IFormula> values) {
            this.left = left;
            this.comparison = comparison;
            this.right = null;
            this.values = values;
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object leftValue = this.left.Evaluate(context, row);
            // List items are evaluated one by one and compared by EQUAL, stopping at the first
            // match. For example, x = 2 in (1, 2, 3) returns true after evaluating only two items.
            // NOT_IN is the same loop with the outcomes swapped.
            if (this.comparison == ComparisonType.IN) {
                for (int i = 0; i < this.values.MW(); i++) {
                    if (context.GetComparer().Compare(leftValue, this.values.sV(i).Evaluate(context, row), ComparisonType.EQUAL)) {
                        return true;
                    }
                }
                return false;
            }
            if (this.comparison == ComparisonType.NOT_IN) {
                for (int i = 0; i < this.values.MW(); i++) {
                    if (context.GetComparer().Compare(leftValue, this.values.sV(i).Evaluate(context, row), ComparisonType.EQUAL)) {
                        return false;
                    }
                }
                return true;
            }
            // Every other comparison evaluates the right side and leaves the whole decision to the
            // comparer.
            object rightValue = this.right.Evaluate(context, row);
            return context.GetComparer().Compare(leftValue, rightValue, this.comparison);
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            return ResultDataType.BOOLEAN;
        }
    }


    /// <summary>
    /// Computes +, -, *, /, % and CONCAT, using the type code from GetResultDataType to pick the
    /// arithmetic.
    /// </summary>
    internal sealed class ArithmeticFormula : FormulaBase {
        private readonly IFormula left;
        private readonly IFormula right;
        private readonly SqlOperationType operation;
        private ResultDataType resultType;
        public ArithmeticFormula(IFormula left, SqlOperationType operation, IFormula right) {
            this.left = left;
            this.operation = operation;
            this.right = right;
        }

        /// <summary>
        /// A null left side returns null without evaluating the right side, and a null right side
        /// also yields null.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet row) {
            object leftValue = this.left.Evaluate(context, row);
            if (leftValue == null) {
                return null;
            }
            object rightValue = this.right.Evaluate(context, row);
            if (rightValue == null) {
                return null;
            }
            IValueConverter converter = context.GetConverter();
            // CONCAT always joins the operands as strings, whatever their types.
            if (SqlOperationType.CONCAT == this.operation) {
                return converter.GetValueAsString(leftValue, "") + converter.GetValueAsString(rightValue, "");
            }
            ResultDataType type = this.GetResultDataType(context);
            // PLUS on type 0x10, the code CastFormula gives to string names, also joins strings.
            // For example, 'a' + 'b' gives "ab".
            if ((SqlOperationType.PLUS == this.operation) && (0x10 == type.DataType)) {
                return converter.GetValueAsString(leftValue, "") + converter.GetValueAsString(rightValue, "");
            }
            switch (type.DataType) {
                case 0xc:
                    return this.ComputeLong(context, leftValue, rightValue, this.operation);
                case 0xb:
                    // The int, short and byte cases all compute in long and then narrow with a
                    // cast. Outside a checked context, overflow drops the high bits: a byte 200 +
                    // 100 gives 300, which becomes 44.
                    return (int) this.ComputeLong(context, leftValue, rightValue, this.operation);
                case 10:
                    return (short) this.ComputeLong(context, leftValue, rightValue, this.operation);
                case 2:
                    return (byte) this.ComputeLong(context, leftValue, rightValue, this.operation);
                case 8:
                    return this.ComputeDouble(context, leftValue, rightValue, this.operation);
                case 15:
                    // Float results are computed in double and then narrowed.
                    return (float) this.ComputeDouble(context, leftValue, rightValue, this.operation);
                case 7:
                case 0x15:
                    return this.ComputeDecimal(context, leftValue, rightValue, this.operation);
                // Any type code not listed here, for example a date, cannot take part in
                // arithmetic and raises this error.
                default:
                    throw MessageFormatter.n("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }

        /// <summary>
        /// Starts from the left operand's type and switches to the right's only when the right
        /// ranks earlier in the precedence list. For example, int 0xb plus double 8 gives 8, so the
        /// sum is computed as a double. The result is cached after the first call.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (this.resultType == null) {
                this.resultType = this.left.GetResultDataType(context);
                ResultDataType rightType = this.right.GetResultDataType(context);
                if (TypeCompatibility.AreCompatible(this.resultType.DataType, rightType.DataType)) {
                    this.resultType = rightType;
                }
            }
            return this.resultType;
        }

        /// <summary>
        /// Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2 gives -3. Dividing
        /// or taking the modulus by zero throws DivideByZeroException.
        /// </summary>
        private long ComputeLong(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation) {
            IValueConverter converter = context.GetConverter();
            long leftNumber = converter.GetValueAsLong(leftValue, 0L);
            long rightNumber = converter.GetValueAsLong(rightValue, 0L);
            if (SqlOperationType.PLUS == operation) {
                return rightNumber + leftNumber;
            }
            if (SqlOperationType.MINUS == operation) {
                return leftNumber - rightNumber;
            }
            if (SqlOperationType.MODULUS == operation) {
                return leftNumber % rightNumber;
            }
            if (SqlOperationType.MULTIPLY == operation) {
                return leftNumber * rightNumber;
            }
            if (SqlOperationType.DIVIDE == operation) {
                return leftNumber / rightNumber;
            }
            throw MessageFormatter.n("Formula", "Unable to evaluate the expression.", new object[0]);
        }

        /// <summary>
        /// Floating division does not throw on zero: 7 / 2 gives 3.5, 1 / 0 gives infinity, and 0 /
        /// 0 gives NaN.
        /// </summary>
        private double ComputeDouble(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation) {
            IValueConverter converter = context.GetConverter();
            double leftNumber = converter.GetValueAsDouble(leftValue, 0d);
            double rightNumber = converter.GetValueAsDouble(rightValue, 0d);
            if (SqlOperationType.PLUS == operation) {
                return rightNumber + leftNumber;
            }
            if (SqlOperationType.MINUS == operation) {
                return leftNumber - rightNumber;
            }
            if (SqlOperationType.MODULUS == operation) {
                return leftNumber % rightNumber;
            }
            if (SqlOperationType.MULTIPLY == operation) {
                return leftNumber * rightNumber;
            }
            if (SqlOperationType.DIVIDE == operation) {
                return leftNumber / rightNumber;
            }
            throw MessageFormatter.n("Formula", "Unable to evaluate the expression.", new object[0]);
        }

        /// <summary>
        /// Decimal arithmetic is always checked, so dividing by zero throws DivideByZeroException
        /// and an out-of-range result throws OverflowException.
        /// </summary>
        private decimal ComputeDecimal(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation) {
            IValueConverter converter = context.GetConverter();
            decimal leftNumber = converter.GetValueAsDecimal(leftValue, new decimal(0));
            decimal rightNumber = converter.GetValueAsDecimal(rightValue, new decimal(0));
            if (SqlOperationType.PLUS == operation) {
                return leftNumber + rightNumber;
            }
            if (SqlOperationType.MINUS == operation) {
                return leftNumber - rightNumber;
            }
            if (SqlOperationType.MULTIPLY == operation) {
                return leftNumber * rightNumber;
            }
            if (SqlOperationType.DIVIDE == operation) {
                return leftNumber / rightNumber;
            }
            if (SqlOperationType.MODULUS == operation) {
                return leftNumber % rightNumber;
            }
            throw MessageFormatter.n("Formula", "Unable to evaluate the expression.", new object[0]);
        }
    }
}
namespace MongoDbProvider {
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Supplies a formula tree with its connection, comparer and converters, all derived from one
    /// database session.
    /// </summary>
    internal sealed class FormulaContext : FunctionEvaluationContext {
        private IDbSession session;
        private ItemList<IFormula> formulas;
        private IValueComparer comparer;
        private ValueConverter2 clientConverter;
        private ValueConverter2 converter;
        /// <summary>
        /// The client converter is built from the primary formatter. The main converter and the
        /// comparer are both built from the secondary formatter, so comparisons and conversions
        /// done through GetConverter follow the same formatting.
        /// </summary>
        public FormulaContext(IDbSession session, ItemList<IFormula> formulas) {
            this.session = session;
            this.formulas = formulas;
            this.clientConverter = new ValueConverter2(session.GetPrimaryFormatter());
            this.converter = new ValueConverter2(session.GetSecondaryFormatter());
            this.comparer = new ValueComparer(session.GetSecondaryFormatter());
        }

        /// <summary>
        /// The session itself is returned as the connection; the implicit assignment needs
        /// IDbSession to be an IDataConnection.
        /// </summary>
        public override IDataConnection GetConnection() {
            IDataConnection connection = this.session;
            return connection;
        }

        public override IValueComparer GetComparer() {
            return this.comparer;
        }

        public override IValueConverter GetConverter() {
            return this.converter;
        }

        public override IValueConverter GetClientConverter() {
            return this.clientConverter;
        }
    }
}
namespace EvdeFen.Sql {
    using MongoDbProvider;
    using System;

    /// <summary>
    /// Abstract contract for the four services an evaluation context must provide. The protected
    /// constructor means only subclasses can create one.
    /// </summary>
    public abstract class FunctionEvaluationContext {
        public abstract IDataConnection GetConnection();
        public abstract IValueComparer GetComparer();
        public abstract IValueConverter GetConverter();
        public abstract IValueConverter GetClientConverter();
        protected FunctionEvaluationContext() {
        }
    }
}
