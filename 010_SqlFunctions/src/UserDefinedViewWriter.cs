using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// This class writes data to a user defined view file.
    /// </summary>
    internal sealed class UserDefinedViewWriter : ProfileBase
    {

		/// <summary>
		/// Text builds up across WriteQuery calls and reaches the file only in Close.
		/// </summary>
		internal SqlTextBuilder buffer;

		/// <summary>
		/// Constructor for the UserDefinedViewWriter class.
		/// </summary>
		/// <param name="viewPath">Path of the View to be created.</param>
		/// <param name="logger">Logger used by the writer.</param>
		public UserDefinedViewWriter(string viewPath, ILogger logger) : base(viewPath, logger)
		{
		}
		
		/// <summary>
		/// Opens the user defined view file
		/// </summary>
		public void Open()
		{
			ReadWriteLock profileLock = GetProfile();
			// The write lock taken here is released only by Close, so each Open needs a matching
			// Close.
			profileLock.AcquireWrite();
			bool hasBuffer = !(buffer == null);
			if (!hasBuffer)
			{
				buffer = new SqlTextBuilder();
			}
			else {
				buffer.C(0);
			}
		}

		/// <summary>
		/// Closes the user defined view file
		/// </summary>
		public void Close()
		{
			LogException error;
			ReadWriteLock profileLock;
			bool flag = buffer == null || !(buffer.U() > 0);
			string[] args;
			if (!flag)
			{
				// The closing brace is added only when something was written, so an empty buffer
				// never produces a lone "}".
				buffer.Ym(StringUtil.aqb).Ym("}");
				flag = !StringUtil.b(source);
				if (!flag)
				{
					StringUtil.z(source);
				}
				try
				{
					StringUtil.a(buffer.ToString(), source, false);
				}
				catch (LogException ex)
				{
					error = ex;
					flag = logger == null;
					if (!flag)
					{
						ILogger log = logger;
						int level = 1;
						string category = "UserDefinedViewWriter";
						string message = "Closing the user defined view failed. Error: {0}";
						args = new string[1];
						args[0] = StringUtil.qD(error);
						log.Log(level, category, message, args);
					}
					profileLock = GetProfile();
					profileLock.ReleaseWrite();
					throw error;
				}
				buffer.C(0);
			}
			else {
				flag = !StringUtil.b(source);
				if (!flag)
				{
					StringUtil.z(source);
				}
			}
			// A failure releasing the lock is logged at level 3 and not rethrown.
			try
			{
				profileLock = GetProfile();
				profileLock.ReleaseWrite();
			}
			catch (LogException ex)
			{
				error = ex;
				flag = logger == null;
				if (!flag)
				{
					ILogger log = logger;
					int level = 3;
					string category = "UserDefinedViewWriter";
					string message = "Closing the user defined view failed. Error: {0}";
					args = new string[1];
					args[0] = StringUtil.qD(error);
					log.Log(level, category, message, args);
				}
			}
		}



		/// <summary>
		/// Writes a new schema to the user defined view.
		/// </summary>
		/// <param name="schemaName">schemaName to be written to the file.</param>
		/// <param name="query">query to be written to the file. </param>
		public void WriteQuery(string schemaName, string query)
		{
			// Needs Open first, because buffer is created there. The first entry opens the object
			// with "{" and later entries are preceded by ","; Close supplies the final "}". Each
			// entry has the form name:{ "query":text }.
			bool notFirst = !(buffer.U() == 0);
			if (!notFirst)
			{
				buffer.Ym("{").Ym(StringUtil.aqb);
			}
			else {
				buffer.Ym(",").Ym(StringUtil.aqb);
			}
			buffer.Ym("\t").Ym(StringUtil.nX(schemaName)).Ym(":{").Ym(StringUtil.aqb);
			buffer.Ym("\t\t\"query\":").Ym(StringUtil.nX(query)).Ym(StringUtil.aqb);
			buffer.Ym("\t}");
		}
    }
}
