/*
 * An output sink with enable and level settings, block writes, Begin and Finish, a title setter
 * and a title test, Reset, and an active query.
 */
namespace SqlFunctions {
  internal interface OutputSink2 {
    
    void SetEnabled(bool value);
    
    void WriteBlock(byte[] value, int off, int count);
    
    void SetLevel(int value);

    void Begin();

    void Finish();

    void SetTitle(string result);

    bool HasTitle(string otherString);

    void Reset(); 
   
    bool IsActive();
  }
}
