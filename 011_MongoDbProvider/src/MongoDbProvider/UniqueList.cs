/*
 * Keeps items in insertion order and accepts only the first item per key. Keys compare ordinally
 * and case-insensitively, so Id and ID count once. GetItems returns the list itself.
 */
using System;
using System.Collections.Generic;

namespace MongoDbProvider
{
	internal class UniqueList<TItem>
	{
		private Dictionary<string, object> keys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private static object marker = new object();
		private ItemList<TItem> items = new ItemList<TItem>();
		public void AddIfAbsent(String a, TItem b)
		{
			if (!keys.ContainsKey(a))
			{
				keys.Add(a, marker);
				items.Add(b);
			}
		}
		public ItemList<TItem> GetItems()
		{
			ItemList<TItem> a = items;
			return a;
		}
	}
}
