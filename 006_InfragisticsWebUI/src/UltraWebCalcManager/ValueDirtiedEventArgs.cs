/*
 * Event data built either from a calc reference or from a context object plus an action; each
 * constructor leaves the other one's fields null.
 */
using System;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	public class ValueDirtiedEventArgs : EventArgs
	{
		private IUltraCalcReference calcRef;
		private object context;
		/// <summary>
		/// The reference-only constructor never sets this, so it keeps this default.
		/// </summary>
		private ValueDirtiedAction action = ValueDirtiedAction.ValueChanged;

		public ValueDirtiedEventArgs( IUltraCalcReference calcRef )
		{
			this.calcRef = calcRef;
		}

		public ValueDirtiedEventArgs( object context, ValueDirtiedAction action )
		{
			this.context = context;
			this.action = action;
		}

		public IUltraCalcReference CalcRef
		{
			get
			{
				return this.calcRef;
			}
		}

		public object Context 
		{
			get
			{
				return this.context;
			}			
		}

		public ValueDirtiedAction Action
		{
			get
			{
				return this.action;
			}
		}
	}
}
