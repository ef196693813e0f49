/*
 * Holds a runtime type and finds its public methods by name and script argument count, caching
 * each method found under a name-and-count key.
 */
using System;
using System.Reflection;

namespace SqlFunctions
{
	internal sealed class TypeTarget 
	{
		private ColumnCollection methodsMap = null;

		public Type TargetType = null;
		public string identifier = null;
		public string reference = null;

		public MethodInfo FindMethod(string name, string[] aparams) 
		{
			if (methodsMap == null) 
			{
				methodsMap = new ColumnCollection();
			}
			if (TargetType == null) 
			{
				return null;
			} 
			else 
			{
				// A call to Run with two arguments uses the key 'Run:2'; overloads with the same
				// count share one key, so the first one listed is returned.
				string key = name + ":" + aparams.Length;
				if (methodsMap.ContainsKey(key)) 
				{
					return (MethodInfo) methodsMap.Get(key);
				} 
				else 
				{
					MethodInfo[] methods = 
						TargetType.GetMethods();
					for (int n = 0; n < methods.Length; n++) 
					{
						MethodInfo m = methods[n];
						if (m.Name.Equals(name)) 
						{
							ParameterInfo[] classparams = m.GetParameters();
							int count = classparams.Length;
							// A leading IScriptContext parameter is not counted, so
							// Run(IScriptContext, string, int) matches two script arguments.
							if (classparams.Length >= 1 && classparams[0].ParameterType == typeof(IScriptContext)) 
							{
								count = count - 1;
							}
							if (count == aparams.Length) 
							{
								methodsMap.Set(key, m);
								return m;
							}
						}
					}
					// Misses are not cached, so each failed lookup scans the type again.
					return null;
				} 
			}
		}
	}
}
