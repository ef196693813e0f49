/*
 * Forwards QoS updates for a socket pair to NSSystem unless traffic type and rate are both zero,
 * and closes nonzero handles.
 */
using System;

namespace SqlFunctions {
 internal sealed class QosController {

  public static void UpdateQos(System.Net.Sockets.Socket localSocket, System.Net.Sockets.Socket remoteSocket, ref System.IntPtr qosHandle, short trafficType, ref int flowId, int rate) {
   bool skip = trafficType == 0 && rate == 0;
   if (!skip) nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(localSocket, remoteSocket, (System.Net.EndPoint) null, ref qosHandle, trafficType, ref flowId, rate); 
  }

  public static void ReleaseQosHandle(ref System.IntPtr qosHandle) {
   bool isEmpty = !(qosHandle != System.IntPtr.Zero);
   // Zeroing the handle makes a second release call a no-op.
   if (!isEmpty) { nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle); qosHandle = System.IntPtr.Zero; }
  }
 }
}
