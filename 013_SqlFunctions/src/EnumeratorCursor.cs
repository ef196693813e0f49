using System.Collections;


namespace SqlFunctions
{
	/// <summary> Class that functions as an interface so that we can access our enumeration
	/// independent of the backend architecture
	/// </summary>
	internal class EnumeratorCursor : IObjectHolder
	{
		private System.Collections.IEnumerator enumerator;
		private bool hasNext = false;
		
		public object GetObject()
		{
			object returnObject;
			if (hasNext == false)
			{
				throw new NoMoreElementsException();
			}
			else
			{
				object jAny = this.enumerator.Current;
				hasNext= this.enumerator.MoveNext();
				returnObject= jAny;
			}
			return returnObject;
		}
		
		public bool IsDirty()
		{
			bool returnBoolean = hasNext;
			return returnBoolean;
		}
	}
}
