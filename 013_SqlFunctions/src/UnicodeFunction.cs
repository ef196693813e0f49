using System.Data.Common;

namespace SqlFunctions {
    /// <summary>
    /// Returns the UTF-16 code unit of the first character; a null or empty argument yields 0.
    /// </summary>
    class UnicodeFunction : ArgumentCheckedFunctionBase {
        public UnicodeFunction() : base("UNICODE", 11, 1, 1) { }
        public override object Evaluate(object[] args) {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return 0;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            if (string.IsNullOrEmpty(text))
                return 0;
            return (int)text[0];
        }
    }
}
