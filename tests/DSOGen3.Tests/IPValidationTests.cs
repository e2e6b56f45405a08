/*
 * Checks IPValition's three checks: the full address on connect, each keystroke against the text
 * already typed, and pasted text.
 */
using DSOGen3.Validations;
using Xunit;

namespace DSOGen3.Tests
{
    // The rules the connection panel applies to the scope's address.
    public class IPValidationTests
    {
        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3", false)]
        public void ConnectAcceptsOnlyADottedIPv4Address(string ip, bool valid)
        {
            Assert.Equal(valid, IPValition.ValidIPFormat(ip));
        }

        [Fact]
        public void TypingRefusesLettersAndAFourthDot()
        {
            Assert.False(IPValition.IsInvalidIPInput("7", "192.168.1."));
            Assert.True(IPValition.IsInvalidIPInput("x", "192"));
            Assert.True(IPValition.IsInvalidIPInput(".", "192.168.1.1"));
        }

        [Fact]
        public void PasteIsAllowedOnlyForTheStartOfAnAddress()
        {
            Assert.True(IPValition.ValidIPMask("10.0."));
            Assert.False(IPValition.ValidIPMask("10.0.0.0.1"));
            Assert.False(IPValition.ValidIPMask("1234"));
        }
    }
}
