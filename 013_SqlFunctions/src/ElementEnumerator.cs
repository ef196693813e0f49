/*
 * Hands out ArrayList items one at a time by index. As constructed, elements is null, so
 * HasMoreElements returns false and NextElement throws NoMoreElementsException2; Tokenizer2
 * overrides both.
 */
using System;
using System.Collections;
namespace SqlFunctions 
{
	internal class ElementEnumerator
	{
		private int index;
		private ArrayList elements;
		internal ElementEnumerator()
		{
			this.index = 0;
			this.elements = null;
			return ;
		}
		public virtual  object NextElement()
		{
			object element = default(object);
			if ((this.elements == null) || (this.index > this.elements.Count))
				throw new NoMoreElementsException2();
			element = this.elements[this.index++];
			return element;
		}
		public virtual  bool HasMoreElements()
		{
			bool hasMore = default(bool);
			if ((this.elements != null) && (this.index < this.elements.Count))
				hasMore = true;
			else
				hasMore = false;
			return hasMore;
		}
	}
}
