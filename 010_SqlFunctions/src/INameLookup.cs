/*
 * Lists schema names and returns a schema's definition by name.
 */
namespace SqlFunctions
{
    internal interface INameLookup
    {
        RecordList<string> GetSchemaNames();
        string GetSchemaDefinition(string name);
    }
}
