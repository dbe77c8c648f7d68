using Xunit;

namespace PhotoSync.Tests
{
    public class StartTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(true);
        }
    }
}
