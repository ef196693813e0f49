/*
 * Wraps a 24-character ObjectId text, accepted inside an ObjectId("...") wrapper or, in String
 * format, bare. Format returns it bare, or for Json through ExtendedJsonWriter's constructor form.
 */
namespace MongoDbProvider
{
	using EvdeFen.Sql;



	sealed class ObjectIdValue
	{
		public static ObjectIdValue FromString(string text)
		{
			ObjectIdValue result = ObjectIdValue.Parse(text, ObjectIdFormat.String);
			return result;
		}

		#region Permit

		private ObjectIdValue(string value)
		{
			this.value = value;
		}
		
		/// <summary>
		/// A wrapped value whose inner text isn't 24 characters gets a second check: under String
		/// format, that inner text is tested again. Any other input yields null.
		/// </summary>
		public static ObjectIdValue Parse(string bsonstr, ObjectIdFormat format) {
			string bsonStr = StringUtil.Normalize(bsonstr);
			
			if (bsonStr.StartsWith(ObjectIdValue.Prefix) && bsonStr.EndsWith("\")")) {
				bsonStr = NameEquality.Substring(bsonstr, ObjectIdValue.Prefix.Length, bsonStr.Length - 2);
				
				if (bsonStr.Length == 24) {
					return new ObjectIdValue(bsonStr);
				}
			}

			if (format == ObjectIdFormat.String && bsonStr.Length == 24) {
				return new ObjectIdValue(bsonStr);
			}

			return null;
		}

		public string Format(ObjectIdFormat format) {
			if (ObjectIdFormat.Json == format) {
				return ExtendedJsonWriter.FormatConstructor(ExtendedJsonWriter.ObjectIdType, this.value, true);
			}

			return this.value;
		}
		#endregion

		private string value;
			
		private static string Prefix = StringUtil.Normalize("ObjectId(\"");
	}
}
