/*
 * One Release method; IScopeRegistry stores instances of this type under names.
 */
namespace SqlFunctions
{
    internal interface ICleanable
    {
        void Release();
    }
}
