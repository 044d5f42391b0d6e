using prileno.vSAL.vOTPCoreWindows;

namespace prileno.vSAL.vIDShared
{
    public class KeyfileHelper
    {
        /// <summary>
        /// Returns a fresh challenge from the OTP engine.
        /// </summary>
        public static string GenerateChallenge()
        {
            using (vOTPCore core = new vOTPCore())
            {
                return core.GenerateChallenge();
            }
        }
    }
}
