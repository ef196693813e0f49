/*
 * Adapts an ISchemaDefinition to IDocumentSource and tolerates a null definition: listing schemas
 * then gives an empty list and a name lookup gives null.
 */
using System.Data.CData.MongoDB;

namespace MongoDbProvider
{
  internal class SchemaDefinitionAdapter : IDocumentSource
  {
    private ISchemaDefinition schemaDefinition;

    public SchemaDefinitionAdapter(ISchemaDefinition schemaDefinition) {
      this.schemaDefinition = schemaDefinition;
    }

    public ItemList<string> ListSchemas() {
      if (schemaDefinition == null)
        return new ItemList<string>();
      // The cast requires the definition's ListSchemas result to be an ItemList<string> at run
      // time; any other list type throws InvalidCastException here.
      return (ItemList<string>)schemaDefinition.ListSchemas();
    }

    public string GetSchemaByName(string name) {
      if (schemaDefinition == null)
        return null;
      return schemaDefinition.GetSchema(name);
    }
  }
}
