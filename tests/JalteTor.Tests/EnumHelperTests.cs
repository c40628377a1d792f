/*
 * Checks EnumHelper.ConvertTo: 4 gives Fov.LINEAR, while 1 falls back to the passed default.
 */
using Xunit;

namespace JalteTor.Tests
{
    public class EnumHelperTests
    {
        [Fact]
        public void ConvertToGivesTheMemberForADefinedNumberAndTheDefaultOtherwise()
        {
            Assert.Equal(Fov.LINEAR, EnumHelper.ConvertTo(4, Fov.INVALID));
            Assert.Equal(Fov.INVALID, EnumHelper.ConvertTo(1, Fov.INVALID));
        }
    }
}
