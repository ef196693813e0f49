namespace SqlFunctions {
	/// <summary>
	/// <p>A literal whose value should not change for the lifetime of the object.
	/// SetRawValue is ignored; SetTag sets the value directly.</p>
	/// </summary>
	class ConstantOperand : LiteralValue {
		private string label;

		public ConstantOperand(object value, string label) : this(value, label, -99)
		{
		}

		public ConstantOperand(object value, string label, int dataType) : base(value, dataType)
		{
			this.label = label;
		}

		public virtual IComparableItem CloneWithLabel()
		{
			IComparableItem clone = new ConstantOperand(this.GetItem(), this.label, this.GetDataType2());
			return clone;
		}

		/// <summary>
		/// Argument is ignored </summary>
		/// <param name="ignored"> ignored </param>
		public override void SetRawValue(object ignored)
		{
			// ignores
		}

		/// <summary>
		/// SetTag is the only way to change the stored value.
		/// </summary>
		public override void SetTag(object value)
		{
			base.SetRawValue(value);
		}

		public override string ToString()
		{
			string result = this.label == null ? Null.ToString() : this.label;
			return result;
		}

		/// <summary>
		/// These instances are shared and mutable through SetTag, so a change through SetTag is
		/// seen by every user.
		/// </summary>
		public static ConstantOperand One = new ConstantOperand(1, "1");

		public static ConstantOperand MinusOne = new ConstantOperand(-1, "-1");

		public static ConstantOperand Zero = new ConstantOperand(0, "0");

		public static ConstantOperand Null = new ConstantOperand(null, "<null>");
	}
}
