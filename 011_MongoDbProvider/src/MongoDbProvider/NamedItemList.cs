/*
 * Pairs a fixed name with a list of ByteFrequencyModel items. FindByName walks the list and
 * returns the first item whose Label equals a, or null when none matches, disposing the enumerator
 * either way.
 */
using System;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class NamedItemList {
		public readonly string Name;

		public readonly ItemList<ByteFrequencyModel> Items;

		protected internal NamedItemList(string a) {
			this.Name = a;
			this.Items = new ItemList<ByteFrequencyModel>();
		}

		public ByteFrequencyModel FindByName(string a) {
			RowEnumerator<ByteFrequencyModel> d = this.Items.c();
			try {
				while (d.MoveNext()) {
					ByteFrequencyModel b = d.Current;
					if (a.Equals(b.Label)) {
						return b;
					}
				}
			}
			finally {
				bool e = (d == null);
				if (!e) {
					((System.IDisposable)d).Dispose();
				}
			}
			ByteFrequencyModel result = null;
			return result;
		}
	}
}
