/*
 * Abstract DbParameterCollection subtype that adds only a protected parameterless constructor.
 */
using System.Data.Common;
namespace SqlFunctions {
    public abstract class ParameterCollectionBase : DbParameterCollection {
        protected ParameterCollectionBase() {
        }
    }
}
