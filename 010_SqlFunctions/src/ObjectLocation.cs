namespace SqlFunctions {
	///<summary>Resolved location of a schema object.</summary>
	internal class ObjectLocation {
		public string FileName;
		public string Directory;
		public string Sql;
		public string Target;
		public int Source;
	}
}
