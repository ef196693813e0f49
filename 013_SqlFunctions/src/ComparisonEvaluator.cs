/*
 * Evaluates a SQL-style comparison between two operand values. Compare dispatches on the
 * ComparisonType, and each operator helper first picks a comparison kind from the runtime types of
 * both operands. It then converts both sides through one shared ValueConverter2 and compares them
 * as text, Int64, double or date ticks. IN checks an object array element by element through the
 * equality path, and LIKE and CONTAINS work only when both sides fall into the text kind. IS
 * handles null and boolean right operands apart from equality, and each negated operator is the
 * plain negation of its positive helper.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ComparisonEvaluator
    {
        /// <summary>
        /// One static converter shared by every instance and every static helper; all operand
        /// conversions go through it.
        /// </summary>
        private static ValueConverter2 converter = new ValueConverter2();

        /// <summary>
        /// Returns the helper result for the operator. NOT_EQUAL, NOT_IN and IS_NOT just invert
        /// EQUAL, IN and IS, so any case where the positive form gives false on a null or an
        /// unmatched type makes the negated form true; for example, NOT_EQUAL with a null right
        /// operand is true.
        /// </summary>
        public bool Compare(object left, object right, ComparisonType comparison)
        {
            bool result;
            switch (comparison)
            {
                case ComparisonType.EQUAL:
                    result = ComparisonEvaluator.AreEqual(left, right);
                    return result;
                case ComparisonType.NOT_EQUAL:
                    result = !ComparisonEvaluator.AreEqual(left, right);
                    return result;
                case ComparisonType.BIGGER:
                    result = ComparisonEvaluator.IsGreater(left, right, false);
                    return result;
                case ComparisonType.BIGGER_EQUAL:
                    result = ComparisonEvaluator.IsGreater(left, right, true);
                    return result;
                case ComparisonType.SMALLER:
                    result = ComparisonEvaluator.IsLess(left, right, false);
                    return result;
                case ComparisonType.SMALLER_EQUAL:
                    result = ComparisonEvaluator.IsLess(left, right, true);
                    return result;
                case ComparisonType.IN:
                    result = ComparisonEvaluator.IsIn(left, right);
                    return result;
                case ComparisonType.NOT_IN:
                    result = !ComparisonEvaluator.IsIn(left, right);
                    return result;
                case ComparisonType.CONTAINS:
                    result = ComparisonEvaluator.ContainsText(left, right);
                    return result;
                case ComparisonType.LIKE:
                    result = ComparisonEvaluator.IsLike(left, right);
                    return result;
                case ComparisonType.IS:
                    result = ComparisonEvaluator.IsSame(left, right);
                    return result;
                case ComparisonType.IS_NOT:
                    result = !ComparisonEvaluator.IsSame(left, right);
                    return result;
            }
            // Any ComparisonType value not listed in the switch yields false.
            result = false;
            return result;
        }

        /// <summary>
        /// Maps an operand pair to a kind: 1 text, 2 Int64, 3 double, 4 date. It tests boolean,
        /// then date, then floating, then integer, and a match on either side decides. Example: int
        /// 5 against double 5.5 is kind 3, so both become doubles; int 5 against the string "5" is
        /// kind 2, so the string goes through ToInt64Value. Two nulls match none of the tests and
        /// give kind 1.
        /// </summary>
        private static int GetComparisonKind(object left, object right)
        {
            int result;
            // Booleans are tested first and share kind 2 with integers, so a boolean against a
            // double or a date is still compared as Int64 values.
            if (ComparisonEvaluator.IsBoolean(left) || ComparisonEvaluator.IsBoolean(right))
            {
                result = 2;
            }
            else
            {
                if (ComparisonEvaluator.IsDate(left) || ComparisonEvaluator.IsDate(right))
                {
                    result = 4;
                }
                else
                {
                    if (ComparisonEvaluator.IsFloating(left) || ComparisonEvaluator.IsFloating(right))
                    {
                        result = 3;
                    }
                    else
                    {
                        if (ComparisonEvaluator.IsInteger(left) || ComparisonEvaluator.IsInteger(right))
                        {
                            result = 2;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the eight built-in integer types; char is not among them and, failing the other
        /// tests too, falls into text kind 1.
        /// </summary>
        private static bool IsInteger(object value)
        {
            bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
            return result;
        }

        private static bool IsFloating(object value)
        {
            bool result = value is float || value is double || value is decimal;
            return result;
        }

        private static bool IsDate(object value)
        {
            bool result = value is FlexibleDateTime;
            return result;
        }

        private static bool IsBoolean(object value)
        {
            bool result = value is bool;
            return result;
        }

        /// <summary>
        /// Compares per kind: text through Utilities.EqualsInvariant, integers as Int64, floating
        /// values as double and dates by Ticks. In kinds 1 to 4 a null right operand gives false
        /// before any conversion, so AreEqual(null, null) is false; IS is the operator that matches
        /// null against null.
        /// </summary>
        private static bool AreEqual(object left, object right)
        {
            int kind = ComparisonEvaluator.GetComparisonKind(left, right);
            bool result;
            if (kind == 1)
            {
                if (right == null)
                {
                    result = false;
                    return result;
                }
                string leftText = ComparisonEvaluator.converter.ToStringValue(left, "");
                string rightText = ComparisonEvaluator.converter.ToStringValue(right, "");
                result = Utilities.EqualsInvariant(leftText, rightText);
            }
            else
            {
                if (kind == 2)
                {
                    if (right == null)
                    {
                        result = false;
                        return result;
                    }
                    long leftLong = ComparisonEvaluator.converter.ToInt64Value(left, 0L);
                    long rightLong = ComparisonEvaluator.converter.ToInt64Value(right, 0L);
                    result = (leftLong == rightLong);
                }
                else
                {
                    if (kind == 3)
                    {
                        if (right == null)
                        {
                            result = false;
                            return result;
                        }
                        double leftDouble = ComparisonEvaluator.converter.ToDouble(left, 0.0);
                        double rightDouble = ComparisonEvaluator.converter.ToDouble(right, 0.0);
                        // A NaN on either side makes this false, so NOT_EQUAL is then true.
                        result = (leftDouble == rightDouble);
                    }
                    else
                    {
                        if (kind == 4)
                        {
                            if (right == null)
                            {
                                result = false;
                                return result;
                            }
                            FlexibleDateTime leftDate = ComparisonEvaluator.converter.ToDateValue(left, null);
                            FlexibleDateTime rightDate = ComparisonEvaluator.converter.ToDateValue(right, null);
                            // An operand that converts to null gives false before Ticks is
                            // reached.
                            if (leftDate == null || rightDate == null)
                            {
                                result = false;
                                return result;
                            }
                            long leftTicks = leftDate.Ticks();
                            long rightTicks = rightDate.Ticks();
                            result = (leftTicks == rightTicks);
                        }
                        else
                        {
                            result = (left == right);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Kinds are picked as in AreEqual, and orEqual turns &gt; into &gt;=. Kinds outside 1 to 4
        /// give false. In the date kind, a converted value that is null gives false.
        /// </summary>
        private static bool IsGreater(object left, object right, bool orEqual)
        {
            int kind = ComparisonEvaluator.GetComparisonKind(left, right);
            bool result;
            if (kind == 1)
            {
                if (right == null)
                {
                    result = false;
                    return result;
                }
                string value = ComparisonEvaluator.converter.ToStringValue(left, "");
                string strB = ComparisonEvaluator.converter.ToStringValue(right, "");
                // string.CompareTo compares with the current culture and is case-sensitive, so the
                // order of text values follows culture rules rather than character codes.
                result = (orEqual ? (value.CompareTo(strB) >= 0) : (value.CompareTo(strB) > 0));
            }
            else
            {
                if (kind == 2)
                {
                    if (right == null)
                    {
                        result = false;
                        return result;
                    }
                    long leftLong = ComparisonEvaluator.converter.ToInt64Value(left, 0L);
                    long rightLong = ComparisonEvaluator.converter.ToInt64Value(right, 0L);
                    result = (orEqual ? (leftLong >= rightLong) : (leftLong > rightLong));
                }
                else
                {
                    if (kind == 3)
                    {
                        if (right == null)
                        {
                            result = false;
                            return result;
                        }
                        double leftDouble = ComparisonEvaluator.converter.ToDouble(left, 0.0);
                        double rightDouble = ComparisonEvaluator.converter.ToDouble(right, 0.0);
                        // A NaN operand fails every ordered comparison, so both > and >= give
                        // false.
                        result = (orEqual ? (leftDouble >= rightDouble) : (leftDouble > rightDouble));
                    }
                    else
                    {
                        if (kind == 4)
                        {
                            // Unlike the other kinds, no right-null check comes before the date
                            // conversion; only a null from ToDateValue stops the comparison.
                            FlexibleDateTime leftDate = ComparisonEvaluator.converter.ToDateValue(left, null);
                            FlexibleDateTime rightDate = ComparisonEvaluator.converter.ToDateValue(right, null);
                            if (leftDate == null || rightDate == null)
                            {
                                result = false;
                                return result;
                            }
                            long leftTicks = leftDate.Ticks();
                            long rightTicks = rightDate.Ticks();
                            result = (orEqual ? (leftTicks >= rightTicks) : (leftTicks > rightTicks));
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors IsGreater with &lt; and &lt;=: the same kinds, the same null checks, and false
        /// for kinds outside 1 to 4.
        /// </summary>
        private static bool IsLess(object left, object right, bool orEqual)
        {
            int kind = ComparisonEvaluator.GetComparisonKind(left, right);
            bool result;
            if (kind == 1)
            {
                if (right == null)
                {
                    result = false;
                    return result;
                }
                string value = ComparisonEvaluator.converter.ToStringValue(left, "");
                string strB = ComparisonEvaluator.converter.ToStringValue(right, "");
                result = (orEqual ? (value.CompareTo(strB) <= 0) : (value.CompareTo(strB) < 0));
            }
            else
            {
                if (kind == 2)
                {
                    if (right == null)
                    {
                        result = false;
                        return result;
                    }
                    long leftLong = ComparisonEvaluator.converter.ToInt64Value(left, 0L);
                    long rightLong = ComparisonEvaluator.converter.ToInt64Value(right, 0L);
                    result = (orEqual ? (leftLong <= rightLong) : (leftLong < rightLong));
                }
                else
                {
                    if (kind == 3)
                    {
                        if (right == null)
                        {
                            result = false;
                            return result;
                        }
                        double leftDouble = ComparisonEvaluator.converter.ToDouble(left, 0.0);
                        double rightDouble = ComparisonEvaluator.converter.ToDouble(right, 0.0);
                        result = (orEqual ? (leftDouble <= rightDouble) : (leftDouble < rightDouble));
                    }
                    else
                    {
                        if (kind == 4)
                        {
                            FlexibleDateTime leftDate = ComparisonEvaluator.converter.ToDateValue(left, null);
                            FlexibleDateTime rightDate = ComparisonEvaluator.converter.ToDateValue(right, null);
                            if (leftDate == null || rightDate == null)
                            {
                                result = false;
                                return result;
                            }
                            long leftTicks = leftDate.Ticks();
                            long rightTicks = rightDate.Ticks();
                            result = (orEqual ? (leftTicks <= rightTicks) : (leftTicks < rightTicks));
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when both operands fall into text kind 1 and the left text contains the right
        /// text; string.Contains is an ordinal, case-sensitive search. A number, boolean or date on
        /// either side gives false; for example, "a5" CONTAINS 5 is kind 2 and therefore false.
        /// </summary>
        private static bool ContainsText(object left, object right)
        {
            int kind = ComparisonEvaluator.GetComparisonKind(left, right);
            bool result;
            if (kind == 1)
            {
                string value = ComparisonEvaluator.converter.ToStringValue(left, "");
                string value2 = ComparisonEvaluator.converter.ToStringValue(right, "");
                result = value.Contains(value2);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only text kind 1 is matched. The right operand is taken as a LIKE pattern, rewritten by
        /// Utilities.ConvertLikeToWildcard, and passed with the left text to
        /// WildcardMatcher.IsMatchIgnoreCase. Any non-text operand on either side gives false.
        /// </summary>
        private static bool IsLike(object left, object right)
        {
            int kind = ComparisonEvaluator.GetComparisonKind(left, right);
            bool result;
            if (kind == 1)
            {
                string text = ComparisonEvaluator.converter.ToStringValue(left, "");
                string pattern = ComparisonEvaluator.converter.ToStringValue(right, "");
                result = WildcardMatcher.IsMatchIgnoreCase(text, Utilities.ConvertLikeToWildcard(pattern));
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The right operand must be an object array; any other value, null or another collection
        /// type included, gives false. Elements are tested in order with AreEqual and the first
        /// match returns true, so an empty array gives false. A null element never matches, because
        /// AreEqual is false for a null right operand in every kind.
        /// </summary>
        private static bool IsIn(object left, object right)
        {
            if (right is object[])
            {
                object[] candidates = (object[])right;
                for (int i = 0; i < candidates.Length; i++)
                {
                    object candidate = candidates[i];
                    if (ComparisonEvaluator.AreEqual(left, candidate))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null right operand matches only a null left operand. With a boolean right operand,
        /// both sides go through ToBoolean with false as the fallback argument and are compared.
        /// Any other right operand gives false, so x IS 5 is false and x IS_NOT 5 is true.
        /// </summary>
        private static bool IsSame(object left, object right)
        {
            bool result;
            if (right == null)
            {
                result = (left == null);
            }
            else
            {
                if (right is bool)
                {
                    bool leftBool = ComparisonEvaluator.converter.ToBoolean(left, false);
                    bool rightBool = ComparisonEvaluator.converter.ToBoolean(right, false);
                    result = (leftBool == rightBool);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
