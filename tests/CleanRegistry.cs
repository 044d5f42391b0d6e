using Microsoft.Win32;
using prileno.vSAL.vOTPRegistry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vIDGeneretorApp.Tests
{
    /// <summary>
    /// Every test starts from an empty Software\prileno\vOTP key without the IDs key.
    /// </summary>
    public abstract class CleanRegistry
    {
        protected CleanRegistry()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Settings.VOTP_KEY, false);
            Registry.CurrentUser.CreateSubKey(Settings.VOTP_KEY);
        }
    }
}
