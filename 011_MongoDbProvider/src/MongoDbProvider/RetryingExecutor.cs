/*
 * Wraps another PageReader and repeats Execute or Query after a FilterEntry error. The error is
 * caught either directly or from the inner-exception chain of a ResolverException. The retry limit
 * and wait come from connection properties, then configuration, then defaults of 4 and 2000 ms. A
 * ResolverException that passes the StringUtil.vt check against AuthenticationException instead
 * triggers one RetryHandler pass for each instance. Each retried error is kept in a list, and that
 * list is cleared after a success.
 */
using System;
using System.Threading;
namespace MongoDbProvider
{
	internal class RetryingExecutor : PageReader
	{
		private EvdeFen.Sql.IDataConnection connection;
		private int attempt;
		private int waitTime;
		private int maxRetries;
		/// <summary>
		/// This counter is never reset, so the re-authentication path runs at most once over the
		/// whole life of the instance.
		/// </summary>
		private int reauthCount;
		private PageReader inner;
		private ItemList<FilterEntry> errors;
		public RetryingExecutor(EvdeFen.Sql.IDataConnection b, PageReader d)
		{
			this.connection = b;
			this.inner = d;
			this.errors = new ItemList<FilterEntry>();
			this.attempt = 0;
			this.waitTime = RetryingExecutor.GetRetryWaitTime(this.connection);
			this.maxRetries = RetryingExecutor.GetMaxRetries(this.connection);
			this.reauthCount = 0;
		}
		public void Execute()
		{
			bool b = false;
			FilterEntry value;
			// A success resets attempt and the wait. When attempts run out, the method returns
			// without throwing and the recorded errors stay available through GetErrors.
			while (!this.RetriesExhausted())
			{
				value = null;
				try
				{
					this.inner.Execute();
					b = true;
					this.attempt = 0;
					this.waitTime = RetryingExecutor.GetRetryWaitTime(this.connection);
					break;
				}
				catch (FilterEntry entry)
				{
					value = entry;
				}
				catch (ResolverException ex)
				{
					// flag is true for errors outside the authentication check, or once
					// re-authentication has already been used.
					bool flag = !StringUtil.vt(ex, typeof(AuthenticationException)) || this.reauthCount >= 1;
					if (flag)
					{
						value = this.FindFilterEntry(ex);
						flag = (value == null);
						if (flag)
						{
							throw;
						}
					}
					else
					{
						// After re-authenticating, the inner reader is run once directly, and that
						// run counts as success.
						RetryHandler handler = new RetryHandler(this.connection, null);
						handler.g(CommandBehavior2.W);
						this.ExecuteInner();
						this.reauthCount++;
						b = true;
						break;
					}
				}
				
				if (value != null)
				{
					// A positive R() replaces the wait. Example with the default: R() = -1 sleeps
					// 2000 ms, and RecordRetry then doubles the wait to 4000 ms.
					if (value.R() > 0)
					{
						this.waitTime = value.R();
					}
					Thread.Sleep(this.waitTime);
					this.RecordRetry(value);
				}
			}
			if (b)
			{
				this.errors.Clear();
			}
		}
		public void ExecuteInner()
		{
			this.inner.Execute();
		}
		public ItemList<ResultRow> Query()
		{
			bool b = false;
			ItemList<ResultRow> rows = null;
			FilterEntry value;
			ItemList<ResultRow> result;
			while (!this.RetriesExhausted())
			{
				value = null;
				try
				{
					rows = this.inner.Query();
					b = true;
					this.attempt = 0;
					this.waitTime = RetryingExecutor.GetRetryWaitTime(this.connection);
					break;
				}
				catch (FilterEntry entry)
				{
					value = entry;
				}
				catch (ResolverException ex)
				{
					bool flag = !StringUtil.vt(ex, typeof(AuthenticationException)) || this.reauthCount >= 1;
					if (flag)
					{
						value = this.FindFilterEntry(ex);
						flag = (value == null);
						if (flag)
						{
							throw;
						}
					}
					else
					{
						// Unlike Execute, this path does not leave the loop, so Query is tried
						// again after the inner reader has run.
						RetryHandler handler = new RetryHandler(this.connection, null);
						handler.g(CommandBehavior2.W);
						this.ExecuteInner();
						this.reauthCount++;
					}
				}
				
				if (value != null)
				{
					if (value.R() > 0)
					{
						this.waitTime = value.R();
					}
					Thread.Sleep(this.waitTime);
					this.RecordRetry(value);
					// The inner reader is executed again before the next Query attempt. An
					// exception thrown by this call is not caught by the loop.
					this.ExecuteInner();
				}
			}
			if (b)
			{
				this.errors.Clear();
			}
			result = rows;
			return result;
		}
		public ItemList<FilterEntry> GetErrors()
		{
			ItemList<FilterEntry> b = this.errors;
			return b;
		}
		private bool RetriesExhausted()
		{
			bool b = this.attempt >= this.maxRetries;
			return b;
		}
		private void RecordRetry(FilterEntry b)
		{
			this.attempt++;
			// The wait doubles only when R() is negative. A zero R() keeps the current wait
			// unchanged.
			bool flag = b.R() < 0;
			if (flag)
			{
				this.waitTime *= 2;
			}
			this.errors.Add(b);
			// The retry is logged only for MongoDbConnection2 connections.
			flag = (this.connection is MongoDbConnection2);
			if (flag)
			{
				((MongoDbConnection2)this.connection).WriteLog(LocalizedMessages.FormatMessage("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
				{
					this.attempt,
					StringUtil.Pd(b)
				}), 2, "INFO", "Connec");
			}
		}
		public static int GetRetryWaitTime(EvdeFen.Sql.IDataConnection b)
		{
			int num2;
			try
			{
				// A ResolverException from reading the property is treated as the property being
				// unset (-1).
				num2 = StringUtil.eD(b.GetConnectionProperty("RetryWaitTime"), -1);
			}
			catch (ResolverException)
			{
				num2 = -1;
			}
			int num;
			// Any value above -1 is used, including 0, which means no wait between retries.
			bool flag = num2 > -1;
			if (flag)
			{
				num = num2;
			}
			else
			{
				flag = (ConfigStore2.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.RetryWaitTime) > -1);
				if (flag)
				{
					num = ConfigStore2.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.RetryWaitTime);
				}
				else
				{
					num = 2000;
				}
			}
			return num;
		}
		public static int GetMaxRetries(EvdeFen.Sql.IDataConnection b)
		{
			int num2;
			try
			{
				num2 = StringUtil.eD(b.GetConnectionProperty("MaximumRequestRetries"), -1);
			}
			catch (ResolverException)
			{
				num2 = -1;
			}
			int num;
			bool flag = num2 > -1;
			if (flag)
			{
				num = num2;
			}
			else
			{
				flag = (ConfigStore2.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaximumRequestRetries) > -1);
				if (flag)
				{
					num = ConfigStore2.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaximumRequestRetries);
				}
				else
				{
					num = 4;
				}
			}
			// The result is clamped so that at least one attempt is made. Example: a property
			// value of 0 becomes 1.
			flag = (num <= 0);
			if (flag)
			{
				num = 1;
			}
			return num;
		}
		private FilterEntry FindFilterEntry(ResolverException b)
		{
			// Only the inner exceptions are searched, not the ResolverException itself. The first
			// FilterEntry found is returned, or null when there is none.
			Exception innerException = b.InnerException;
			FilterEntry result;
			while (innerException != null)
			{
				if (innerException is FilterEntry)
				{
					result = (FilterEntry)innerException;
					return result;
				}
				innerException = innerException.InnerException;
			}
			result = null;
			return result;
		}
	}
}
