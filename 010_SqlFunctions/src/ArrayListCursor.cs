/*
 * Reads an ArrayList forward through one shared index, and Next returns the current item and
 * advances the index.
 */
using System;
using System.Collections;

namespace SqlFunctions {
	internal    class ArrayListCursor {
		private int index;

		/// <summary>
		/// While this is null, HasNext reports false and Next throws.
		/// </summary>
		private ArrayList items;

		internal ArrayListCursor() {
			index = 0;
			items = null;
		}
		public virtual object Next() {
			if(items == null || !(index <=items.Count)) {
				throw new NoMoreElementsException();
                }
return items[index++];
		}
		public virtual bool HasNext() {
			if(items != null && index <items.Count) {
				return true;
                }
return false;
		}
	}
}
