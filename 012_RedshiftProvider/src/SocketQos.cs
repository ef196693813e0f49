/*
 * Applies socket quality-of-service settings through a caller-held handle and flow id, and later
 * closes that handle.
 */
using System;
using System.Net.Sockets;
namespace RedshiftProvider
{
	//Some QOS helpers
	internal sealed class SocketQos
	{
	
		public static void ApplySocketQos(Socket socket, Socket connectedSocket, ref nint qosHandle, short trafficType, ref int flowId, int priority)
		{
			// With zero traffic type and zero priority, the call is skipped and the handle stays
			// unchanged.
			if (trafficType != 0 || priority != 0)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, connectedSocket, null, ref qosHandle, trafficType, ref flowId, priority);
			}
		}
		public static void ReleaseQosHandle(ref nint qosHandle)
		{
			if (qosHandle != System.IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing makes a repeated release a no-op.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
