using System;
using System.ComponentModel;

using Infragistics.WebUI.Shared;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// Base class exposed to help developers create custom UltraCalcManager
	/// function libraries. Setting the CalcManager registers the assembly
	/// containing the subclass with that calculation manager.
	/// </summary>
	public abstract class UltraCalcUserDefinedLibraryBase : Component
	{
		/// <summary>
		/// Only an UltraWebCalcManager receives registration and dispose hooks. Other
		/// IUltraCalcManager implementations are stored but not registered.
		/// </summary>
		private IUltraCalcManager	calcManager;

		#region Constructor

		/// <summary>
		/// Creates a new instance of the UltraCalcUserDefinedLibraryBase class.
		/// </summary>
		protected UltraCalcUserDefinedLibraryBase()
		{
		}
	
		#endregion // Constructor
			
		#region Public Properties
		
		#region CalcManager

		/// <summary>
		/// Returns or sets the Calculation Manager this library is registered with.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		public IUltraCalcManager CalcManager
		{
			get
			{
				return calcManager;
			}
			set
			{
				// Setting the same manager again is a no-op, which avoids registering the assembly
				// twice or adding a duplicate Disposed handler.
				if (value != calcManager)
				{
					// Unhook from the old manager
					//
					if (this.ConcreteCalcManager != null)
						this.ConcreteCalcManager.Disposed -= new EventHandler(this.OnCalcManagerDisposed);

					calcManager = value;

					// Register with the new manager
					//
					if (this.ConcreteCalcManager != null)
					{
						// Registers the whole assembly of the concrete subclass, not just this
						// type. Only an UltraWebCalcManager value is registered; others are
						// only stored.
						this.ConcreteCalcManager.RegisterUserDefinedFunctionLibrary(this.GetType().Assembly);
						this.ConcreteCalcManager.Disposed += new EventHandler(this.OnCalcManagerDisposed);
					}
				}
			}
		}

		#endregion // CalcManager

		#endregion // Public Properties

		#region Private Properties

		#region ConcreteCalcManager

		private UltraWebCalcManager ConcreteCalcManager
		{
			get
			{
				return calcManager as UltraWebCalcManager;
			}
		}

		#endregion // ConcreteCalcManager

		#endregion // Private Properties

		#region Event Handlers

		#region OnCalcManagerDisposed
		/// <summary>
		/// Detaches when the manager is disposed so this library does not keep a dead manager
		/// alive. The assembly registration itself is not undone.
		/// </summary>
		private void OnCalcManagerDisposed(object sender, EventArgs e)
		{
			if (this.ConcreteCalcManager != null)
			{
				this.ConcreteCalcManager.Disposed -= new EventHandler(this.OnCalcManagerDisposed);
				this.calcManager = null;
			}
		}
		#endregion // OnCalcManagerDisposed
		#endregion // Event Handlers	

	}
}
