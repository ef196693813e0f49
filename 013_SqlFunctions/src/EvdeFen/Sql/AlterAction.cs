/*
 * Abstract base with only a protected parameterless constructor and no other members.
 */
namespace EvdeFen.Sql
{
    public abstract class AlterAction
    {
        protected AlterAction()
        {
        }
    }
}
