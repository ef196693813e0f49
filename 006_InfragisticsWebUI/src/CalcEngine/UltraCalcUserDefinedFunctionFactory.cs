using System;
using System.Collections;
using System.Reflection;

namespace Infragistics.WebUI.CalcEngine
{
	/// <summary>
	/// User defined function class that can be overloaded to implement UltraCalcManager user defined function extension.  
	/// </summary>
	public abstract class UltraCalcUserDefinedFunction : UltraCalcFunction 
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected UltraCalcUserDefinedFunction() 
		{}
	}

	/// <summary>
	/// UltraCalcUserDefinedFunctionFactory is used to store a hashtable of all user defined functions (see UltraCalcUserDefinedFunction).
	/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcUserDefinedFunction">UltraCalcUserDefinedFunction</seealso>.
	/// This class is primarily used by the UltraCalcManager in order to lookup functions when evaluting formulas.  
	/// It also provides enumerator support in the event that a developer wishes to iterate over the function lookup table.
	/// </summary>
	public class UltraCalcUserDefinedFunctionFactory : IEnumerable
	{
		Hashtable userDefinedFunctionTable;

		/// <summary>
		/// Constructor. Creates a new instance of UltraCalcUserDefinedFunctionFactory.
		/// </summary>
		public UltraCalcUserDefinedFunctionFactory()
		{
			userDefinedFunctionTable = new Hashtable();
		}
		
		/// <summary>
		/// Indexer based on function name.  Returns instance of UltraCalcFunctionDescriptor.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcFunctionDescriptor">UltraCalcFunctionDescriptor</seealso>
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcUserDefinedFunction">UltraCalcUserDefinedFunction</seealso>
		/// </summary>
		public UltraCalcFunctionDescriptor this[string functionName] 
		{
			get 
			{
				// Keys are lowercased with the invariant culture to match how AddFunction stores
				// them; a null name is passed through as a null key.
				return this.userDefinedFunctionTable[functionName == null ? null : functionName.ToLower(System.Globalization.CultureInfo.InvariantCulture)] as UltraCalcFunctionDescriptor;
			}
		}
		
		/// <summary>
		/// Returns descriptor based on runtime type lookup.
		/// </summary>
		/// <param name="type">Function source type.</param>
		/// <returns>The matching descriptor or null.</returns>
		public UltraCalcFunctionDescriptor Find(Type type) 
		{
			// This is a linear scan over all entries; if several share a type, whichever the
			// Hashtable yields first is returned.
			foreach (UltraCalcFunctionDescriptor desc in userDefinedFunctionTable.Values) 
			{
				if (desc.Type == type) 
				{
					return desc;
				}
			}
			return null;		
		}

		/// <summary>
		/// Given the path of an assembly containing UltraCalcUserDefinedFunction derived class types, this method will load all user defined functions.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcUserDefinedFunction">UltraCalcUserDefinedFunction</seealso>
		/// </summary>
		/// <param name="pathAssembly">Path to the source assembly.</param>
		/// <returns>A boolean indicating whether or not the library was successfully added to the factory lookup table.</returns>
		public bool AddLibrary(string pathAssembly) 
		{
			// LoadFrom throws on a missing or invalid file rather than returning null, so failure
			// shows as an exception, not false.
			Assembly assembly = Assembly.LoadFrom( pathAssembly );
			return assembly != null && this.AddLibrary(assembly);
		}
		
		/// <summary>
		/// Given an instance of an assembly containing UltraCalcUserDefinedFunction derived class types, this method will load all user defined functions.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcUserDefinedFunction">UltraCalcUserDefinedFunction</seealso>
		/// </summary>
		/// <param name="asmUDF">The source assembly.</param>
		/// <returns>A boolean indicating whether or not the library was successfully added to the factory lookup table.</returns>
		public bool AddLibrary(Assembly asmUDF) 
		{
			if (asmUDF != null) 
			{
				// GetTypes throws if any type in the assembly cannot be loaded, and then no
				// function from it is added.
				Type[] types = asmUDF.GetTypes();

				foreach(Type type in types) 
				{
					// Only subclasses of UltraCalcUserDefinedFunction are loaded; abstract ones or
					// ones without a public parameterless constructor make CreateInstance throw.
					if (type.IsSubclassOf(typeof(UltraCalcUserDefinedFunction))) 
					{
						object createdObject = asmUDF.CreateInstance(type.FullName);
						UltraCalcUserDefinedFunction function = createdObject as UltraCalcUserDefinedFunction;
						if (function != null) 
						{
							this.AddFunction(function);
						}
					}
				}
				// This returns true even if the assembly held no function types.
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Given an object derived from UltraCalcUserDefinedFunction, this method will add the function to the lookup table.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcUserDefinedFunction">UltraCalcUserDefinedFunction</seealso>
		/// </summary>
		/// <param name="function">UltraCalcUserDefinedFunction instance.</param>
		/// <returns>A boolean indicating whether or not the object was successfully added to the factory lookup table.</returns>
		public bool AddFunction(UltraCalcUserDefinedFunction function) 
		{
			// A function with a null Name is rejected and false is returned.
			if (function != null && function.Name != null) 
			{
				// allocate and initialize function descriptor
				UltraCalcFunctionDescriptor desc = new UltraCalcFunctionDescriptor(
					function.Name, 
					function.MinArgs, 
					function.MaxArgs, 
					function.GetType(), 
					function.Category,
					function.Description,
					function.ArgList,
					function.ArgDescriptors,
					true,
					function.IsAlwaysDirty);
				// The descriptor keeps this very instance, so Match hands out the registered
				// object rather than creating a new one.
				desc.InitializeFunction(function);
				
				// store the descriptor in the collection
				userDefinedFunctionTable[function.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = desc;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Given a function name, this method will search the the lookup table for a user defined function that maches the minimum and maximum arguments accepted by the function.
		/// When rendering an instance of this function, the UltraCalcManager calculation engine any enitities defined in the source formula with this function name.
		/// </summary>
		/// <param name="name">Function name of the user defined function instance to construct.</param>
		/// <param name="argCount">Arguments the function needs to accept.</param>
		/// <returns>An instance of UltraCalcUserDefinedFunction.</returns>
		public UltraCalcFunction Match(string name, int argCount) 
		{
			// The name is used as the key without lowercasing, so callers must pass it lowercased,
			// as Construct does.
			UltraCalcFunctionDescriptor desc = userDefinedFunctionTable[name] as UltraCalcFunctionDescriptor;
			if (desc != null) 
			{
				return desc.Match(name, argCount);			
			}
			return null;
		}

		/// <summary>
		/// Returns an enumerator allowing the user to iterate over the user defined function functions lookup table which in turn contains instances of UltraCalcFunctionDescriptor.
		/// When used within a foreach statement, the enumerator will result in the usable UltraCalcFunctionDescriptor instances.
		/// <seealso cref="Infragistics.WebUI.CalcEngine.UltraCalcFunctionDescriptor">UltraCalcFunctionDescriptor</seealso>
		/// </summary>
		public IEnumerator GetEnumerator() 
		{
			return this.userDefinedFunctionTable.Values.GetEnumerator();
		}
	}

}
