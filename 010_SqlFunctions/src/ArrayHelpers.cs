/*
 * Sets array slots from fromIndex up to, but not including, toIndex to value.
 */
namespace SqlFunctions {

	internal sealed class ArrayHelpers {
		internal static void Fill<T>(T[] array, int fromIndex, int toIndex, T value) {
			for(int i=fromIndex;i<toIndex;i++) {
				array[i]=value;
}
		}
	}
}
