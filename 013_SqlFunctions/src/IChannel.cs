/*
 * Reads into a buffer range and returns an int, sends and receives tagged data, flushes, detaches,
 * and takes a TlsException failure callback.
 */
namespace SqlFunctions {
  internal interface IChannel {
    int ReadBytes(byte[] input, int inputOffset, int inputLen);   
    void SendTagged(byte[] input, int inputOffset, int inputLen, int outputOffset, int expectedOutputSize);
    void ReceiveTagged(byte[] adata);
    void OnConnectFailed(TlsException spec);
    void Flush();
    void Detach(bool jValue);
    void RequestMore();
    
  }
}
