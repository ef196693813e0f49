using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Web.UI;
using Infragistics.WebUI.CalcEngine;
using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// The converter lets the designer serialize an instance as a call to the (key, formula,
	/// category) constructor.
	/// </summary>
	[TypeConverter( typeof( NamedReference.NamedReferenceConverter ) )]
	public class NamedReference : Infragistics.WebUI.Shared.KeyedObjectBase, IFormulaProvider
	{
		/// <summary>
		/// Deferred work is queued as Functor delegates. Queue.Contains compares delegates by
		/// target and method, so the same operation on the same reference is queued only once.
		/// </summary>
		internal delegate void Functor();
		private const string DEFAULT_formula = null;
		private const string DEFAULT_category = null;

		private string formula;
		private string category;
		private NamedReferencesCollection parentCollection;
		private UltraCalcNamedReferenceProxy calcReferenceProxy;
		/// <summary>
		/// This queue holds proxy creations requested before the reference had an initialized
		/// parent with a calc manager. OnLoad or OnAddedToCollection drains it.
		/// </summary>
		private Queue deferredOps;
		private bool isDynamic;
		private bool hasInitd;
		private string initialFormula;
		private string initialCategory;
		private string initialKey;
		/// <summary>
		/// Values are only snapshotted and saved once view state tracking has started.
		/// </summary>
		private bool isTrackingViewState;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReference"/> class. 
		/// </summary>
		public NamedReference()
			: this( null, null, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReference"/> class. 
		/// </summary>
		public NamedReference( string key )
			: this( key, null, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReference"/> class. 
		/// </summary>
		public NamedReference( string key, string formula )
			: this( key, formula, null )
		{
		}

		/// <summary>
		/// The reference's index in its collection when it was first added, before init.
		/// OnRemovedFromCollection records it so the removal can be replayed from view state. It
		/// stays -1 for references that are added dynamically.
		/// </summary>
		private int parentTxn = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReference"/> class. 
		/// </summary>
		public NamedReference( string key, string formula, string category )
			: base( key )
		{
			this.formula = formula;
			this.category = category;			
		}

		#endregion //Constructors

		#region Properties

		#region Public

		/// <remarks>
		/// A common problem with controlling the value used by an IFormulaProvider is specifying whether or not the
		/// "=" should be stripped off the formula string.
		/// </remarks>
		[NotifyParentProperty( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[Editor( "Infragistics.WebUI.UltraWebCalcManager.Design.FormulaUITypeEditor, Fensarix.WebUI.UltraWebCalcManager.v11.1.Design, Version=11.1.20111.2178, Culture=neutral", typeof( UITypeEditor ) )]
		[MergableProperty( false )]
		[LocalizedDescription( "LD_NamedReference_P_Formula" )]
		[LocalizedCategory( "LC_Behavior" )]
		[DefaultValue( NamedReference.DEFAULT_formula )]
		public string Formula
		{
			get
			{
				return this.formula;
			}
			set
			{
				// The formula is trimmed, so "  =A1 " and "=A1" compare equal and do not trigger a
				// rebuild.
				if ( value != null )
					value = value.Trim( );

				if ( this.formula != value )
				{
					this.formula = value;

					// Before init, or while there is no calc manager, a rebuild cannot reach the
					// engine, so it is queued instead of run.
					if ( !this.hasInitd || this.parentCollection == null || this.parentCollection.CalcManager == null )
					{
						if ( this.deferredOps == null )
							this.deferredOps = new Queue( );

						Functor f = new Functor(this.CreateCalcReferenceProxy);

						if ( !this.deferredOps.Contains( f ) )
							this.deferredOps.Enqueue( f );
					}
					else					
						this.CreateCalcReferenceProxy( );										
				}
			}
		}

		#endregion //Public

		#region Internal

		internal UltraCalcNamedReferenceProxy CalcReferenceProxy
		{
			get
			{
                // Reading this property may create the proxy as a side effect. Before there is a
                // manager it returns null and queues the creation.
                if( this.calcReferenceProxy == null )
				{
					if ( this.parentCollection == null || this.parentCollection.CalcManager == null )
					{
						if ( this.deferredOps == null )
							this.deferredOps = new Queue( );

						Functor f = new Functor(this.CreateCalcReferenceProxy);

						if ( !this.deferredOps.Contains( f ) )
							this.deferredOps.Enqueue( f );
					}
					else					
						this.CreateCalcReferenceProxy( );	
				}
			
				return this.calcReferenceProxy;
			}
			set
			{
				// Assigning a proxy while none exists cancels any queued creation, so the deferred
				// work does not replace it later.
				if ( value != null && this.calcReferenceProxy == null )
				{
					Functor f = new Functor(this.CreateCalcReferenceProxy);

					if ( this.deferredOps != null && this.deferredOps.Contains( f ) )
						this.deferredOps = this.RemoveFromQueue( this.deferredOps, f );
				}
							
				this.calcReferenceProxy = value;
			}
		}
	
		#endregion //Internal

		[LocalizedDescription( "LD_NamedReference_P_Category" )]
		[LocalizedCategory( "LC_Behavior" )]
		[DefaultValue( NamedReference.DEFAULT_category )]
		[NotifyParentProperty( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[PersistenceMode( PersistenceMode.Attribute )]
		public string Category
		{
			get
			{
				return this.category;
			}
			set
			{
				if ( this.category != value )
				{
					this.category = value;
				}
			}
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public UltraCalcValue FormulaResult
		{
			get
			{
				// This forces proxy creation. With no calc manager the proxy is still null at this
				// point.
				UltraCalcNamedReferenceProxy proxy = this.CalcReferenceProxy;
				return proxy != null ? proxy.Value : null;
			}
		}

		IUltraCalcManager IFormulaProvider.CalcManager
		{
			get
			{
				// This requires the reference to be in a collection, because parentCollection is
				// used directly.
				return this.parentCollection.CalcManager;
			}
		}

		IUltraCalcParticipant IFormulaProvider.Participant
		{
			get
			{
				return null;
			}
		}

		IUltraCalcReference IFormulaProvider.Reference
		{
			get
			{
				return this.calcReferenceProxy;
			}
		}

		/// <summary>
		/// A boolean value indicating whether the NamedReference is actually being used as a value in a 
		/// formula or whether it is just a placeholder in the collection.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool IsEmpty
		{
			get
			{
				// A reference with no key, category or formula counts as an unused placeholder.
				return
					(this.Key == null || this.Key == String.Empty) &&
					this.category == null &&
					this.formula == null;
			}
		}

		/// <summary>
		///  Unique (for the affected collection) identifier for the NamedReference object within the NamedReferencesCollection
		///  that contains it.
		/// </summary>
		/// <remarks>
		/// <para>
		///  The key uniquely identifies a NamedReferences within a NamedReferencesCollection.  The key of a NamedReference object can be 
		///  changed after the NamedReference is added to a collection; however the value must follow the following rules:
		///  <ul>
		///   <li> No two reference objects in the same collection will have the same key.</li>
		///   <li> After the NamedReference is added to a collection, the value can not be null. </li>
		///  </ul>
		///  </para>
		///  <para>
		///  Setting the Key to <b>null</b> is not recommended; if this is done, the NamedReference will automatically be assigned a unique key when
		///  it is added to a collection.  NamedReferences without a key (returned as null) can not be retrieved using the key based Exists() and 
		///  indexer methods of the NamedReferencesCollection class.
		/// </para>
		/// <seealso cref="Category"/>
		/// <seealso cref="NamedReferencesCollection"/>
		/// </remarks>
		public override string Key
		{
			get
			{
				return base.Key;
			}
			set
			{
				// The name is validated before any engine state is touched, so a rejected key
				// leaves the old registration intact.
				if (!UltraWebCalcManager.IsValidReferenceName(value))
					throw new InvalidOperationException(SR.GetString("LE_InvalidReferenceName", UltraWebCalcManager.InvalidReferenceCharactersString));

				// The old key's registration is dropped first. The proxy is rebuilt under the new
				// key below.
				if ( this.calcReferenceProxy != null && this.parentCollection != null )
					this.parentCollection.CalcManager.RemoveReference( this.calcReferenceProxy );

				base.Key = value;

				// A key set outside a collection only changes the stored name. Registration
				// happens when the reference is added.
				if ( this.parentCollection != null )
				{
					if ( this.parentCollection.CalcManager == null )
					{
						if ( this.deferredOps == null )
							this.deferredOps = new Queue( );

						Functor f = new Functor(this.CreateCalcReferenceProxy);

						if ( !this.deferredOps.Contains( f ) )
							this.deferredOps.Enqueue( f );
					}
					else					
						this.CreateCalcReferenceProxy( );										
				}
			}
		}

		/// <summary>
		/// The <see cref="NamedReferencesCollection"/> that owns this NamedReference.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public NamedReferencesCollection ParentCollection
		{
			get
			{
				return this.parentCollection;
			}
			set
			{
				this.parentCollection = value;
			}
		}

		#region Internal
				
		internal int ParentTxn
		{
			get
			{
				return this.parentTxn;
			}
		}
	
		#endregion //Internal
		#endregion //Properties

		#region Methods

		/// <summary>
		/// This expects the proxy to exist. A formula with a syntax error is kept on the proxy but
		/// is never added to the engine's formula list.
		/// </summary>
		internal void CompileFormula( )
		{
			this.CalcReferenceProxy.SetFormula( this.parentCollection.CalcManager.CompileFormula( this.calcReferenceProxy, this.formula ) );
			
			if ( !this.CalcReferenceProxy.Formula.HasSyntaxError )
				this.parentCollection.CalcManager.AddFormula( this.CalcReferenceProxy.Formula );
		}

		internal void CreateCalcReferenceProxy()
		{
			if ( this.parentCollection == null )
				return;
			
			UltraWebCalcManager ultraWebCalcManager = this.parentCollection.CalcManager as UltraWebCalcManager;

			// During control initialization compilation is postponed: the reference is handed to
			// the manager's deferred list and nothing else is done now.
			if ( ultraWebCalcManager != null && ultraWebCalcManager.initializing )
			{
				ultraWebCalcManager.ReferencesForDeferredFormulaCompilation.Add( this );
				return;
			}

			if ( this.formula != null && this.formula.Length > 0 && ultraWebCalcManager != null )
			{
				UltraCalcValue calcValue = new UltraCalcValue( this.formula );
				double d;

				// A formula that parses as a number, for example "42" or "3.5", is stored as a
				// constant value and not compiled as a formula.
				if ( calcValue.ToDouble( out d ) )
				{
					// A formula proxy cannot simply have its value overwritten, so it is replaced
					// with a new value proxy. An existing value proxy is updated in place, and
					// dependents are notified.
					if ( this.calcReferenceProxy == null || this.calcReferenceProxy.IsFormulaReference )
					{
						this.RemoveReference( );
						this.calcReferenceProxy = new UltraCalcNamedReferenceProxy( ultraWebCalcManager, this );
						this.calcReferenceProxy.Value = calcValue;
						((IUltraCalcManager)ultraWebCalcManager).AddReference( this.calcReferenceProxy );
					}
					else
					{
						this.calcReferenceProxy.Value = calcValue;
						((IUltraCalcManager)ultraWebCalcManager).NotifyValueChanged( this.calcReferenceProxy );
					}
											
					return;
				}
			}
		
			// This is reached for non-numeric formulas, null or empty formulas, and
			// non-UltraWebCalcManager managers. An empty formula still registers a proxy, but with
			// nothing compiled.
			this.RemoveReference( );
			this.calcReferenceProxy = new UltraCalcNamedReferenceProxy( this.parentCollection.CalcManager, this );
			this.parentCollection.CalcManager.AddReference( this.calcReferenceProxy );
			
			if ( this.formula != null && this.formula.Length != 0 )
				this.CompileFormula( );
		}

		internal void Initialize(NamedReferencesCollection parentCollection)
		{
			// Only the parent is set here. No proxy is created and no engine registration happens.
			this.ParentCollection = parentCollection;
		}

		#region View state handling

		/// <summary>
		/// These are the baseline values OnSaveViewState compares against to decide what changed.
		/// </summary>
		private void InitializeValues( )
		{
			this.initialFormula = formula;
			this.initialCategory = this.category;
			this.initialKey = this.Key;
		}

		/// <summary>
		/// Called by the object's collection when the object is initialized.
		/// </summary>
		internal virtual void OnInit( )
		{
			// Values are snapshotted only if tracking began before init. Otherwise
			// OnTrackViewState takes the snapshot.
			if ( this.isTrackingViewState )
				this.InitializeValues( );

			// Once this is set, Formula changes run straight away when a manager is present
			// instead of being queued.
			this.hasInitd = true;
		}

		/// <summary>
		/// Pending operations move to the collection-wide queue so they run once all items have
		/// loaded. This reference's own queue is then cleared.
		/// </summary>
		internal virtual void OnLoad( Queue containerDeferredOps )
		{
			if ( this.deferredOps != null )
			{
				while ( deferredOps.Count > 0 )
					containerDeferredOps.Enqueue( deferredOps.Dequeue( ) );
			}

			this.deferredOps = null;
		}

		/// <summary>
		/// Called on this object by the object's collection when the control's LoadViewState is invoked.
		/// </summary>
		protected internal virtual void OnLoadViewState( object savedState )
		{
			if ( savedState != null )
			{				
				// The state layout is [key, category, formula], matching OnSaveViewState. A null
				// slot means that field is left unchanged.
				object[] stateArray = savedState as Object[];

				if ( stateArray != null || 3 != stateArray.Length )
				{
					if ( stateArray[ 0 ] != null )
						this.Key = stateArray[ 0 ] as string;

					if ( stateArray[ 1 ] != null )
						this.category = stateArray[ 1 ] as string;
										
					if ( stateArray[ 2 ] != null )
						this.Formula = stateArray[ 2 ] as string;

				}
			}
		}

		/// <summary>
		/// Called by the object's collection when the control's SaveViewState is invoked.
		/// </summary>
		protected internal virtual object OnSaveViewState( )
		{
			// This stays null when tracking is off or nothing differs, so nothing is stored for
			// the item.
			object[] savedState = null;

			if ( this.isTrackingViewState )
			{
				int differenceCount = 0;

				// object parameters
				savedState = new object[]{
											 this.Key,
											 this.category,
											 this.formula ?? string.Empty
										 };

				// compare current to initial values so there isn't
				// redundant storage of viewstate. null out items in
				// the array that don't need to be saved, and don't 
				// create a savedstate array if nothing needs to be
				// saved.
				//
				// Equals doesn't cut it in the "Key" case
				// because it won't be null, just empty.
				//
				if ( this.Key == this.initialKey || this.Key.Length == 0 )
				{
					savedState[ 0 ] = null;
					differenceCount++;
				}

				// same as Key.
				if(this.category == this.initialCategory || string.IsNullOrEmpty( this.category ))
				{
					savedState[ 1 ] = null;
					differenceCount ++;
				}

				// unlike Key, a formula cleared since the snapshot is saved as empty.
				if ( this.formula == this.initialFormula || ( string.IsNullOrEmpty( this.formula ) && string.IsNullOrEmpty( this.initialFormula ) ) )
				{
					savedState[ 2 ] = null;
					differenceCount++;
				}

				// When all three fields are unchanged or empty, for example a count of 3, the
				// whole state is dropped.
				if ( savedState.Length == differenceCount )
					savedState = null;
			}
			
			return savedState;
		}

		/// <summary>
		/// Called by a collection when the control's TrackViewState is called.
		/// </summary>
		protected internal virtual void OnTrackViewState( bool oldTrackingState )
		{
			// if start tracking, snapshot values
			if ( this.hasInitd )
				this.InitializeValues( );

			this.isTrackingViewState = true;
		}

		#endregion //View state handling

		#region RemovalSupport
		/// <summary>
		/// Identity is compared with !=, so only the exact object passed in is removed. The queue
		/// is rebuilt in place and returned.
		/// </summary>
		private Queue RemoveFromQueue(Queue q, object exclude)
		{
			object[] tmpArr = q.ToArray();
			q.Clear();

			for (int i = 0; i < tmpArr.Length; i++)
			{
				if (tmpArr[i] != exclude)
				{
					q.Enqueue(tmpArr[i]);
				}
			}
							
			return q;
		}

		/// <summary>
		/// This needs a parent with a calc manager whenever a proxy exists. The proxy field itself
		/// is kept.
		/// </summary>
		internal void RemoveReference( )
		{
			if ( this.calcReferenceProxy != null )
				this.parentCollection.CalcManager.RemoveReference( this.calcReferenceProxy );
		}

		#endregion //RemovalSupport [internal methods]

		#region[protected methods]

		#region OnAddedToCollection
		/// <summary>
		/// Invoked by a collection containing the object after the object has been added to the collection.
		/// </summary>
		/// <param name="primaryCollection">The collection where the object was added.</param>
		protected override void OnAddedToCollection( KeyedObjectCollectionBase primaryCollection )
		{
			base.OnAddedToCollection( primaryCollection );
			
			// Only markup-declared items, added before init, record their position. Dynamically
			// flagged ones skip this once and clear the flag.
			if ( !this.hasInitd )
			{
				if ( this.isDynamic )
					this.isDynamic = false;
				else
					this.parentTxn = primaryCollection.IndexOf( this );
			}

			if ( primaryCollection is NamedReferencesCollection )
			{				
				// PrimaryCollection is assumed to be the collection just added to.
				this.parentCollection = this.PrimaryCollection as NamedReferencesCollection;

				if ( this.parentCollection.IsTrackingViewState )
					this.OnTrackViewState( true );

				if ( this.parentCollection.CalcManager != null )
				{
					// Queued work is replayed only when the manager is not initializing. Otherwise
					// it waits for the load phase.
					if ( this.deferredOps != null && !((UltraWebCalcManager)this.parentCollection.CalcManager).initializing )
					{
						while ( this.deferredOps.Count > 0 )
						{
							Functor f = (Functor)this.deferredOps.Dequeue( );
							f( );
						}
					}

					// This guarantees a registered proxy once the reference is in a collection
					// that has a manager.
					if ( this.calcReferenceProxy == null )
						this.CreateCalcReferenceProxy( );
				}
			}
		}
		#endregion //OnAddedToCollection

		#region OnRemovedFromCollection
		/// <summary>
		/// Invoked by a collection containing the object after the object has been removed from the collection.
		/// </summary>
		/// <param name="primaryCollection">The collection where the object was removed.</param>
		protected override void OnRemovedFromCollection( KeyedObjectCollectionBase primaryCollection )
		{
			if (!this.isDynamic)
			{
				// The original index is logged so that, after a postback, the removal can be
				// replayed on the re-created markup items.
				if (this.parentCollection.removalMap == null)
					this.parentCollection.removalMap = new ArrayList( );
				
				this.parentCollection.removalMap.Add( this.ParentTxn );
			}
			
			base.OnRemovedFromCollection( primaryCollection );

			// The reference becomes free to join another collection, since Insert rejects
			// references that already have a parent.
			this.parentCollection = null;

			if ( this.deferredOps != null )
			{
				this.deferredOps.Clear( );
				this.deferredOps = null;
			}
		}
		#endregion //OnRemovedFromCollection

		#endregion //[protected methods]
		
		#region Reset
		/// <summary>
		/// Resets property values on this object to their default values.
		/// <seealso cref="NamedReference.Formula"/>
		/// <seealso cref="NamedReference.Category"/>
		/// </summary>
		public void Reset( )
		{
			// Formula goes through its setter, so clearing it rebuilds or queues the proxy.
			this.Formula = null;
			this.Category = null;
		}
		#endregion
		#region ToString
		/// <summary>
		///  Returns a string representation of the instance.
		/// </summary>
		/// <returns>Formatted string containing the Key and Formula</returns>
		public override string ToString( )
		{
			string formulaString = this.formula == null ? string.Empty : this.formula;
			// For example, key "Tax" with formula "=A1*2" gives "Tax - [=A1*2]", and a null
			// formula gives "Tax - []".
			return String.Format( "{0} - [{1}]", this.Key != null ? this.Key : "(null)", formulaString );
		}
		#endregion
		#region NamedReferenceConverter
		public sealed class NamedReferenceConverter : ExpandableObjectConverter
		{
			public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
			{
				if ( destinationType == typeof( InstanceDescriptor ) )
					return true;
				return base.CanConvertTo( context, destinationType );
			}

			public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
			{
				if ( destinationType == typeof( InstanceDescriptor ) &&
					value is NamedReference )
				{
					NamedReference namedReference = (NamedReference)value;

					// The constructor arguments must follow the (key, formula, category)
					// constructor order.
					InstanceDescriptor id = new InstanceDescriptor(
						value.GetType( ).GetConstructor( new Type[] { typeof( string ), typeof( string ), typeof( string ) } ),
						new object[] { namedReference.Key, namedReference.Formula, namedReference.Category },
						false );

					if ( id != null )
						return id;

				}
				return base.ConvertTo( context, culture, value, destinationType );
			}
		}
		#endregion
		#endregion //Methods
	}	
}
