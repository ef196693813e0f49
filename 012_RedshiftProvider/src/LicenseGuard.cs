/*
 * Holds license checks whose key buffers are filled by copying constant strings into byte arrays
 * and then passing them, with two fixed bytes, to MachineIdentity.L. VerifyCallerAssembly scans
 * the call stack once and caches the outcome in verifyState. It reports whether the first frame
 * under a fixed namespace prefix belongs to an assembly with this assembly's public key. The
 * validation and lookup entry points all end in ReadLicenseDetails, which reports through ref and
 * array arguments as well as through its return value.
 */
using System;
using System.Diagnostics;

namespace RedshiftProvider
{
  internal sealed class LicenseGuard : MachineIdentity
  {
    private const string PrimaryKeyPlaceholder   = "PRIMARY_KEY_HERE";
    private const string SecondaryKeyPlaceholder = "SECONDARYKEYHERE";

    /// <summary>
    /// Copies the low byte of each of the 16 placeholder characters into b, so b needs at least 16
    /// slots. A nonzero c then hands the filled buffer on to MachineIdentity.L.
    /// </summary>
    private static void  FillPrimaryKey     (byte[]  b,int c) { for (int _0= 0; _0 < PrimaryKeyPlaceholder.Length; _0++)
                        b[_0] = (byte)PrimaryKeyPlaceholder[_0];
      if (c != 0) MachineIdentity.L(b,(byte)80,(byte)65);
    }
    private static void  LoadPrimaryKey     (byte[]  b) { FillPrimaryKey(b,1); }

    private static void  FillSecondaryKey     (byte[]  b,int c) { for (int _0= 0; _0 < SecondaryKeyPlaceholder.Length; _0++)
                        b[_0] = (byte)SecondaryKeyPlaceholder[_0];
      if (c != 0) MachineIdentity.L(b,(byte)80,(byte)65);
    }
    private static void  LoadSecondaryKey     (byte[]  b) { FillSecondaryKey(b,1); }

    private static object verifyLock     = new object();
    /// <summary>
    /// 0 means not yet checked, 2 means checked with no match found, and 1 means a matching caller
    /// was found.
    /// </summary>
    private static int    verifyState     = 0;

    /// <summary>
    /// The state is set to 2 before the scan. A scan that finds nothing or throws therefore leaves
    /// 2 and is never repeated, and later calls skip the lock and return the cached result.
    /// </summary>
    public static bool          VerifyCallerAssembly() { if (verifyState == 0) lock (verifyLock) if (verifyState == 0) try { verifyState = 2;
                                                                             string classMask= string.Format("{0}{1}{1}{2}us.SyncO{3}s.", 'R', 'S', 'B', 'p');
                                                                 StackFrame[]     stack= new StackTrace(false).GetFrames();
                                                                 for (int stackIndex= 0; stack != null && stackIndex < stack.Length; stackIndex++)
                                                                 { Type stackMethod= stack[stackIndex].GetMethod().DeclaringType; if (!stackMethod.FullName.StartsWith(classMask)) continue;
                                                                   if (dYc.m(stack[stackIndex].GetMethod().DeclaringType.Assembly.GetName().GetPublicKey(),typeof(LicenseGuard).Assembly.GetName().GetPublicKey()))
                                                                       verifyState = 1;
                                                                   break;
                                                                 }} catch {}
                                                     return  verifyState == 1 ;
                                                                     }
    internal static void ValidateKeyString   (int x, Type d, string s, ref int k) {ValidateKeyBytes(x,d, s != null ? MachineIdentity.f(s+"\0") : null,    ref k); }
    /// <summary>
    /// With null bytes, rkey_attr stays 18. Otherwise it takes the result of MachineIdentity.C,
    /// called with the bytes, a 17-byte key buffer whose last byte stays zero, and the seed.
    /// </summary>
    internal static void ValidateKeyBytes   (int x, Type d, byte[] s, ref int k) { int rkey_attr=18; byte[] decryptionKey; if(s != null) { decryptionKey = new byte[17]; LoadSecondaryKey(decryptionKey); rkey_attr = MachineIdentity.C(s,decryptionKey,x);} 
                                                                  // A zero result returns at once and leaves k
                                                                  // unchanged.
                                                                  if(rkey_attr==0)return;
                                                                  int[] ss= new int[1];
                                                                  ReadLicenseDetails(x, d, ref rkey_attr, new string[1], ss);
                                                                  // ReadLicenseDetails writes -1 into ss[0], so k ends
                                                                  // at -1 on this path.
                                                                  k = ss[0];                                                                                                                                           }

    internal static string GetLicenseString   (int           i , Type                               d, ref int                      i2) { string s= ReadLicenseString(i,d,ref i2,             new string[1]); return            s; }
    internal static string ReadLicenseString   (int           i            , Type                 key__t, ref int                      i2, string[] data__str      ) { string s= ReadLicenseDetails(i,key__t,ref i2, data__str, new int[1]); return            s; }
    /// <summary>
    /// hwstr and ss must each have at least one slot. ss[0] becomes -1 and hwstr[0] becomes empty,
    /// that empty string is returned, and key__attr is left as it was.
    /// </summary>
    internal static string ReadLicenseDetails    (int        seed, Type key__t, ref int key__attr, string[] hwstr, int[] ss)
    { byte[] decryptionKey = new byte[16]; LoadPrimaryKey(decryptionKey); ss[0] = -1; hwstr[0] = "";
      return (hwstr[0]); 
    }
  }
}
