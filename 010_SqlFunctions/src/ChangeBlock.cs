namespace SqlFunctions {
	/// <summary>
	/// Represents the <see cref="ChangeStatement"/> objects of one sync block.
	/// </summary>
	/// <hidden/>
	internal class ChangeBlock {

		/// <summary>
		/// Gets the number of <see cref="ChangeStatement"/> objects within the block.
		/// </summary>
		/// <returns>The number of <see cref="ChangeStatement"/> objects contained in the block.</returns>
		public int GetChangeCount() {
			// Counts the changes added in this sync block.
			return statements.CountItems();
		}

		/// <summary>
		/// Gets the <see cref="ChangeStatement"/> at a given index.
		/// </summary>
		/// <param name="index">The index of the <see cref="ChangeStatement"/> object.</param>
		/// <returns>The <see cref="ChangeStatement"/> object at a given index.</returns>
		public ChangeStatement GetChange(int index) {
			return statements.GetAt(index);
		}

		/// <summary>
		/// Adds a new <see cref="ChangeStatement"/> object to the block.
		/// </summary>
		/// <returns>The new <see cref="ChangeStatement"/> object.</returns>
		public ChangeStatement AddChange() {
			ChangeStatement upsert = new ChangeStatement();
			statements.Add(upsert);
			return upsert;
		}

		private RecordList<ChangeStatement> statements = new RecordList<ChangeStatement>();
		/// <summary>
		/// The change that an after block joins; the parser sets and clears it.
		/// </summary>
		public ChangeStatement pending = null;
	}
}
