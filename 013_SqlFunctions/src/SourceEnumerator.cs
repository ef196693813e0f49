using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary> The <b>SourceEnumerator</b> class provides functionality for enumerating
	/// the elements in an ItemList.
	/// </summary>
	/// <seealso cref="System.IDisposable">
	/// </seealso>
	/// <seealso cref="System.Collections.Generic.IEnumerator">
	/// </seealso>
	public class SourceEnumerator<T>:IDisposable , IEnumerator<T>
	{
		/// <summary> <p>Gets the element at the current position of the enumerator.</p></summary>
		/// <value> value of the Current property</value>
		public T Current
		{
			get
			{
				T returnValue = this.current;
				return returnValue;
			}
		}
		object IEnumerator.Current
		{
			get
			{
				object returnObject = this.Current;
				return returnObject;
			}
		}
		
		/// <summary> The collection being enumerated
		/// </summary>
		private ItemList<T> collection;
		
		/// <summary> The current index in the collection
		/// </summary>
		private System.Int32 index;
		
		/// <summary> The current element
		/// </summary>
		private T current;


		public SourceEnumerator(ItemList<T> a)
		{
			this.collection = a;
			this.index = - 1;
			this.current = default(T);
		}

		/// <summary> Advances the enumerator to the next element of the
		/// collection.
		/// </summary>
		/// <returns> <p><code>true</code> if the enumerator was successfully
		/// advanced to the next element; <code>false</code>if the
		/// enumerator has passed the end of the collection.</p>
		/// </returns>
		public bool MoveNext()
		{
			bool returnBoolean;
			
            this.index = this.index + 1;
            if (this.index >= this.collection.CountItems())
			{
				returnBoolean = false;
			}
			else
			{
                this.current = this.collection[this.index];
				returnBoolean = true;
			}
			
			return returnBoolean;
		}

		/// <summary> Sets the enumerator to its initial position, which is before
		/// the first element in the collection.
		/// </summary>
		public void Reset()
		{
			this.index = - 1;
		}

		/// <summary>Releases all resources used by the SourceEnumerator.</summary>
		void IDisposable.Dispose()
		{
		}
	}
}
