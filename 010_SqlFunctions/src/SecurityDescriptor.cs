/*
 * Holds a revision, a control word, a size and a wide-character owner pointer.
 */
namespace SqlFunctions
{
    internal struct SecurityDescriptor
    {
        public int Revision;

        public uint Control;

        public uint Size;

        public unsafe char* Owner;
    }
}
