/*
 * Counted array of raw element pointers, with separate capacity and element size.
 */
namespace SqlFunctions
{
	internal struct CryptArrayRef
	{
		internal int Count;
		internal int Capacity;
		internal int ElementSize;
		internal unsafe void** Items;
	}
}
