/*
 * Wraps a native object from vOTPCore.dll so managed code can generate one-time passcodes, check
 * seeds, PINs, challenges and signatures, and encrypt or decrypt seeds. The constructor creates
 * the native object and keeps its handle. Every public method passes that handle to a matching
 * Cdecl export and copies any returned native string pointer into a managed string. Dispose or the
 * finalizer releases the handle once, and methods called afterwards pass the cleared handle.
 */
using System;
using System.Runtime.InteropServices;

namespace prileno.vSAL.vOTPCoreWindows
{
  public class vOTPCore : IDisposable
  {
    /// <summary>
    /// Handle of the native object. Zero means it was never set or has already been released, and
    /// Dispose relies on that to skip a second release.
    /// </summary>
    private IntPtr m_pNativeObject = IntPtr.Zero;

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CreatevOTPCore();

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
    private static extern void DisposevOTPCore(IntPtr pObject);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern int CallGeneratePasscodeUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string seed, [MarshalAs(UnmanagedType.LPWStr)] string pin,
        [MarshalAs(UnmanagedType.LPWStr)] string challange, out IntPtr vOTP);

    /// <summary>
    /// The returned bool uses default marshalling as a four-byte Win32 BOOL, so any nonzero native
    /// value reads as true.
    /// </summary>
    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern bool CallVerifySeedUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string seed);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern bool CallVerifyPinUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string pin);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern bool CallVerifyChallengeUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string challenge);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CallEncryptSeedUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string seed);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CallDecryptSeedUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string encryptedSeed);

    /// <summary>
    /// Unlike the other string exports, this pair takes and returns narrow strings in the system
    /// ANSI code page, so characters outside that code page may not survive the conversion.
    /// </summary>
    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern IntPtr CallEncryptSeedWindows(IntPtr pObject, [MarshalAs(UnmanagedType.LPStr)] string seed); // CharSet.Ansi

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern IntPtr CallDecryptSeedWindows(IntPtr pObject, [MarshalAs(UnmanagedType.LPStr)] string encryptedSeed); // CharSet.Ansi

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CallGenerateChallengeUni(IntPtr pObject);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CallGetKeyFromActivationCodeUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string activationCode,
        [MarshalAs(UnmanagedType.LPWStr)] string challange);

    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern bool CallVerifySignatureUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string data, [MarshalAs(UnmanagedType.LPWStr)] string key);

    /// <summary>
    /// Returns a status code and hands the seed pointer back through the out parameter instead of
    /// as the return value.
    /// </summary>
    [DllImport("vOTPCore.dll", SetLastError = false, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern int CallDecryptActivatedSeedUni(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] string encryptedSeed, [MarshalAs(UnmanagedType.LPWStr)] string key, out IntPtr seed);


    public vOTPCore()
    {
        // Every later call passes this handle, so it is created once here and kept until disposal.
        m_pNativeObject = CreatevOTPCore();
    }

    public void Dispose()
    {
      Dispose(true); // Follow the Dispose pattern
    }

    /// <summary>
    /// bDisposing is true from Dispose and false from the finalizer. The native release runs in
    /// both cases, but only the explicit path suppresses finalization.
    /// </summary>
    protected virtual void Dispose(bool bDisposing)
    {
      // Release unmanaged objects
      if (m_pNativeObject != IntPtr.Zero)
      {
        DisposevOTPCore(m_pNativeObject);
        // Clearing the handle makes a second Dispose, or a later finalizer run, skip the native
        // release.
        m_pNativeObject = IntPtr.Zero;
      }

      if (bDisposing)
      {
        GC.SuppressFinalize(this); // Avoid finalization
      }
    }

    ~vOTPCore()
    {
      // Runs only when Dispose was never called, because explicit disposal removes the object from
      // finalization.
      Dispose(false);
    }

    public int GeneratePasscode(string seed, string pin, string challange, ref string vOTP)
    {
      IntPtr pNativevOTP;
      // The native status code is returned unchanged. The passcode pointer is copied into vOTP
      // whatever that status is, so callers should check ret before trusting vOTP.
      int ret = CallGeneratePasscodeUni(m_pNativeObject, seed, pin, challange, out pNativevOTP);
      // PtrToStringUni reads UTF-16 up to the first null character and yields null for a zero
      // pointer.
      vOTP = Marshal.PtrToStringUni(pNativevOTP);
      return ret;
    }

    public bool VerifySeed(string seed)
    {
      return CallVerifySeedUni(m_pNativeObject, seed);
    }

    public bool VerifyPin(string pin)
    {
      return CallVerifyPinUni(m_pNativeObject, pin);
    }

    public bool VerifyChallenge(string challenge)
    {
      return CallVerifyChallengeUni(m_pNativeObject, challenge);
    }
    
    public string EncryptSeed(string seed)
    {
      IntPtr pNativeEncryptedSeed = CallEncryptSeedUni(m_pNativeObject, seed);
      return Marshal.PtrToStringUni(pNativeEncryptedSeed);
    }
    
    public string DecryptSeed(string encryptedSeed)
    {
      IntPtr pNativeSeed = CallDecryptSeedUni(m_pNativeObject, encryptedSeed);
      return Marshal.PtrToStringUni(pNativeSeed);
    }

    public string EncryptSeedWindows(string seed)
    {
      IntPtr pNativeEncryptedSeed = CallEncryptSeedWindows(m_pNativeObject, seed);
      // Read as ANSI to match the export's narrow output; reading it as UTF-16 would misinterpret
      // the bytes.
      return Marshal.PtrToStringAnsi(pNativeEncryptedSeed); // CharSet.Ansi
    }

    public string DecryptSeedWindows(string encryptedSeed)
    {
      IntPtr pNativeSeed = CallDecryptSeedWindows(m_pNativeObject, encryptedSeed);
      return Marshal.PtrToStringAnsi(pNativeSeed); // CharSet.Ansi
    }

    public string GenerateChallenge()
    {
      // Only the handle is passed, so the challenge text comes entirely from the native object.
      IntPtr pNativeChallenge = CallGenerateChallengeUni(m_pNativeObject);
      return Marshal.PtrToStringUni(pNativeChallenge);
    }

    public string GetKeyFromActivationCode(string activationCode, string challange)
    {
      // The native side derives the key from both the activation code and the challenge, and the
      // result is read back as UTF-16.
      IntPtr pNativeKey = CallGetKeyFromActivationCodeUni(m_pNativeObject, activationCode, challange);
      return Marshal.PtrToStringUni(pNativeKey);
    }

    public bool VerifySignature(string data, string key)
    {
      return CallVerifySignatureUni(m_pNativeObject, data, key);
    }

    /// <summary>
    /// Unlike the one-argument DecryptSeed, this overload takes a key, returns the native status
    /// code and assigns the seed through ref even when that status signals failure.
    /// </summary>
    public int DecryptSeed(string encryptedSeed, string key, ref string seed)
    {
      IntPtr pNativeSeed;
      int ret = CallDecryptActivatedSeedUni(m_pNativeObject, encryptedSeed, key, out pNativeSeed);
      seed = Marshal.PtrToStringUni(pNativeSeed);
      return ret;
    }

  }
}
