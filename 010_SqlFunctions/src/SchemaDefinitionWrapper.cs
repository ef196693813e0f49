/*
 * Adapts an ISchemaDefinition to INameLookup by passing both lookups straight through, answering
 * with an empty list or null when no definition was given.
 */
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
	internal class SchemaDefinitionWrapper : INameLookup {

		private ISchemaDefinition definition;

		public SchemaDefinitionWrapper(ISchemaDefinition definition) {
			this.definition = definition;
		}

		public RecordList<string> GetSchemaNames() {
			if (definition == null) {
				return new RecordList<string>();
			}
			// The cast throws InvalidCastException if ListSchemas returns anything but a
			// RecordList<string>.
			return (RecordList<string>)definition.ListSchemas();
		}

		public string GetSchemaDefinition(string name) {
			if (definition == null) {
				return null;
			}
			return definition.GetSchema(name);
		}
	}
}
