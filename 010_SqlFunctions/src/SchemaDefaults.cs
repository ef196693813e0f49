/*
 * Empty internal class whose only member is a parameterless constructor.
 */
namespace SqlFunctions
{
	internal class SchemaDefaults
	{
		public SchemaDefaults()
			: base()
		{
		}
	}
}
