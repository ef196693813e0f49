using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Text;
using System.Web.UI;
using Infragistics.WebUI.CalcEngine;
using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	[PersistenceMode( PersistenceMode.InnerProperty )]
	[TypeConverter( typeof( NamedReferencesCollection.NamedReferencesCollectionConverter ) )]
	public sealed class NamedReferencesCollection : KeyedObjectCollectionBase
	{
		// cached reference to the containing control's calcmanager instance

		private IUltraCalcManager calcManager;
		/// <summary>
		/// Holds the original indexes of removed markup items, which are saved to view state as the
		/// first part of the Pair.
		/// </summary>
		internal ArrayList removalMap;

		private bool isTrackingViewState;
		/// <summary>
		/// This value is only read by the private InitialCapacity property.
		/// </summary>
		private int initialCapacity = 5;
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReferencesCollection"/> class. 
		/// </summary>
		public NamedReferencesCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedReferencesCollection"/> class. 
		/// </summary>
		/// <param name="calcManager">The parent UltraWebCalcManager</param>
		internal NamedReferencesCollection( IUltraCalcManager calcManager )
		{
			this.calcManager = calcManager;
		}

		#endregion //Constructors
				

		#region Properties

		#region Public
		
		/// <summary>
		/// Read only. Indicates that this collection allows adding or inserting an item with 
		/// a key that is a dupicate of an item already in the collection
		/// </summary>
		public bool AllowDuplicateKeys
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Read only. Indicates that this collection does not allow adding or inserting an item with 
		/// a null key.
		/// </summary>
		public bool AllowEmptyKeys
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the IUltraCalcManager associated with these references.
		/// </summary>
		public IUltraCalcManager CalcManager
		{
			get
			{
				return this.calcManager;
			}
		}

		/// <summary>
		/// Returns the named reference at the specified index.
		/// </summary>
		public NamedReference this [ int index ]
		{
			get
			{
				// This returns null if the item is not a NamedReference.
				return GetItem( index ) as NamedReference;
			}
		}

		#region Internal

		private int InitialCapacity
		{
			get
			{
				return this.initialCapacity;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		internal bool IsTrackingViewState
		{
			get
			{
				return isTrackingViewState;
			}
		}

		#endregion Internal

		#endregion //Public

		#endregion //Properties

		#region Methods

		#region Public

		/// <summary>
		/// Adds a new NamedReference to the collection with the specified key and initializes with the specified formula .
		/// </summary>
		public NamedReference Add( string namedReferenceKey, string formula )
		{
			NamedReference namedReference = new NamedReference( namedReferenceKey, formula );
			
			this.Add( namedReference );

			return namedReference;
		}

		/// <summary>
		/// Adds a NamedReference to the collection.
		/// </summary>
		/// <param name="namedReference">NamedReference to add to the collection.</param>
		/// <returns>The number of items in the collection after the add.</returns>
		public int Add( NamedReference namedReference )
		{
			this.Insert( this.Count, namedReference );

			return this.Count;
		}

		/// <summary>
		/// Inserts a NamedReference to the collection at the specified index.
		/// </summary>
		/// <param name="index">Index where the NamedReference should be added to the collection.</param>
		/// <param name="namedReference">NamedReference object to insert into the collection.</param>
		public void Insert( int index, NamedReference namedReference )
		{
			// Items can only be appended, so stored indexes keep matching the view state array
			// positions.
			if ( index != this.Count )
				throw new NotSupportedException( "Insert into an unordered named reference bag is not supported." );

			if ( namedReference == null )
				throw new ArgumentNullException( "Null is not allowed to be added to the named references collection." );
						
			// Each reference can belong to only one collection, and must be removed from its old
			// one first.
			if ( namedReference.ParentCollection != null )
				throw new InvalidOperationException( SR.GetString( "LE_OrphanNamedRefNotAllowed" ) );
					
			// A missing key is filled with "NamedReference N" before insertion, so the collection
			// never stores an empty key.
			if ( namedReference.Key == null || namedReference.Key.Length == 0 )
				namedReference.Key = this.GetNextNamedReferenceKey( );

			this.InternalInsert( index, namedReference );

			// init the named reference with the new parent collection
			namedReference.Initialize( this );

			// if we have the cm, then view state has already been loaded, so we need
			// to initialize the calc reference and add the proxy
			if ( this.calcManager != null )
			{
				// Reading the proxy creates and registers it. The second AddReference call relies
				// on the engine tolerating a repeated add.
				IUltraCalcReference calcReference = namedReference.CalcReferenceProxy;
					
				if (calcReference != null)
					this.calcManager.AddReference( calcReference );
			} 
		}

		/// <summary>
		/// Removes the NamedReference at the specified named reference key.
		/// </summary>
		/// <param name="namedReferenceKey">Key of the NamedReference to remove.</param>
		public void Remove( string namedReferenceKey )
		{
			try 
			{
				// A missing key surfaces as an ArgumentException, which is rethrown with the key
				// in the message.
				this.Remove( (NamedReference)this.GetItem( namedReferenceKey ) );
			}
			catch ( ArgumentException )
			{
				throw new ArgumentException( String.Format( "Named reference with key '{0}' not found ", namedReferenceKey == null ? "(null)" : namedReferenceKey ), "namedReferenceKey" );
			}
		}

		/// <summary>
		/// Removes the specified NamedReference from the collection.
		/// </summary>
		/// <param name="namedReference">NamedReference to remove.</param>
		public void Remove( NamedReference namedReference )
		{	
			// Removing a reference that is not in the collection does nothing.
			if ( this.Contains( namedReference ) )
			{
				if ( this.calcManager != null )
					this.calcManager.RemoveReference( namedReference.CalcReferenceProxy );
			
				this.InternalRemove( namedReference );
			}

		}

		/// <summary>
		/// Not supported; always throws a <see cref="NotSupportedException"/>.
		/// </summary>
		/// <param name="index">Index specifying the position of the NamedReference to remove.</param>
		public void RemoveAt( int index )
		{
			// Index-based removal is refused, as with Insert.
			throw new NotSupportedException( "RemoveAt from an unordered named reference bag is not supported." );
		}
		
		/// <summary>
		/// Remove all named references from the collection.
		/// </summary>
		public void Clear()
		{
			// remove named reference proxies before clearing
			foreach ( NamedReference namedReference in this )
			{
				if ( this.calcManager != null )
					this.calcManager.RemoveReference( namedReference.CalcReferenceProxy );
			}

			this.InternalClear( );
		}

		/// <summary>
		/// Add a range of NamedReferences. For internal use
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void AddRange( object[ ] namedReferences )
		{
			// initialize each named reference and add to collection
            for (int i = 0; i < namedReferences.Length; i++)
			{
				// The argument must contain only unparented NamedReference objects. Anything else
				// throws.
				NamedReference namedReference = (NamedReference)namedReferences[i];
				
				if (namedReference.ParentCollection != null)
					throw new ArgumentException(SR.GetString("LE_OrphanNamedRefNotAllowed"));

				// initialize with this as its parent collection
				namedReference.Initialize( this );

				// if we have the cm, then view state has already been loaded, so we need
				// to initialize the calc reference and add the proxy
				if ( this.calcManager != null )
					namedReference.CreateCalcReferenceProxy( );

				// add to the collection
				this.InternalAdd( namedReference );
			}
		}

		#endregion //Public

		#region Internal

		protected override void OnInsertComplete( int i, object val )
		{
			NamedReference namedReference = val as NamedReference;

			if ( namedReference != null )
			{
				UltraWebCalcManager ultraWebCalcManager = this.CalcManager as UltraWebCalcManager;

				// Only the designer path assigns the parent, fills a key and builds the proxy at
				// this point.
				if ( ultraWebCalcManager != null && ultraWebCalcManager.IsInDesignMode )
				{
					namedReference.ParentCollection = this;

					if ( namedReference.Key == null || namedReference.Key.Length == 0 )
						namedReference.Key = GetNextNamedReferenceKey( );

					namedReference.CreateCalcReferenceProxy( );
				}
			}		
		}

		string GetNextNamedReferenceKey()
		{
			StringBuilder sb = new StringBuilder( );
			int i = 0;
			
			// The counter starts at 0 and stops at the first unused name, for example
			// "NamedReference 2" when 0 and 1 already exist.
			do 
			{
				sb.Length = 0;

				sb.AppendFormat("NamedReference {0}", i);

				i++;
			} while( this.Exists( sb.ToString() ) );
				
			return sb.ToString();
		}

		private int[ ] GetRemovalMapping( )
		{
			int[ ] removals = null;

			if ( removalMap != null )
			{
				// save mapping information
				removals = (int[])removalMap.ToArray( typeof( int ) );
						
				// ensure that the removals are applied in descending order when the state is loaded
				// otherwise the certain mappings may be incorrect
				System.Array.Sort( removals );
				System.Array.Reverse( removals );

				removalMap.Clear( );
				removalMap = null;
			}

			return removals;
		}

		private int ImportRemovalMapping( int[ ] removals )
		{
			// After removals, this count tells how many surviving original items line up with
			// saved states.
			int unRemovedCount = this.InnerList.Count;

			if ( removals != null )
			{
				for( int i = 0, count = removals.Length; i < count; i++ )
				{
					int index = removals[i];

					// Indexes past the current count are skipped instead of throwing.
					if ( index < unRemovedCount )
					{
						NamedReference namedReference = (NamedReference)this[ index ];
						if ( namedReference != null )
						{
							this.Remove( this[ index ] );	
							unRemovedCount--;
						}
					}
				}
			}

			return unRemovedCount;
		}
		#endregion //Internal
		#endregion //Methods
		
		#region View state handling

		internal void OnInit( )
		{
			// call on each item
			for ( int i = 0, count = this.InnerList.Count; i < count; i++ )
			{
				NamedReference namedReference = (NamedReference)this.InnerList[i];
				namedReference.OnInit( );
			}
		}

		internal void OnLoad()
		{
			// One shared queue is used so deferred operations run only after every item has
			// finished loading.
			Queue q = new Queue();
			
			for ( int i = 0, count = this.InnerList.Count; i < count; i++ )
			{
				NamedReference namedReference = (NamedReference)this.InnerList[i];
				namedReference.OnLoad( q );
			}

			while( q.Count > 0 )
			{
				NamedReference.Functor ops = (NamedReference.Functor)q.Dequeue( );
				ops( );
			}

			q = null;
		}
		
		internal void OnLoadViewState( object savedState )
		{
			// Pair with pair.First being an array of items removed from the
			// collection (if any) and pair.Second being a parallel array
			// with the saved states of the collection items
			Pair pair = savedState as Pair;

			// Without a manager, the saved state is ignored completely.
			if ( this.calcManager == null )
				return;

			// shouldn't ever happen
			if ( pair == null )
				return;

			// remove items
			int itemCount = this.ImportRemovalMapping( pair.First as int[ ] );

			object[] stateArray = pair.Second as object[ ];

			// shouldn't ever happen
			if ( stateArray == null )
				return;

			// load the existing items, these items are a matching one to one to the array items
			int updateCount = Math.Min( stateArray.Length, itemCount );

			for ( int i = 0; i < updateCount; i++ )
				this[ i ].OnLoadViewState( stateArray[ i ] );

			// load new items
			for ( int i = updateCount, count = stateArray.Length; i < count; i++ )
			{
				NamedReference namedReference = new NamedReference();
				// OnInit is called before Add so the new item is treated as initialized and its
				// Formula change runs straight away.
				namedReference.OnInit( );
				this.Add( namedReference );
				namedReference.OnLoadViewState( stateArray[i] );
			}
		}

		internal object OnSaveViewState( )
		{
			// save info about removed items and the save state of all existing items
			Pair pair = new Pair();
			
			// This also clears the removal map.
			pair.First = this.GetRemovalMapping( );
			
			// build up array of items to save state
			object[] stateArray = new object[ this.InnerList.Count ];

			for ( int i = 0, count = stateArray.Length; i < count; i ++ )
				stateArray[ i ] = this[i].OnSaveViewState( );

			// An empty collection saves null so no empty array is written.
			pair.Second = stateArray.Length == 0 ? null : stateArray;

			return pair;
		}

		internal void OnTrackViewState( bool oldTrackingState )
		{
			// Call on starting children
			for ( int i = 0, count = this.InnerList.Count; i < count; i ++ )
				this[ i ].OnTrackViewState( oldTrackingState );

			// Children are told to track first, so their baselines are taken before the collection
			// reports that it is tracking.
			this.isTrackingViewState = true;
		}
		#endregion //View state handling

		#region NamedReferencesCollectionConverter
		public sealed class NamedReferencesCollectionConverter : TypeConverter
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
					value is NamedReferencesCollection )
				{
					NamedReferencesCollection namedReferences = (NamedReferencesCollection)value;

					// The collection is always re-created through its public parameterless
					// constructor. Its items are serialized separately through AddRange.
					InstanceDescriptor id = new InstanceDescriptor(
						value.GetType( ).GetConstructor( new Type[] { } ),
						new object[] { },
						false );

					if ( id != null )
						return id;

				}
				return base.ConvertTo( context, culture, value, destinationType );
			}
		}
		#endregion
	}
}
