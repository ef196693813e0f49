/*
 * Builds a concrete evaluation context from a data session. The converter and comparer used during
 * evaluation are built on the session's parameter type map, while the client converter is built on
 * its result type map. All three are created once in the constructor and shared by every
 * evaluation that uses this context.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class SqlEvaluationContext : FunctionEvaluationContext
	{
		private IDataSession session;

		private RecordList<IFormula> arguments;

		private IValueComparer comparer;

		private ValueConverter clientConverter;

		private ValueConverter converter;

		public SqlEvaluationContext(IDataSession connection, RecordList<IFormula> arguments)
		{
			this.session = connection;
			this.arguments = arguments;
			this.clientConverter = new ValueConverter(connection.GetResultTypeMap());
			this.converter = new ValueConverter(connection.GetParameterTypeMap());
			// The comparer wraps the same parameter type map in a converter of its own.
			this.comparer = new ValueComparer(connection.GetParameterTypeMap());
		}

		public override IDataConnection GetConnection()
		{
			return this.session;
		}

		public override IValueComparer GetComparer()
		{
			return this.comparer;
		}

		public override IValueConverter GetConverter()
		{
			return this.converter;
		}

		public override IValueConverter GetClientConverter()
		{
			return this.clientConverter;
		}
	}
}
