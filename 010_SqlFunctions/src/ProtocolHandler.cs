/*
 * Base class whose subclasses turn a command and argument into an ICommandTask.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class ProtocolHandler
    {
        protected internal abstract ICommandTask Handle(string command, string argument);
    }

}
