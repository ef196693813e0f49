/*
 * Supplies EcDomainParameters through GetCurve.
 */
namespace SqlFunctions
{
    internal interface IPathNodeFactory
    {
        EcDomainParameters GetCurve();
    }
}
