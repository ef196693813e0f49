using EvdeFen.Sql;

namespace SqlFunctions  {
	/// <summary>
	/// Base class for function resolvers that use a data connection.
	/// </summary>
	abstract class FunctionResolverBase : IFunctionResolver, ISupportConnection {
    
		/// <summary>
		/// Stays null until SetConnection is called; subclasses must allow for that.
		/// </summary>
		protected internal IDataConnection connection;

		/// <summary>
		/// Resolves a function.
		/// </summary>
		/// <param name="funcExpr">The SqlFormulaColumn corresponding to the function.</param>
		/// <returns>The IFunction representing the function.</returns>
		public abstract IFunction ResolveFunction(SqlFormulaColumn funcExpr);

		/// <summary>
		/// Gets the IFunction corresponding to the specified function name.
		/// </summary>
		/// <param name="functionName">The name of the function to resolve.</param>
		/// <param name="funcPriority">A value indicating the function type.</param>
		/// <returns>The IFunction corresponding to the function name.</returns>
		public abstract IFunction GetRegisteredFunction(string functionName, int funcPriority);

		/// <summary>
		/// Registers the specified new function.
		/// </summary>
		/// <param name="func">The function definition to register.</param>
		public abstract void Register(IFunction func);

		/// <summary>
		/// Indicates whether this resolver considers the specified function to be server-side function.
		/// </summary>
		/// <param name="funcName">The name of the function to verify.</param>
		/// <param name="funcExpr">The SqlFormulaColumn corresponding to the function</param>
		/// <returns>True if this resolver considers the function to be server-side.</returns>
		public abstract bool IsServerSideFunction(string funcName, SqlFormulaColumn funcExpr);

		/// <summary>
		/// Sets the connection to the data source to use in functions like remote evaluations.
		/// </summary>
		/// <param name="conn">The remote connection.</param>
		public void SetConnection(IDataConnection conn) {
			// No check is made; passing null clears the connection.
			connection = conn;
		}

		/// <summary>
		/// Gets the connection to the data source to use in functions like remote evaluations.
		/// </summary>
		/// <returns>The remote connection.</returns>
		public IDataConnection GetConnection() {
			IDataConnection conn = connection;
			return conn;
		}
    
	}
}
