/*
 * Compares two calc values as dates when at least one is flagged as a date-time and the other's
 * text parses as a date, returning the CompareTo sign result, or null when no date comparison
 * applies.
 */
using System;

namespace Infragistics.WebUI.CalcEngine
{
    public static class UltraCalcDateTimeComparison
    {
        public static int? CompareDateTime(UltraCalcValue left, UltraCalcValue right)
        {
            int? result;

            DateTime rightDate;

            // The left side takes precedence: if it is a date but the right text does not parse,
            // the else branch is skipped and null is returned.
            if (left.IsDateTime)
            {
                DateTime leftDate = DateTime.Parse(left.Value.ToString());

                bool rightParsesAsDate = DateTime.TryParse(right.Value.ToString(), out rightDate);

                if (rightParsesAsDate)
                {
                    result = leftDate.CompareTo(rightDate);

                    return result;
                }

            }
            else if (right.IsDateTime)
            {
                DateTime rightDateTime = DateTime.Parse(right.Value.ToString());
                DateTime leftDate;

                bool leftParsesAsDate = DateTime.TryParse(left.Value.ToString(), out leftDate);

                if (leftParsesAsDate)
                {
                    result = leftDate.CompareTo(rightDateTime);

                    return result;
                }

            }

            result = null;

            return result;
        }
    }
}
