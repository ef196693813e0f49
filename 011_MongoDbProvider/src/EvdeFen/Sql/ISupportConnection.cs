/*
 * Lets an object be handed the data connection it uses and return it.
 */
namespace EvdeFen.Sql
{
    public interface ISupportConnection
    {
        void SetConnection(IDataConnection conn);
        IDataConnection GetConnection();
    }
}
