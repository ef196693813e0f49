using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// CalcManagerEventManager provides properties and methods to manage 
	/// the events that are exposed by the UltraWebCalcManager control.
	/// </summary>
	public class CalcManagerEventManager : EventManagerBase
	{
		#region Member Variables

		/// <summary>
		/// The owning control, exposed internally through CalcManager so event code can reach back
		/// to it.
		/// </summary>
		private UltraWebCalcManager ultraCalcManager;
		/// <summary>
		/// Built lazily by FormulaErrorEventIndexes and then reused for every later ErrorEvents
		/// toggle.
		/// </summary>
		private int[] formulaErrorEventIndexes;

		#endregion //Member Variables

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CalcManagerEventManager"/> class.
		/// </summary>
		/// <param name="ultraCalcManager">The parent UltraWebCalcManager control.</param>
		public CalcManagerEventManager( UltraWebCalcManager ultraCalcManager )
			: base( (int)CalcManagerEventIds.NumberOfEvents )
		{
			// The base is sized from NumberOfEvents, so every CalcManagerEventIds value below that
			// count maps to one slot.
			this.ultraCalcManager = ultraCalcManager;
		}

		#endregion //Constructors

		#region Properties

		internal UltraWebCalcManager CalcManager
		{
			get { return ultraCalcManager; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns a boolean representing whether or not the specified event is currently processing.
		/// </summary>
		/// <param name="eventId">The identifier for the event to check.  Should be a member of the 
		/// CalcManagerEventIds enumeration.</param>
		/// <returns>Returns true if the specified event is currently processing, false otherwise.</returns>
		public bool InProgress( CalcManagerEventIds eventId )
		{
			// The enum value is passed as the base slot index, so enum order must stay in step
			// with the slot layout.
			return base.InProgress( (int)eventId );
		}

		/// <summary>
		/// Returns a boolean representing whether or not the specified event is enabled.
		/// </summary>
		/// <param name="eventId">The identifier for the event to check.  Should be a member of the 
		/// CalcManagerEventIds enumeration.</param>
		/// <returns>Returns true if the specified event is enabled, false otherwise.</returns>
		public bool IsEnabled( CalcManagerEventIds eventId )
		{
			return base.IsEnabled( (int)eventId );
		}

		/// <summary>
		/// Sets whether or not the specified event is enabled.
		/// </summary>
		/// <param name="eventId">The identifier for the event to set.  Should be a member of the 
		/// CalcManagerEventIds enumeration.</param>
		/// <param name="enabled">True to enable the event, false to disable it.</param>
		public void SetEnabled( CalcManagerEventIds eventId, bool enabled )
		{
			base.SetEnabled( (int)eventId, enabled );
		}

		/// <summary>
		/// Returns a boolean representing whether or not the events in the specified group are enabled.
		/// </summary>
		/// <param name="group">The group of events to check.  Should be a member of the 
		/// CalcManagerEventGroup enumeration.</param>
		/// <returns>True if the events in the specified group are enabled, false otherwise.</returns>
		public bool IsEnabled( CalcManagerEventGroups group )
		{	
			// Only AllEvents can be queried as a group. ErrorEvents and any other group report
			// false even when all of their members are enabled.
			switch(group)
			{
				case CalcManagerEventGroups.AllEvents:
					return this.AllEventsEnabled;

				default:
					return false;
			}
		}

		/// <summary>
		/// These are the four formula error events that the ErrorEvents group toggles together.
		/// Adding a new error event id means adding it here too.
		/// </summary>
		private int[] FormulaErrorEventIndexes
		{
			get
			{
				if(this.formulaErrorEventIndexes == null)
					this.formulaErrorEventIndexes = new int[]{
						(int)CalcManagerEventIds.CircularityError,
						(int)CalcManagerEventIds.SyntaxError,
						(int)CalcManagerEventIds.NonNumericReferenceError,
						(int)CalcManagerEventIds.CalcError};
				
				return this.formulaErrorEventIndexes;
			}
		}

		/// <summary>
		/// Sets whether or not the events in the specified group are enabled.
		/// </summary>
		/// <param name="group">The group of events to enable or disable.  Should be a member of the 
		/// CalcManagerEventGroup enumeration.</param>
		/// <param name="enabled">True to enable the group of events, false to disable them.</param>
		public void SetEnabled( CalcManagerEventGroups group, bool enabled )
		{
			// AllEvents flips the base master switch without touching the per-event flags.
			// ErrorEvents sets each listed flag one by one.
			switch(group)
			{
				case CalcManagerEventGroups.AllEvents:
					this.AllEventsEnabled = enabled;
					break;

				case CalcManagerEventGroups.ErrorEvents:
					this.SetEnabled( this.FormulaErrorEventIndexes, enabled );
					break;

				// Unknown groups are silently ignored.
				default:
					break;
			}
		}

		/// <summary>
		/// Increments must be paired with DecrementInProgress, usually in a finally block, or
		/// InProgress will stay true for that event.
		/// </summary>
		internal void IncrementInProgress( CalcManagerEventIds eventId )
		{
			base.IncrementInProgress( (int)eventId );
		}

		internal void DecrementInProgress( CalcManagerEventIds eventId )
		{
			base.DecrementInProgress( (int)eventId );
		}

		/// <summary>
		/// Firing is gated only by the per-event enabled flag. The in-progress count is not checked
		/// here.
		/// </summary>
		internal bool CanFireEvent( CalcManagerEventIds eventId )
		{
			return this.IsEnabled( eventId );
		}
		#endregion //Methods
	}
}
