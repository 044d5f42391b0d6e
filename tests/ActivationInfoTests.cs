/*
 * Checks that ActivationInfo.FromAnyData reads both keyfile forms, XML and pipe-separated text.
 * Each field lands in its property, a fresh eight-digit challenge is made, and ContainsClient
 * accepts "Mac; Win" but not a lowercase "win".
 */
using System;
using Xunit;

namespace vIDGeneretorApp.Tests
{
    public class ActivationInfoTests
    {
        [Fact]
        public void XmlKeyfileGivesEachFieldAndAChallenge()
        {
            ActivationInfo info = ActivationInfo.FromAnyData(
                "<Keyfile><ID>Work</ID><User>anna</User><Clients>Mac; Win</Clients><Seed>AB12</Seed><Url>http://id.example/</Url></Keyfile>");

            // The keyfile has no Phone or Signature element, so those two properties come back as
            // empty strings rather than null.
            Assert.Equal(new[] { "Work", "anna", "Mac; Win", "AB12", "", "http://id.example/", "" },
                new[] { info.ID, info.User, info.Clients, info.EncryptedSeed, info.Phone, info.Url, info.Signature });
            Assert.Matches("^[0-9]{8}$", info.Challenge);
            Assert.True(info.ContainsClient());
        }

        [Fact]
        public void PipeKeyfileGivesEachFieldAndIgnoresExtraSeparators()
        {
            // There are eight fields here: the first seven fill the properties in order, and the
            // eighth is dropped without an error.
            ActivationInfo info = ActivationInfo.FromAnyData("Work|anna|win|AB12|123|http://id.example/|5F3A|extra");

            Assert.Equal(new[] { "Work", "anna", "win", "AB12", "123", "http://id.example/", "5F3A" },
                new[] { info.ID, info.User, info.Clients, info.EncryptedSeed, info.Phone, info.Url, info.Signature });
            Assert.Matches("^[0-9]{8}$", info.Challenge);
            Assert.False(info.ContainsClient());
        }

        [Fact]
        public void PipeTextWithFewerThanSixSeparatorsThrows()
        {
            // This text has only five separators, so the seventh field is missing and parsing
            // throws instead of returning a partial result.
            Assert.Throws<ArgumentOutOfRangeException>(() => ActivationInfo.FromAnyData("Work|anna|Win|AB12|123|http://id.example/"));
        }
    }
}
