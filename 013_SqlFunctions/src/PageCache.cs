namespace SqlFunctions {
	/// <summary>
	///Holds the cached pages of data and releases the oldest ones beyond the page limit.
	/// </summary>
	internal sealed class PageCache {
		/// <summary>
		///pages holds all of the underlying cached pages of data.
		/// </summary>
		private ItemList<CachedPage> pages;
		/// <summary>
		///cachedPageLimit is the number of pages to keep in the cache.
		/// </summary>
		private int cachedPageLimit;
		/// <summary>
		///nextPageCacheLoadLocationIndex is the index of the first page that has not been released.
		/// </summary>
		private int nextPageCacheLoadLocationIndex;
		#region public PageCache() {…}
		public PageCache() {
			cachedPageLimit = ProviderConfiguration.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaxCachePageCount, 5);
			pages = new ItemList<CachedPage>();
			nextPageCacheLoadLocationIndex = 0;
		}
		#endregion
		#region public int GetReleasedCount() {…}
		public int GetReleasedCount() {
			return nextPageCacheLoadLocationIndex;
		}
		#endregion
		#region public void SetMaxPageCount(int a) {…}
		public void SetMaxPageCount(int a) {
			cachedPageLimit = a;
			TrimPages();
		}
		#endregion
		#region public int GetMaxPageCount() {…}
		public int GetMaxPageCount() {
			return cachedPageLimit;
		}
		#endregion
		#region public void AddPage(CachedPage a) {…}
		public void AddPage(CachedPage a) {
			pages.Add(a);
			TrimPages();
		}
		#endregion
		#region public CachedPage GetPage(int a) {…}
		public CachedPage GetPage(int a) {
			return pages.GetItem(a);
		}
		#endregion
		#region public int GetPageCount() {…}
		public int GetPageCount() {
			return pages.CountItems();
		}
		#endregion
		#region private void TrimPages() {…}
		private void TrimPages() {
			if (cachedPageLimit <= 0) {
				return;
			}
			for (int i = nextPageCacheLoadLocationIndex; i < GetPageCount() - cachedPageLimit; i++) {
				pages.GetItem(i).Release();
				nextPageCacheLoadLocationIndex = i + 1;
			}
		}
		#endregion
	}
}
