/*
 * Besides Initialize, supplies a data connection and a configuration value for each DbOptions
 * value.
 */
namespace EvdeFen.Sql
{
    public interface IProviderOptionsExtension 
    {
        void Initialize();

        IDataConnection GetDataConnection();

        object GetConfig(DbOptions dboption);
    }
}
