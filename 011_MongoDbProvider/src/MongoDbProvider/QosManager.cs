/*
 * Wraps NSSystem calls that apply DSCP and QoS flags to a socket and close the resulting QoS
 * handle, with the handle and flow id passed by reference so callers keep them between calls.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using nsoftware.Async;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal.Security;
using MongoDbProvider;
namespace MongoDbProvider {
	internal sealed class QosManager {
		// update QOS with provided flags
		public static void UpdateSocketQos(Socket s, Socket alternateSocket, ref IntPtr qosHandle, Int16 DSCPValue, ref int qosFlowId, int qosFlags) {
			// common escape case.
			if ((DSCPValue == 0) && (qosFlags == 0)) return;

			NSSystem.UpdateQOS(s, alternateSocket, null, ref qosHandle, DSCPValue, ref qosFlowId, qosFlags);
		}

		public static void CloseQosHandle(ref IntPtr h) {
			if (h == IntPtr.Zero) return;
			NSSystem.QOSCloseHandle(h);
			// Zeroing the caller's handle makes a repeated close return early at the zero check.
			h = IntPtr.Zero;
		}
	}
}
