namespace SqlFunctions {
	/// <summary>
	/// A literal value that also carries the data type specified at the time of
	/// construction.
	/// </summary>
	class LiteralValue : Arithmetic , IComparableItem {
		private int dataType;
		/// <summary>
		/// -99 is the data type used when none is given; the aggregate code treats -99 as "unset".
		/// </summary>
		public LiteralValue(object value) : this(value, -99)
		{

		}

		public LiteralValue(object value,int dataType) : base(value)
		{
			this.dataType = dataType;

		}

		public override int GetDataType2()
		{
			int result = dataType;
			return result;
		}
		
	}
}
