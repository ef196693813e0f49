/*
 * Copies reflected method signatures into plain serializable objects, and declares a worker that
 * takes an assembly full name, lists or finds methods by class name and invokes them by name with
 * an argument array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WebReports.AssemblyInterfaceShared {
	[Serializable]
	public class Method {

		public string Name;
		public Type ReturnType;
		public bool IsPublic;
		public bool IsStatic;

		/// <summary>
		/// Stays empty for methods without parameters.
		/// </summary>
		public List<MethodParam> Parameters = new List<MethodParam>();

		/// <summary>
		/// Keeps no reference to the MethodInfo, only its name, return type, flags and one
		/// MethodParam per parameter in declaration order.
		/// </summary>
		public Method(MethodInfo method) {
			Name = method.Name;
			ReturnType = method.ReturnType;
			IsPublic = method.IsPublic;
			IsStatic = method.IsStatic;

			foreach (var p in method.GetParameters()) {
				Parameters.Add(new MethodParam(p));
			}
		}
	}

	[Serializable]
	public class MethodParam {

		public string Name;
		public Type Type;

		public MethodParam(ParameterInfo paramInfo) {
			Name = paramInfo.Name;
			Type = paramInfo.ParameterType;
		}
	}


	public interface IAssemblyInterfaceWorker {
		void Initialize(string assemblyFullName, bool isDebugging);
		Method GetMethod(string className, string methodName);
		Method[] GetMethods(string className);
		object Invoke(string className, string methodName, object[] param);
		string Test(string input);
	}


}
