/*
 * TryDecode returns, for an index, a buffer slice and its Encoding through out parameters. C#
 * requires every out argument to be assigned even when the call returns false.
 */
using System.Text;
namespace SqlFunctions
{
    internal interface IByteDecoder
    {
        bool TryDecode(int index, out byte[] buffer, out int offset, out int count, out Encoding encoding);
    }
}
