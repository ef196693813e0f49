/*
 * Keeps rows as object arrays in the order added, read back by index until ClearRows empties the
 * list.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;

#endregion

namespace MongoDbProvider
{
	internal sealed class ResultRowBuffer : IRowBatch
	{
		private readonly ItemList<object[]> list;

		public ResultRowBuffer()
		{
			list = new ItemList<object[]>();
		}

		public bool AddRow(object[] arg)
		{
			// The row is always stored, and false is returned in every case.
			list.Add(arg);
			Boolean result = false;
			return result;
		}

		public object[] GetRow(int index)
		{
			object[] result = list.Get(index);
			return result;
		}

		public int RowCount()
		{
			int result = list.Size();
			return result;
		}

		public void ClearRows()
		{
			list.Clear();
		}
	}
}
