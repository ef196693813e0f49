/*
 * Provides a process-wide, name-keyed gate that only one holder at a time can take. All instances
 * share a static table of per-name states, so two gates built with the same name exclude each
 * other. Acquire takes the gate at once if it is free. Otherwise it waits on the state's monitor
 * until Release pulses it or the timeout runs out, and then throws ReplicateBusyException.
 */
using System;

namespace SqlFunctions
{
	internal sealed class NamedReplicateGate : ReplicateGate
	{
		internal sealed class GateState
		{
			//-----------------------------------------------------------//
			// 멤버 변수                                                 //
			//-----------------------------------------------------------//

			public object syncRoot = new object ();

			/// <summary>
			/// True while no holder has the gate; it is read and written only under a lock on this
			/// state object.
			/// </summary>
			public bool isAvailable = true;
			
			//-----------------------------------------------------------//
			// 생성자                                                    //
			//-----------------------------------------------------------//
			
			public GateState ()
			{
			}
		}

		//-----------------------------------------------------------//
		// 멤버 변수                                                 //
		//-----------------------------------------------------------//
		
		private static readonly object syncLock = new object ();

		/// <summary>
		/// Static table from gate name to state, guarded by syncLock. An entry is added on the
		/// first Acquire for a name and is not removed here.
		/// </summary>
		private static readonly TypedHashtable<string, GateState> states = new TypedHashtable<string, GateState>();

		private string name;
		
		//-----------------------------------------------------------//
		// 생성자                                                    //
		//-----------------------------------------------------------//

		public NamedReplicateGate (string name)
		{
			this.name = name;
		}

		//-----------------------------------------------------------//
		// 구현                                                      //
		//-----------------------------------------------------------//
			
		public override void Acquire (int timeout)
		{
			GateState state;

			lock (syncLock)
			{
				bool exists = states.ContainsKey(name);

				if(exists)
					state = states.GetItem(name);
				else
				{
					state = new GateState();

					states.SetItem(name, state);
				}

				// The free check also runs under the state lock, because the waiting path below
				// holds only that lock.
				lock (state)
				{
					bool available = state.isAvailable;

					if(available)
					{
						state.isAvailable = false;

						return;
					}
				}
			}

			// Waits to be pulsed or for the timeout to pass. The gate is taken if it is free;
			// otherwise busy is reported once the timeout has passed.
			lock (state)
			{
				try
				{
					int start = Environment.TickCount;

					while(!state.isAvailable)
					{
						int remaining = timeout;

						if(timeout != System.Threading.Timeout.Infinite)
						{
							// The remaining time is recomputed on each pass, since Monitor.Wait
							// can return early. With a timeout of 5000 and 3000 ms gone, the next
							// wait is 2000 ms. Infinite (-1) is passed through unchanged.
							remaining = timeout - (Environment.TickCount - start);

							if(remaining <= 0)
								break;
						}

						Wait(state, remaining);
					}
				}
				catch(Exception)
				{
					// Any exception raised while waiting is reported as busy.
					throw new ReplicateBusyException("Replicate is busy.");
				}

				if(!state.isAvailable)
					throw new ReplicateBusyException("Replicate is busy.");

				state.isAvailable = false;
			}
		}

		/// <summary>
		/// Frees the gate for this name and wakes one waiter. It does nothing if the name was never
		/// acquired. Any instance with the same name can release the gate.
		/// </summary>
		public override void Release ()
		{
			lock (syncLock)
			{
				string key = this.name;

				bool exists = states.ContainsKey(key);

				if (exists)
				{
					GateState state = states.GetItem(this.name);

					lock (state)
					{
						state.isAvailable = true;

						Pulse(state);
					}
				}
			}
		}
		
		private static void Wait (object target, int timeout)
		{
			System.Threading.Monitor.Wait (target, timeout);
		}
		
		private static void Pulse (object target)
		{
			System.Threading.Monitor.Pulse (target);
		}
	}
}
