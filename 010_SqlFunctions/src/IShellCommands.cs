/*
 * Runs a command string, or a variant with byte data, three strings and flags.
 */
namespace SqlFunctions
{
    internal interface IShellCommands
    {
        void Execute(string command);

        void ExecuteWithData(byte[] data, string value1, string value2, string value3, bool[] flags);
    }
}
