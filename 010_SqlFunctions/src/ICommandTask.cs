/*
 * Task that runs against an IDataConnection, can be cancelled, and reports a long timestamp.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface ICommandTask
	{
        long GetTimestamp();
        void Execute(IDataConnection connection);
        void Cancel();
	}
}
