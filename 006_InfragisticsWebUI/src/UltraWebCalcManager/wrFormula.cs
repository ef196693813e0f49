using Infragistics.WebUI.CalcEngine;
using System;
using System.Collections;

namespace Infragistics.WebUI.UltraWebCalcManager {
    /// <summary>
    /// Represents the wrFormula object for the web calc manager.
    /// </summary>
    public class wrFormula {
        /// <summary>
        /// While formulaText is non-null, the formula has not been parsed yet. SetFormula nulls it,
        /// so the first member call parses once.
        /// </summary>
        UltraWebCalcManager calcManager;
        CalculateFormulaReference reference;
        UltraCalcFormula formulaObj;
        Hashtable valueTokens;
        string formulaText;

        /// <summary>
        /// Initializes a new instance of the wrFormula class.
        /// </summary>
        /// <param name="formulaText">The formula text in string format.</param>
        public wrFormula(string formulaText) {
            calcManager = new UltraWebCalcManager();
            this.formulaText = formulaText;
        }

        /// <summary>
        /// Initializes a new instance of the wrFormula class.
        /// </summary>
        /// <param name="formulaText">The formula text in string format.</param>
        /// <param name="assembly">The assembly that holds the user-defined functions.</param>
        public wrFormula(string formulaText, System.Reflection.Assembly assembly) {
            calcManager = new UltraWebCalcManager();
            // The library is registered before any parsing, because parsing waits for the first
            // member call.
            calcManager.RegisterUserDefinedFunctionLibrary(assembly);
            this.formulaText = formulaText;
        }

        private void SetFormula() {
            reference = new CalculateFormulaReference(calcManager, calcManager.CalcEngine, this.formulaText);
            formulaText = null;

            formulaObj = (UltraCalcFormula)reference.Formula;
            // On a syntax error valueTokens stays null. Every caller checks HasSyntaxError before
            // reading it.
            if (formulaObj.HasSyntaxError)
                return;

            // create key/value-token list
            valueTokens = new Hashtable();
            foreach (UltraCalcFormulaToken token in formulaObj.Tokens.TokenArray) {
                if (token.Type == UltraCalcFormulaTokenType.Value) {
                    UltraCalcValueToken valType = (UltraCalcValueToken)token;
                    // Literals with the same text share one key, so one SetTokenValue call
                    // replaces all of them.
                    string key = valType.Value.ToString();

                    // add key to value-token pair
                    if (!valueTokens.ContainsKey(key))
                        valueTokens.Add(key, new ArrayList());

                    // add token index to key
                    ArrayList value = (ArrayList)valueTokens[key];
                    value.Add(formulaObj.Tokens.TokenArray.IndexOf(valType));
                }
            }
        }

        /// <summary>
        /// Sets the token value.
        /// </summary>
        /// <param name="tokenKey">The text of the value tokens to replace.</param>
        /// <param name="tokenValue">The new value for those tokens.</param>
        public void SetTokenValue(string tokenKey, object tokenValue) {
            if (formulaText != null)
                SetFormula();

            if (formulaObj.HasSyntaxError)
                return;

            // check for replaceable value from tokenKey
            ArrayList tokenList = (ArrayList)valueTokens[tokenKey];
            if (tokenList != null) {
                // find token index 
                foreach (int index in tokenList) {
                    // create new token value
                    UltraCalcValue value = new UltraCalcValue(tokenValue);
                    formulaObj.Tokens.TokenArray[index] = new UltraCalcValueToken(value);
                }
            }
        }
        /// <summary>
        /// Gets a value that indicates whether the wrFormula has a syntax error.
        /// </summary>
        public bool HasSyntaxError {
            get {
                if (formulaText != null)
                    SetFormula();

                return formulaObj.HasSyntaxError;
            }
        }

        /// <summary>
        /// Evaluates the formula.
        /// </summary>
        /// <returns>The result of the formula.</returns>
        public object Evaluate() {
            if (formulaText != null)
                SetFormula();

            if (formulaObj.HasSyntaxError)
                throw new Exception("Syntax Error: " + formulaObj.SyntaxError);

            UltraCalcValue result = formulaObj.Evaluate(reference);
            object value = result.Value;
            double dVal;
            // Numeric-looking strings come back as doubles unless they start with '0'. For example
            // "42" becomes 42.0, while "007" and "0.5" stay strings.
            if (result.GetTypeCode() == System.TypeCode.String && !string.IsNullOrEmpty((string)value) && value.ToString()[0] != '0') {
                if (result.ToDouble(out dVal))
                    value = dVal;
            }
            return value;
        }

        /// <summary>
        /// Register the function for use in the calculation manager.
        /// </summary>
        /// <param name="function">The function to register.</param>
        /// <returns>Whether the function was registered.</returns>
        public bool RegisterFunction(UltraCalcUserDefinedFunction function) {
            return calcManager.RegisterUserDefinedFunction(function);
        }
    }
}
