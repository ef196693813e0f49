/*
 * Gives ZipEntry a Clone that returns a shallow MemberwiseClone copy, which shares any referenced
 * objects with the original.
 */
namespace SqlFunctions
{
    internal sealed class CloneableState : ZipEntry
    {
        public CloneableState() : base()
        {
        }
        public override object Clone()
        {
            object clone = MemberwiseClone();
            return clone;
        }
    }
}
