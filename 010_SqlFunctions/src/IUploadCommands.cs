/*
 * Declares an upload of byte data with three strings and flags, a plain send of one value, and a
 * send with arrays of codes, names, values and options.
 */
namespace SqlFunctions
{
    internal interface IUploadCommands
    {
        void Upload(string path, byte[] data, string value1, string value2, string value3, bool[] flags);

        void Send(string path, string value);

        void SendWithOptions(string path, string value1, string value2, int[] codes, string[] names, string[] values, string[] options);
    }

}
