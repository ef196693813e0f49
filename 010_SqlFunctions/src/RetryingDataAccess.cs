/*
 * Wraps another IDataAccess and, when a ClusterFailoverConnection is present, gives most calls a
 * single retry. The call is first tried on the wrapped object. If it throws and
 * failover.ShouldFailover accepts the exception, the wrapped object is disconnected (and in most
 * methods reconnected) and asked again; a failure of that second attempt reaches the caller
 * unchanged. An exception that ShouldFailover rejects is rethrown with its stack trace kept. With
 * no failover object, every call goes straight through. CreateStatement and Disconnect never
 * retry, and CommitTransaction reconnects but does not retry.
 */
using EvdeFen.Sql;
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace SqlFunctions
{
	internal class RetryingDataAccess : IDataAccess, IRelationalDataAccess
	{
		/// <summary>
		/// Exposes the wrapped object so callers can reach the layer underneath.
		/// </summary>
		public IDataAccess GetNext()
		{
			return this.inner;
		}

		/// <summary>
		/// The second attempt runs inside the catch block rather than the try, so its exception
		/// leaves the method directly and no third attempt is made.
		/// </summary>
		public int GetIsolationLevel()
		{
			int result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetIsolationLevel();
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetIsolationLevel();
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetIsolationLevel();
			return result;
		}

		/// <summary>
		/// The value returned after a failover comes from the reconnected wrapped object.
		/// </summary>
		public bool GetAutoCommit()
		{
			bool result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetAutoCommit();
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetAutoCommit();
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetAutoCommit();
			return result;
		}

		/// <summary>
		/// Metadata lookups from here through GetProcedureParameters repeat the query with
		/// identical arguments against the new connection.
		/// </summary>
		public CatalogInfo[] GetCatalogs()
		{
			CatalogInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetCatalogs();
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetCatalogs();
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetCatalogs();
			return result;
		}

		public SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetSchemas(catalog);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetSchemas(catalog);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetSchemas(catalog);
			return result;
		}

		/// <summary>
		/// tableTypes and the name filters are handed on as given in both attempts.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			TableInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetTables(catalog, schema, table, tableTypes);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetTables(catalog, schema, table, tableTypes);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetTables(catalog, schema, table, tableTypes);
			return result;
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			ColumnInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetColumns(catalog, schema, table);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetColumns(catalog, schema, table);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetColumns(catalog, schema, table);
			return result;
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			IndexInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetIndexes(catalog, schema, table);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetIndexes(catalog, schema, table);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetIndexes(catalog, schema, table);
			return result;
		}

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			SpInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetProcedures(catalog, schema, procedure);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetProcedures(catalog, schema, procedure);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetProcedures(catalog, schema, procedure);
			return result;
		}

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			SpParameterInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetProcedureParameters(catalog, schema, procedure);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetProcedureParameters(catalog, schema, procedure);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetProcedureParameters(catalog, schema, procedure);
			return result;
		}

		/// <summary>
		/// Neither checks failover nor retries. A null inner gives null rather than an exception.
		/// </summary>
		public IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement result;
			if (this.inner != null)
			{
				result = this.inner.CreateStatement(query);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// After a reconnect, the same statement object is handed to the wrapped object again.
		/// </summary>
		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			PreparedResult result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.PrepareQuery(statement);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.PrepareQuery(statement);
						return result;
					}
					throw;
				}
			}
			result = this.inner.PrepareQuery(statement);
			return result;
		}

		/// <summary>
		/// On failover the whole query is issued again with the same statement, parameters and
		/// options.
		/// </summary>
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int options)
		{
			IResultSet result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.ExecuteQuery(statement, parameters, options);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.ExecuteQuery(statement, parameters, options);
						return result;
					}
					throw;
				}
			}
			result = this.inner.ExecuteQuery(statement, parameters, options);
			return result;
		}

		/// <summary>
		/// Unlike the other calls, the retry here disconnects and then calls TestConnection without
		/// calling Connect first.
		/// </summary>
		public void TestConnection()
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.TestConnection();
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.TestConnection();
						return;
					}
					throw;
				}
			}
			this.inner.TestConnection();
		}

		/// <summary>
		/// On an accepted error, Connect is tried a second time after a Disconnect.
		/// </summary>
		public void Connect()
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.Connect();
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						return;
					}
					throw;
				}
			}
			this.inner.Connect();
		}

		/// <summary>
		/// No retry is made, and a null inner is ignored.
		/// </summary>
		public void Disconnect()
		{
			if (this.inner != null)
			{
				this.inner.Disconnect();
			}
		}

		/// <summary>
		/// Reset is skipped when inner is null. The retry path disconnects and resets without
		/// connecting in between.
		/// </summary>
		public void Reset()
		{
			if (this.failover != null)
			{
				try
				{
					if (this.inner != null)
					{
						this.inner.Reset();
					}
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Reset();
						return;
					}
					throw;
				}
			}
			else if (this.inner != null)
			{
				this.inner.Reset();
			}
		}

		public void SetAutoCommit(bool autoCommit)
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.SetAutoCommit(autoCommit);
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						this.inner.SetAutoCommit(autoCommit);
						return;
					}
					throw;
				}
			}
			this.inner.SetAutoCommit(autoCommit);
		}

		/// <summary>
		/// On an accepted error, the transaction is begun again on the reconnected wrapped object.
		/// </summary>
		public void BeginTransaction()
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.BeginTransaction();
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						this.inner.BeginTransaction();
						return;
					}
					throw;
				}
			}
			this.inner.BeginTransaction();
		}

		/// <summary>
		/// A commit that fails is not retried: the wrapped object reconnects and the exception is
		/// rethrown, since a new connection does not hold the transaction begun on the old one.
		/// </summary>
		public void CommitTransaction()
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.CommitTransaction();
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
					}
					throw;
				}
			}
			this.inner.CommitTransaction();
		}

		/// <summary>
		/// Unlike a commit, a rollback is attempted again on the new connection after an accepted
		/// error.
		/// </summary>
		public void RollbackTransaction()
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.RollbackTransaction();
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						this.inner.RollbackTransaction();
						return;
					}
					throw;
				}
			}
			this.inner.RollbackTransaction();
		}

		/// <summary>
		/// The requested level is applied again after a reconnect.
		/// </summary>
		public void SetIsolationLevel(int level)
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.SetIsolationLevel(level);
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						this.inner.SetIsolationLevel(level);
						return;
					}
					throw;
				}
			}
			this.inner.SetIsolationLevel(level);
		}

		/// <summary>
		/// The cancel is sent again with the same statement after a reconnect.
		/// </summary>
		public void CancelQuery(IDataStatement statement)
		{
			if (this.failover != null)
			{
				try
				{
					this.inner.CancelQuery(statement);
					return;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						this.inner.CancelQuery(statement);
						return;
					}
					throw;
				}
			}
			this.inner.CancelQuery(statement);
		}

		/// <summary>
		/// Returns null when the wrapped object does not implement IRelationalDataAccess, both with
		/// and without failover. The retry path checks the interface again after reconnecting, and
		/// also ends in null if that check fails.
		/// </summary>
		public IResultSet GetRelationalCatalogs(string filter)
		{
			IResultSet result;
			if (this.failover != null)
			{
				try
				{
					if (this.inner is IRelationalDataAccess)
					{
						result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalCatalogs(filter);
						return result;
					}
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						if (this.inner is IRelationalDataAccess)
						{
							result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalCatalogs(filter);
							return result;
						}
					}
					else
					{
						// Only exceptions that ShouldFailover rejects are rethrown here; an
						// accepted one leads to the reconnect above.
						throw;
					}
				}
			}
			else if (this.inner is IRelationalDataAccess)
			{
				result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalCatalogs(filter);
				return result;
			}
			// Reached only when the wrapped object lacked IRelationalDataAccess on the path taken.
			result = null;
			return result;
		}

		/// <summary>
		/// Follows the same rules as GetRelationalCatalogs, including null when the interface is
		/// missing.
		/// </summary>
		public IResultSet GetRelationalUsers(string filter)
		{
			IResultSet result;
			if (this.failover != null)
			{
				try
				{
					if (this.inner is IRelationalDataAccess)
					{
						result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalUsers(filter);
						return result;
					}
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						if (this.inner is IRelationalDataAccess)
						{
							result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalUsers(filter);
							return result;
						}
					}
					else
					{
						throw;
					}
				}
			}
			else if (this.inner is IRelationalDataAccess)
			{
				result = ((IRelationalDataAccess)((object)this.inner)).GetRelationalUsers(filter);
				return result;
			}
			result = null;
			return result;
		}

		/// <summary>
		/// kind is passed unchanged to both attempts.
		/// </summary>
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind)
		{
			ForeignKeyInfo[] result;
			if (this.failover != null)
			{
				try
				{
					result = this.inner.GetForeignKeys(catalog, schema, table, kind);
					return result;
				}
				catch (Exception ex)
				{
					if (this.failover.ShouldFailover(ex, this.inner))
					{
						this.inner.Disconnect();
						this.inner.Connect();
						result = this.inner.GetForeignKeys(catalog, schema, table, kind);
						return result;
					}
					throw;
				}
			}
			result = this.inner.GetForeignKeys(catalog, schema, table, kind);
			return result;
		}

		/// <summary>
		/// Every call is forwarded to this object. CreateStatement, Disconnect and Reset check it
		/// for null; the rest use it directly.
		/// </summary>
		private IDataAccess inner;

		/// <summary>
		/// When this is null, calls skip ShouldFailover and are never retried.
		/// </summary>
		private ClusterFailoverConnection failover;
	}
}
