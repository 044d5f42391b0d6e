/*
 * Checks the OTP engine. A seed encrypts and decrypts back to itself, and a passcode comes out
 * only for a digit PIN. A key derived from an activation code decrypts an activated seed.
 * Signatures verify only when the signed fields are unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using prileno.vSAL.vOTPCoreWindows;
using Xunit;

namespace vIDGeneretorApp.Tests
{
    public class vOTPCoreTests
    {
        const string SEED = "00112233445566778899AABBCCDDEEFF";

        [Fact]
        public void AnEncryptedSeedDecryptsAndMakesAPasscode()
        {
            using (vOTPCore core = new vOTPCore())
            {
                string encryptedSeed = core.EncryptSeed(SEED);
                Assert.NotEqual(SEED, encryptedSeed);
                // Both encryption calls return the same text for the same seed.
                Assert.Equal(encryptedSeed, core.EncryptSeedWindows(SEED));
                string seed = core.DecryptSeedWindows(encryptedSeed);
                Assert.Equal(SEED, seed);
                Assert.True(core.VerifySeed(seed));

                string otp = null;
                // GeneratePasscode returns 0 on success and writes an eight-digit passcode into
                // otp.
                Assert.Equal(0, core.GeneratePasscode(seed, "1234", "5678", ref otp));
                Assert.Matches("^[0-9]{8}$", otp);

                // A PIN with letters makes it return non-zero and empties otp, even though otp
                // held a passcode before.
                Assert.NotEqual(0, core.GeneratePasscode(seed, "abcd", "5678", ref otp));
                Assert.Equal("", otp);
            }
        }

        [Fact]
        public void AnActivatedSeedDecryptsWithTheKeyFromTheCodeAndSignaturesVerify()
        {
            using (vOTPCore core = new vOTPCore())
            {
                string key = core.GetKeyFromActivationCode("1111-2222-3333-4444", "12345678");
                Assert.Equal(40, key.Length);
                // An empty activation code gives an empty key instead of throwing.
                Assert.Equal("", core.GetKeyFromActivationCode("", "12345678"));

                // The engine's seed scheme is its own inverse, so decrypting under the key encrypts.
                string encryptedSeed = null, seed = null;
                core.DecryptSeed(SEED, key, ref encryptedSeed);
                Assert.Equal(0, core.DecryptSeed(encryptedSeed, key, ref seed));
                Assert.Equal(SEED, seed);
                // A three-character seed does not decrypt: the call returns non-zero and resets
                // seed to an empty string.
                Assert.NotEqual(0, core.DecryptSeed("ABC", key, ref seed));
                Assert.Equal("", seed);

                string data = "Work|anna|Win|" + encryptedSeed + "|123|http://id.example/";
                // The signature is an HMAC-SHA1 keyed with the UTF-8 bytes of the derived key,
                // taken over the six pipe-joined fields and written as lowercase hex without
                // dashes.
                byte[] mac = new HMACSHA1(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(data));
                string signature = BitConverter.ToString(mac).Replace("-", "").ToLowerInvariant();
                Assert.True(core.VerifySignature(data + "|" + signature, key));
                // Changing one signed field makes the same signature fail to verify.
                Assert.False(core.VerifySignature(data.Replace("anna", "otto") + "|" + signature, key));
            }
        }
    }
}
