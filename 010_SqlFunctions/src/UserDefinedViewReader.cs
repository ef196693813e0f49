using EvdeFen.Sql;
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// This class reads user defined views in JSON format.
    /// </summary>
    internal sealed class UserDefinedViewReader : ProfileBase, IEventHandler, ICharSink
    {
        /// <summary>
        /// Exists only while Load runs. The finally block disposes and clears it, so OnCharacters
        /// forwards nothing outside a load.
        /// </summary>
        private TextSession textSession;

		/// <summary>
		/// Nesting level kept by the callbacks: SetHost raises it and SetDatabase lowers it. Names
		/// closed at level 2 become views, and the query text is taken at level 3.
		/// </summary>
		private int depth = 0;
		private SqlTextBuilder builder = new SqlTextBuilder();
		/// <summary>
		/// Starts before the first entry, so the first successful MoveNext selects entry 0.
		/// </summary>
		private int index = -1;
		private RecordList<string> tableNames;
		private RecordList<string> queries;
		private int tableCount = 0;
		private string lastQuery;

		/// <summary>
		/// Constructor for the UserDefinedViewReader class.
		/// </summary>
		/// <param name="viewPath">Path of the View to be accessed.</param>
		/// <param name="logger">Logger used by the reader.</param>
		public UserDefinedViewReader(string viewPath, ILogger logger) : base(viewPath, logger)
		{
			source = viewPath;
		}

		/// <summary>
		/// This method handles the opening of the File
		/// </summary>
		public void Load()
		{
			ReadWriteLock profileLock = base.GetProfile();
			try
			{
				// The read lock covers the whole load and is released in the outer finally even
				// when reading fails.
				profileLock.AcquireRead();
				bool hasSession = !(textSession == null);
				if (!hasSession)
				{
					textSession = new TextSession((IEventHandler)this);
					textSession.Translate("StringProcessingOptions=3");
				}
				// Every Load starts over with fresh lists, so views from an earlier load are
				// dropped.
				this.index = -1;
				this.tableCount = 0;
				this.depth = 0;
				tableNames = new RecordList<string>();
				queries = new RecordList<string>();
				try
				{
					textSession.SetName(source);
					textSession.Rewind();
				}
				catch (System.Exception)
				{
					// Any failure while naming or rewinding the session surfaces as this single
					// error, and the caught exception is not passed on.
					throw ErrorFactory.o("UserDefinedViewReader", "Unable to read from the file.");
				}
				finally
				{
					hasSession = !(textSession == null);
					if (hasSession)
					{
						textSession.Dispose();
						textSession = null;
					}
				}
				// Views are added by the handler callbacks while the session reads, so the count
				// is only final here.
				this.tableCount = tableNames.CountItems();
			}
			finally
			{
				profileLock.ReleaseRead();
			}
		}

		/// <summary>
		/// Returns true if the file contains another table
		/// </summary>
		public bool MoveNext()
		{
			bool result;
			bool loaded = !(tableNames == null);
			if (!loaded)
			{
				result = false;
			}
			else
			{
				// With tableCount 0 this is -1 < -1, which is false. An empty file therefore
				// yields no entries and index stays -1.
				loaded = this.index < this.tableCount - 1;
				if (!loaded)
				{
					result = false;
				}
				else
				{
					this.index++;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Return the name of the current table
		/// </summary>
		/// <returns>name of the current table</returns>
		public new string GetProfile()
		{
			string result;
			bool loaded = !(tableNames == null);
			if (!loaded)
			{
				result = null;
			}
			else
			{
				result = tableNames.GetAt(this.index);
			}
			return result;
		}

		/// <summary>
		/// Returns the query for the current table
		/// </summary>
		/// <returns>the query for the current table</returns>
		public string CurrentQuery()
		{
			string result;
			bool loaded = !(queries == null);
			if (!loaded)
			{
				result = null;
			}
			else
			{
				result = queries.GetAt(this.index);
			}
			return result;
		}

		public void OpenConnection(string value)
		{
			// Only text arriving at level 3 is gathered.
			bool skip = !(this.depth == 3);
			if (!skip)
			{
				builder.Ym(value);
			}
		}

		public void SetDatabase(string name)
		{
			int currentDepth = this.depth;
			switch (currentDepth)
			{
			case 3:
				bool notQuery = !StringUtil.sx("query", name);
				if (!notQuery)
				{
					lastQuery = builder.ToString();
					builder.C(0);
				}
				break;
			case 2:
				// lastQuery is not cleared between views. A view with no query member takes the
				// query seen before it, or null if it is the first.
				AddView(name, lastQuery);
				break;
			}
			this.depth--;
		}

		public void OpenConnection(int value, string path)
		{
		}

		public void SetUser(string value)
		{
		}

		public void SetPassword(string value)
		{
		}

		public void Reconnect()
		{
		}

		public void CloseConnection()
		{
		}

		public void SetHost(string name)
		{
			this.depth++;
			builder.C(0);
		}

		/// <summary>
		/// Passes a range of characters on to the text session
		/// </summary>
		/// <param name="buffer">Character array</param>
		/// <param name="start">Start index</param>
		/// <param name="end">End index</param>
		public void OnCharacters(char[] buffer, int start, int end)
		{
			bool noSession = textSession == null;
			if (!noSession)
			{
				textSession.WriteChars(buffer, start, end);
			}
		}

		private void AddView(string name, string query)
		{
			tableNames.Add(name);
			queries.Add(query);
		}
    }
}
