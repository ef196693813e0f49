using EvdeFen.Sql;
namespace MongoDbProvider
{
	/// <summary>
	/// The options that control row scanning.
	/// </summary>
	internal class QueryOptions
	{
		/// <summary>
		/// Default scan depth is 100; only a positive scanDepth replaces it.
		/// </summary>
		private int depth = 100;

		// Whether rows may be scanned.
		private bool scanAllowed = true;

		// Whether scanning is turned off.
		private bool noScan = false;

		/// <summary>
		/// Default constructor.
		/// </summary>
		private QueryOptions()
		{
		}

		/// <summary>
		/// Parses the options text and the scan depth.
		/// </summary>
		internal static QueryOptions ParseOptions(string value, int scanDepth)
		{
			QueryOptions options = new QueryOptions();
			if (scanDepth > 0)
			{
				options.depth = scanDepth;
			}
			if (!StringUtil.IsEmpty(value))
			{
				// "None" turns scanning off. Any other text disallows scanning unless it starts
				// "RowScan,Recent", e.g. "RowScan,Recent" allows it and "RowScan" does not.
				if (StringUtil.eX("None", value))
				{
					options.noScan = true;
				}
				else
				{
					options.scanAllowed = false;
					string[] parts = StringUtil.tD(value, ",");
					if (null != parts && parts.Length > 0)
					{
						if (StringUtil.eX("RowScan", parts[0]))
						{
							if (parts.Length > 1)
							{
								if (StringUtil.eX("Recent", parts[1]))
								{
									options.scanAllowed = true;
								}
							}
						}
					}
				}
			}
			QueryOptions result = options;
			return result;
		}

		/// <summary>
		/// Whether rows may be scanned.
		/// </summary>
		public bool IsScanAllowed()
		{
			bool result = scanAllowed;
			return result;
		}

		/// <summary>
		/// Whether scanning is turned off.
		/// </summary>
		public bool IsNoScan()
		{
			bool result = noScan;
			return result;
		}
	}
}
