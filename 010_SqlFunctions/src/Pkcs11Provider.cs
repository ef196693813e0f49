/*
 * Wraps a native PKCS#11 library that is loaded at run time. SetDllPath loads the DLL, binds its
 * C_ entry points to delegate fields and initializes it; after that, slots can be listed, a
 * session opened and logged in for one slot, and the token's keys read. Calls must come in order:
 * DllPath, slot id, Login, then LoadKeys. EnsureDllPath and the loggedIn flag guard these steps,
 * while Logout and SetSlotId clear the per-session state. Native memory for attribute templates
 * and values is allocated per call and freed in finally blocks, and results go to an optional
 * listener. Reset undoes everything, including an optional background thread that polls for slot
 * events.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Threading;

	/// <summary>
	/// Overrides GetParameter, OnMessage and OnActiveChanged from NetworkComponent to hook token
	/// handling into the shared parameter, message and activation paths.
	/// </summary>
	internal sealed class Pkcs11Provider : NetworkComponent
	{
		/// <summary>
		/// Win32 loader imports. LoadLibrary maps the DLL named by dllPath, GetProcAddress resolves
		/// its exported C_ functions by name, and FreeLibrary releases it in Reset or after a
		/// failed InitializeLibrary.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
		internal static extern IntPtr LoadLibrary(string p0);
		[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
		internal static extern bool FreeLibrary(IntPtr p0);
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
		internal static extern IntPtr GetProcAddress(IntPtr p0, string p1);
		/// <summary>
		/// Delegates bound to the library's exports by InitializeLibrary. They stay null until a
		/// DLL loads, and Reset nulls them again.
		/// </summary>
		private InitializeDelegate initialize = null;
		private FinalizeDelegate finalize = null;
		private GetSlotListDelegate getSlotList = null;
		private GetSlotInfoDelegate getSlotInfo = null;
		private OpenSessionDelegate openSession = null;
		private CloseSessionDelegate closeSession = null;
		private LoginDelegate login = null;
		private LogoutDelegate logout = null;
		private FindObjectsInitDelegate findObjectsInit = null;
		private FindObjectsDelegate findObjects = null;
		private FindObjectsFinalDelegate findObjectsFinal = null;
		private GetAttributeValueDelegate getAttributeValue = null;
		private GetTokenInfoDelegate getTokenInfo = null;
		private SignInitDelegate signInit = null;
		private SignDelegate sign = null;
		private VerifyInitDelegate verifyInit = null;
		private VerifyDelegate verify = null;
		private EncryptInitDelegate encryptInit = null;
		private EncryptDelegate encrypt = null;
		private DecryptInitDelegate decryptInit = null;
		private DecryptDelegate decrypt = null;
		private SignEncryptUpdateDelegate signEncryptUpdate = null;
		private DecryptVerifyUpdateDelegate decryptVerifyUpdate = null;
		private GenerateKeyDelegate generateKey = null;
		private GenerateKeyPairDelegate generateKeyPair = null;
		private WrapKeyDelegate wrapKey = null;
		private UnwrapKeyDelegate unwrapKey = null;
		private DestroyObjectDelegate destroyObject = null;
		private WaitForSlotEventDelegate waitForSlotEvent = null;
		/// <summary>
		/// Path of the loaded library; InitializeLibrary sets it back to "" when loading fails.
		/// </summary>
		private string dllPath = "";
		/// <summary>
		/// PIN kept after a successful Login. LoadKeys and CollectSlotInfo pass it on with each
		/// exported public-key entry, and ResetSession clears it.
		/// </summary>
		private string loginPin = "";
		/// <summary>
		/// Module handle returned by LoadLibrary; IntPtr.Zero means no library is loaded.
		/// </summary>
		private IntPtr libraryHandle = IntPtr.Zero;
		private bool loggedIn = false;
		/// <summary>
		/// Handle filled in by C_OpenSession in Login and used by every search and attribute read;
		/// zero means no session is open.
		/// </summary>
		private IntPtr sessionHandle = IntPtr.Zero;
		/// <summary>
		/// Slot chosen with SetSlotId. InvalidSlot (-1) means none is chosen, and Login refuses to
		/// open a session while the field holds that value.
		/// </summary>
		private IntPtr slotId = InvalidSlot;
		/// <summary>
		/// User type passed to C_Login; in PKCS#11, 1 is the normal user (CKU_USER).
		/// </summary>
		private IntPtr userType = new IntPtr(1);
		private int mode = 1;
		private byte[] keyId = CryptoSettingsBase.L;
		/// <summary>
		/// Key length setting; -1 until it is assigned through GetParameter, and ResetSession
		/// restores -1.
		/// </summary>
		private int keyLength = -1;
		private byte[] algorithmParameter = CryptoSettingsBase.L;
		private byte[] inputData = CryptoSettingsBase.L;
		private byte[] outputData = CryptoSettingsBase.L;
		private int keyIndex = -1;
		/// <summary>
		/// Poller started by SetMonitoring(true). It is non-null exactly while monitoring is on,
		/// which is what IsMonitoring reports.
		/// </summary>
		private Thread monitorThread = null;
		/// <summary>
		/// Set by SetMonitoring(false) to end the MonitorSlots loop, then reset to false after the
		/// join so that a later start runs.
		/// </summary>
		private bool stopMonitoring = false;
		/// <summary>
		/// Public-key entries built by LoadKeys; the index passed to RaiseKeyData points into this
		/// list. ResetSession clears it.
		/// </summary>
		private HeaderList objects = new HeaderList();
		/// <summary>
		/// Slot ids filled in by LoadSlots and walked by ImportFromSlots.
		/// </summary>
		private HeaderList slots = new HeaderList();
		/// <summary>
		/// Optional receiver for slot, key and message events.
		/// </summary>
		private IBinaryWriter listener = null;

		public Pkcs11Provider(object sink, object owner) : base(owner)
		{
			// Any sink that is not an IBinaryWriter is ignored; the listener then stays null and
			// the Raise methods do nothing.
			if (sink is IBinaryWriter)
			{
				listener = (IBinaryWriter)sink;
			}
		}

		/// <summary>
		/// Setting a path reloads at once. InitializeLibrary resets everything first, so switching
		/// DLLs drops any session, slot choice and loaded keys.
		/// </summary>
		public void SetDllPath(string path)
		{
			dllPath = path;
			InitializeLibrary();
		}

		public void SetSlotId(int id)
		{
			// ResetSession runs first because it also clears slotId; assigning afterwards keeps
			// the new value. A negative id maps to InvalidSlot, so an id of -5 leaves no slot
			// selected.
			ResetSession();
			slotId = id < 0 ? InvalidSlot : new IntPtr(id);
		}

		public bool IsLoggedIn()
		{
			return loggedIn;
		}

		public void SetMonitoring(bool enable)
		{
			// Enabling twice, or disabling when idle, does nothing, which lets Reset call this
			// without checking first.
			if (enable == IsMonitoring())
			{
				return;
			}
			if (enable)
			{
				// The thread is a background thread, so a running poller does not keep the process
				// alive.
				monitorThread = new Thread(new ThreadStart(MonitorSlots));
				monitorThread.IsBackground = true;
				monitorThread.Start();
			}
			else
			{
				// MonitorSlots checks the flag once per pass. Join waits until the current pass
				// ends, so the thread is gone before the flag is cleared and the field released.
				stopMonitoring = true;
				monitorThread.Join();
				stopMonitoring = false;
				monitorThread = null;
			}
		}

		public bool IsMonitoring()
		{
			return monitorThread != null;
		}

		/// <summary>
		/// Returns the live list; later LoadKeys or ResetSession calls clear and refill what the
		/// caller holds.
		/// </summary>
		public HeaderList GetObjects()
		{
			return objects;
		}

		public void Reset()
		{
			// The poller is stopped first, so it no longer calls C_WaitForSlotEvent on a library
			// that is about to be finalized and unloaded.
			SetMonitoring(false);
			initialize = null;
			getSlotList = null;
			getSlotInfo = null;
			openSession = null;
			closeSession = null;
			login = null;
			logout = null;
			findObjectsInit = null;
			findObjects = null;
			findObjectsFinal = null;
			getAttributeValue = null;
			getTokenInfo = null;
			signInit = null;
			sign = null;
			verifyInit = null;
			verify = null;
			encryptInit = null;
			encrypt = null;
			decryptInit = null;
			decrypt = null;
			signEncryptUpdate = null;
			decryptVerifyUpdate = null;
			generateKeyPair = null;
			wrapKey = null;
			unwrapKey = null;
			destroyObject = null;
			// Session state is cleared along with the delegates. The slot must be chosen and Login
			// repeated after the next SetDllPath.
			loggedIn = false;
			slotId = InvalidSlot;
			userType = new IntPtr(1);
			objects.Clear();
			inputData = CryptoSettingsBase.L;
			outputData = CryptoSettingsBase.L;
			keyId = CryptoSettingsBase.L;
			keyIndex = -1;
			SetMonitoring(false);
			if (sessionHandle != IntPtr.Zero && closeSession != null)
			{
				closeSession(sessionHandle);
			}
			sessionHandle = IntPtr.Zero;
			// C_Finalize is called with a null reserved argument before the module is freed, while
			// the library's code is still mapped.
			if (finalize != null)
			{
				finalize(IntPtr.Zero);
			}
			finalize = null;
			if (libraryHandle != IntPtr.Zero)
			{
				// Errors from FreeLibrary are ignored, so Reset still goes on to clear the handle.
				try
				{
					FreeLibrary(libraryHandle);
				}
				catch (Exception)
				{
				}
			}
			libraryHandle = IntPtr.Zero;
		}

		/// <summary>
		/// Handles three settings. A setting with no assignment reads the current value; one with
		/// an assignment stores it and returns "". Unknown keys go to the base class. For example,
		/// a KeyLength query before any assignment returns "-1" from string.Concat.
		/// </summary>
		protected internal override string GetParameter(IniSetting setting)
		{
			// Byte-valued settings are converted between text and bytes by StringHelper in both
			// directions.
			if (setting.KeyMatches("AlgorithmParameter"))
			{
				if (setting.HasNoAssignment())
				{
					return StringHelper.tJ(algorithmParameter);
				}
				algorithmParameter = StringHelper.tW(setting.GetStringValue());
			}
			else if (setting.KeyMatches("KeyId"))
			{
				if (setting.HasNoAssignment())
				{
					return StringHelper.tJ(keyId);
				}
				keyId = StringHelper.tW(setting.GetStringValue());
			}
			else if (setting.KeyMatches("KeyLength"))
			{
				if (setting.HasNoAssignment())
				{
					return string.Concat(keyLength);
				}
				keyLength = setting.GetInt();
			}
			else
			{
				return base.GetParameter(setting);
			}
			return "";
		}

		/// <summary>
		/// Opens a session on the chosen slot and logs in as userType. Flags 6 combine
		/// CKF_RW_SESSION (4) and CKF_SERIAL_SESSION (2), giving a read/write session. A second
		/// call while logged in returns without touching the token.
		/// </summary>
		public void Login(string pin)
		{
			EnsureDllPath();
			if (loggedIn)
			{
				return;
			}
			if (slotId == InvalidSlot)
			{
				throw new CryptoException(202, "Please set the slot id first");
			}
			int result = openSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref sessionHandle);
			CheckResult(result, "C_OpenSession");
			result = login(sessionHandle, userType, pin, new IntPtr(pin.Length));
			// 256 is CKR_USER_ALREADY_LOGGED_IN, which is taken as success. Any other non-zero
			// result throws from CheckResult and leaves loggedIn false.
			if (result != 0 && result != 256)
			{
				CheckResult(result, "C_Login");
			}
			loggedIn = true;
			loginPin = pin;
		}

		/// <summary>
		/// Logs out and closes the session, then ResetSession clears the slot id, PIN and loaded
		/// objects, so SetSlotId and Login must both be repeated before the next LoadKeys. A
		/// failing C_Logout throws before the session is closed.
		/// </summary>
		public void Logout()
		{
			EnsureDllPath();
			if (!loggedIn)
			{
				throw new CryptoException(202, "Please login first");
			}
			int result = logout(sessionHandle);
			CheckResult(result, "C_Logout");
			result = closeSession(sessionHandle);
			CheckResult(result, "C_CloseSession");
			sessionHandle = IntPtr.Zero;
			ResetSession();
		}

		/// <summary>
		/// Lists slots with a size query followed by a fill call. For each listed slot, it reads
		/// slot info and, where it can, token info, reports them through RaiseKeyFound, and adds
		/// the id to slots.
		/// </summary>
		public void LoadSlots()
		{
			EnsureDllPath();
			slots.Clear();
			IntPtr count = IntPtr.Zero;
			// The first call passes false and a null array to get a count. The second passes true,
			// so it lists only slots that have a token present and may return fewer; the loop
			// below is bounded by both counts.
			int result = getSlotList(false, null, ref count);
			CheckResult(result, "C_GetSlotList");
			int slotCount = (int)count;
			uint[] slotIds = new uint[slotCount];
			result = getSlotList(true, slotIds, ref count);
			CheckResult(result, "C_GetSlotList");
			// Zero slots is an error. The check runs after both calls, so a zero count still makes
			// the second call with an empty array.
			if (slotCount <= 0)
			{
				throw new CryptoException(900, "Cannot connect to token, verify a token is present.");
			}
			for (int i = 0; i < slotCount && i < (int)count; i++)
			{
				IntPtr buffer = IntPtr.Zero;
				try
				{
					buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
					result = getSlotInfo(new IntPtr((long)slotIds[i]), buffer);
					CheckResult(result, "C_GetSlotInfo");
					TokenInfo token = default(TokenInfo);
					// Token info is optional. A slot without a readable token keeps the default
					// struct with null arrays, and the label, model and serial below become "".
					try
					{
						token = GetTokenInfo((int)slotIds[i]);
					}
					catch (Exception)
					{
					}
					SlotInfo slot = (SlotInfo)Marshal.PtrToStructure(buffer, typeof(SlotInfo));
					string description = StringHelper.n(StringHelper.tU(slot.SlotDescription), new char[] { ' ' });
					string manufacturer = StringHelper.n(StringHelper.tU(slot.ManufacturerId), new char[] { ' ' });
					long flags = slot.Flags;
					string label = token.Label != null ? StringHelper.n(StringHelper.tU(token.Label), new char[] { ' ' }) : "";
					string model = token.Model != null ? StringHelper.n(StringHelper.tU(token.Model), new char[] { ' ' }) : "";
					string serial = token.SerialNumber != null ? StringHelper.n(StringHelper.tU(token.SerialNumber), new char[] { ' ' }) : "";
					// Bit 2 of the slot flags is CKF_REMOVABLE_DEVICE in PKCS#11. For example,
					// flags 7 gives removable true and flags 5 gives false.
					bool removable = (flags & 2L) != 0L;
					RaiseKeyFound((int)slotIds[i], description, manufacturer, removable, label, model, serial);
					// An id is added only after its slot info and event succeed; a failing
					// C_GetSlotInfo throws and ends the listing.
					slots.Add((object)(int)slotIds[i]);
				}
				finally
				{
					if (buffer != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(buffer);
					}
				}
			}
		}

		/// <summary>
		/// Reads two kinds of token objects from the current session. Secret keys go only to the
		/// listener, with index -1. Public keys also become ChainCertEntry records in objects, and
		/// their position is reported so the listener can refer back to them.
		/// </summary>
		public void LoadKeys()
		{
			EnsureDllPath();
			if (!loggedIn)
			{
				throw new CryptoException(202, "Please login first.");
			}
			objects.Clear();
			Pkcs11Attribute[] template = null;
			try
			{
				// Search template: CKA_CLASS (0) set to 4, a secret key, as a 4-byte int, and
				// CKA_TOKEN (1) set to true as a single byte.
				template = new Pkcs11Attribute[]
				{
					CreateAttribute(0, BitConverter.GetBytes(4)),
					CreateAttribute(1, new byte[] { 1 })
				};
				ulong[] handles = FindObjects(template);
				// Attributes are read per object in this order: class, key type, id, label and
				// value; values[i] matches types[i].
				int[] types = new int[] { 0, 256, 258, 3, 17 };
				for (int i = 0; i < handles.Length; i++)
				{
					Pkcs11Attribute[] values = null;
					try
					{
						values = GetAttributeValues(handles[i], types);
						// The key type is read as a 32-bit int from the start of the returned
						// value.
						int keyType = Marshal.ReadInt32(values[1].ValuePointer);
						byte[] id = new byte[values[2].ValueLength];
						Marshal.Copy(values[2].ValuePointer, id, 0, values[2].ValueLength);
						byte[] label = new byte[values[3].ValueLength];
						Marshal.Copy(values[3].ValuePointer, label, 0, values[3].ValueLength);
						byte[] value = new byte[values[4].ValueLength];
						// If the token refuses any of these attributes, CheckResult inside
						// GetAttributeValues throws and the whole LoadKeys call stops.
						Marshal.Copy(values[4].ValuePointer, value, 0, value.Length);
						RaiseKeyData(id, StringHelper.tU(label), value, "SecretKey", keyType, -1);
					}
					finally
					{
						if (values != null)
						{
							FreeAttributes(values);
						}
					}
				}
			}
			finally
			{
				if (template != null)
				{
					FreeAttributes(template);
				}
			}
			Pkcs11Attribute[] publicTemplate = null;
			try
			{
				// The same search runs for class 2, public keys. Each match is paired with its
				// private key and with the slot details.
				publicTemplate = new Pkcs11Attribute[]
				{
					CreateAttribute(0, BitConverter.GetBytes(2)),
					CreateAttribute(1, new byte[] { 1 })
				};
				ulong[] handles = FindObjects(publicTemplate);
				int[] types = new int[] { 0, 256, 258, 3 };
				for (int i = 0; i < handles.Length; i++)
				{
					Pkcs11Attribute[] values = null;
					try
					{
						values = GetAttributeValues(handles[i], types);
						// Public keys without an id are skipped, because the certificate and
						// private key are matched by id.
						if (values[2].ValueLength <= 0)
						{
							continue;
						}
						int keyType = Marshal.ReadInt32(values[1].ValuePointer);
						byte[] id = new byte[values[2].ValueLength];
						Marshal.Copy(values[2].ValuePointer, id, 0, values[2].ValueLength);
						byte[] label = new byte[values[3].ValueLength];
						Marshal.Copy(values[3].ValuePointer, label, 0, values[3].ValueLength);
						string name = StringHelper.tU(label);
						// The PEM comes from a certificate with the same id when one exists;
						// otherwise it comes from the key's own attributes.
						string publicKeyPem = GetPublicKeyPem(id);
						Hashtable info = new Hashtable();
						ArrayCopier.q((IDictionary)info, (object)"PKCS11_PUBLIC_KEY_PEM", (object)publicKeyPem);
						ArrayCopier.q((IDictionary)info, (object)"PKCS11_CERT_NAME", (object)name);
						ArrayCopier.q((IDictionary)info, (object)"PKCS11_KEY_ID", (object)id);
						// 0 is stored when no private key with this id exists.
						ArrayCopier.q((IDictionary)info, (object)"PKCS11_PRIVATE_KEY_HANDLE", (object)FindKeyHandle(id, true));
						ArrayCopier.q((IDictionary)info, (object)"PKCS11_PUBLIC_KEY_HANDLE", (object)handles[i]);
						ChainCertEntry entry = new ChainCertEntry(20, CollectSlotInfo(info), loginPin, "*");
						objects.Add((object)entry);
						// Index objects.Count - 1 is the entry just added, so the third stored key
						// reports index 2.
						RaiseKeyData(id, name, StringHelper.tl(publicKeyPem), "PublicKey", keyType, objects.Count - 1);
					}
					finally
					{
						if (values != null)
						{
							FreeAttributes(values);
						}
					}
				}
			}
			finally
			{
				if (publicTemplate != null)
				{
					FreeAttributes(publicTemplate);
				}
			}
		}

		/// <summary>
		/// Gathers public-key entries from every listed slot using one PIN. Each slot in turn is
		/// logged into, read and logged out; a slot whose login or read fails is skipped without
		/// notice. After the loop, objects holds only the collected entries.
		/// </summary>
		public void ImportFromSlots(string path, string pin)
		{
			Reset();
			HeaderList collected = new HeaderList();
			SetDllPath(path);
			LoadSlots();
			for (int i = 0; i < slots.F(); i++)
			{
				try
				{
					SetSlotId((int)slots.K(i));
					Login(pin);
					LoadKeys();
					// Entries must be passed to collected here, before the finally block's Logout,
					// because Logout ends in ResetSession, which clears objects.
					collected.J((ICollection)objects);
				}
				catch (Exception)
				{
				}
				finally
				{
					if (IsLoggedIn())
					{
						// Logout errors are swallowed so that one slot cannot stop the rest.
						try
						{
							Logout();
						}
						catch (Exception)
						{
						}
					}
				}
			}
			objects = collected;
		}

		/// <summary>
		/// Adds the library path, slot id, slot details and token details to info, then serializes
		/// it with Pkcs11Store under the session PIN. It uses the currently selected slot.
		/// </summary>
		public string CollectSlotInfo(Hashtable info)
		{
			ArrayCopier.q((IDictionary)info, (object)"PKCS11_DLL_PATH", (object)dllPath);
			// slotId is stored as an int; with no slot selected this is -1.
			ArrayCopier.q((IDictionary)info, (object)"PKCS11_SLOT_ID", (object)(int)slotId);
			IntPtr buffer = IntPtr.Zero;
			try
			{
				buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
				CheckResult(getSlotInfo(slotId, buffer), "C_GetSlotInfo");
				SlotInfo slot = (SlotInfo)Marshal.PtrToStructure(buffer, typeof(SlotInfo));
				TokenInfo token = default(TokenInfo);
				// If token info cannot be read, its fields stay null and are stored as null
				// values.
				try
				{
					token = GetTokenInfo((int)slotId);
				}
				catch (Exception)
				{
				}
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_SLOT_DESC", (object)slot.SlotDescription);
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_MANUFACTURER_ID", (object)slot.ManufacturerId);
				// Only the first byte of each version part is kept, giving a two-byte array of
				// major and minor.
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_HARDWARE_VERSION", (object)new byte[]
				{
					slot.HardwareVersion.Major[0],
					slot.HardwareVersion.Minor[0]
				});
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_FIRMWARE_VERSION", (object)new byte[]
				{
					slot.FirmwareVersion.Major[0],
					slot.FirmwareVersion.Minor[0]
				});
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_TOKEN_LABEL", (object)token.Label);
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_TOKEN_MANUFACTURER_ID", (object)token.TokenManufacturerId);
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_TOKEN_MODEL", (object)token.Model);
				ArrayCopier.q((IDictionary)info, (object)"PKCS11_SERIAL_NUMBER", (object)token.SerialNumber);
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			Pkcs11Store store = new Pkcs11Store();
			store.Attributes = info;
			return store.ExportToText(loginPin);
		}

		/// <summary>
		/// Each Raise method forwards to the listener when one was given at construction and
		/// otherwise does nothing.
		/// </summary>
		public void RaiseKeyFound(int slot, string description, string manufacturer, bool removable, string label, string model, string serial)
		{
			if (listener != null)
			{
				listener.i(slot, description, manufacturer, removable, label, model, serial);
			}
		}

		public void RaiseSlotEvent(int slot, int eventType)
		{
			if (listener != null)
			{
				listener.e(slot, eventType);
			}
		}

		public override void OnMessage(int code, string message)
		{
			if (listener != null)
			{
				listener.X(code, message);
			}
		}

		public void RaiseKeyData(byte[] id, string label, byte[] data, string kind, int keyType, int index)
		{
			if (listener != null)
			{
				listener.t(id, label, data, kind, keyType, index);
			}
		}

		/// <summary>
		/// Reads token info into unmanaged memory sized for TokenInfo and copies it into the
		/// managed struct. The buffer is freed even when C_GetTokenInfo fails, and CheckResult's
		/// exception reaches the caller.
		/// </summary>
		private TokenInfo GetTokenInfo(int slot)
		{
			TokenInfo info = default(TokenInfo);
			IntPtr buffer = IntPtr.Zero;
			try
			{
				buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TokenInfo)));
				int result = getTokenInfo(new IntPtr(slot), buffer);
				CheckResult(result, "C_GetTokenInfo");
				info = (TokenInfo)Marshal.PtrToStructure(buffer, typeof(TokenInfo));
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			return info;
		}

		/// <summary>
		/// Becoming active tears down any loaded library and session; becoming inactive leaves
		/// state as it is.
		/// </summary>
		public override void OnActiveChanged(bool active)
		{
			if (active)
			{
				Reset();
			}
		}

		/// <summary>
		/// Polling loop run on the monitor thread. The flag 1 passed to C_WaitForSlotEvent is
		/// CKF_DONT_BLOCK, so each call returns at once.
		/// </summary>
		private void MonitorSlots()
		{
			uint slot = 0u;
			while (!stopMonitoring)
			{
				int result = waitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
				// 8 is CKR_NO_EVENT: nothing happened, so the thread pauses 200 ms before polling
				// again. Any other non-zero result loops straight back.
				if (result == 8)
				{
					Thread.Sleep(200);
				}
				else if (result == 0)
				{
					// After an event, the slot is looked up among slots with a token present.
					// Found reports event type 0 and absent reports 1; for example, removing the
					// token from slot 3 drops 3 from the list and raises (3, 1).
					IntPtr count = IntPtr.Zero;
					getSlotList(false, null, ref count);
					// When no slot has a token present, the event is dropped without being
					// reported.
					if (count == IntPtr.Zero)
					{
						continue;
					}
					uint[] slotIds = new uint[(int)count];
					getSlotList(true, slotIds, ref count);
					bool found = false;
					for (int i = 0; i < (int)count; i++)
					{
						if (slotIds[i] == slot)
						{
							found = true;
							break;
						}
					}
					RaiseSlotEvent((int)slot, found ? 0 : 1);
				}
			}
		}

		/// <summary>
		/// Loads the DLL named in dllPath and binds its entry points. Reset runs first, so any
		/// previously loaded library is finalized and freed. A missing export stops loading inside
		/// LoadFunction.
		/// </summary>
		private void InitializeLibrary()
		{
			Reset();
			if (StringHelper.nn(dllPath))
			{
				return;
			}
			try
			{
				libraryHandle = LoadLibrary(dllPath);
				if (libraryHandle == IntPtr.Zero)
				{
					throw new CryptoException(0, "Failed to load library.");
				}
				initialize = (InitializeDelegate)LoadFunction("C_Initialize", typeof(InitializeDelegate));
				finalize = (FinalizeDelegate)LoadFunction("C_Finalize", typeof(FinalizeDelegate));
				getSlotList = (GetSlotListDelegate)LoadFunction("C_GetSlotList", typeof(GetSlotListDelegate));
				getSlotInfo = (GetSlotInfoDelegate)LoadFunction("C_GetSlotInfo", typeof(GetSlotInfoDelegate));
				openSession = (OpenSessionDelegate)LoadFunction("C_OpenSession", typeof(OpenSessionDelegate));
				closeSession = (CloseSessionDelegate)LoadFunction("C_CloseSession", typeof(CloseSessionDelegate));
				login = (LoginDelegate)LoadFunction("C_Login", typeof(LoginDelegate));
				logout = (LogoutDelegate)LoadFunction("C_Logout", typeof(LogoutDelegate));
				findObjectsInit = (FindObjectsInitDelegate)LoadFunction("C_FindObjectsInit", typeof(FindObjectsInitDelegate));
				findObjects = (FindObjectsDelegate)LoadFunction("C_FindObjects", typeof(FindObjectsDelegate));
				findObjectsFinal = (FindObjectsFinalDelegate)LoadFunction("C_FindObjectsFinal", typeof(FindObjectsFinalDelegate));
				getAttributeValue = (GetAttributeValueDelegate)LoadFunction("C_GetAttributeValue", typeof(GetAttributeValueDelegate));
				getTokenInfo = (GetTokenInfoDelegate)LoadFunction("C_GetTokenInfo", typeof(GetTokenInfoDelegate));
				signInit = (SignInitDelegate)LoadFunction("C_SignInit", typeof(SignInitDelegate));
				sign = (SignDelegate)LoadFunction("C_Sign", typeof(SignDelegate));
				verifyInit = (VerifyInitDelegate)LoadFunction("C_VerifyInit", typeof(VerifyInitDelegate));
				verify = (VerifyDelegate)LoadFunction("C_Verify", typeof(VerifyDelegate));
				encryptInit = (EncryptInitDelegate)LoadFunction("C_EncryptInit", typeof(EncryptInitDelegate));
				encrypt = (EncryptDelegate)LoadFunction("C_Encrypt", typeof(EncryptDelegate));
				decryptInit = (DecryptInitDelegate)LoadFunction("C_DecryptInit", typeof(DecryptInitDelegate));
				decrypt = (DecryptDelegate)LoadFunction("C_Decrypt", typeof(DecryptDelegate));
				signEncryptUpdate = (SignEncryptUpdateDelegate)LoadFunction("C_SignEncryptUpdate", typeof(SignEncryptUpdateDelegate));
				decryptVerifyUpdate = (DecryptVerifyUpdateDelegate)LoadFunction("C_DecryptVerifyUpdate", typeof(DecryptVerifyUpdateDelegate));
				generateKey = (GenerateKeyDelegate)LoadFunction("C_GenerateKey", typeof(GenerateKeyDelegate));
				generateKeyPair = (GenerateKeyPairDelegate)LoadFunction("C_GenerateKeyPair", typeof(GenerateKeyPairDelegate));
				wrapKey = (WrapKeyDelegate)LoadFunction("C_WrapKey", typeof(WrapKeyDelegate));
				unwrapKey = (UnwrapKeyDelegate)LoadFunction("C_UnwrapKey", typeof(UnwrapKeyDelegate));
				destroyObject = (DestroyObjectDelegate)LoadFunction("C_DestroyObject", typeof(DestroyObjectDelegate));
				waitForSlotEvent = (WaitForSlotEventDelegate)LoadFunction("C_WaitForSlotEvent", typeof(WaitForSlotEventDelegate));
				// C_Initialize is called with null arguments. 401 is
				// CKR_CRYPTOKI_ALREADY_INITIALIZED and is accepted as success alongside 0.
				int result = initialize(IntPtr.Zero);
				if (result != 0 && result != 401)
				{
					throw new CryptoException(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + result);
				}
			}
			catch (Exception ex)
			{
				// Any failure clears dllPath and unloads the module, then rethrows the error
				// wrapped in a CryptoException.
				dllPath = "";
				if (libraryHandle != IntPtr.Zero)
				{
					FreeLibrary(libraryHandle);
					libraryHandle = IntPtr.Zero;
				}
				throw new CryptoException(ex);
			}
		}

		/// <summary>
		/// Resolves one export and wraps it in a delegate of the given type, which the caller
		/// casts. The delegate signature must match the native function.
		/// </summary>
		private Delegate LoadFunction(string name, Type type)
		{
			IntPtr address = GetProcAddress(libraryHandle, name);
			if (address == IntPtr.Zero)
			{
				throw new CryptoException(202, "Invalid library: Cannot load " + name + " function.");
			}
			return Marshal.GetDelegateForFunctionPointer(address, type);
		}

		private void EnsureDllPath()
		{
			if (StringHelper.nn(dllPath))
			{
				throw new CryptoException(202, "Please set DllPath first.");
			}
		}

		/// <summary>
		/// Turns a PKCS#11 return code into a CryptoException with code 900 that names the function
		/// and the error; 0 returns quietly. Codes not listed are shown in hex, so 1000 gives
		/// "CKR_VENDOR_DEFINED(0x000003E8)".
		/// </summary>
		private void CheckResult(int result, string function)
		{
			if (result == 0)
			{
				return;
			}
			string message = "Failed to call function " + function + ": ";
			switch (result)
			{
				case 1: message += "CKR_CANCEL(0x00000001)"; break;
				case 2: message += "CKR_HOST_MEMORY(0x00000002)"; break;
				case 3: message += "CKR_SLOT_ID_INVALID(0x00000003)"; break;
				case 5: message += "CKR_GENERAL_ERROR(0x00000005)"; break;
				case 6: message += "CKR_FUNCTION_FAILED(0x00000006)"; break;
				case 7: message += "CKR_ARGUMENTS_BAD(0x00000007)"; break;
				case 8: message += "CKR_NO_EVENT(0x00000008)"; break;
				case 9: message += "CKR_NEED_TO_CREATE_THREADS(0x00000009)"; break;
				case 10: message += "CKR_CANT_LOCK(0x0000000A)"; break;
				case 16: message += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)"; break;
				case 17: message += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)"; break;
				case 18: message += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)"; break;
				case 19: message += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)"; break;
				case 32: message += "CKR_DATA_INVALID(0x00000020)"; break;
				case 33: message += "CKR_DATA_LEN_RANGE(0x00000021)"; break;
				case 48: message += "CKR_DEVICE_ERROR(0x00000030)"; break;
				case 49: message += "CKR_DEVICE_MEMORY(0x00000031)"; break;
				case 50: message += "CKR_DEVICE_REMOVED(0x00000032)"; break;
				case 64: message += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)"; break;
				case 65: message += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)"; break;
				case 80: message += "CKR_FUNCTION_CANCELED(0x00000050)"; break;
				case 81: message += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)"; break;
				case 84: message += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)"; break;
				case 96: message += "CKR_KEY_HANDLE_INVALID(0x00000060)"; break;
				case 98: message += "CKR_KEY_SIZE_RANGE(0x00000062)"; break;
				case 99: message += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)"; break;
				case 100: message += "CKR_KEY_NOT_NEEDED(0x00000064)"; break;
				case 101: message += "CKR_KEY_CHANGED(0x00000065)"; break;
				case 102: message += "CKR_KEY_NEEDED(0x00000066)"; break;
				case 103: message += "CKR_KEY_INDIGESTIBLE(0x00000067)"; break;
				case 104: message += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)"; break;
				case 105: message += "CKR_KEY_NOT_WRAPPABLE(0x00000069)"; break;
				case 106: message += "CKR_KEY_UNEXTRACTABLE(0x0000006A)"; break;
				case 112: message += "CKR_MECHANISM_INVALID(0x00000070)"; break;
				case 113: message += "CKR_MECHANISM_PARAM_INVALID(0x00000071)"; break;
				case 130: message += "CKR_OBJECT_HANDLE_INVALID(0x00000082)"; break;
				case 144: message += "CKR_OPERATION_ACTIVE(0x00000090)"; break;
				case 145: message += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)"; break;
				case 160: message += "CKR_PIN_INCORRECT(0x000000A0)"; break;
				case 161: message += "CKR_PIN_INVALID(0x000000A1)"; break;
				case 162: message += "CKR_PIN_LEN_RANGE(0x000000A2)"; break;
				case 163: message += "CKR_PIN_EXPIRED(0x000000A3)"; break;
				case 164: message += "CKR_PIN_LOCKED(0x000000A4)"; break;
				case 176: message += "CKR_SESSION_CLOSED(0x000000B0)"; break;
				case 177: message += "CKR_SESSION_COUNT(0x000000B1)"; break;
				case 179: message += "CKR_SESSION_HANDLE_INVALID(0x000000B3)"; break;
				case 180: message += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)"; break;
				case 181: message += "CKR_SESSION_READ_ONLY(0x000000B5)"; break;
				case 182: message += "CKR_SESSION_EXISTS(0x000000B6)"; break;
				case 183: message += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)"; break;
				case 184: message += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)"; break;
				case 192: message += "CKR_SIGNATURE_INVALID(0x000000C0)"; break;
				case 193: message += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)"; break;
				case 208: message += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)"; break;
				case 209: message += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)"; break;
				case 224: message += "CKR_TOKEN_NOT_PRESENT(0x000000E0)"; break;
				case 225: message += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)"; break;
				case 226: message += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)"; break;
				case 240: message += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)"; break;
				case 241: message += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)"; break;
				case 242: message += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)"; break;
				case 256: message += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)"; break;
				case 257: message += "CKR_USER_NOT_LOGGED_IN(0x00000101)"; break;
				case 258: message += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)"; break;
				case 259: message += "CKR_USER_TYPE_INVALID(0x00000103)"; break;
				case 260: message += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)"; break;
				case 261: message += "CKR_USER_TOO_MANY_TYPES(0x00000105)"; break;
				case 272: message += "CKR_WRAPPED_KEY_INVALID(0x00000110)"; break;
				case 274: message += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)"; break;
				case 275: message += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)"; break;
				case 276: message += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)"; break;
				case 277: message += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)"; break;
				case 288: message += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)"; break;
				case 289: message += "CKR_RANDOM_NO_RNG(0x00000121)"; break;
				case 304: message += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)"; break;
				case 336: message += "CKR_BUFFER_TOO_SMALL(0x00000150)"; break;
				case 352: message += "CKR_SAVED_STATE_INVALID(0x00000160)"; break;
				case 368: message += "CKR_INFORMATION_SENSITIVE(0x00000170)"; break;
				case 384: message += "CKR_STATE_UNSAVEABLE(0x00000180)"; break;
				case 400: message += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)"; break;
				case 401: message += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)"; break;
				case 416: message += "CKR_MUTEX_BAD(0x000001A0)"; break;
				case 417: message += "CKR_MUTEX_NOT_LOCKED(0x000001A1)"; break;
				case 432: message += "CKR_NEW_PIN_MODE(0x000001B0)"; break;
				case 433: message += "CKR_NEXT_OTP(0x000001B1)"; break;
				case 512: message += "CKR_FUNCTION_REJECTED(0x00000200)"; break;
				default:
					message = message + "CKR_VENDOR_DEFINED(0x" + result.ToString("X8") + ")";
					break;
			}
			throw new CryptoException(900, message);
		}

		/// <summary>
		/// Drops per-session state, including the selected slot and loaded objects. It leaves the
		/// library, the delegates and sessionHandle untouched.
		/// </summary>
		private void ResetSession()
		{
			loginPin = "";
			loggedIn = false;
			keyIndex = -1;
			slotId = InvalidSlot;
			mode = 1;
			keyId = CryptoSettingsBase.L;
			keyLength = -1;
			algorithmParameter = CryptoSettingsBase.L;
			inputData = CryptoSettingsBase.L;
			outputData = CryptoSettingsBase.L;
			objects.Clear();
		}

		/// <summary>
		/// Builds one attribute whose value is copied into new unmanaged memory. A null or empty
		/// value gives a zero pointer and length, which is how GetAttributeValues asks for sizes.
		/// The caller frees the memory with FreeAttributes.
		/// </summary>
		private Pkcs11Attribute CreateAttribute(int type, byte[] value)
		{
			Pkcs11Attribute attribute = default(Pkcs11Attribute);
			attribute.Type = type;
			if (value != null && value.Length > 0)
			{
				attribute.ValueLength = value.Length;
				attribute.ValuePointer = Marshal.AllocHGlobal(value.Length);
				Marshal.Copy(value, 0, attribute.ValuePointer, value.Length);
			}
			else
			{
				attribute.ValueLength = 0;
				attribute.ValuePointer = IntPtr.Zero;
			}
			return attribute;
		}

		/// <summary>
		/// Packs attributes one after another into a single unmanaged block for a native call. With
		/// Pack = 1 each struct is 4 + pointer size + 4 bytes, which is 16 in a 64-bit process, so
		/// three attributes take 48 bytes and the third starts at offset 32. The caller frees the
		/// block; the value memory stays owned by the attribute array.
		/// </summary>
		private IntPtr MarshalAttributes(Pkcs11Attribute[] attributes)
		{
			int size = Marshal.SizeOf(typeof(Pkcs11Attribute));
			IntPtr buffer = Marshal.AllocHGlobal(size * attributes.Length);
			long address = buffer.ToInt64();
			for (int i = 0; i < attributes.Length; i++)
			{
				Marshal.StructureToPtr((object)attributes[i], new IntPtr(address + i * size), false);
			}
			return buffer;
		}

		/// <summary>
		/// Frees each value buffer and zeroes its pointer in the array, so a repeated call does not
		/// free the same memory twice.
		/// </summary>
		private void FreeAttributes(Pkcs11Attribute[] attributes)
		{
			for (int i = 0; i < attributes.Length; i++)
			{
				if (attributes[i].ValuePointer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(attributes[i].ValuePointer);
				}
				attributes[i].ValuePointer = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Copies count attributes back out of a block laid out the way MarshalAttributes writes
		/// it. The pointers are copied, not the data they point to.
		/// </summary>
		private Pkcs11Attribute[] ReadAttributes(IntPtr buffer, int count)
		{
			Pkcs11Attribute[] attributes = new Pkcs11Attribute[count];
			int size = Marshal.SizeOf(typeof(Pkcs11Attribute));
			long address = buffer.ToInt64();
			for (int i = 0; i < count; i++)
			{
				attributes[i] = (Pkcs11Attribute)Marshal.PtrToStructure(new IntPtr(address + i * size), typeof(Pkcs11Attribute));
			}
			return attributes;
		}

		/// <summary>
		/// Two-pass read. The first C_GetAttributeValue call sends null value pointers and gets
		/// back each attribute's length; buffers of those sizes are then allocated and the call is
		/// repeated to fill them. The returned array shares those buffers, and the caller must
		/// release them with FreeAttributes.
		/// </summary>
		private Pkcs11Attribute[] GetAttributeValues(ulong handle, int[] types)
		{
			IntPtr buffer = IntPtr.Zero;
			try
			{
				Pkcs11Attribute[] attributes = new Pkcs11Attribute[types.Length];
				for (int i = 0; i < attributes.Length; i++)
				{
					attributes[i] = CreateAttribute(types[i], null);
				}
				IntPtr objectHandle = new IntPtr((long)handle);
				IntPtr count = new IntPtr(attributes.Length);
				buffer = MarshalAttributes(attributes);
				int result = getAttributeValue(sessionHandle, objectHandle, buffer, count);
				CheckResult(result, "C_GetAttributeValue");
				Pkcs11Attribute[] sizes = ReadAttributes(buffer, attributes.Length);
				for (int i = 0; i < attributes.Length; i++)
				{
					attributes[i].ValueLength = sizes[i].ValueLength;
					// A 256-byte modulus, for example, gets a 256-byte buffer here. A non-zero
					// first result has already thrown.
					attributes[i].ValuePointer = Marshal.AllocHGlobal(attributes[i].ValueLength);
				}
				// The first block holds the null-pointer layout, so it is freed and rebuilt to
				// pass the newly allocated pointers to the token.
				Marshal.FreeHGlobal(buffer);
				buffer = IntPtr.Zero;
				buffer = MarshalAttributes(attributes);
				result = getAttributeValue(sessionHandle, objectHandle, buffer, count);
				CheckResult(result, "C_GetAttributeValue");
				return ReadAttributes(buffer, attributes.Length);
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
					buffer = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Runs a C_FindObjectsInit, C_FindObjects, C_FindObjectsFinal search, fetching one handle
		/// per call until the token returns an error or no object. An error during iteration ends
		/// the search without throwing; only the init and final calls are checked.
		/// </summary>
		private ulong[] FindObjects(Pkcs11Attribute[] template)
		{
			List<ulong> handles = new List<ulong>();
			int result;
			IntPtr buffer = IntPtr.Zero;
			try
			{
				buffer = MarshalAttributes(template);
				// The template block is needed only for the init call and is freed right after it.
				result = findObjectsInit(sessionHandle, buffer, new IntPtr(template.Length));
				CheckResult(result, "C_FindObjectsInit");
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
					buffer = IntPtr.Zero;
				}
			}
			IntPtr[] found = new IntPtr[] { IntPtr.Zero };
			IntPtr foundCount = IntPtr.Zero;
			IntPtr maxCount = new IntPtr(1);
			while (true)
			{
				// maxCount 1 asks for a single handle per call; a foundCount other than 1 ends the
				// loop.
				result = findObjects(sessionHandle, found, maxCount, ref foundCount);
				if (result != 0 || (long)foundCount != 1L)
				{
					break;
				}
				// Each handle is widened to ulong through long.
				handles.Add((ulong)(long)found[0]);
			}
			result = findObjectsFinal(sessionHandle);
			CheckResult(result, "C_FindObjectsFinal");
			return handles.ToArray();
		}

		/// <summary>
		/// Looks up a certificate (class 1) on the token whose CKA_ID (258) matches, and returns
		/// its value passed through StringHelper with the "CERTIFICATE" label. Returns "" when no
		/// certificate matches; only the first match is used.
		/// </summary>
		private string FindCertificatePem(byte[] id)
		{
			Pkcs11Attribute[] template = null;
			try
			{
				template = new Pkcs11Attribute[]
				{
					CreateAttribute(0, BitConverter.GetBytes(1)),
					CreateAttribute(1, new byte[] { 1 }),
					CreateAttribute(258, id)
				};
				ulong[] handles = FindObjects(template);
				if (handles.Length > 0)
				{
					Pkcs11Attribute[] values = null;
					try
					{
						values = GetAttributeValues(handles[0], new int[] { 17 });
						byte[] data = new byte[values[0].ValueLength];
						Marshal.Copy(values[0].ValuePointer, data, 0, data.Length);
						return StringHelper.tU(StringHelper.q(data, "CERTIFICATE"));
					}
					finally
					{
						if (values != null)
						{
							FreeAttributes(values);
						}
					}
				}
			}
			finally
			{
				if (template != null)
				{
					FreeAttributes(template);
				}
			}
			return "";
		}

		/// <summary>
		/// Falls back to the public-key object with the same id. Handle 0 stands for no match;
		/// otherwise the key type is read from the token by ExportPublicKey.
		/// </summary>
		private string FindPublicKeyPem(byte[] id)
		{
			ulong handle = FindKeyHandle(id, false);
			if (handle == 0ul)
			{
				return "";
			}
			return ExportPublicKey(handle, -1);
		}

		/// <summary>
		/// Returns the first private (class 3) or public (class 2) token key whose id matches, or 0
		/// when none does.
		/// </summary>
		private ulong FindKeyHandle(byte[] id, bool privateKey)
		{
			Pkcs11Attribute[] template = null;
			try
			{
				template = new Pkcs11Attribute[]
				{
					CreateAttribute(0, BitConverter.GetBytes(privateKey ? 3 : 2)),
					CreateAttribute(1, new byte[] { 1 }),
					CreateAttribute(258, id)
				};
				ulong[] handles = FindObjects(template);
				return handles.Length > 0 ? handles[0] : 0ul;
			}
			finally
			{
				if (template != null)
				{
					FreeAttributes(template);
				}
			}
		}

		/// <summary>
		/// Builds PEM text from a public-key handle. A negative keyType means it is first read from
		/// CKA_KEY_TYPE. Type 0 (RSA) uses the modulus and public exponent, type 3 (EC) uses the
		/// DER-encoded parameters and point, and any other type yields "".
		/// </summary>
		private string ExportPublicKey(ulong handle, int keyType)
		{
			if (keyType < 0)
			{
				Pkcs11Attribute[] typeValues = null;
				try
				{
					typeValues = GetAttributeValues(handle, new int[] { 256 });
					keyType = Marshal.ReadInt32(typeValues[0].ValuePointer);
				}
				finally
				{
					if (typeValues != null)
					{
						FreeAttributes(typeValues);
					}
				}
			}
			if (keyType == 0)
			{
				Pkcs11Attribute[] values = null;
				try
				{
					values = GetAttributeValues(handle, new int[] { 288, 290 });
					RSAParameters parameters = default(RSAParameters);
					parameters.Modulus = new byte[values[0].ValueLength];
					Marshal.Copy(values[0].ValuePointer, parameters.Modulus, 0, parameters.Modulus.Length);
					parameters.Exponent = new byte[values[1].ValueLength];
					Marshal.Copy(values[1].ValuePointer, parameters.Exponent, 0, parameters.Exponent.Length);
					CipherFactory.qH(ref parameters);
					return CertificateInputParser.ExportRsaPem(parameters);
				}
				finally
				{
					if (values != null)
					{
						FreeAttributes(values);
					}
				}
			}
			if (keyType == 3)
			{
				Pkcs11Attribute[] values = null;
				EcKeyPair key = new EcKeyPair();
				try
				{
					values = GetAttributeValues(handle, new int[] { 384, 385 });
					byte[] data = new byte[values[0].ValueLength];
					Marshal.Copy(values[0].ValuePointer, data, 0, data.Length);
					Asn1Node reader = new Asn1Node(data);
					reader.aQ();
					// 48 is the DER SEQUENCE tag. That branch decodes explicit domain parameters
					// into a curve id; the other branch sets the algorithm from an OID.
					if (reader.S() == 48)
					{
						EcDomainParameters domain = CertificateInputParser.DecodeEcPrivateKey(reader.ar());
						key.curveId = EcKeyData.GetCurveIdFromParameters(domain);
					}
					else
					{
						key.SetAlgorithmByOid(reader.am());
					}
					// The CKA_EC_POINT value (385) is parsed again as DER before the point is
					// imported.
					data = new byte[values[1].ValueLength];
					Marshal.Copy(values[1].ValuePointer, data, 0, data.Length);
					reader = new Asn1Node(data);
					reader.aQ();
					key.ImportPoint(reader.ar());
					return CertificateInputParser.ExportEcPem(key, true);
				}
				finally
				{
					if (values != null)
					{
						FreeAttributes(values);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// A null or empty id yields "" without touching the token. A certificate with the same id
		/// is preferred; otherwise the public-key object is used.
		/// </summary>
		private string GetPublicKeyPem(byte[] id)
		{
			if (id == null || id.Length == 0)
			{
				return "";
			}
			string pem = FindCertificatePem(id);
			if (!StringHelper.nn(pem))
			{
				return pem;
			}
			return FindPublicKeyPem(id);
		}

		/// <summary>
		/// Value meaning no slot is selected; it is compared by value against slotId.
		/// </summary>
		private static readonly IntPtr InvalidSlot = new IntPtr(-1);
		/// <summary>
		/// Native entry points are bound with the cdecl convention; each signature's argument order
		/// follows the C_ function it is loaded from.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GetAttributeValueDelegate(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int FindObjectsInitDelegate(IntPtr p0, IntPtr p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GetSlotInfoDelegate(IntPtr p0, IntPtr p1);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int LogoutDelegate(IntPtr p0);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int EncryptDelegate(IntPtr p0, byte[] p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int OpenSessionDelegate(IntPtr p0, IntPtr p1, IntPtr p2, NotifyCallbackDelegate p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int NotifyCallbackDelegate(uint p0, uint p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DecryptInitDelegate(IntPtr p0, IntPtr p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int VerifyDelegate(IntPtr p0, byte[] p1, IntPtr p2, byte[] p3, IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int FinalizeDelegate(IntPtr p0);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int VerifyInitDelegate(IntPtr p0, IntPtr p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int CloseSessionDelegate(IntPtr p0);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int SignInitDelegate(IntPtr p0, IntPtr p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int FindObjectsDelegate(IntPtr p0, IntPtr[] p1, IntPtr p2, ref IntPtr p3);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GetSlotListDelegate(bool p0, uint[] p1, ref IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int SignDelegate(IntPtr p0, byte[] p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int FindObjectsFinalDelegate(IntPtr p0);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GetTokenInfoDelegate(IntPtr p0, IntPtr p1);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int EncryptInitDelegate(IntPtr p0, IntPtr p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int LoginDelegate(IntPtr p0, IntPtr p1, string p2, IntPtr p3);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int InitializeDelegate(IntPtr p0);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DecryptDelegate(IntPtr p0, byte[] p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GenerateKeyDelegate(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		/// <summary>
		/// Packed attribute record (type, value pointer, value length) used both for search
		/// templates and for attribute reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct Pkcs11Attribute
		{
			public int Type;
			public IntPtr ValuePointer;
			public int ValueLength;
		}
		/// <summary>
		/// Version with one-byte major and minor fields, each marshaled as a one-element array.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct Pkcs11Version
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Major;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Minor;
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int WrapKeyDelegate(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4, ref IntPtr p5);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int SignEncryptUpdateDelegate(IntPtr p0, byte[] p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DecryptVerifyUpdateDelegate(IntPtr p0, byte[] p1, IntPtr p2, IntPtr p3, ref IntPtr p4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DestroyObjectDelegate(IntPtr p0, IntPtr p1);
		/// <summary>
		/// Slot info as C_GetSlotInfo fills it: a 64-byte description, a 32-byte manufacturer id,
		/// the flags, then hardware and firmware versions.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct SlotInfo
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] SlotDescription;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ManufacturerId;
			public int Flags;
			public Pkcs11Version HardwareVersion;
			public Pkcs11Version FirmwareVersion;
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int WaitForSlotEventDelegate(IntPtr p0, ref uint p1, IntPtr p2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GenerateKeyPairDelegate(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4, IntPtr p5, ref IntPtr p6, ref IntPtr p7);
		/// <summary>
		/// Token info as C_GetTokenInfo fills it. Besides the versions, only the label,
		/// manufacturer id, model and serial number are read by this class.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokenInfo
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] Label;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] TokenManufacturerId;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] Model;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] SerialNumber;
			public IntPtr MaxSessionCount;
			public IntPtr SessionCount;
			public IntPtr MaxRwSessionCount;
			public IntPtr RwSessionCount;
			public IntPtr MaxPinLength;
			public IntPtr MinPinLength;
			public IntPtr TotalPublicMemory;
			public IntPtr FreePublicMemory;
			public IntPtr TotalPrivateMemory;
			public IntPtr FreePrivateMemory;
			public Pkcs11Version HardwareVersion;
			public Pkcs11Version FirmwareVersion;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] UtcTime;
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int UnwrapKeyDelegate(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4, IntPtr p5, IntPtr p6, ref IntPtr p7);
	}
}
