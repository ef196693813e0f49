using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// This class is used to attempt to get a data for a request.
	/// It takes care of different kinds of failures and attempts
	/// to reconnect to a database and re-run a query.
	/// </summary>
	internal class RetryingRequestExecutor : IQueryRunner
	{

		private IDataConnection connection;
		private int failedAttempts; //The number of request attempts unsuccessfully completed
		private int waitTime;   //The wait time between each request attempt
		private int maxAttempts; //The maximum number of request attempts
		private int refreshCount; //The number of the connection refreshments                      

		private IQueryRunner dataTask;
		private ItemList<FilterRule> transientFailures;         //Transient failures that occurred when attempting to get data for this request   

		public RetryingRequestExecutor(IDataConnection con, IQueryRunner data_task)
		{
			this.connection = con;
			this.dataTask = data_task;
			this.transientFailures = new ItemList<FilterRule>();
			this.failedAttempts = 0;
			this.waitTime = GetRetryWaitTime(con);
			this.maxAttempts = GetMaxRetries(con);
			this.refreshCount = 0;
		}

		/// <summary>
		/// Executes a query used for insert, update, delete and other DDL operations
		/// </summary>
		public void Reset()
		{
			// A call makes at most maxAttempts tries counted by failedAttempts, which resets to 0
			// only on success.
			bool successful = false;

			while (!this.HasExhaustedRetries())
			{

				FilterRule transient_failure = null;

				try
				{
					this.dataTask.Reset();
					successful = true;
					//reset attempts
					this.failedAttempts = 0;
					this.waitTime = GetRetryWaitTime(this.connection);
					break;
				}
				catch (TransientException aox)
				{

					// Only one reconnect is allowed in the life of this executor, since
					// refreshCount is never reset; a second TransientException becomes a
					// DetailedException.
					if (refreshCount < 1)
					{
						OAuthConnection2 oauth = new OAuthConnection2(this.connection, null);
						oauth.EnsureAuthorized(AccessMode.DISCONNECT);
						this.ReconnectConnection();
						refreshCount++;
						successful = true;
						break;
					}
					else
					{
						throw new DetailedException("CoreException", aox.D(), aox);
					}
				}
				catch (FilterRule t2)
				{
					transient_failure = t2;
				}
				catch (DetailedException cox)
				{

					// A DetailedException is retried only if a FilterRule is found in its inner
					// exceptions; otherwise it is rethrown.
					transient_failure = this.FindTransientFailure(cox);

					if (transient_failure == null)
					{
						throw;
					}
				}

				if (transient_failure != null)
				{

					// A positive upper bound on the failure replaces the wait time; otherwise the
					// current wait is used and doubled afterwards.
					if (transient_failure.GetUpperBound() > 0)
					{
						waitTime = transient_failure.GetUpperBound();
					}

					System.Threading.Thread.Sleep(waitTime);
					RecordFailure(transient_failure);
				}
			}

			// If every try fails, no exception is thrown; the loop ends and the recorded failures
			// stay readable through GetTransientFailures.
			if (successful)
			{
				this.transientFailures.Clear();
			}
		}

		public void ReconnectConnection()
		{
			this.dataTask.Reset();//reload the whole data request
		}

		/// <summary>
		/// Executes a plain select query
		/// </summary>
		/// <returns></returns>
		public ItemList<ResultRow> GetResults()
		{

			bool successful = false;
			ItemList<ResultRow> loaded_data = null;

			while (!this.HasExhaustedRetries())
			{

				FilterRule transient_failure = null;

				try
				{
					loaded_data = this.dataTask.GetResults();
					successful = true;
					failedAttempts = 0;
					waitTime = GetRetryWaitTime(this.connection);
					break;
				}
				catch (TransientException aox)
				{

					if (refreshCount < 1)
					{
						OAuthConnection2 oauth = new OAuthConnection2(this.connection, null);
						oauth.EnsureAuthorized(AccessMode.DISCONNECT);
						this.ReconnectConnection();
						refreshCount++;
					}
					else
					{
						throw new DetailedException("CoreException", aox.D(), aox);
					}

				}
				catch (FilterRule transient_ex)
				{
					transient_failure = transient_ex;
				}
				catch (DetailedException nonTransient_ex)
				{

					transient_failure = this.FindTransientFailure(nonTransient_ex);

					if (transient_failure == null)
					{
						throw;
					}
				}

				if (transient_failure != null)
				{

					if (transient_failure.GetUpperBound() > 0)
					{
						waitTime = transient_failure.GetUpperBound();
					}

					System.Threading.Thread.Sleep(waitTime);
					RecordFailure(transient_failure);
					// Unlike Reset, this reruns the request after every transient failure before
					// trying again.
					this.ReconnectConnection();
				}
			}

			if (successful)
			{
				this.transientFailures.Clear();
			}

			// If every try fails, this returns null rather than throwing.
			return loaded_data;
		}

		/// <summary>
		/// Gets the all transient failures occurred when
		/// attempting to run this task
		/// </summary>
		/// <returns>A collection of the transient failures</returns>
		public ItemList<FilterRule> GetTransientFailures()
		{
			return this.transientFailures;
		}

		private bool HasExhaustedRetries()
		{
			return (this.failedAttempts >= this.maxAttempts);
		}

		private void RecordFailure(FilterRule ex)
		{
			this.failedAttempts++;
			if (ex.GetUpperBound() < 0) //if server sends no Retry-After
			{
				// With the default 2000 ms, the waits are 2000, 4000, 8000 and so on. An upper
				// bound of 0 keeps the wait unchanged.
				this.waitTime *= 2;//increate wait time
			}
			this.transientFailures.Add(ex);

			if (this.connection is ConnectionBase)
			{
				((ConnectionBase)this.connection).LogMessage(MessageCatalog.Format("Retrying the request attempt number [{0}] after finding error: {1}", this.failedAttempts, Utilities.GetExceptionMessage(ex)), 2/*Transient error*/);
			}
		}

		public static int GetRetryWaitTime(IDataConnection cn)
		{

			int rt = 0;

			try
			{
				rt = Utilities.ParseIntOrDefault(cn.GetConnectionProperty("RetryWaitTime"), -1);
			}
			catch (DetailedException)
			{
				rt = -1;
			}

			// The connection property comes first, then the configured value, then 2000 ms; -1
			// means not set.
			if (rt > -1)
			{
				return rt;
			}
			else if (ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1)
			{
				return ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.RetryWaitTime);
			}
			else
			{
				return 2000;
			}
		}

		public static int GetMaxRetries(IDataConnection cn)
		{

			int rt = 0;

			try
			{
				rt = Utilities.ParseIntOrDefault(cn.GetConnectionProperty("MaximumRequestRetries"), -1);
			}
			catch (DetailedException)
			{
				rt = -1;
			}

			if (rt > -1)
			{
			}
			else if (ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1)
			{
				rt = ProviderConfiguration.ConfigReader.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
			}
			else
			{
				rt = 4;
			}
			// 0 or a negative count becomes 1, so at least one try is always made.
			return (rt > 0) ? rt : 1;
		}

		private FilterRule FindTransientFailure(DetailedException exception)
		{

			System.Exception nested = exception.InnerException;
			while (nested != null)
			{

				if (nested is FilterRule)
				{
					return (FilterRule)nested;
				}

				nested = nested.InnerException;
			}


			return null;


		}
	}
}
