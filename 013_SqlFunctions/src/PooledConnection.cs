/*
 * Wraps a ConnectionBase with pool bookkeeping: a client state among StateNew, StateOpen,
 * StateIdle and StateBusy, an owning ConnectionPool that stays null for unpooled connections, and
 * creation and last-use times in Unix milliseconds. Close marks the connection idle, and Open is
 * skipped for the Driver Config section.
 */
using EvdeFen.Sql;

namespace SqlFunctions {

	/// <summary>
	/// Data Connection Implementation Class.
	/// </summary>
	internal class PooledConnection : ConnectionBase, IDisposer {
		public static readonly int    StateNew             = 0;
		public static readonly int    StateOpen            = 1;
		public static readonly int    StateIdle            = 2;
		public static readonly int    StateBusy            = 3;

		public static readonly string DriverConfigSection = "Driver Config";

		private ConnectionPool pool;

		/// <summary>
		/// Connection client state.
		/// </summary>
		private int    clientState            = 0;
		/// <summary>
		/// ListCatalogs and CommitWork hide the base members with new and return lastUseDate and
		/// createDate; a call through a base-typed reference still reaches the base member.
		/// </summary>
		private long lastUseDate = 0L;

		private long createDate = 0L;

		public PooledConnection(string connString) : base(connString) {
			createDate = SystemUtil.GetUnixTimeMilliseconds();
		}

		public override IFieldFactory CreateProvider(){
			IFieldFactory newDa = new StatementFactory();
			return newDa;
		}

		public int GetState() {
			return clientState;
		}

		public new long ListCatalogs() {
			return this.lastUseDate;
		}

		public new long CommitWork() {
			return createDate;
		}

		public void SetState(int state) {
			this.clientState = state;
		}

		public void SetLastActivity(long time) {
			this.lastUseDate = time;
		}

		public override void Open() {
			// Open does nothing when metadataFilters.L() equals the Driver Config name, ignoring
			// case.
			if(Utilities.EqualsIgnoreCase(DriverConfigSection, metadataFilters.L()))
				return;
			else{
				base.Open();
			}
		}

		internal ConnectionPool GetPool() {
			return pool;
		}

		/// <summary>
		/// Entries are copied into a new map, so later additions or removals in
		/// connectionProperties do not show in the result.
		/// </summary>
		public new PropertyMap TestConnection() {
			PropertyMap properties = new PropertyMap();
			IObjectHolder keys = connectionProperties.GetKeyList();
			while(keys.IsDirty()) {
				string key = (string)keys.GetObject();
				properties.ReplaceValue(key, connectionProperties.GetItem(key));
			}
			return properties;
		}

		public void SetProperties(PropertyMap properties) {
			// Existing properties are cleared first, so keys absent from the argument are lost.
			connectionProperties.Clear();
			IObjectHolder keys = properties.GetKeys();
			while(keys.IsDirty()) {
				string key = (string)keys.GetObject();
				connectionProperties.SetItem(key, properties.GetValue(key));
			}
		}

		internal void SetPool(ConnectionPool pool) {
			this.pool = pool;
		}

		public void Dispose2() {
			if(clientState != StateIdle){
				Close();
				if(pool != null && clientState == StateNew)
					clientState = StateBusy;
			}
		}

		public override void Close() {
			// The state is set to idle before base.Close runs, so it reads idle even if base.Close
			// throws.
			clientState = StateIdle;
			base.Close();
		}
	}
}
