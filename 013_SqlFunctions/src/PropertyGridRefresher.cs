/*
 * Walks the property grid's current entries through reflection. For each entry and its children,
 * every attribute passes through an IAttributeResolver, and the result is written back into the
 * entry's attribute array. FilterCurrentEntries is the entry point, ProcessEntries recurses
 * through child collections and ResolveEntryAttributes does the replacement.
 */
namespace SqlFunctions {
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Windows.Forms;
	using System.ComponentModel;

	internal sealed class PropertyGridRefresher {
		private System.Windows.Forms.PropertyGrid grid;
		private IAttributeResolver resolver;

		public PropertyGridRefresher(System.Windows.Forms.PropertyGrid grid, IAttributeResolver resolver) {
			this.grid = grid;
			this.resolver = resolver;
		}

		public void FilterCurrentEntries() {
			try {
				// A missing field or null collection returns early. The catch swallows every
				// exception, so the call never throws to the grid and the entries may be left
				// partly rewritten.
				FieldInfo field = typeof(System.Windows.Forms.PropertyGrid).GetField("currentPropEntries", BindingFlags.Instance | BindingFlags.NonPublic);
				if (field == null) {
					return;
				}
				System.Collections.ICollection collection = field.GetValue(grid) as System.Collections.ICollection;
				if (collection == null) {
					return;
				}
				ProcessEntries(collection);
			} catch (Exception) {
			}
		}

		private void ProcessEntries(System.Collections.ICollection entries) {
			System.Collections.IEnumerator enumerator = entries.GetEnumerator();
			while (enumerator.MoveNext()) {
				object current = enumerator.Current;
				ResolveEntryAttributes(current);
				// Recursion goes through each entry's non-public ChildCollection, so nested
				// properties are rewritten too. Entries without one are skipped.
				PropertyInfo property = current.GetType().GetProperty("ChildCollection", BindingFlags.Instance | BindingFlags.NonPublic);
				if (property == null) {
					continue;
				}
				MethodInfo getGetMethod = property.GetGetMethod(true);
				if (getGetMethod == null) {
					continue;
				}
				System.Collections.ICollection collection = getGetMethod.Invoke(current, null) as System.Collections.ICollection;
				if (collection != null) {
					ProcessEntries(collection);
				}
			}
		}

		private void ResolveEntryAttributes(object entry) {
			if (entry == null) {
				return;
			}
			PropertyInfo property = entry.GetType().GetProperty("Attributes", BindingFlags.Instance | BindingFlags.NonPublic);
			if (property == null) {
				return;
			}
			MethodInfo getGetMethod = property.GetGetMethod(true);
			if (getGetMethod == null) {
				return;
			}
			AttributeCollection attributeCollection = getGetMethod.Invoke(entry, null) as AttributeCollection;
			if (attributeCollection == null) {
				return;
			}
			FieldInfo field = typeof(AttributeCollection).GetField("_attributes", BindingFlags.Instance | BindingFlags.NonPublic);
			if (field == null) {
				return;
			}
			// The collection's backing array is overwritten in place, so the entry keeps its
			// AttributeCollection instance but now holds the resolver's attributes.
			Attribute[] array = field.GetValue(attributeCollection) as Attribute[];
			if (array == null) {
				return;
			}
			for (int i = 0; i < array.Length; i++) {
				// A null resolver stops the loop before any element is replaced.
				if (resolver == null) {
					return;
				}
				Attribute attribute = array[i];
				array[i] = resolver.ResolveAttribute(attribute);
			}
		}
	}
}
