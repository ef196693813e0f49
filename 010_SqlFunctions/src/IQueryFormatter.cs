/*
 * Manifest-style reader returning attributes as a string map, entries, a signer thumbprint with a
 * refresh switch, and profiles by name, with a Cleanup member.
 */
namespace SqlFunctions
{
    internal interface IQueryFormatter
    {
        TypedHashtable<string, string> GetManifestAttributes();
        RecordList<string> GetEntries();
        string GetSignerThumbprint(bool refresh);
        string ReadProfile(string name, bool required);
        void Cleanup();
    }
}
