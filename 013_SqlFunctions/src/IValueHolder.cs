/*
 * Sets an object value, and tests whether it references one object or any of several.
 */
namespace SqlFunctions {
  internal interface IValueHolder {
    bool ReferencesExpression(object other);
    void SetValue(object direction); 
    bool ReferencesAny(ItemList<object> others);
  }
}
