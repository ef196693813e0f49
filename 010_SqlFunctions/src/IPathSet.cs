/*
 * Exposes three BigNumber values named P, Q and G.
 */
namespace SqlFunctions
{
    internal interface IPathSet
    {
        BigNumber GetP();
        BigNumber GetQ();
        BigNumber GetG();
    }
}
