/*
 * Inherits DayFunction2 unchanged, so its script and definition, named DAY, are identical.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DayOfMonthFunction2 : DayFunction2
	{
	}
}
