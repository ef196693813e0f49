/*
 * Forwards socket QoS updates to a native helper, keeping the handle and flow id in caller-owned
 * ref variables.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions {
	sealed class QosHelper {
		#region Utilities

		public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, Int16 qosType, ref Int32 flowId, int qosValue) {
			// When type and value are both zero, the native call is skipped, leaving the handle
			// and flow id unchanged.
			if (qosType != 0 || qosValue != 0)
				NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, qosType, ref flowId, qosValue);
		}

		public static void CloseQosHandle(ref IntPtr qosHandle) {
			if (qosHandle != IntPtr.Zero) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Resetting the handle makes a second close skip the native call.
				qosHandle = IntPtr.Zero;
			}
		}

		#endregion
	}
}
