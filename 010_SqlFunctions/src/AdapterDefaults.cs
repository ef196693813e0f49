/*
 * Declares an internal class with an empty constructor and no state.
 */
using System;
using EvdeFen.Sql;
using System.Windows.Forms;


using Math = System.Math;

namespace SqlFunctions
{
	internal class AdapterDefaults {
		// The constructor.
		public AdapterDefaults() {
		}
	}
}
