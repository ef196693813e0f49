/*
 * Builds against an ISchemaEditor, and returns a name.
 */
namespace SqlFunctions {
  internal interface IQueryBuilder {
    void Build(ISchemaEditor f);
    string GetName();
  }
}
