using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region CalcSettingsCollection
	/// <summary>
	/// CalcSettingsCollection contains logic for populating concrete collections subclasses.
	/// </summary>
	/// <seealso cref="CalcSettings"/>
	/// <seealso cref="CalcSettingsConverter"/>
	/// <seealso cref="Infragistics.WebUI.Shared.KeyedObjectCollectionBase"/>	
	public class CalcSettingsCollection : Shared.KeyedObjectCollectionBase
	{
		private bool isTrackingViewState;
		internal ArrayList removalMap;

		private UltraWebCalcManager calcManager;

		/// <summary>
		/// UltraWebCalcManager containg the CalcSettingsCollection
		/// </summary>
		/// <param name="calcManager"></param>
		public CalcSettingsCollection(UltraWebCalcManager calcManager)
		{
			this.calcManager = calcManager;
		}

		internal UltraWebCalcManager CalcManager
		{
			get
			{
				return this.calcManager;
			}
		}

		#region Base Class Overrides

		/// <summary>
		/// Overloaded. Boolean indicating if the collection is read only.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		#endregion		

		#region Properties

		/// <summary>
		/// Boolean indicating wheter the collection allows duplicate keys.
		/// </summary>
		public bool AllowDuplicateKeys
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Boolean indicating wheter the collection allows empty keys.
		/// </summary>
		public bool AllowEmptyKeys
		{
			get
			{
				return false;
			}
		}

		#region this[ object index ]
		/// <summary>
		/// Accesses instance of CalcSettings by number or by control alias.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public CalcSettings this[ object index ]
		{
			get
			{
				if ( index is string )
				{
					if ( this.Contains( (string) index ) )
						return this.GetItem( (string) index ) as CalcSettings;
					else
						return null;
				}
				else if ( index is System.Int32 )
					return this.GetItem( (int) index ) as CalcSettings;

				return null;
			}
		}
		#endregion

		#endregion

		#region via ungenerator.exe v1.02
		/// <summary>
		/// Adds an object to the collection.
		/// </summary>
		/// <param name="control">The control associated with calculation.</param>
		/// <param name="item">The item to be added to the collection.</param>
		/// <returns>Count - 1 after the item has been added.</returns>
		public int Add(Control control, Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			if (item == null) throw new ArgumentNullException("item");

			// The key is set to the control's UniqueID, and setting it rebuilds the engine
			// reference, which needs the manager and so does nothing before insertion.
			if ( null != control )
				item.Key = control.UniqueID;

			// Starts tracking before insertion, so the baseline is in place once the item is live.
			if (isTrackingViewState)
				item.OnTrackViewState(false);

			// Insert runs OnInsertComplete, which assigns the manager, before the base class calls
			// OnAddedToCollection; that method throws without a manager.
			this.Insert( this.Count, item );

			return this.Count - 1;
		}
		/// <summary>
		/// Adds an object to the collection.
		/// </summary>
		/// <param name="item">The item to be added to the collection.</param>
		/// <returns>-1 if item is null, Count - 1 otherwise.</returns>
		public int Add(Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			// A null item returns -1 here, while the overload taking a control throws.
			if (item == null) return -1;
			return this.Add( item.control, item );			
		}
		/// <summary>
		/// Checks collection for existence of the item.
		/// </summary>
		/// <param name="item">An instance of an object already in the collection.</param>
		/// <returns>Returns true if the argument is an object that is in the collection false otherwise.</returns>
		public bool Contains(Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			if (item == null) return false;
			return base.Contains( item );
		}

		/// <summary>
		/// Checks collection for existence of item by key.
		/// </summary>
		/// <param name="itemKey">A string representing the key of an object already in the collection.</param>
		/// <returns>Returns true if the argument is the key for an object that is in the collection false otherwise.</returns>
		public bool Contains(string itemKey)
		{
			// Null or empty keys never match.
			if (itemKey == null || itemKey.Length <= 0) return false;
			return this.IndexOf( itemKey ) >= 0;
		}
		/// <summary>
		/// Retrieves the index of an object associated with a given key.
		/// </summary>
		/// <param name="item">An instance of an object already in the collection.</param>
		/// <returns>The index of the object in the collection or -1 if the item was not found.</returns>
		public int IndexOf(Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			if (item == null) throw new ArgumentNullException("item");
			return base.IndexOf( item );
		}
		/// <summary>
		/// Inserts an object at a specified position in the collection.
		/// </summary>
		/// <param name="index">The position in the collection to insert the item.</param>
		/// <param name="item">The instance to insert.</param>
		public void Insert(int index, Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			if (item == null) throw new ArgumentNullException("item");
			base.InternalInsert( index, item );
		}
		/// <summary>
		/// Removes an object from the collection.
		/// </summary>
		/// <param name="item">The instance to remove.</param>
		public void Remove(Infragistics.WebUI.UltraWebCalcManager.CalcSettings item)
		{
			if (item == null) throw new ArgumentNullException("item");
			int index = this.IndexOf(item);
			if (index >= 0) base.RemoveAt( index );
		}

		/// <summary>
		/// Assigns the owning calculation manager to an inserted CalcSettings instance.
		/// </summary>
		/// <param name="i">The index at which the item was inserted.</param>
		/// <param name="val">The inserted item.</param>
		protected override void OnInsertComplete( int i, object val )
		{
			// Every inserted item gets this collection's manager.
			CalcSettings calcSettings = val as CalcSettings;

			if ( calcSettings != null )
				calcSettings.CalcManager = this.calcManager;
		}

		#endregion via ungenerator.exe v1.02

		internal void OnInit()
		{
			for ( int i = 0, count = this.InnerList.Count; i < count; ++i )
			{
				CalcSettings calcSettings = (CalcSettings)this.InnerList[i];
				calcSettings.OnInit( );
			}
		}

		internal void OnLoad()
		{
			// One shared queue runs every item's deferred work after all items have resolved their
			// controls, so references between items can find their targets.
			Queue deferredOps = new Queue( );

			// Iterate over the collection.
			//
			for ( int i = 0, count = this.InnerList.Count; i < count; ++i )
			{
				CalcSettings calcSettings = (CalcSettings)this.InnerList[i];
				calcSettings.OnLoad( deferredOps );
			}

			// now run the deferred WorkItems
			while ( deferredOps.Count > 0 )
				((CalcSettings.Functor)deferredOps.Dequeue()).Invoke();

			deferredOps = null;
		}
		
		#region State Management

		/// <summary>
		/// The removal list is read once; after saving it is cleared, so each removal is sent on
		/// one postback only.
		/// </summary>
		private string[] GetRemovalMapping()
		{
			string[] removals = null;

			// Initialize the string array of removed stuff.
			//
			if ( removalMap != null )
			{
				removals = (string[]) removalMap.ToArray( typeof( string ) );
				removalMap.Clear( );
				removalMap = null;
			}

			return removals;
		}

		private int ImportRemovalMapping( string[] removals )
		{
			int newCount = this.Count;

			if ( removals != null )
			{
				// Removing from the collection.
				//
				for ( int i = 0; i < removals.Length; ++i )
				{
					string uniqueId = removals[i];

					// Iterates backwards so a removal does not disturb the items still to be visited.
					for ( int j = this.InnerList.Count - 1; j >= 0; --j )
					{
						CalcSettings calcSettings = (CalcSettings)this.InnerList[j];
						if ( calcSettings.control != null && uniqueId == calcSettings.control.UniqueID )
						{
							this.Remove( calcSettings );
							newCount--;
						}
					}
				}
			}
			return newCount;
		}

		/// <summary>
		/// Restores the removed items and the state of each CalcSettings instance from view state.
		/// </summary>
		/// <param name="state">The saved view state.</param>
		protected internal virtual void OnLoadViewState( object state )
		{
			Pair p = state as Pair;

			if ( null == this.calcManager )
				return;

			if ( p == null )
				return;

			string[] removals = p.First as string[];
			object[] elements = p.Second as object[];

			// Removals are replayed before per-item state is loaded, so state for removed controls
			// finds no item.
			this.ImportRemovalMapping( removals );

			// determine if there is any state
			//
			if ( elements == null )
				return;

			// iterate over the state and load it
			//
			for ( int i= 0; i < elements.Length; ++i )
			{
				Pair pair = elements[i] as Pair;

				if ( pair != null )
				{		

					if ( pair.First as string != null && 0 < (pair.First as string).Length )
					{
						if (pair.Second != null)
						{
							// find the right settings
							string control = pair.First as string;
							CalcSettings settings = null;
							// An entry is looked up by key first; if none exists, the control is
							// found on the page and its settings are fetched from the manager.
							settings = this[ control ];

							if ( settings == null )
							{
								Control ct = calcManager.Page.FindControl( control );
								settings = this.calcManager.GetCalcSettings( ct );
							}
							// Throws if neither lookup finds settings.
							settings.OnLoadViewState( pair.Second );
						}
					}

				}
			}
		}

		/// <summary>
		/// Saves the removed items and the state of each CalcSettings instance to view state.
		/// </summary>
		/// <returns>The saved state, or null if the collection is empty and nothing was removed.</returns>
		protected internal virtual object OnSaveViewState()
		{
			Pair p = null;

			if ( this.Count > 0 || this.removalMap != null )
			{
				p = new Pair();
				p.First = this.GetRemovalMapping();

				object[] arr = new object[this.Count];

				int i = 0;
				foreach (CalcSettings calcSettings in this)
				{
					object state = null;
					if ( calcSettings != null )
						state = calcSettings.OnSaveViewState();

					// Each entry is keyed by the control's UniqueID, or by the item key when there
					// is no control; OnLoadViewState uses this to look items up again.
					Pair pair = new Pair(calcSettings.control != null ? calcSettings.control.UniqueID : calcSettings.Key, state);
					arr[i++] = pair;
				}
				// An empty collection saves no per-item state.
				p.Second = arr.Length == 0 ? null : arr;
			}
			return p;
		}

		/// <summary>
		/// Starts view state tracking for the collection and its items.
		/// </summary>
		/// <param name="oldTrackingState">The previous tracking state.</param>
		protected internal virtual void OnTrackViewState( bool oldTrackingState )
		{	
			// Indicate that we are in track viewstate state.
			//
			for ( int i = 0, count = this.InnerList.Count; i < count; ++i )
				this[i].OnTrackViewState( oldTrackingState );

			isTrackingViewState = true;
		}
		#endregion				
        
		internal bool IsTrackingViewState
		{
			get
			{
				return isTrackingViewState;
			}
		}
	}
	#endregion
}
