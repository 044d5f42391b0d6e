/*
 * Checks the small Utils helpers. Base64 round-trips both ASCII and non-ASCII text, IsValidXml
 * rejects text that does not parse as a whole document, and GetResource reads named strings.
 */
using Xunit;

namespace vIDGeneretorApp.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Base64KeepsAsciiAndOtherCharacters()
        {
            Assert.Equal("MTIzNHxXaW4=", Utils.EncodeBase64("1234|Win"));
            Assert.Equal("1234|Win", Utils.DecodeBase64("MTIzNHxXaW4="));
            Assert.Equal("w6k=", Utils.EncodeBase64("é"));
            Assert.Equal("é", Utils.DecodeBase64("w6k="));
            // Input that is not Base64 throws FormatException rather than returning null or an
            // empty string.
            Assert.Throws<System.FormatException>(() => Utils.DecodeBase64("not base64!"));
        }

        [Fact]
        public void IsValidXmlTellsXmlFromOtherText()
        {
            Assert.True(Utils.IsValidXml("<Keyfile><ID>Work</ID></Keyfile>"));
            Assert.False(Utils.IsValidXml("Work|anna|Win"));
            // An unclosed root element is not a well-formed document.
            Assert.False(Utils.IsValidXml("<Keyfile>"));
            Assert.False(Utils.IsValidXml(""));
        }

        [Fact]
        public void GetResourceReadsTheStrings()
        {
            Assert.Equal("Enter your PIN:", Utils.GetResource("pinEnter_label"));
            // A missing resource name gives null, not an exception.
            Assert.Null(Utils.GetResource("no_such_label"));
        }
    }
}
