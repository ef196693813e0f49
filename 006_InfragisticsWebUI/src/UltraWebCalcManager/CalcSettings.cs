using System;
using System.ComponentModel;
using System.Collections;
using System.Web.UI;
using System.Drawing.Design;
using Infragistics.WebUI.Shared;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// Formula settings class for UltraCalcManager.
	/// </summary>
	/// <seealso cref="UltraWebCalcManager"/>
	/// <seealso cref="CalcSettingsCollection"/>	
	/// <seealso cref="CalcSettingsConverter"/>	
	[TypeConverter(typeof(CalcSettingsConverter))]
	public class CalcSettings : Infragistics.WebUI.Shared.KeyedObjectBase, Infragistics.WebUI.CalcEngine.IFormulaProvider
	{
		#region Constants

		// CalcSettings initialization
		internal delegate void Functor();

		/// <summary>
		/// All defaults are null, so an unset property is never written out by the designer.
		/// </summary>
		private const string DEFAULT_formula = null;
		private const string DEFAULT_propertyName = null;
		private const string DEFAULT_alias = null;
		private const object DEFAULT_errorValue = null;
		private const Type DEFAULT_treatAsType = null;

		#endregion

		#region Fields

		/// <summary>
		/// Formula, alias, error value and property name are the four values kept in view state;
		/// OnSaveViewState packs them in this order.
		/// </summary>
		private string formula;
		private string propertyName;
		private string alias;
		private object errorValue;

		private CalcSettingsReferenceProxy calcReferenceProxy;
		private Type treatAsType;

		internal Control control;

		internal IUltraCalcManager calcManager;

		internal bool isPropertyChangeHooked;

		/// <summary>
		/// Work that needs a parent collection and a calc manager is queued here until both exist;
		/// OnAddedToCollection or OnLoad drains it.
		/// </summary>
		private Queue deferredOps;
		private bool isDynamic;
		private bool hasInitd;
		private CalcSettingsCollection parentCollection;
		private bool isTrackingViewState;

		// stuff for state
		private string initialPropertyName;
		/// <summary>
		/// Snapshot taken by InitializeValues once tracking has started and OnInit has run;
		/// OnSaveViewState writes only values that differ from it.
		/// </summary>
		private string initialFormula;
		private string initialAlias;
		private object initialErrorValue;

		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public CalcSettings()
			: this((string)DEFAULT_alias, DEFAULT_errorValue, (string)DEFAULT_formula, (string)DEFAULT_propertyName, (Type)null)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public CalcSettings( string alias, object errorValue, string formula, string propertyName ) : this(alias, errorValue, formula, propertyName, null) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="alias">The name of the formula variable to use in UltraCalcManager.Formula.</param>
		/// <param name="errorValue">The value that will be used by the formula evaluation engine if there is an error in calculating the the value as defined by the formula.</param>
		/// <param name="formula">An expression denoting the value of the formula variables associated with the calcualted expression. </param>
		/// <param name="propertyName">The name of the property on the current control that this instance represents in the calculation engine.</param>
		/// <param name="treatAsType">
		/// If specified, the value of this Calc formula will be coersed to this specific
		/// data type when required.
		/// </param>
		public CalcSettings(string alias, object errorValue, string formula, string propertyName, Type treatAsType)
		{
			this.alias = alias;
			this.errorValue = errorValue;
			this.formula = formula;
			this.propertyName = propertyName;
			this.treatAsType = treatAsType;
		}
		#endregion

		#region Properties

		/// <summary>
		/// The expression denoting the value of the formula variables associated with the calculated expression in [NamedReference_Name] syntax.
		/// </summary>
		[DefaultValue( DEFAULT_formula )]
		[LocalizedCategory( "LC_Behavior" )]
		[LocalizedDescription( "LD_CalcSettings_P_Formula" )]
		[NotifyParentProperty( true )]
		[MergableProperty( false )]
		[Editor( "Infragistics.WebUI.UltraWebCalcManager.Design.FormulaUITypeEditor, Fensarix.WebUI.UltraWebCalcManager.v11.1.Design, Version=11.1.20111.2178, Culture=neutral", typeof( UITypeEditor ) )]
		public string Formula
		{
			get
			{
				return this.formula;
			}
			set
			{
				// Surrounding whitespace is trimmed, so " A1 " and "A1" count as the same formula
				// and cause no change.
				if ( null != value )
					value = value.Trim();

				if ( value != this.formula )
				{
					bool wasFormulaEmpty = ( null == this.formula || 0 == this.formula.Trim().Length );
					this.formula = value;

					// Before OnInit, or before the item joins a collection with a manager, the
					// proxy cannot be built yet, so its creation is queued. Delegates to the same
					// method on the same instance compare equal, so the queue never holds it
					// twice.
					if ( this.hasInitd == false || this.parentCollection == null || this.calcManager == null )
					{
						if ( this.deferredOps == null )
							this.deferredOps = new Queue();

						CalcSettings.Functor f = new Functor( this.CreateCalcReferenceProxy );
						if ( false == this.deferredOps.Contains( f ) )
							this.deferredOps.Enqueue( f );
					}
					else
					{
						this.CreateCalcReferenceProxy();
					}

					this.OnComponentChanged();

					bool isFormulaEmpty = ( null == this.formula || 0 == this.formula.Trim().Length );
					bool isPropertyNameEmpty = ( null == this.propertyName || 0 == this.propertyName.Trim().Length );

					// On the first non-empty formula with no property name yet, a bindable
					// property is picked: "Value" first, then "Text", then the first name in
					// sorted order.
					if ( wasFormulaEmpty && ( !isFormulaEmpty && isPropertyNameEmpty ) )
					{
						ArrayList commonPropsList = CalcSettings.GetCommonPropertyList( this );

						if ( commonPropsList.Contains( "Value" ) )
							this.PropertyName = "Value";
						else if ( commonPropsList.Contains( "Text" ) )
							this.PropertyName = "Text";
						else if ( commonPropsList.Count > 0 )
							this.PropertyName = commonPropsList[0].ToString();
					}

					// HookPropertyChanged returns at once when a formula is set, so this branch
					// hooks nothing; only emptying the formula unhooks.
					if ( isFormulaEmpty )
					{
						this.UnHookPropertyChanged();
					}
					else if ( wasFormulaEmpty )
					{
						this.HookPropertyChanged();
					}
				}
			}
		}

		internal bool IsDynamic
		{
			get
			{
				return this.isDynamic;
			}
		}

		/// <summary>
		/// ID of the control associated with this instance of CalcSettings.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override string Key
		{
			get
			{
				string key = base.Key;

				// With no explicit key, the control's UniqueID stands in, so a settings object
				// added without a key still has one.
				if ( key == null && this.control != null )
					key = this.control.UniqueID;

				return key;
			}
			set
			{
				base.Key = value;
				// The key can feed AliasResolved, so the engine reference is rebuilt under the new
				// name.
				this.CreateCalcReferenceProxy();
			}
		}

		/// <summary>
		/// Returns boolean indicating if the given instance of this class contains values that need to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeFormula()
		{
			return ( null != this.formula && 0 != this.formula.Length );
		}

		/// <summary>
		/// Resets the value of the Formula property.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetFormula()
		{
			this.Formula = (string)DEFAULT_formula;
		}



		/// <summary>
		/// Sets or gets the formula property to which a named reference in a formula refers.
		/// </summary>
		/// <seealso cref="Control"/>
		/// <seealso cref="ErrorValue"/>
		/// <seealso cref="Formula"/>		
		[DefaultValue( DEFAULT_propertyName )]
		[LocalizedCategory( "LC_Behavior" )]
		[LocalizedDescription( "LD_CalcSettings_P_PropertyName" )]
		[NotifyParentProperty( true )]
		[Editor( "Infragistics.WebUI.UltraWebCalcManager.PropertyNameUITypeEditor, Fensarix.WebUI.UltraWebCalcManager.v11.1.Design, Version=11.1.20111.2178, Culture=neutral", typeof( UITypeEditor ) )]
		public string PropertyName
		{
			get
			{
				return this.propertyName;
			}
			set
			{
				if ( this.propertyName != value )
				{
					//
					// if someone is setting this to null or empty, that is ok even if
					// the property with that name doesn't exist since this can be changed dynamically for edit ability.
					//
					bool isEmpty = ( null == value || 0 == value.Length );
					// The name is checked against the control only once a calc manager is
					// assigned; before that any name is stored as given.
					if ( this.calcManager != null )
					{
						// Null or empty is always accepted, so a setting can be cleared even when
						// no property of that name exists.
						if ( false == isEmpty && false == this.DoesPropertyExist( value ) )
							throw new ArgumentException( "The property name specified does not exist on the control." );

						// The old property's Changed event is unhooked before the name changes,
						// since the handler is found by the old name plus "Changed".
						if ( this.propertyName != null && this.propertyName.Length > 0 )
							this.UnHookPropertyChanged();
					}

					this.propertyName = value;

					// Hook the Changed event of the new property name.
					if ( isEmpty == false && this.calcManager != null )
						this.HookPropertyChanged();

					this.OnComponentChanged();
				}
			}
		}

		/// <summary>
		/// Returns true if the PropertyName property holds a non-empty value that needs to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializePropertyName()
		{
			return ( null != this.propertyName && 0 != this.propertyName.Length );
		}

		/// <summary>
		/// Resets the PropertyName property to null.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetPropertyName()
		{
			this.PropertyName = (string)DEFAULT_propertyName;
		}


		/// <summary>
		/// Gets/sets the name of the formula variable to use in UltraCalcManager.Formula.
		/// </summary>
		/// <remarks>
		/// If this property is null or a zero length string, <b>AliasResolved</b> falls back to the key 
		/// or the ID of the associated control.
		/// </remarks>
		/// <seealso cref="AliasResolved"/>
		/// <seealso cref="Formula"/>		
		[NotifyParentProperty( true )]
		[DefaultValue( DEFAULT_alias )]
		[LocalizedCategory( "LC_Behavior" )]
		[LocalizedDescription( "LD_CalcSettings_P_Alias" )]
		public string Alias
		{
			get	{	return this.alias; }
			set
			{
				if ( this.alias != value )
				{
					//
					// if someone is setting this to null 
					// or empty, that is ok since this can 
					// be changed dynamically for edit ability.
					//
					this.RemoveReference();

					this.alias = value;

					this.CreateCalcReferenceProxy();

					this.OnComponentChanged();
				}
			}
		}

		/// <summary>
		/// Returns true if the Alias property holds a non-empty value that needs to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeAlias()
		{
			return ( null != this.alias && 0 != this.alias.Length );
		}

		/// <summary>
		/// Resets the alias property to null.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetAlias()
		{
			this.Alias = (string)DEFAULT_alias;
		}

		/// <summary>
		/// The actual name of the formula variable that will be used to refer to a value set in the Formula property.
		/// </summary>
		/// <seealso cref="Alias"/>		
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public string AliasResolved
		{
			get
			{
				// Resolution order is alias, then key, then control ID; with none of these it is
				// null and no engine reference is created.
				if ( null != this.alias && 0 != this.alias.Length )
					return this.alias;

				string key = this.Key;
				if ( null != key && 0 < key.Length )
					return key;

				if ( null != this.control )
					return this.control.ID;

				return null;
			}
		}




		internal IUltraCalcManager CalcManager
		{
			get
			{
				return this.calcManager;
			}
			set
			{
				this.calcManager = value;
			}
		}
		#region CalcSettingsReferenceProxy

		/// <summary>
		/// Returns the IUltraCalcReference instance of the current instance of the CalcSettings class.
		/// Returns null if the calculation engine has not be setup at present or the current instance
		/// of the CalcSettings class is not in any CalcSettingsCollection.
		/// </summary>
		internal CalcSettingsReferenceProxy CalcReferenceProxy
		{
			get
			{
				if ( this.calcReferenceProxy == null )
				{
					// Without a parent collection or manager, this getter queues creation and
					// returns null, so callers must handle a null proxy.
					if ( this.parentCollection == null || this.calcManager == null )
					{
						if ( this.deferredOps == null )
							this.deferredOps = new Queue();

						CalcSettings.Functor f = new Functor( this.CreateCalcReferenceProxy );

						if ( false == this.deferredOps.Contains( f ) )
							this.deferredOps.Enqueue( new Functor( this.CreateCalcReferenceProxy ) );
					}
					else
					{
						this.CreateCalcReferenceProxy();
					}
				}
				return this.calcReferenceProxy;
			}
			set
			{
				// Assigning a proxy directly makes a queued creation redundant, so that queued
				// entry is dropped.
				if ( null != value && null == this.calcReferenceProxy && null != this.deferredOps )
				{
					CalcSettings.Functor f = new Functor( this.CreateCalcReferenceProxy );

					if ( this.deferredOps.Contains( f ) )
						this.deferredOps = this.RemoveFromQueue( this.deferredOps, f );
				}


				this.calcReferenceProxy = value;
			}
		}
		#endregion

		/// <summary>
		/// The control whose property will be exposed and set by a calculated value.
		/// </summary>
		[TypeConverter( typeof( ControlNameConverter ) )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[NotifyParentProperty( true )]
		internal Control Control
		{
			get
			{
				return this.control;
			}
			set
			{
				if ( value != this.control )
				{
					// Unhooking before the swap uses the old control; afterwards the handler could
					// not be removed from it.
					if ( this.control != null )
						this.UnHookPropertyChanged();

					this.control = value;
				}
			}
		}


		/// <summary>
		/// The value that will be used by the formula evaluation engine if there is an error in calculating the the value as defined by the formula.
		/// </summary>
		[NotifyParentProperty( true )]
		[DefaultValue( DEFAULT_errorValue )]
		[LocalizedCategory( "LC_Behavior" )]
		[LocalizedDescription( "LD_CalcSettings_P_ErrorValue" )]
		[TypeConverter( typeof( Infragistics.WebUI.Shared.PrimitiveTypeConverter ) )]
		[Editor( "Infragistics.WebUI.Design.PrimitiveTypeUITypeEditor, Fensarix.WebUI.Design.v11.1, Version=11.1.20111.2178, Culture=neutral", typeof( UITypeEditor ) )]
		public object ErrorValue
		{
			get
			{
				return this.errorValue;
			}
			set
			{
				if ( value != this.errorValue )
				{
					this.errorValue = value;

					this.OnComponentChanged();
				}
			}
		}

		/// <summary>
		/// Returns true if the ErrorValue property is not null and needs to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeErrorValue()
		{
			return null != this.ErrorValue;
		}

		/// <summary>
		/// Resets the value of the ErrorValue property.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetErrorValue()
		{
			this.ErrorValue = null;
		}


		internal bool HasReference
		{
			get
			{
				return this.calcReferenceProxy != null;
			}
		}


		/// <summary>
		/// Method to rest all the properties of the CalcSettings class to their default values.
		/// </summary>
		public void Reset()
		{
			// Formula is reset last; clearing it unhooks the property change event with the
			// property name already cleared by then.
			this.ResetAlias();
			this.ResetErrorValue();
			this.ResetPropertyName();
			this.ResetFormula();
		}

		/// <summary>
		/// Returns boolean indicating if the given instance of this class contains values that need to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerialize()
		{
			return this.ShouldSerializeAlias() ||
				this.ShouldSerializeErrorValue() ||
				this.ShouldSerializeFormula() ||
				this.ShouldSerializePropertyName();
		}

		/// <summary>
		/// Returns a string representation of the instance.
		/// </summary>
		public override string ToString()
		{
			string s = this.propertyName == null ? string.Empty : this.propertyName;
			string d = this.formula == null ? string.Empty : this.formula;
			string r = string.Format( "PropertyName: [{0}] Formula: [{1}]", s, d );

			return r;
		}

		/// <summary>
		/// If a value is set for this property then when the property set for CalcManager "CalcSettings" has
		/// a value coresponding to a Convertible type, this instance's formula result will be 
		/// coercible to the specified type if appropriate.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[LocalizedCategory( "LC_Behavior" )]
		[LocalizedDescription( "LD_CalcSettings_P_TreatAsType" )]
		[DefaultValue( DEFAULT_treatAsType )]
		[Editor( "Infragistics.WebUI.WebCalcManager.Design.ConvertibleTypeUITypeEditor, Fensarix.WebUI.UltraWebCalcManager.v11.1.Design, Version=11.1.20111.2178, Culture=neutral", typeof( UITypeEditor ) )]
		public Type TreatAsType
		{
			get
			{
				return this.treatAsType;
			}
			set
			{
				if ( this.treatAsType != value )
				{
					this.treatAsType = value;
				}
			}
		}

		/// <summary>
		/// Returns boolean indicating if the given instance of this class contains values that need to be serialized.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeTreatAsType()
		{
			return ( this.TreatAsType != null );
		}

		/// <summary>
		/// Resets the value of the TreatAsType property.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetTreatAsType()
		{
			this.TreatAsType = DEFAULT_treatAsType;
		}

		/// <summary>
		/// Gets the value of the calculation.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Infragistics.WebUI.CalcEngine.UltraCalcValue Value
		{
			get
			{
				// Throws NullReferenceException when no proxy exists yet, for example before the
				// item joins a collection with a manager.
				return this.CalcReferenceProxy.Value;
			}
		}

		#endregion

		#region State Management

		/// <summary>
		/// Records the current values as the baseline that OnSaveViewState compares against.
		/// </summary>
		private void InitializeValues( )
		{
			this.initialFormula = this.formula;
			this.initialAlias = this.alias;
			this.initialErrorValue = this.errorValue;
			this.initialPropertyName = this.propertyName;
		}
		#endregion

		#region From Base Class
		/// <summary>
		/// Adds the calcualtion setting object to the specific collection.
		/// </summary>
		protected override void OnAddedToCollection( Shared.KeyedObjectCollectionBase primaryCollection )
		{
			// Items must get their manager from the collection's OnInsertComplete before this
			// runs; otherwise adding throws.
			if ( this.calcManager == null )
				throw new ArgumentNullException( "calcManager" );

			if ( this.hasInitd == false )
			{
				this.isDynamic = false;
			}

			//
			// Get the parent collection
			//
			this.parentCollection = primaryCollection as CalcSettingsCollection;

			// An item added after the collection began tracking starts tracking too, so its later
			// changes reach view state.
			if ( this.parentCollection != null && this.parentCollection.IsTrackingViewState )
				this.OnTrackViewState( true );

			// While the manager is initializing the queue is kept; OnLoad moves it to the
			// collection's queue later.
			if ( this.deferredOps != null && this.IsInitializing == false )
			{
				while ( this.deferredOps.Count > 0 )
					((Functor)this.deferredOps.Dequeue()).Invoke( );
			}


		}

		private bool IsInitializing
		{
			get
			{
				return ((UltraWebCalcManager)this.CalcManager).initializing;
			}
		}

		/// <summary>
		/// Removes a calculation setting instance from the parent collection.
		/// </summary>
		protected override void OnRemovedFromCollection( Shared.KeyedObjectCollectionBase primaryCollection )
		{
			if ( this.isDynamic == false )
			{
				// Only items that were not added dynamically are recorded, by control UniqueID, so
				// the removal can be replayed from view state on the next postback.
				if ( this.parentCollection.removalMap == null )
					this.parentCollection.removalMap = new ArrayList( );

				if ( this.control != null )
					this.parentCollection.removalMap.Add( this.control.UniqueID );
			}

			this.parentCollection = null;

			if ( this.deferredOps != null )
			{
				this.deferredOps.Clear( );
				this.deferredOps = null;
			}
		}


		/// <summary>
		/// The baseline is taken here only if tracking has already begun; otherwise
		/// OnTrackViewState takes it, since it checks hasInitd.
		/// </summary>
		internal virtual void OnInit( )
		{
			if ( this.isTrackingViewState )
				this.InitializeValues( );
			
			this.hasInitd = true;
		}
		#endregion From Base Class

		/// <summary>
		/// Depth first, matching on ID, not UniqueID; the first match in tree order wins, so
		/// duplicate IDs in different naming containers resolve to the earliest.
		/// </summary>
		internal static Control FindControlRecursive( Control Root, string Id )
		{
			if ( Root.ID == Id )
				return Root;

			foreach ( Control Ctl in Root.Controls )
			{
				Control FoundCtl = FindControlRecursive( Ctl, Id );
				if ( FoundCtl != null )
					return FoundCtl;
			}

			return null;
		}

		internal virtual void OnLoad( Queue containerDeferredOps )
		{
			if ( this.control == null )
			{
				// A control that was not set directly is found from the key, treated as a control
				// ID below the page.
				if ( null != this.Key && 0 < this.Key.Length )
					this.Control = CalcSettings.FindControlRecursive( ((UltraWebCalcManager)this.calcManager).Page, this.Key );
			}


			// Queued work is handed to the collection, so it runs only after every item has found
			// its control.
			if ( this.deferredOps != null )
			{
				while ( this.deferredOps.Count > 0 )
					containerDeferredOps.Enqueue( this.deferredOps.Dequeue( ) );
			}


			this.deferredOps = null;
		}

		#region State Management

		protected internal virtual void OnLoadViewState( object savedState )
		{
			if ( null != savedState )
			{
				object[] state = savedState as object[];

				// State must be the four-element array from OnSaveViewState; anything else is
				// ignored.
				if ( state != null && 4 == state.Length )
				{
					// Null slots mean "unchanged from the baseline", so those values are left as
					// they are.
					if ( state[0] != null )
						this.Alias = state[0] as string;

					if ( state[1] != null )
						this.Formula = state[1] as string;

					// Error value and property name are written to fields directly, skipping
					// setter checks and event hooking.
					if ( state[2] != null )
						this.errorValue = state[2];

					if ( state[3] != null )
						this.propertyName = state[3] as string;
				}
			}
		}

		protected internal virtual object OnSaveViewState()
		{
			object[] state = null;

			if ( this.isTrackingViewState )
			{
				int skipCount = 0;
				// Alias is read through the property; the comparisons below use the field.
				state = new object[]{ this.Alias ?? string.Empty, this.formula ?? string.Empty, this.errorValue, this.propertyName ?? string.Empty } ;

				//
				// Null initial values
				//

				if ( this.alias == this.initialAlias || ( ( null == this.alias || 0 == this.alias.Length ) && ( null == this.initialAlias || 0 == this.initialAlias.Length ) ) )
				{
					state[0] = null;
					skipCount++;
				}

				if ( this.formula == this.initialFormula || ( ( null == this.formula || 0 == this.formula.Length ) && ( null == this.initialFormula || 0 == this.initialFormula.Length ) ) )
				{
					state[1] = null;
					skipCount++;
				}

				if ( this.errorValue == this.initialErrorValue )
				{
					state[2] = null;
					skipCount++;
				}

				if ( this.propertyName == this.initialPropertyName || ( ( null == this.propertyName || 0 == this.propertyName.Length ) && ( null == this.initialPropertyName || 0 == this.initialPropertyName.Length ) ) )
				{
					state[3] = null;
					skipCount++;
				}

				// When all four slots are skipped, null is saved so the item adds nothing to view
				// state.
				if ( state.Length == skipCount )
					state = null;
			}
			return state;
		}

		protected internal virtual void OnTrackViewState( bool oldTrackingState )
		{
			if ( this.hasInitd )
				this.InitializeValues( );

			this.isTrackingViewState = true;
		}

		#endregion

		/// <summary>
		/// Queue cannot remove items from the middle, so the queue is rebuilt in order without
		/// entries equal to exclude. The same instance is returned.
		/// </summary>
		private Queue RemoveFromQueue( Queue q, object exclude )
		{
			object[] items = q.ToArray( );
			q.Clear( );
			for ( int i = 0; i < items.Length; i++ )
			{
				if ( object.Equals( items[i], exclude ) )
					continue;

				q.Enqueue( items[i] );
			}
			return q;

		}

		internal void RemoveReference()
		{
			if ( calcReferenceProxy != null && calcManager != null )
			{
				calcManager.RemoveReference( calcReferenceProxy );
				calcReferenceProxy = null;
			}
		}

		internal void CreateCalcReferenceProxy( )
		{
			if ( this.CalcManager == null )
				return;

			UltraWebCalcManager ultra = this.CalcManager as UltraWebCalcManager;
			// During manager initialization the setting is also listed for deferred compilation,
			// and the reference is still built below.
			if ( ultra.initializing )
				ultra.ReferencesForDeferredFormulaCompilation.Add( this );

			RemoveReference();

			if ( this.AliasResolved == null || 0 == this.AliasResolved.Length )
				return;

			// The reference is registered before compiling, because CompileFormula passes the
			// proxy to the engine.
			this.calcReferenceProxy = new CalcSettingsReferenceProxy( this.CalcManager, this.Control, this );
			this.CalcManager.AddReference( this.calcReferenceProxy );

			if ( this.formula != null && 0 < this.formula.Length )
				this.CompileFormula();
		}

		internal void CompileFormula( )
		{
			// CalcReferenceProxy must be non-null here; callers reach this only after the proxy is
			// created.
			this.CalcReferenceProxy.SetFormula( this.calcManager.CompileFormula( this.calcReferenceProxy, this.formula ));

			// Only formulas without syntax errors are added to the engine; otherwise the error
			// text is kept on the proxy.
			if ( this.CalcReferenceProxy.Formula.HasSyntaxError == false )
				this.calcManager.AddFormula( this.CalcReferenceProxy.Formula );
			else
				this.CalcReferenceProxy.lastErrorMessage = this.CalcReferenceProxy.Formula.SyntaxError;
		}

		internal bool DoesPropertyExist( string propertyName )
		{
			if ( this.control == null )
				return false;

			// With no property name yet, any control with a Text or Value property passes.
			bool isEmpty = ( null == this.propertyName || 0 == this.propertyName.Length );
			
			if ( isEmpty )
			{
				if ( null != this.control.GetType().GetProperty( "Text" ) ||
					 null != this.control.GetType().GetProperty( "Value" ) )
					return true;
			}
		
			Type t = this.control.GetType( );
			return null != t.GetProperty( propertyName );
		}

		internal void HookPropertyChanged()
		{
			//
			// Hook property changed event if not already hooked
			//
			if ( this.isPropertyChangeHooked )
				return;

			// Returns whenever a formula is present, so the event is hooked only when the formula
			// is empty.
			if ( this.formula != null && this.formula.Trim().Length > 0 )
				return;

			this.isPropertyChangeHooked = false;

			if ( this.control != null )
			{
				EventDescriptorCollection events = TypeDescriptor.GetEvents( this.control );
				// The event is found by the convention PropertyName + "Changed", for example
				// "TextChanged" for Text.
				EventDescriptor eventDescriptor = events[this.propertyName + "Changed"];

				if ( eventDescriptor != null )
				{
					// A failed hook is swallowed and the flag stays false, so a later call can try
					// again.
					try
					{
						eventDescriptor.AddEventHandler( this.control, new EventHandler( this.OnPropertyChanged ) );
						this.isPropertyChangeHooked = true;
					}
					catch ( ArgumentException )
					{
					}
					catch ( Exception )
					{
					}
				}
			}
		}

		#region IFormulaProvider Members

		Infragistics.WebUI.CalcEngine.IUltraCalcReference Infragistics.WebUI.CalcEngine.IFormulaProvider.Reference
		{
			get
			{
				return this.CalcReferenceProxy;
			}
		}

		Infragistics.WebUI.CalcEngine.IUltraCalcParticipant Infragistics.WebUI.CalcEngine.IFormulaProvider.Participant
		{
			get
			{
				return null;
			}
		}

		Infragistics.WebUI.CalcEngine.IUltraCalcManager Infragistics.WebUI.CalcEngine.IFormulaProvider.CalcManager
		{
			get
			{
				return this.calcManager;
			}
		}

		#endregion

		internal void UnHookPropertyChanged()
		{
			if ( false == this.isPropertyChangeHooked )
				return;

			if ( this.control != null )
			{
				EventDescriptorCollection events = TypeDescriptor.GetEvents( this.control );
				EventDescriptor eventDescriptor = events[this.propertyName + "Changed"];

				if ( eventDescriptor != null )
				{
					try
					{
						// A new delegate to the same method and target compares equal to the one
						// added, so the removal matches.
						eventDescriptor.RemoveEventHandler( this.control, new EventHandler( this.OnPropertyChanged ) );
					}
					catch ( Exception )
					{
					}
				}
			}

			// The flag is cleared even if the control is gone or removal failed.
			this.isPropertyChangeHooked = false;
		}

		internal void VerifyErrorProvider()
		{
		}


		private void VerifyPropertyChangedHook( string newPropertyName )
		{
		}

		private void OnComponentChanged()
		{
			UltraWebCalcManager ultra = this.CalcManager as UltraWebCalcManager;
			if ( ultra != null )
				ultra.OnComponentChanged( );
		}

		private void OnPropertyChanged( object sender, EventArgs e )
		{
			if ( this.CalcManager != null )
				this.CalcManager.NotifyValueChanged( this.calcReferenceProxy );
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static ArrayList GetCommonPropertyList( ArrayList calcSettingsArray )
		{
			ArrayList list = new ArrayList();

			// Throws when the list is empty. The first item's bindable properties seed the list,
			// and an unusable first item gives an empty list.
			CalcSettings calcSettings = calcSettingsArray[0] as CalcSettings;
			if ( calcSettings == null || calcSettings.control == null)
				return list;

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( calcSettings.control );
			foreach ( PropertyDescriptor pd in properties )
			{
				BindableAttribute bAtt = pd.Attributes[typeof(BindableAttribute)] as BindableAttribute;
				if ( bAtt != null && bAtt.Bindable )
					list.Add( pd.Name );
			}

			int count = calcSettingsArray.Count;
			for ( int i = 1; i < count; ++i )
			{
				calcSettings = calcSettingsArray[i] as CalcSettings;
				if ( calcSettings != null && calcSettings.control != null )
				{
					properties = TypeDescriptor.GetProperties( calcSettings.control );

					// The loop stops before index 0, so the first name is never checked against
					// the later controls.
					for ( int j = list.Count - 1; j > 0; --j )
					{
						string name = (string) list[j];
						PropertyDescriptor pd = properties.Find( name, true );

						if ( pd == null )
						{
							list.RemoveAt( j );
							continue;
						}

						BindableAttribute bAtt = pd.Attributes[typeof(BindableAttribute)] as BindableAttribute;
						if ( bAtt == null || !bAtt.Bindable )
							list.RemoveAt( j );
					}
				}
			}

			// Sorted, so the first entry used by the Formula setter is the alphabetically first
			// bindable property.
			list.Sort();

			return list;
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static ArrayList GetCommonPropertyList( CalcSettings calcSettings )
		{
			ArrayList list = new ArrayList();
			list.Add( calcSettings );

			return GetCommonPropertyList( list );
		}
	}
}
