namespace SqlFunctions {
	/// <summary>
	///A Page of cached data.
	/// </summary>
	internal abstract class CachedPage {
		#region protected CachedPage() {}
		protected CachedPage() {}
		#endregion
		#region public abstract void Release();
		public abstract void Release();
		#endregion
		#region public abstract int GetSize();
		public abstract int GetSize();
		#endregion
	}
}
