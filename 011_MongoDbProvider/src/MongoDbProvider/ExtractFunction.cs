using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /**
    * <p>
    * EXTRACT(part_of, datetime)   Returns an integer or null.
    * Returns the specified part of a date as an integer value.
    * date_exp
    * Is an expression of one of the following types: datetime or an expression
    * that can be implicitly converted to datetime.
    * </p>
    *
    * date_part
    * Is the part of the date to return. The following table lists the
    * supported date parts; they are not case sensitive.
    *
    * <table>
    * <tr>
    * <td>year</td>
    * </tr>
    * <tr>
    * <td>month</td>
    * </tr>
    * <tr>
    * <td>day</td>
    * </tr>
    * <tr>
    * <td>hour</td>
    * </tr>
    * <tr>
    * <td>minute</td>
    * </tr>
    * <tr>
    * <td>second</td>
    * </tr>
    * </table>
    */
    internal class ExtractFunction : SqlFunctionBase
    { // QExtract
        /// <summary>
        /// Maps lower-cased part names to the switch cases in Evaluate. The keys must stay lower
        /// case, because the lookup lowers the input first.
        /// </summary>
        private static ParameterMap DateParts;

        static ExtractFunction()
        {
            DateParts = new ParameterMap();
            DateParts.Put("year", 0);
            DateParts.Put("month", 1);
            DateParts.Put("day", 2);
            DateParts.Put("hour", 3);
            DateParts.Put("minute", 4);
            DateParts.Put("second", 5);
        }

        public ExtractFunction() : base("EXTRACT", 11, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // A null date part and an empty date part are both rejected before the date is looked
            // at.
            bool check = !this.IsNull(args[0]) && SqlFunctionBase.Converter.GetValueAsString(args[0], null).Length > 0;
            if (!check)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null.", new object[0]));
            }

            // ToLower uses the current culture.
            string part = SqlFunctionBase.Converter.GetValueAsString(args[0], null).ToLower();
            DateTimeValue date;
            check = !this.IsNull(args[1]);
            object result;
            if (!check)
            {
                // A null date returns null before the part name is checked. So an unsupported part
                // goes unreported when the date is null.
                result = null;
            }
            else
            {
                check = !(args[1] is DateTimeValue);
                if (!check)
                {
                    date = (DateTimeValue)args[1];
                }
                else
                {
                    string text = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
                    // An empty date string gives null, not an error.
                    check = !StringUtil.IsEmpty(text);
                    if (!check)
                    {
                        return null;
                    }

                    // A non-date value is converted through its string form.
                    date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(text, new DateTimeValue());
                }

                int index = -1;
                check = !DateParts.ContainsKey(part);
                if (!check)
                {
                    index = (int)DateParts.Get(part);
                }
                else
                {
                    string category = "Function";
                    string message = "The parameter '{0}' is not supported!";
                    object[] parameters = new object[1];
                    parameters[0] = part;
                    throw ErrorMessages.CreateException(category, ErrorMessages.FormatMessage(message, parameters));
                }

                int selected = index;
                switch (selected)
                {
                    case 0:
                        result = date.GetYear();
                        break;
                    case 1:
                        result = date.GetMonth();
                        break;
                    case 2:
                        result = date.GetDayOfMonth();
                        break;
                    case 3:
                        result = date.GetHours();
                        break;
                    case 4:
                        result = date.GetMinutes();
                        break;
                    case 5:
                        result = date.GetSeconds();
                        break;
                    // Only reachable if DateParts gains a key that has no case here.
                    default:
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]));
                }
            }

            return result;
        }
    }
}
