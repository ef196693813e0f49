/*
 * Declares writes for a flag set with a value, a count, a named block with offset and length, a
 * name list, and raw data at a position.
 */
namespace SqlFunctions
{
    internal interface IBlockWriter2
    {
        void WriteFlags(int value, bool[] flags);

        void WriteCount(int count);

        void WriteBlock(string name, int offset, int length, string value, bool[] flags);

        void WriteNames(string[] names, bool[] flags);

        void WriteData(byte[] data, string name, long position, int length);
    }

}
