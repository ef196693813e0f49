/*
 * Lists schema names and returns one schema's text by name.
 */
namespace System.Data.CData.MongoDB
{
    public interface ISchemaDefinition
    {
        global::System.Collections.Generic.List<string> ListSchemas();
        string GetSchema(string schemaName);
    }
}
