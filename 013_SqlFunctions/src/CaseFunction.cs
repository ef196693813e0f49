/*
 * Defines the CASE and ISNULL functions and a family of single-argument aggregates (COUNT,
 * COUNT_BIG, SUM, AVG, MIN, MAX). Each class pairs Evaluate, which computes a value from already
 * evaluated arguments, with Prepare, which derives the result's MetaInfo (wrapped in a
 * FunctionArgument) from the arguments' static or dynamic bindings. CASE merges the types of its
 * branch results through MergeDataType. ISNULL takes its type from the first argument that isn't a
 * NULL literal. The aggregates share one Prepare in AggregateFunction2. A flag passed to each
 * constructor is what IsServerSideFunction reports.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  ///  CASE expression
  /// </summary>
  internal sealed class CaseFunction : ArgumentCheckedFunctionBase {

    /// <summary>
    /// MS SQL format
    /// </summary>
    private bool isMsSql = false;

    public CaseFunction() : this(false){
    }

    /// <summary>
    /// The flag only controls the IsServerSideFunction answer. The parameterless constructor passes
    /// false.
    /// </summary>
    public CaseFunction(bool msSQL) : base("CASE", -99, 1, 255){
      isMsSql = msSQL;
    }

    /// <summary>
    /// Evaluate function
    /// </summary>
    override public object Evaluate(object[] args) {
      // Argument layout is the operand, then WHEN/THEN pairs, then an optional ELSE, which is
      // present when the count is even. For example, [x, 1, "a", 2, "b", "z"] has length 6, so
      // ELSE is "z" and numPair is 4. With length 5 there is no ELSE and numPair is still 4.
      if (args.Length > 0){
        bool elseCondition = args.Length % 2 == 0;
        int numPair = elseCondition ? args.Length - 2 : args.Length - 1;

        // A null operand selects the searched form, in which each WHEN must be the boolean true.
        // An operand that evaluates to null is handled the same way.
        if (args[0] == null){
          for (int i = 1; i <= numPair; i += 2){
            if ((args[i] is bool) && (bool)args[i]){
              return args[i + 1];
            }
          }
        } else {
          object value = args[0];
          for (int i = 1; i <= numPair; i += 2){
            // The first WHEN that compares EQUAL to the operand wins, using the comparer shared by
            // all instances.
            if (comparer.Compare(value, args[i], ComparisonType.EQUAL)){
              return args[i + 1];
            }
          }
        }

        // When nothing matches, the ELSE value is returned, or null if there is no ELSE.
        return elseCondition ? args[args.Length - 1] : null;
      }

      return null;
    }

    /// <summary>
    /// Prepare function
    /// </summary>
    override public IFunctionArg Prepare(IFunctionArg[] args) {
      // Uses the same layout as Evaluate to visit the THEN results and, when present, the ELSE.
      bool elseCondition = args.Length % 2 == 0;
      int numPair = elseCondition ? args.Length - 2 : args.Length - 1;
      int type = -99;
      int i = 1;
      // Trace for length 6 (numPair 4): i=1 reads args[2]; i=3 reads args[4], then steps by one;
      // i=4 reads args[5], the ELSE. With length 5, i=1 and i=3 are read and the loop ends.
      while (i <= numPair){
        IFunctionArg result = args[i + 1];
        if (result.GetStaticBinding() != null){
          // NULL literals are skipped, so they don't widen the result type.
          if (result.GetStaticBinding().GetValueType() != SqlValueType.NULL){
            type = MergeDataType(type, result.GetStaticBinding().GetDataType());
          }
        } else if (result.GetDynamicBinding() != null){
          // A column-bound result replaces the accumulated type instead of being merged with it.
          type = result.GetDynamicBinding().GetDataType();
        }

        if (elseCondition && i + 2 > numPair){
          i++;
        } else {
          i += 2;
        }
      }

      // If no branch contributed a type, the result type stays -99.
      return new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
    }

    /// <summary>
    /// Server check
    /// </summary>
    override public bool IsServerSideFunction() {
      return isMsSql;
    }

    /// <summary>
    /// InternalDataType
    /// </summary>
    private static int MergeDataType(int type1, int type2){
      // -99 adopts the other type and equal types stay unchanged. Codes 2, 10 and 11 merge to 11
      // among themselves, and to 12 with 12. Any of them mixed with 7, 8 or 15 gives 8, and every
      // other pairing gives 16. Examples: (2,10)→11, (12,2)→12, (11,7)→8, (8,2)→8.
      int type;
      if (type1 == -99){ // if Any
        type = type2;
      } else {
        if (type1 == type2){ // if same
          type = type2;
        } else if (type1 == 12) {
          switch (type2) {
            case 2:
            case 10:
            case 11:
            case 12:
              type = 12;
              break;
            case 7:
            case 8:
            case 15:
              type = 8;
              break;
            default:
              type = 16;
              break;
          }
        } else if (type1 == 11 || type1 == 10 || type1 == 2) {
          switch (type2) {
            case 12:
              type = 12;
              break;
            case 2:
            case 10:
            case 11:
              type = 11;
              break;
            case 7:
            case 8:
            case 15:
              type = 8;
              break;
            default:
              type = 16;
              break;
          }
        } else if (type1 == 8 || type1 == 15 || type1 == 7) {
          switch (type2) {
            case 2:
            case 10:
            case 11:
            case 12:
            case 7:
            case 15:
            case 8:
              type = 8;
              break;
            default:
              type = 16;
              break;
          }
        } else {
          type = 16;
        }
      }

      return type;
    }

    /// <summary>
    /// Compare value
    /// </summary>
    private static ValueComparer comparer = new ValueComparer();

  }

  /// <summary>
  ///  ISNULL expression
  /// </summary>
  internal sealed class IsNullFunction : ArgumentCheckedFunctionBase {

    /// <summary>
    /// Server side flag
    /// </summary>
    private bool serverSide = false;
    
    public IsNullFunction() : this(false){
    }

    public IsNullFunction(bool serverSide) : base("ISNULL", -99, 2, 2){
      this.serverSide = serverSide;
    }

    /// <summary>
    /// Evaluate function
    /// </summary>
    override public object Evaluate(object[] args) {
      ValidateArgs(args);

      // Besides null, any value whose string form is empty counts as missing, so ISNULL("", 5)
      // returns 5.
      if (args[0] == null || (ValueConverter.ToStringValue(args[0], null).Length == 0)){
        return args[1];
      } else {
        return args[0];
      }
    }

    /// <summary>
    /// Prepare function
    /// </summary>
    override public IFunctionArg Prepare(IFunctionArg[] args) {
      // Type 16 is used when nothing better is known. A column binding on the first argument wins.
      int columnType = 16;
      if (args.Length > 0){
        if (args[0].GetDynamicBinding() != null){
          columnType = args[0].GetDynamicBinding().GetDataType();
        } else if (args[0].GetStaticBinding() != null){
          // If the first argument is a NULL literal, the second argument's type is used instead,
          // so ISNULL(NULL, col) takes col's type.
          if (args[0].GetStaticBinding().GetValueType() == SqlValueType.NULL && (args.Length > 1)) {
            if (args[1].GetStaticBinding() != null){
              columnType = args[1].GetStaticBinding().GetDataType();
            } else if (args[1].GetDynamicBinding() != null){
              columnType = args[1].GetDynamicBinding().GetDataType();
            }
          } else {
            columnType = args[0].GetStaticBinding().GetDataType();
          }
        }
      }

      return new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), columnType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
    }

    /// <summary>
    /// Server check
    /// </summary>
    override public bool IsServerSideFunction() {
      return serverSide;
    }

    /// <summary>
    /// Stateless flag
    /// </summary>
    override public bool IsStatelessFunction() {
      return true;
    }

  }

  /// <summary>
  /// Base class of aggregates
  /// </summary>
  internal abstract class AggregateFunction2 : ArgumentCheckedFunctionBase {

    /// <summary>
    /// Server side flag
    /// </summary>
    private bool serverSide;

    /// <summary>
    /// The argument bounds passed to the base are 1 and 1, so each aggregate takes a single
    /// argument.
    /// </summary>
    public AggregateFunction2(string name, int dataType, bool serverSide) : base(name, dataType, 1, 1){
      this.serverSide = serverSide;
    }

    /// <summary>
    /// Evaluate function
    /// </summary>
    override public abstract object Evaluate(object[] rows);

    /// <summary>
    /// Stateless flag
    /// </summary>
    override public bool IsStatelessFunction() {
      return true;
    }

    /// <summary>
    /// Is aggregate flag
    /// </summary>
    override public bool IsAggregateFunction() {
      return true;
    }

    /// <summary>
    /// Server check
    /// </summary>
    override public bool IsServerSideFunction() {
      return this.serverSide;
    }

    /// <summary>
    /// Prepare function
    /// </summary>
    override public IFunctionArg Prepare(IFunctionArg[] args) {
      // The type is derived only when the declared return type is -99, as for SUM, AVG, MIN and
      // MAX. COUNT and COUNT_BIG keep their fixed types.
      int type = this.GetReturnDataType();
      if (type == -99 && IsAggregateFunction()) {
        // A derived type needs exactly one argument. Any other count throws.
        if (args.Length != 1){
          throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Wrong list of parameters in the aggregate function {0}", new object[]{ this.GetName() }), new object[0]);
        }

        if (args[0].GetStaticBinding() != null){
          SqlValue value = args[0].GetStaticBinding();
          type = value.GetDataType();
        } else if (args[0].GetDynamicBinding() != null){
          ColumnInfo t = args[0].GetDynamicBinding();
          type = t.GetDataType();
        }

        // SUM widens integer-like types: 2 becomes 11, while 10 and 11 become 12. Other types are
        // kept.
        if (Utilities.EqualsIgnoreCase("SUM", this.GetName())){
          switch (type){
            case 2:
              type = 11;
              break;
            case 10:
            case 11:
              type = 12;
              break;
          }
        } else if (Utilities.EqualsIgnoreCase("AVG", this.GetName()) || Utilities.EqualsIgnoreCase("MEDIAN", this.GetName())){
          // AVG and MEDIAN keep types 5, 6, 7 and 17. Every other type becomes 8.
          switch (type){
            case 5:
            case 6:
            case 7:
            case 17:
              break;
            default:
              type = 8;
              break;
          }
        } else if (Utilities.EqualsIgnoreCase("COUNT", this.GetName())){
          type = 11;
        }
      }
      return new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
    }

  }

  /// <summary>
  /// COUNT
  /// </summary>
  internal sealed class CountFunction2 : AggregateFunction2 {
    public CountFunction2(bool serverSide) : base("COUNT", 11, serverSide){
    }

    /// <summary>
    /// Returns 1 for any row, whatever its content.
    /// </summary>
    override public object Evaluate(object[] rows) {
      return 1;
    }
  }

  /// <summary>
  /// COUNT_BIG
  /// </summary>
  internal sealed class CountBigFunction2 : AggregateFunction2 {

    public CountBigFunction2(bool serverSide) : base("COUNT_BIG", 12, serverSide){
    }

    override public object Evaluate(object[] rows) {
      return 1;
    }
  }

  /// <summary>
  /// SUM
  /// </summary>
  internal sealed class SumFunction2 : AggregateFunction2 {

    public SumFunction2(bool serverSide) : base("SUM", -99, serverSide){
    }

    /// <summary>
    /// SUM, MIN and MAX all return the first argument unchanged, or null when there are none.
    /// </summary>
    override public object Evaluate(object[] rows) {
      if (rows != null && rows.Length > 0){
        return rows[0];
      } else {
        return null;
      }
    }
  }

  /// <summary>
  /// AVG
  /// </summary>
  internal sealed class AverageFunction2 : AggregateFunction2 {

    public AverageFunction2(bool serverSide) : base("AVG", -99, serverSide){
    }

    override public object Evaluate(object[] rows) {
      if (rows != null && rows.Length > 0){
        // Converts the first argument to double with 0.0 as the fallback. With no arguments the
        // result is the integer 0, not a double.
        return ValueConverter.ToDouble(rows[0], 0.0);
      } else {
        return 0;
      }
    }

  }

  /// <summary>
  /// MIN
  /// </summary>
  internal sealed class MinFunction2 : AggregateFunction2 {
    public MinFunction2(bool serverSide) : base("MIN", -99, serverSide){
    }

    override public object Evaluate(object[] rows) {
      if (rows != null && rows.Length > 0){
        return rows[0];
      } else {
        return null;
      }
    }
  }

  /// <summary>
  /// MAX
  /// </summary>
  internal sealed class MaxFunction2 : AggregateFunction2 {
    public MaxFunction2(bool serverSide) : base("MAX", -99, serverSide){
    }

    override public object Evaluate(object[] rows) {
      if (rows != null && rows.Length > 0){
        return rows[0];
      } else {
        return null;
      }
    }
  }

}
