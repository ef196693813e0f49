/*
 * Takes an ICommandTask and returns an ICommandTask, which may be a different instance.
 */
namespace SqlFunctions
{
    internal interface IFilter
    {
        ICommandTask Apply(ICommandTask task);
    }
}
