/*
 * Resolves named properties against a ConnectionBase: a few special names map to the instance tag,
 * the connection string or a default location, and any other name reads the connection property of
 * that name.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {

	internal class ConnectionProperties : IStringResolver {
		internal ConnectionBase Connection;

		public ConnectionProperties(ConnectionBase conn) {
			Connection = conn;
		}

		public string Resolve(string property) {
			string ret = null;

			if(property.Equals("_hashcode")) {
				ret = this.Connection.GetInstanceTag();
			}
			else if(StringSlicer.t(property, "connectionobject")) {
				ret = this.Connection.GetConnectionString(false);
			}
			else if(property.Equals("_defaultlocation")) {
				ret = this.Connection.GetConnectionProperty("Location");
				if(ret == null || ret.Length <= 0)
					try{
						ret = new FileHandle(this.Connection.GetDriverLocation()).GetDirectoryName();
					}catch(Exception){}
				else if(ret.StartsWith("file://"))
					ret = Utilities.ToLocalPath(ret);
			} else {
				ret = Connection.GetConnectionProperty(property);
			}
			return ret;
		}

		public string ResolveWith(string property, string value) {
			// Only names starting with an underscore, except _hashcode, can be written; null
			// signals a refused write.
			if(!property.StartsWith("_") || property.Equals("_hashcode"))
				return null;
			Connection.SetConnectionPropertyValue(property, value);
			return value;
		}

		public string[] GetAll() {
			ItemList<string> v = Connection.ListConnectionPropertyNames();
			v.Add("connectionobject");
			
			string[] list = (string[])v.ToArrayOf(typeof(string));
			return list;
		}

		public string GetDefault() {
			return "_connection";
		}
	}
}
