/*
 * Gets a ScriptNode2 and attaches a RequestContext.
 */
namespace SqlFunctions {
  internal interface IMetaProvider {
    ScriptNode2 GetMeta();
    void Attach(RequestContext context);
  }
}
