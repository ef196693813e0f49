/*
 * Declares what a function evaluation context must supply: a connection, a value comparer and two
 * value converters.
 */
namespace EvdeFen.Sql
{
	public abstract class FunctionEvaluationContext
	{
		public abstract IDataConnection GetConnection();

		public abstract IValueComparer GetComparer();

		public abstract IValueConverter GetConverter();

		public abstract IValueConverter GetClientConverter();

		protected FunctionEvaluationContext()
		{
		}
	}
}
