/*
 * Encrypts written data in the Zip AES layout and forwards it to a target writer. The constructor
 * derives keys through the supplied KeyDerivation and writes the salt and password verifier
 * straight away. Write sends data through AesCtr and the HMAC in 16-byte blocks. Finishing writes
 * any partial block and then a 10-byte authentication code. Block and BufferedCount carry an
 * unfinished tail from one Write call to the next, and IsFinished rejects any write after the code
 * has gone out.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace SqlFunctions{
    internal sealed class ZipAesEncryptStream:IStreamReader{
private void InitializeKeys(
                                                    int strength,
                                                    byte[] password,
                                                    KeyDerivation derivation){
// DeriveKeysFromPassword runs first because every getter below reads its result; the value from
// GetIv becomes the HMAC key.
AesKeyStrength keyStrength=new AesKeyStrength(strength);
derivation.DeriveKeysFromPassword(password,keyStrength);
Salt=derivation.GetSalt();
AesKey=derivation.GetKey();
AuthKey=derivation.GetIv();
PasswordVerifier=derivation.GetVerifier();
try{AesCtr=new AesCounterTransform(AesKey);
Hmac=new HmacAlgorithm(AuthKey);
Hmac.Initialize();}
catch(Exception ex){throw new IOException(CryptoException.W(ex));}}
internal IStreamReader Target=null;
internal byte[] AesKey=null,AuthKey=null,Salt=null,PasswordVerifier=null;
internal AesCounterTransform AesCtr=null;
internal HmacAlgorithm Hmac=null;
internal int BytesWritten=0;
internal bool IsFinished=false;
internal byte[] Block=new byte[16];
internal int BufferedCount=0;public ZipAesEncryptStream(
                                                    IStreamReader target,
                                                    int strength,
                                                    byte[] password,
                                                    KeyDerivation derivation){this.Target=target;
try
{
        InitializeKeys(strength,password,derivation);
}
catch(Exception ex){throw new IOException(CryptoException.W(ex));
}
// The salt and verifier come before all ciphertext in the output, so they are written here, before
// any Write call, and counted in BytesWritten.
target.Write(Salt,0,Salt.Length);
target.Write(PasswordVerifier,0,PasswordVerifier.Length);
BytesWritten+=Salt.Length+PasswordVerifier.Length;
}
public int GetBytesWritten(){
    return BytesWritten;}
public void SetBlocking(bool blocking)
{
                                                            }
public void Write(byte[] buffer,
                                                    int offset,
                                                    int count)
{
if(IsFinished)throw new IOException("Zip AES output was already finished.");
try{
    if(BufferedCount>0)
{
// d is how many bytes complete the pending block, capped by count. For example, with 10 bytes
// buffered and 30 arriving, d is 6, the block goes out, and 24 bytes carry on below.
int d=16-BufferedCount;
if(count<d)d=count;
HelperUtilities.CopyIfNonEmpty(buffer,offset,Block,BufferedCount,d);
BufferedCount+=d;
if(BufferedCount==16)
{
AesCtr.I(Block);
byte[] hashOutput=new byte[Block.Length];
// The block is passed to AesCtr.I before the HMAC, so the authentication covers the bytes sent to
// Target.
Hmac.TransformBlock(
                                                    Block,
                                                    0,
                                                    Block.Length,
                                                    hashOutput,
                                                    0);
Target.Write(Block,0,16);
BufferedCount=0;
}
offset+=d;
count-=d;
}
if(count>0)
{
// Only a whole multiple of 16 is handled now. Continuing the example, 24 bytes give d 16, and the
// 8 left over wait in Block until the next Write or finish.
int d=count-(count%16);
if(d>0)
{
byte[] chunk=StringHelper.r(buffer,offset,d);
AesCtr.I(chunk);
Hmac.TransformBlock(
                                                    chunk,
                                                    0,
                                                    chunk.Length,
                                                    chunk,
                                                    0);
Target.Write(chunk,0,chunk.Length);
}
HelperUtilities.CopyIfNonEmpty(buffer,offset+d,Block,0,count%16);
BufferedCount=count%16;
}
}
catch(Exception ex)
{
throw new IOException(CryptoException.W(ex));
}
}
public void WriteByte(int b){
byte[] f=new byte[1];
f[0]=(byte)b;
Write(f,0,1);
}
/// <summary>
/// Unlike Finish, this may be called again: the trailer is written once and Target is returned
/// every time.
/// </summary>
public IStreamReader FinishStream()
{
if(!IsFinished)
        CompleteOutput();
return Target;
}
private void CompleteOutput()
{
try
{
// A trailing partial block is written with only its BufferedCount bytes, and only those bytes
// enter the HMAC.
if(BufferedCount>0)
{
AesCtr.I(Block);
Hmac.TransformBlock(Block,0,BufferedCount,Block,0);
Target.Write(Block,0,BufferedCount);
}
// The HMAC is closed with an empty final block, and the first 10 bytes of the value from
// CipherFactory.e are written as the authentication code, ending the output.
Hmac.TransformFinalBlock(CryptoSettingsBase.L,0,0);
byte[] f=CipherFactory.e(Hmac);
Target.Write(f,0,10);
BytesWritten+=10;IsFinished=true;
}
catch(Exception ex)
{
    throw new IOException(CryptoException.W(ex));
}
}
public void Finish()
{
if(!IsFinished)
CompleteOutput();else
    throw new IOException("Zip AES output was already finished.");
}
public void Flush()
{
Target.Flush();
}
public void FlushToFile(string path)
{
throw new IOException("Not supported.");
}
public bool CanWriteTo(string path)
{
throw new IOException("Not supported.");
}

public void CloseStream()
{
throw new IOException("Not supported.");
}
public bool CanSeek()
{
bool result=false;
return result;
}
}
}
