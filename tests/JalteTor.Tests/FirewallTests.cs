/*
 * Checks that UpdateWebcamRule with a handle returns true and logs it in decimal, 0x1234 becoming
 * 4660.
 */
using JalteTor.Network;
using Xunit;

namespace JalteTor.Tests
{
    public class FirewallTests
    {
        [Fact]
        public void UpdateWebcamRuleSucceedsForTheHandle()
        {
            var machine = new StubMachine();

            Assert.True(Firewall.UpdateWebcamRule(0x1234));
            Assert.Equal(new[] { "firewall 4660" }, machine.Log());
        }
    }
}
