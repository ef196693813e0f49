/*
 * Parses and evaluates infix expressions over numbers, @p parameters and, when flag bit 1 is set,
 * quoted strings. Tokenizer splits the text into operator, literal and quoted-text tokens.
 * ExpressionNode.ParseTokens puts these through an operator stack ordered by the tens digit of
 * each operator code, building a tree of LiteralNode, TextNode, UnaryNode and BinaryNode that all
 * carry the flags given to the parser. EvaluateToString evaluates the root against a 1-based
 * parameter array and prints a number, a true/false chosen by the root's last operator, or a
 * string, with "#Error!" as the failure marker passed between nodes. Alongside the parser sit a
 * timestamp wrapper, an encoding resolver, a positioned exception, a lock-guarded LRU cache built
 * on two parallel lists, a registry of per-name type detectors and a bag of parser option fields.
 */
using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Holds one DateTime, by default the local time when the instance is built, and formats it
    /// through the FlexibleDateTime overrides.
    /// </summary>
    internal class TimestampValue : FlexibleDateTime
    {
        private DateTime value = DateTime.Now;

        public TimestampValue()
        {
        }

        public TimestampValue(DateTime dateTime)
        {
            value = dateTime;
        }

        /// <summary>
        /// Builds a local-time instance only to call ToUtc on it, so the result holds the UTC clock
        /// reading taken inside CreateUtc, not a conversion of that local value.
        /// </summary>
        public static FlexibleDateTime CreateDefault()
        {
            FlexibleDateTime result = new TimestampValue().ToUtc();
            return result;
        }

        /// <summary>
        /// Ignores the stored value: CreateUtc returns a fresh instance holding DateTime.UtcNow at
        /// the moment of the call, so two calls give slightly different times.
        /// </summary>
        public override FlexibleDateTime ToUtc()
        {
            FlexibleDateTime result = CreateUtc(null);
            return result;
        }

        /// <summary>
        /// The source argument is not read; ToUtc passes null.
        /// </summary>
        public TimestampValue CreateUtc(object source)
        {
            TimestampValue result = new TimestampValue(DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Uses DateTime.ToString with the given pattern, so standard and custom .NET date format
        /// strings apply, under the current culture.
        /// </summary>
        public override string Format(string format)
        {
            string result = value.ToString(format);
            return result;
        }
    }

    /// <summary>
    /// Wraps one resolved Encoding. Each static field resolves its name once, when the type is
    /// initialised; the three UTF-8 fields are separate objects resolved from the same name.
    /// </summary>
    internal class EncodingChoice
    {
        public static EncodingChoice Utf8 = new EncodingChoice("UTF-8");
        public static EncodingChoice Utf8Alternate = new EncodingChoice("UTF-8");
        public static EncodingChoice Utf8Backup = new EncodingChoice("UTF-8");
        public static EncodingChoice Ascii = new EncodingChoice("ASCII");
        /// <summary>
        /// A purely numeric name like this one is looked up by ResolveEncoding as a code page
        /// number rather than as an encoding name.
        /// </summary>
        public static EncodingChoice ShiftJis = new EncodingChoice("932");
        private Encoding encoding;
        public EncodingChoice(string name)
        {
            encoding = ResolveEncoding(name);
        }

        /// <summary>
        /// Picks lookup by code page or by name, then falls back in two layers: if the first lookup
        /// throws, the name is tried again with GetEncoding(string), and if that throws too,
        /// Encoding.UTF8 is returned. Every call sits inside the outer try, so the method returns
        /// an encoding instead of propagating an exception; "ASCII" goes down the name branch.
        /// </summary>
        public static Encoding ResolveEncoding(string name)
        {
            Encoding result = null;

            try
            {
                try
                {
                    // Both checks must pass for the code page path; an empty or missing name skips
                    // it and reaches UTF-8 through the IfEmpty fallback below.
                    if (!StringUtil.IsNullOrEmpty(name) && StringUtil.IsInteger(name))
                    {
                        // The -1 default is a conversion fallback; GetEncoding(-1) would throw,
                        // and the catch below then retries the text as a name.
                        int codePage = StringUtil.ToInt(name, -1);
                        result = Encoding.GetEncoding(codePage);
                    }
                    else
                    {
                        result = Encoding.GetEncoding(StringUtil.IfEmpty(name, "UTF-8"));
                    }
                }
                catch (Exception)
                {
                    // Retry by name: a numeric string whose code page lookup failed is tried again
                    // as a plain encoding name.
                    result = Encoding.GetEncoding(StringUtil.IfEmpty(name, "UTF-8"));
                }
            }
            catch (Exception)
            {
                // Last resort once the name lookup in the inner catch has thrown as well.
                result = Encoding.UTF8;
            }

            Encoding resolved = result;
            return resolved;
        }

        public override string ToString()
        {
            // Returns the encoding's display name, not the name passed to the constructor.
            string result = encoding.EncodingName;
            return result;
        }
    }

    /// <summary>
    /// Base of the parsed expression tree. Leaves are LiteralNode and TextNode, inner nodes
    /// UnaryNode and BinaryNode, and evaluation is a recursive Evaluate returning a boxed number, a
    /// string, a bool or the "#Error!" marker.
    /// </summary>
    internal abstract class ExpressionNode
    {
        /// <summary>
        /// Code of the last operator applied while parsing. ParseTokens sets it only on the root,
        /// and it stays -1 when no operator was applied, as for a single literal. EvaluateToString
        /// reads it to decide whether a numeric result prints as true/false.
        /// </summary>
        internal int Index = -1;
        /// <summary>
        /// Bit 1 lets nodes fall back to string evaluation and makes the Tokenizer read quoted
        /// text; bit 2, set on the operands of =~ and =#, makes literals evaluate to their raw
        /// text.
        /// </summary>
        protected internal int Flags = 0;
        protected internal ExpressionNode(int flags)
        {
            Flags = flags;
        }

        /// <summary>
        /// Parses with flags 0: quote characters are then read as operators and rejected, and any
        /// operation on non-numeric values gives "#Error!".
        /// </summary>
        public static ExpressionNode Parse(string expression)
        {
            ExpressionNode result = ParseTokens(expression, 0);
            return result;
        }

        /// <summary>
        /// Shunting-yard parser. Operands go straight onto one stack. An operator code's tens digit
        /// is its precedence group, lower binding tighter, and before a binary operator is pushed,
        /// stacked operators of a tighter or equal group are applied. Example "2+3*4": + (41) is
        /// pushed over the sentinel, * (31) leaves + in place because 41 is not below 40, and the
        /// final drain applies * then +, giving 2+(3*4) with Index 41. Null or empty input returns
        /// null rather than throwing.
        /// </summary>
        public static ExpressionNode ParseTokens(string expression, int flags)
        {
            bool check = !StringUtil.IsNullOrEmpty(expression);

            ExpressionNode result;

            if (!check)
            {
                result = null;
            }
            else
            {
                // Code of the most recent operator applied at a closing parenthesis or in the
                // final drain; operators applied while a new binary operator is pushed do not
                // update it.
                int lastOperator = -1;
                ValueStack operands = new ValueStack();
                ValueStack operators = new ValueStack();
                // Sentinel larger than every real code: the precedence loop's limit never exceeds
                // 120, so that loop stops on it, and the final drain ends when it surfaces.
                operators.Push(100000);
                Tokenizer tokenizer = new Tokenizer(expression, flags);
                // Starting at the sentinel value makes a leading "-" resolve to unary minus,
                // because 100000 is not the closing parenthesis code 2.
                int operatorCode = 100000;
                // Type of the previous token, -1 before the first; together with operatorCode it
                // tells GetOperatorCode whether a minus is unary or binary.
                int previousType = -1;
                try
                {
                    while (tokenizer.HasMoreInput())
                    {
                        string token = tokenizer.ReadToken();
                        // 1 = operator or parenthesis, 2 = literal (number, word, @p parameter,
                        // true/false), 3 = quoted text; -1 means the Tokenizer ended without
                        // classifying the token, as with a quote that is never closed.
                        switch (tokenizer.GetTokenType())
                        {
                            case 2:
                            {
                                operands.Push(new LiteralNode(tokenizer.GetPosition(), token, flags));
                                break;
                            }

                            case 3:
                            {
                                operands.Push(new TextNode(tokenizer.GetPosition(), token, flags));
                                break;
                            }

                            case 1:
                            {
                                // operatorCode still holds the previous operator's code here,
                                // which GetOperatorCode needs to classify a minus, and is then
                                // overwritten with this token's code.
                                operatorCode = GetOperatorCode(token, previousType, operatorCode);
                                check = operatorCode <= 10;

                                int stackedOperator;
                                if (!check)
                                {
                                    // Upper bound of the groups to apply first: the next multiple
                                    // of ten above the code. For * (31) it is 40, so stacked
                                    // unary, ** and multiplicative operators (11 to 39) are
                                    // applied, which gives left associativity within a group. For
                                    // - (42) it is 50, so 2-3-4 becomes (2-3)-4.
                                    int limit = (operatorCode / 10 + 1) * 10;

                                    check = !(limit == 20);

                                    // Power is the exception: limit 10 lets nothing pop, since no
                                    // code is both below 10 and above 10. So ** is right
                                    // associative, and 2**3**2 is 2**(3**2) = 512.
                                    if (!check)
                                    {
                                        limit = 10;
                                    }

                                    // The loop also stops at an opening parenthesis (code 1, not
                                    // above 10) or at the sentinel. The operator that stopped it
                                    // has already been popped, so it is pushed back before the new
                                    // one.
                                    while ((stackedOperator = PopOperator(operators)) < limit && stackedOperator > 10)
                                    {
                                        ApplyOperator(operands, stackedOperator, flags);
                                    }

                                    operators.Push(stackedOperator);
                                    operators.Push(operatorCode);
                                }
                                else
                                {
                                    check = !(operatorCode == 1);

                                    if (!check)
                                    {
                                        // An opening parenthesis is pushed as a barrier; the loops
                                        // never apply it because its code is not above 10.
                                        operators.Push(operatorCode);
                                    }
                                    else
                                    {
                                        check = !(operatorCode == 2);

                                        if (!check)
                                        {
                                            // Applies everything back to the matching "(", which
                                            // is popped here and dropped; the ")" itself is never
                                            // pushed.
                                            while ((stackedOperator = PopOperator(operators)) > 10)
                                            {
                                                lastOperator = stackedOperator;
                                                ApplyOperator(operands, stackedOperator, flags);
                                            }
                                        }
                                    }
                                }

                                break;
                            }

                            default:
                            {
                                // Also reached for token type -1, such as an unterminated quoted
                                // string.
                                throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
                            }
                        }

                        // Read after ReadToken, so this is the type of the token just handled.
                        previousType = tokenizer.GetTokenType();
                    }

                    // Final drain: applies the remaining operators in stack order, most recently
                    // pushed first, until the sentinel comes up.
                    while ((operatorCode = PopOperator(operators)) < 100000)
                    {
                        lastOperator = operatorCode;
                        ApplyOperator(operands, operatorCode, flags);
                    }
                }
                catch (ExpressionException ex)
                {
                    // Position -1 marks an error raised away from the tokenizer, by
                    // GetOperatorCode or ApplyOperator; it is replaced with the tokenizer's
                    // current position.
                    check = !(ex.GetPosition() == -1);
                    if (!check)
                    {
                        ex.SetPosition(tokenizer.GetPosition());
                    }

                    throw ex;
                }
                catch (Exception ex)
                {
                    // Any other failure becomes an ExpressionException at the current tokenizer
                    // position, keeping the original message.
                    throw new ExpressionException(tokenizer.GetPosition(), StringUtil.GetMessage(ex));
                }

                // A well-formed expression leaves exactly one tree; "()" for example leaves none.
                // This exception keeps position -1 because it is thrown after the catch blocks.
                check = operands.GetCount() == 1;
                if (!check)
                {
                    throw new ExpressionException(-1, "Invalid expression");
                }

                ExpressionNode root = (ExpressionNode)operands.Pop();
                // Only the root gets Index; nested nodes keep -1.
                root.Index = lastOperator;
                result = root;
            }

            return result;
        }

        public string EvaluateToString(string[] parameters)
        {
            object value = Evaluate(parameters);
            bool check = !value.Equals("#Error!");
            if (!check)
            {
                throw new ExpressionException(GetTokenIndex(), "Unable to evaluate the expr. Index: " + GetTokenIndex() + ".");
            }

            check = !IsConvertible() || IsNumeric(value);

            string result;

            if (!check)
            {
                result = value.ToString();
            }
            else
            {
                double number = ToDouble(value);

                // A non-numeric value reaches here only without flag bit 1; it became NaN above
                // and is formatted as a number, never printed as a boolean.
                check = !IsNumeric(value) || Index != 51 && Index != 52 && Index != 53 && Index != 54 && Index != 61 && Index != 62 && Index != 101 && Index != 111 && Index != 12 && Index != 63 && !(Index == 64);

                if (!check)
                {
                    // The listed operators return 1 or 0, so the "> 0" test maps them to true and
                    // false.
                    result = number > 0.0 ? "true" : "false";
                }
                else
                {
                    result = StringUtil.FormatNumber(number);
                }
            }

            return result;
        }

        /// <summary>
        /// Position used in error messages: leaves report their own token position, and operator
        /// nodes ask an operand.
        /// </summary>
        public abstract int GetTokenIndex();
        protected internal abstract object Evaluate(string[] parameters);

        protected internal bool IsConvertible()
        {
            bool result = (Flags & 1) == 1;
            return result;
        }

        protected internal bool IsMarked()
        {
            bool result = (Flags & 2) == 2;
            return result;
        }

        /// <summary>
        /// Operators sit in the ValueStack as boxed ints, so each pop unboxes.
        /// </summary>
        private static int PopOperator(ValueStack operators)
        {
            int result = (int)operators.Pop();
            return result;
        }

        /// <summary>
        /// Maps an operator token to its code. The tens digit is the precedence group used by
        /// ParseTokens: 1x unary, 2x power, 3x multiplicative, 4x additive, 5x relational, 6x
        /// equality and matching, then 7x &amp;, 8x ^, 9x |, 10x &amp;&amp; and 11x ||. Codes 1 and
        /// 2 are the parentheses. Unknown text throws with position -1, which ParseTokens fills in
        /// later.
        /// </summary>
        private static int GetOperatorCode(string op, int previousType, int previousOperator)
        {
            int code;

            if (op.Equals("("))
            {
                code = 1;
            }
            else if (op.Equals(")"))
            {
                code = 2;
            }
            else if (op.Equals("-") || op.Equals("−"))
            {
                // Binary (42) after an operand, or when the previous operator code is 2, that is
                // after a closing parenthesis. Otherwise unary (11). For example "-3" gives 11 and
                // "2-3" gives 42.
                code = previousType == 2 || previousOperator == 2 ? 42 : 11;
            }
            else if (op.Equals("!"))
            {
                // Only the prefix form exists here; "!=" reaches this method from the Tokenizer as
                // its own two-character token.
                code = 12;
            }
            else if (op.Equals("~"))
            {
                code = 13;
            }
            else if (op.Equals("**"))
            {
                code = 21;
            }
            else if (op.Equals("*"))
            {
                code = 31;
            }
            else if (op.Equals("/"))
            {
                code = 32;
            }
            else if (op.Equals("%"))
            {
                code = 33;
            }
            else if (op.Equals("\\"))
            {
                code = 34;
            }
            else if (op.Equals("+"))
            {
                code = 41;
            }
            else if (op.Equals("<"))
            {
                code = 51;
            }
            else if (op.Equals("<="))
            {
                code = 52;
            }
            else if (op.Equals(">="))
            {
                code = 53;
            }
            else if (op.Equals(">"))
            {
                code = 54;
            }
            else if (op.Equals("=="))
            {
                code = 61;
            }
            else if (op.Equals("!="))
            {
                code = 62;
            }
            else if (op.Equals("=~"))
            {
                code = 63;
            }
            else if (op.Equals("=#"))
            {
                code = 64;
            }
            else if (op.Equals("&"))
            {
                code = 71;
            }
            else if (op.Equals("^"))
            {
                code = 81;
            }
            else if (op.Equals("|"))
            {
                code = 91;
            }
            else if (op.Equals("&&"))
            {
                code = 101;
            }
            else if (op.Equals("||"))
            {
                code = 111;
            }
            else
            {
                throw new ExpressionException(-1, "Cannot parse operator: " + op + ".");
            }

            return code;
        }

        /// <summary>
        /// Reverse lookup used only to build error messages. Codes 11 and 42 both print as "-", and
        /// any other code, the sentinel included, throws.
        /// </summary>
        private static string GetOperatorName(int operatorCode)
        {
            string name;

            switch (operatorCode)
            {
                case 1:
                {
                    name = "(";
                    break;
                }

                case 2:
                {
                    name = ")";
                    break;
                }

                case 11:
                {
                    name = "-";
                    break;
                }

                case 12:
                {
                    name = "!";
                    break;
                }

                case 13:
                {
                    name = "~";
                    break;
                }

                case 21:
                {
                    name = "**";
                    break;
                }

                case 31:
                {
                    name = "*";
                    break;
                }

                case 32:
                {
                    name = "/";
                    break;
                }

                case 33:
                {
                    name = "%";
                    break;
                }

                case 34:
                {
                    name = "\\";
                    break;
                }

                case 41:
                {
                    name = "+";
                    break;
                }

                case 42:
                {
                    name = "-";
                    break;
                }

                case 51:
                {
                    name = "<";
                    break;
                }

                case 52:
                {
                    name = "<=";
                    break;
                }

                case 53:
                {
                    name = ">=";
                    break;
                }

                case 54:
                {
                    name = ">";
                    break;
                }

                case 61:
                {
                    name = "==";
                    break;
                }

                case 62:
                {
                    name = "!=";
                    break;
                }

                case 63:
                {
                    name = "=~";
                    break;
                }

                case 64:
                {
                    name = "=#";
                    break;
                }

                case 71:
                {
                    name = "&";
                    break;
                }

                case 81:
                {
                    name = "^";
                    break;
                }

                case 91:
                {
                    name = "|";
                    break;
                }

                case 101:
                {
                    name = "&&";
                    break;
                }

                case 111:
                {
                    name = "||";
                    break;
                }

                default:
                {
                    throw new ExpressionException(-1, "Unknown operator index.");
                }
            }

            return name;
        }

        /// <summary>
        /// Builds one tree node from the top of the operand stack. The first pop is the operand
        /// pushed last, which for a binary operator is the right-hand side: for "5-2" the node is
        /// BinaryNode(42, right 2, left 5). Codes 11, 12 and 13 take one operand and every other
        /// code takes two; a short stack throws "Missing operands" with position -1.
        /// </summary>
        private static void ApplyOperator(ValueStack operands, int operatorCode, int flags)
        {
            bool check = operands.GetCount() >= 1;
            if (!check)
            {
                throw new ExpressionException(-1, "Missing operands for " + GetOperatorName(operatorCode) + ".");
            }

            ExpressionNode operand = (ExpressionNode)operands.Pop();
            check = operatorCode != 11 && operatorCode != 12 && !(operatorCode == 13);

            if (!check)
            {
                operands.Push(new UnaryNode(operatorCode, operand, flags));
            }
            else
            {
                check = operands.GetCount() >= 1;
                if (!check)
                {
                    throw new ExpressionException(-1, "Missing operands for " + GetOperatorName(operatorCode) + ".");
                }

                ExpressionNode other = (ExpressionNode)operands.Pop();
                operands.Push(new BinaryNode(operatorCode, operand, other, flags));
            }
        }

        /// <summary>
        /// Only boxed double and int count as numbers; numeric text, bools and other numeric types
        /// do not.
        /// </summary>
        protected internal static bool IsNumeric(object value)
        {
            bool result = value is double || value is int;
            return result;
        }

        /// <summary>
        /// Anything other than a boxed double or int becomes NaN rather than throwing.
        /// </summary>
        protected internal static double ToDouble(object value)
        {
            double result;

            bool check = !(value is double);

            if (!check)
            {
                result = (double)value;
            }
            else
            {
                check = !(value is int);

                if (!check)
                {
                    result = Convert.ToDouble(value);
                }
                else
                {
                    result = double.NaN;
                }
            }

            return result;
        }
    }

    internal sealed class LiteralNode : ExpressionNode
    {
        /// <summary>
        /// Tokenizer position recorded when this token was read, reported in errors.
        /// </summary>
        internal int TokenIndex;
        private string text;
        public LiteralNode(int tokenIndex, string text, int flags) : base(flags)
        {
            TokenIndex = tokenIndex;
            this.text = text;
        }

        protected internal override object Evaluate(string[] parameters)
        {
            try
            {
                bool check;

                if (text.StartsWith("@p"))
                {
                    string indexText = StringUtil2.SubstringFrom(text, 2);
                    // Parameter numbers are 1-based; a failed conversion gives -1, which becomes
                    // -2 here and fails the range check.
                    int index = StringUtil.ToInt(indexText, -1) - 1;
                    check = parameters != null && parameters.Length > index && index > -1;

                    if (check)
                    {
                        string value = parameters[index];

                        try
                        {
                            check = StringUtil.IsNullOrEmpty(value) || IsMarked() || IsQuoted(value);

                            if (!check)
                            {
                                return StringUtil.ParseDouble(value, 0.0);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Reached by values that skip parsing and by values whose parse threw;
                        // Unquote leaves unquoted text unchanged.
                        return Unquote(value);
                    }
                }

                check = !IsMarked();

                if (!check)
                {
                    // Under =~ and =#, the literal keeps its text, so a pattern token such as a.b
                    // is not turned into a number.
                    return text;
                }

                return StringUtil.ToDouble(text, 0.0);
            }
            catch (Exception ex)
            {
                // Wraps any failure with this token's position; the message mentions double
                // conversion whichever step failed.
                throw new ExpressionException(TokenIndex, "Unable to convert the value [" + text + "] to a double.", ex);
            }
        }

        public override int GetTokenIndex()
        {
            int result = TokenIndex;
            return result;
        }

        /// <summary>
        /// True only for text of at least two characters that starts and ends with the same quote
        /// character; a lone "'" is not quoted.
        /// </summary>
        private static bool IsQuoted(string value)
        {
            bool result = !StringUtil.IsNullOrEmpty(value) && (value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2 || value.StartsWith("\"") && value.EndsWith("\"") && !(value.Length < 2));
            return result;
        }

        private static string Unquote(string value)
        {
            string result;
            bool check = !IsQuoted(value);

            if (!check)
            {
                // Takes the range from index 1 to Length-1, dropping the enclosing quotes: "'ab'"
                // becomes "ab".
                result = StringUtil2.SubstringRange(value, 1, value.Length - 1);
            }
            else
            {
                result = value;
            }

            return result;
        }
    }

    /// <summary>
    /// Leaf for quoted text (token type 3). The Tokenizer has already removed the quotes and escape
    /// backslashes, so Evaluate returns the content as is and ignores the parameters.
    /// </summary>
    internal sealed class TextNode : ExpressionNode
    {
        internal int TokenIndex;
        private string text;
        public TextNode(int tokenIndex, string text, int flags) : base(flags)
        {
            TokenIndex = tokenIndex;
            this.text = text;
        }

        protected internal override object Evaluate(string[] parameters)
        {
            object result = text;
            return result;
        }

        public override int GetTokenIndex()
        {
            int result = TokenIndex;
            return result;
        }
    }

    internal sealed class UnaryNode : ExpressionNode
    {
        private int operatorCode;
        private ExpressionNode operand;
        public UnaryNode(int operatorCode, ExpressionNode operand, int flags) : base(flags)
        {
            this.operatorCode = operatorCode;
            this.operand = operand;
        }

        /// <summary>
        /// For a numeric operand, 11 negates to a double, 12 returns int 1 when the value is at
        /// most 0 and 0 when it is positive, and 13 truncates to int and flips the bits, so ~5 is
        /// -6 and ~2.9 is -3. A non-numeric operand is accepted only for "!" with flag bit 1, where
        /// "true" or "false" (compared through StringUtil.EqualsIgnoreCase) gives the opposite
        /// bool. These bool results are not counted as numbers by IsNumeric. Any other case yields
        /// "#Error!".
        /// </summary>
        protected internal override object Evaluate(string[] parameters)
        {
            object value = operand.Evaluate(parameters);

            bool check = !IsNumeric(value);

            object result;

            if (!check)
            {
                double number = ToDouble(value);

                switch (operatorCode)
                {
                    case 11:
                    {
                        result = 0.0 - number;
                        break;
                    }

                    case 12:
                    {
                        result = number > 0.0 ? 0 : 1;
                        break;
                    }

                    case 13:
                    {
                        int bits = (int)number;
                        result = ~bits;
                        break;
                    }

                    default:
                    {
                        result = "#Error!";
                        break;
                    }
                }
            }
            else
            {
                check = operatorCode != 12 || !IsConvertible() || value == null;

                if (!check)
                {
                    check = !StringUtil.EqualsIgnoreCase((string)value, "true");

                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        check = !StringUtil.EqualsIgnoreCase((string)value, "false");

                        if (!check)
                        {
                            result = true;
                        }
                        else
                        {
                            result = "#Error!";
                        }
                    }
                }
                else
                {
                    result = "#Error!";
                }
            }

            return result;
        }

        /// <summary>
        /// Reports the operand's position, since the operator node stores none of its own.
        /// </summary>
        public override int GetTokenIndex()
        {
            int result = operand.GetTokenIndex();
            return result;
        }
    }

    /// <summary>
    /// Operator node with two subtrees. The constructor takes right before left, matching the pop
    /// order in ApplyOperator.
    /// </summary>
    internal sealed class BinaryNode : ExpressionNode
    {
        private int operatorCode;
        private ExpressionNode right;
        private ExpressionNode left;
        public BinaryNode(int operatorCode, ExpressionNode right, ExpressionNode left, int flags) : base(flags)
        {
            this.right = right;
            this.left = left;
            this.operatorCode = operatorCode;
        }

        /// <summary>
        /// Evaluates right, then left. If both results are numbers, EvaluateNumbers applies the
        /// operator to doubles. Otherwise, with flag bit 1, numbers are rendered by
        /// StringUtil.FormatNumber and other values by ToString before EvaluateStrings runs;
        /// without that bit the result is "#Error!". Example with flag 1: 'ab' + 1 concatenates
        /// "ab" with the formatted 1.
        /// </summary>
        protected internal override object Evaluate(string[] parameters)
        {
            bool check = operatorCode != 63 && !(operatorCode == 64);

            if (!check)
            {
                // Sets bit 2 on both children before they are evaluated, so literal operands of =~
                // and =# return raw text; the bit stays set on those nodes after this call.
                right.Flags |= 2;
                left.Flags |= 2;
            }

            object rightValue = right.Evaluate(parameters);
            object leftValue = left.Evaluate(parameters);

            check = IsNumeric(rightValue) && IsNumeric(leftValue);

            object result;

            if (!check)
            {
                check = IsConvertible();

                if (!check)
                {
                    result = "#Error!";
                }
                else
                {
                    result = EvaluateStrings(IsNumeric(rightValue) ? StringUtil.FormatNumber(ToDouble(rightValue)) : rightValue.ToString(), IsNumeric(leftValue) ? StringUtil.FormatNumber(ToDouble(leftValue)) : leftValue.ToString());
                }
            }
            else
            {
                result = EvaluateNumbers(ToDouble(rightValue), ToDouble(leftValue));
            }

            return result;
        }

        /// <summary>
        /// String forms of the operators. Each returns int 1 or 0, except + which concatenates left
        /// then right. The relational operators use string.CompareTo, which compares under the
        /// current culture, while == and != use ordinal Equals. Operators without a string form,
        /// such as - or *, give "#Error!".
        /// </summary>
        private object EvaluateStrings(string right, string left)
        {
            object result;

            switch (operatorCode)
            {
                case 41:
                {
                    result = left + right;
                    break;
                }

                case 51:
                {
                    result = left.CompareTo(right) < 0 ? 1 : 0;
                    break;
                }

                case 52:
                {
                    int outcome;

                    if (left.CompareTo(right) > 0)
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 53:
                {
                    int outcome;

                    if (left.CompareTo(right) < 0)
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 54:
                {
                    result = left.CompareTo(right) > 0 ? 1 : 0;
                    break;
                }

                case 61:
                {
                    result = left.Equals(right) ? 1 : 0;
                    break;
                }

                case 62:
                {
                    result = left.Equals(right) ? 0 : 1;
                    break;
                }

                case 63:
                {
                    // Left is the text being tested and right is the wildcard pattern.
                    result = WildcardMatcher.MatchPattern(left, right) ? 1 : 0;
                    break;
                }

                case 64:
                {
                    // Right is compiled as a regular expression on every evaluation; Match
                    // succeeds when the pattern occurs anywhere in left unless the pattern itself
                    // is anchored.
                    result = new System.Text.RegularExpressions.Regex(right).Match(left).Success ? 1 : 0;
                    break;
                }

                case 101:
                {
                    try
                    {
                        int outcome;

                        // Both sides go through StringUtil.ToBoolean with false as the default; if
                        // that throws, the fallback below counts a side as true when it is
                        // non-empty.
                        if (!StringUtil.ToBoolean(left, false) || !StringUtil.ToBoolean(right, false))
                        {
                            outcome = 0;
                        }
                        else
                        {
                            outcome = 1;
                        }

                        result = outcome;
                    }
                    catch (Exception)
                    {
                        int outcome;

                        if (StringUtil.IsNullOrEmpty(left) || StringUtil.IsNullOrEmpty(right))
                        {
                            outcome = 0;
                        }
                        else
                        {
                            outcome = 1;
                        }

                        result = outcome;
                    }

                    break;
                }

                case 111:
                {
                    try
                    {
                        int outcome;

                        // True when either side converts to true; if conversion throws, true when
                        // either side is non-empty.
                        if (!StringUtil.ToBoolean(left, false) && !StringUtil.ToBoolean(right, false))
                        {
                            outcome = 0;
                        }
                        else
                        {
                            outcome = 1;
                        }

                        result = outcome;
                    }
                    catch (Exception)
                    {
                        int outcome;

                        if (StringUtil.IsNullOrEmpty(left) && StringUtil.IsNullOrEmpty(right))
                        {
                            outcome = 0;
                        }
                        else
                        {
                            outcome = 1;
                        }

                        result = outcome;
                    }

                    break;
                }

                default:
                {
                    result = "#Error!";
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Numeric forms of the operators. Comparisons and logical operators return int 1 or 0;
        /// arithmetic returns a double, except integer division. The bitwise operators truncate
        /// both sides to int first, so 6.7 &amp; 3 is 6 &amp; 3 = 2.
        /// </summary>
        private object EvaluateNumbers(double right, double left)
        {
            object result;

            switch (operatorCode)
            {
                case 21:
                {
                    result = Math.Pow(left, right);
                    break;
                }

                case 31:
                {
                    result = left * right;
                    break;
                }

                case 32:
                {
                    // Floating-point division: a zero divisor gives an infinity or NaN instead of
                    // an exception.
                    result = left / right;
                    break;
                }

                case 33:
                {
                    // The remainder keeps the sign of the left side: -7 % 3 is -1.
                    result = left % right;
                    break;
                }

                case 34:
                {
                    // Truncates the double quotient toward zero, so 7 \ 2 is 3 and -7 \ 2 is -3.
                    result = (int)(left / right);
                    break;
                }

                case 41:
                {
                    result = left + right;
                    break;
                }

                case 42:
                {
                    result = left - right;
                    break;
                }

                case 51:
                {
                    // Any comparison involving NaN is false, so NaN < x and NaN == NaN give 0
                    // while != gives 1.
                    result = left < right ? 1 : 0;
                    break;
                }

                case 52:
                {
                    int outcome;

                    if (!(left <= right))
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 53:
                {
                    int outcome;

                    if (!(left >= right))
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 54:
                {
                    result = left > right ? 1 : 0;
                    break;
                }

                case 61:
                {
                    result = left == right ? 1 : 0;
                    break;
                }

                case 62:
                {
                    int outcome;

                    if (left == right)
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 71:
                {
                    int rightBits = (int)right;
                    int leftBits = (int)left;
                    result = leftBits & rightBits;
                    break;
                }

                case 81:
                {
                    int rightBits = (int)right;
                    int leftBits = (int)left;
                    result = leftBits ^ rightBits;
                    break;
                }

                case 91:
                {
                    int rightBits = (int)right;
                    int leftBits = (int)left;
                    result = leftBits | rightBits;
                    break;
                }

                case 101:
                {
                    int outcome;

                    // Only values above zero count as true, so -1 && 1 gives 0.
                    if (!(left > 0.0) || !(right > 0.0))
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                case 111:
                {
                    int outcome;

                    if (!(left > 0.0) && !(right > 0.0))
                    {
                        outcome = 0;
                    }
                    else
                    {
                        outcome = 1;
                    }

                    result = outcome;
                    break;
                }

                default:
                {
                    // Reached by codes with no numeric form, including =~ and =# when both
                    // operands produced numbers.
                    result = "#Error!";
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to the left operand, so errors from an operator point at its left side.
        /// </summary>
        public override int GetTokenIndex()
        {
            int result = left.GetTokenIndex();
            return result;
        }
    }

    /// <summary>
    /// Splits the expression into tokens, one per ReadToken call, keeping the read position and the
    /// type of the last token for ParseTokens.
    /// </summary>
    internal sealed class Tokenizer
    {
        private string expression;
        private int position;
        /// <summary>
        /// -1 until the token is classified, then 1 operator, 2 literal or 3 quoted text; reset at
        /// the start of each ReadToken.
        /// </summary>
        private int tokenType;
        /// <summary>
        /// Only bit 1 is read here; it turns on quoted-string scanning.
        /// </summary>
        private int flags = 0;
        public Tokenizer(string expression, int flags)
        {
            // Positions reported later refer to this normalised text.
            this.expression = StringUtil.Normalize(expression);
            position = 0;
            tokenType = -1;
            this.flags = flags;
        }

        public bool HasMoreInput()
        {
            bool result = !StringUtil.IsNullOrEmpty(expression) && position < expression.Length;
            return result;
        }

        /// <summary>
        /// Reads one token from the current position. A literal grows over digits, '.', '@' and
        /// letters and ends at the first other character, which is left for the next call.
        /// Whitespace is skipped without ending the token, so "12 34" reads as the single literal
        /// 1234. An operator is one character, or two for **, &lt;=, &gt;=, ==, =~, =#, !=,
        /// &amp;&amp; and ||, and is returned at once.
        /// </summary>
        public string ReadToken()
        {
            bool check = HasMoreInput();

            if (!check)
            {
                return null;
            }

            tokenType = -1;
            SqlTextBuilder builder = new SqlTextBuilder();
            // 0 outside quotes, 1 inside single quotes, 2 inside double quotes, 3 and 4 right
            // after a backslash inside single or double quotes.
            int quoteState = 0;

            while (position < expression.Length)
            {
                char current = expression[position];

                check = (flags & 1) == 0;

                if (!check)
                {
                    check = !(quoteState == 0);

                    if (!check)
                    {
                        check = !(current == '\'');

                        if (!check)
                        {
                            // The opening quote is skipped, not stored.
                            quoteState = 1;
                        }
                        else
                        {
                            check = !(current == '"');

                            if (!check)
                            {
                                quoteState = 2;
                            }
                        }

                        check = quoteState == 0;

                        if (!check)
                        {
                            ++position;

                            continue;
                        }
                    }
                    else
                    {
                        // A backslash starts an escape and is dropped; the next character is
                        // stored whatever it is, so 'it\'s' yields it's.
                        check = current != '\\' || quoteState == 3 || quoteState == 4;

                        if (!check)
                        {
                            quoteState = quoteState == 1 ? 3 : 4;
                        }
                        else
                        {
                            // Only a matching, unescaped quote closes the string; a double quote
                            // inside single quotes is ordinary text.
                            check = (quoteState != 1 || current != '\'') && (quoteState != 2 || !(current == '"'));

                            if (!check)
                            {
                                ++position;

                                // A quote opened after literal characters keeps type 2, so the
                                // quoted part is joined to that literal.
                                check = !(tokenType == -1);

                                if (!check)
                                {
                                    tokenType = 3;
                                }

                                return builder.ToString();
                            }

                            // After the escaped character has been handled, the state returns to
                            // plain quoted text.
                            check = !(quoteState == 3);

                            if (!check)
                            {
                                quoteState = 1;
                            }

                            check = !(quoteState == 4);

                            if (!check)
                            {
                                quoteState = 2;
                            }

                            builder.Append(current);
                        }

                        ++position;

                        continue;
                    }
                }

                check = !char.IsWhiteSpace(current);

                if (!check)
                {
                    ++position;

                    continue;
                }

                check = !char.IsDigit(current) && current != '.' && !(current == '@');

                if (!check)
                {
                    check = !(tokenType == -1);

                    if (!check)
                    {
                        tokenType = 2;
                    }

                    check = !(tokenType == 2);

                    if (!check)
                    {
                        // A number starting with '.' gets a leading zero, so ".5" is stored as
                        // "0.5".
                        check = current != '.' || builder.GetLength() != 0;

                        if (!check)
                        {
                            builder.Append('0');
                        }

                        builder.Append(current);
                    }
                    else
                    {
                        check = !(tokenType == 1);

                        if (!check)
                        {
                            return builder.ToString();
                        }
                    }

                    ++position;

                    continue;
                }

                check = !char.IsLetter(current);

                if (!check)
                {
                    check = !(tokenType == -1);

                    if (!check)
                    {
                        tokenType = 2;
                    }

                    // Letters extend an existing literal, as in "@p1" or "1e5"; the words true and
                    // false are checked only at the start of a token.
                    check = builder.GetLength() <= 0;

                    if (!check)
                    {
                        builder.Append(current);
                    }
                    else
                    {
                        // Matched ignoring case and returned as the literals "1" and "0";
                        // tokenType is already 2 at this point.
                        check = !TryConsume("true");

                        if (!check)
                        {
                            return "1";
                        }

                        check = !TryConsume("false");

                        if (!check)
                        {
                            return "0";
                        }

                        builder.Append(current);
                    }
                }
                else
                {
                    // Any other character is an operator or a parenthesis.
                    check = !(tokenType == -1);

                    if (!check)
                    {
                        tokenType = 1;
                    }

                    check = !(tokenType == 1);

                    if (!check)
                    {
                        builder.Append(current);

                        switch (current)
                        {
                            case '*':
                            {
                                TryAppendNext(builder, '*');

                                break;
                            }

                            case '<':
                            {
                                TryAppendNext(builder, '=');

                                break;
                            }

                            case '>':
                            {
                                TryAppendNext(builder, '=');

                                break;
                            }

                            case '=':
                            {
                                // A lone '=' is not an operator and throws, with the position one
                                // past the '='.
                                check = TryAppendNext(builder, '=') || TryAppendNext(builder, '~') || TryAppendNext(builder, '#');

                                if (!check)
                                {
                                    throw new ExpressionException(position + 1, "Unknown operator.");
                                }

                                break;
                            }

                            case '!':
                            {
                                TryAppendNext(builder, '=');

                                break;
                            }

                            case '&':
                            {
                                TryAppendNext(builder, '&');

                                break;
                            }

                            case '|':
                            {
                                TryAppendNext(builder, '|');

                                break;
                            }
                        }

                        // Steps past the operator's last character; TryAppendNext has already
                        // moved onto the second character when there was one.
                        ++position;

                        return builder.ToString();
                    }

                    check = !(tokenType == 2);

                    // An operator character ends a pending literal without being consumed, so the
                    // next call reads it as the operator.
                    if (!check)
                    {
                        return builder.ToString();
                    }
                }

                ++position;
            }

            // End of input returns whatever was collected; an unterminated quote leaves tokenType
            // -1, which ParseTokens reports as an unknown token.
            return builder.ToString();
        }

        /// <summary>
        /// Index in the normalised text where the next read starts.
        /// </summary>
        public int GetPosition()
        {
            int result = position;
            return result;
        }

        public int GetTokenType()
        {
            int result = tokenType;
            return result;
        }

        /// <summary>
        /// Compares the next word.Length characters with word after lowercasing both, and advances
        /// past them only on a match; too little remaining input counts as no match.
        /// </summary>
        private bool TryConsume(string word)
        {
            int length = word.Length;
            bool check = expression.Length < position + length;

            if (!check)
            {
                check = !StringUtil2.SubstringRange(expression, position, position + length).ToLower().Equals(word.ToLower());

                if (!check)
                {
                    position += length;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks one character past the current position. On a match it appends that character and
        /// moves onto it, leaving the final step past it to the caller.
        /// </summary>
        private bool TryAppendNext(SqlTextBuilder builder, char next)
        {
            bool result;

            bool check = position + 1 >= expression.Length || !(expression[position + 1] == next);

            if (!check)
            {
                builder.Append(next);
                ++position;
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
    }

    /// <summary>
    /// Carries a position in the expression. -1 means not yet known; ParseTokens replaces it with
    /// the tokenizer position.
    /// </summary>
    internal class ExpressionException : Exception
    {
        private int position;
        public ExpressionException(int position, string message) : base(message)
        {
            this.position = position;
        }

        public ExpressionException(int position, string message, Exception innerException) : base(message, innerException)
        {
            this.position = position;
        }

        public int GetPosition()
        {
            int result = position;
            return result;
        }

        public void SetPosition(int position)
        {
            this.position = position;
        }
    }

    /// <summary>
    /// Has only a private constructor and no other members, so no code outside the class can create
    /// an instance.
    /// </summary>
    internal class Utilities
    {
        private Utilities()
        {
        }
    }

    /// <summary>
    /// Fixed-capacity cache held in two parallel lists, where index i of keys matches index i of
    /// values and index 0 is the most recently used entry. Both lists are guarded by locking the
    /// keys list. Example with capacity 2: Put a then Put b gives b,a; Get a moves it forward to
    /// a,b; Put c then drops the last entry, b, giving c,a.
    /// </summary>
    internal class LruCache<TKey, TValue>
    {
        private int capacity;
        private GrowList<TKey> keys;
        private GrowList<TValue> values;
        /// <summary>
        /// Default capacity is 20 entries.
        /// </summary>
        public LruCache() : this(20)
        {
        }

        public LruCache(int capacity)
        {
            this.capacity = capacity;
            keys = new GrowList<TKey>(capacity);
            values = new GrowList<TValue>(capacity);
        }

        /// <summary>
        /// Takes the same lock as Put and Get, so the check does not run while they are rearranging
        /// the lists.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            bool result;

            lock (keys)
            {
                result = keys.Contains(key);
            }

            return result;
        }

        /// <summary>
        /// Moves the entry to the front, so a read counts as use. A missing key throws LogException
        /// rather than returning a default; TryGet avoids that.
        /// </summary>
        public TValue Get(TKey key)
        {
            TValue result;

            lock (keys)
            {
                int index = keys.IndexOf(key);

                bool check = index >= 0;

                if (!check)
                {
                    throw new LogException("LRUCache", "Invalid key.");
                }

                TValue value = values.GetItemAt(index);

                keys.RemoveItemAt(index);
                values.RemoveItemAt(index);

                keys.InsertItem(key, 0);
                values.InsertItem(value, 0);

                result = value;
            }

            return result;
        }

        /// <summary>
        /// An existing key is removed and reinserted at the front with the new value, so the count
        /// does not change. A new key first evicts the last entry when the count has reached
        /// capacity.
        /// </summary>
        public void Put(TKey key, TValue value)
        {
            lock (keys)
            {
                int index = keys.IndexOf(key);

                bool check = index < 0;

                if (!check)
                {
                    keys.RemoveItemAt(index);
                    values.RemoveItemAt(index);
                }
                else
                {
                    check = !(keys.GetCount() == capacity);

                    if (!check)
                    {
                        keys.RemoveItemAt(keys.GetCount() - 1);
                        values.RemoveItemAt(values.GetCount() - 1);
                    }
                }

                keys.InsertItem(key, 0);
                values.InsertItem(value, 0);
            }
        }

        /// <summary>
        /// result is a one-slot holder for the value, since the return value only says whether the
        /// key was found; a null or empty array throws.
        /// </summary>
        public bool TryGet(TKey key, TValue[] result)
        {
            bool check = result != null && !(result.Length < 1);

            if (!check)
            {
                throw new LogException("LRUCache", "No space to return value.");
            }

            check = ContainsKey(key);

            if (!check)
            {
                return false;
            }

            lock (keys)
            {
                // Checked again inside the lock because another thread may evict the key between
                // the first check and taking the lock. C# locks are reentrant, so ContainsKey and
                // Get can take the same lock again here.
                check = ContainsKey(key);

                if (!check)
                {
                    return false;
                }

                result[0] = Get(key);
            }

            return true;
        }
    }

    /// <summary>
    /// Keeps one FieldTypeDetector per name and forwards values to it, creating the detector on
    /// first use.
    /// </summary>
    internal class SettingsRegistry
    {
        private TypedHashtable<string, FieldTypeDetector> detectors;
        /// <summary>
        /// Names in the order ResolveValue first created their detectors; SetValue does not add to
        /// it.
        /// </summary>
        private RecordList<string> names;
        private ParserOptions options;
        public SettingsRegistry() : this(new ParserOptions())
        {
        }

        public SettingsRegistry(ParserOptions options)
        {
            detectors = new TypedHashtable<string, FieldTypeDetector>();
            names = new RecordList<string>();
            this.options = options;
        }

        /// <summary>
        /// Returns the registry's own table, so changes made through it affect later lookups.
        /// </summary>
        public TypedHashtable<string, FieldTypeDetector> GetEntries()
        {
            TypedHashtable<string, FieldTypeDetector> result = detectors;
            return result;
        }

        /// <summary>
        /// The type name the detector currently reports, or "unknown" for a name with no detector.
        /// </summary>
        public string GetValue(string name)
        {
            string result;
            bool check = !detectors.ContainsKey(name);

            if (!check)
            {
                result = detectors.GetItem(name).GetTypeName();
            }
            else
            {
                result = "unknown";
            }

            return result;
        }

        /// <summary>
        /// Feeds value to the detector for name and returns what it reports. For a new name, the
        /// detector is created with this registry's options, stored, and the name is appended to
        /// names.
        /// </summary>
        public string ResolveValue(string name, string value)
        {
            string result;

            bool check = !detectors.ContainsKey(name);

            if (!check)
            {
                result = detectors.GetItem(name).Detect(value);
            }
            else
            {
                FieldTypeDetector detector = new FieldTypeDetector(name, options);
                string detected = detector.Detect(value);

                detectors.Put(name, detector);

                names.Add(name);

                result = detected;
            }

            return result;
        }

        /// <summary>
        /// Applies a type name directly. A detector created here uses the one-argument constructor,
        /// without this registry's options, and its name is not recorded in names.
        /// </summary>
        public void SetValue(string name, string typeName)
        {
            bool check = !detectors.ContainsKey(name);

            if (!check)
            {
                detectors.GetItem(name).ApplyTypeName(typeName);
            }
            else
            {
                FieldTypeDetector detector = new FieldTypeDetector(name);
                detector.ApplyTypeName(typeName);
                detectors.Put(name, detector);
            }
        }
    }

    /// <summary>
    /// Plain option fields with their defaults; within the code here, an instance is only handed to
    /// FieldTypeDetector by SettingsRegistry.
    /// </summary>
    internal class ParserOptions
    {
        public bool TrimValues = true;
        public bool AllowImplicitMultiply = true;
        public bool AllowBinaryLiterals = true;
        public bool AllowUnicodeMinus = true;
        public bool CaseSensitive = true;
        public bool AllowScientific = true;
        public bool AllowBooleanWords = true;
        public bool AllowEmptyOperands = true;
        public bool StrictMode = false;
        public bool AllowOctal = false;
        public string ArgumentPrefix = "";
        public string[] Delimiters = new string[0];
        public ParserOptions()
        {
        }
    }
}
