using Xunit;

namespace ZalsaRen.Red.Tests
{
    public class BuildTests
    {
        [Fact]
        public void CommonAssemblyLoads()
        {
            Assert.NotNull(typeof(ZalsaRen.Red.Common.HelpClass.SqliteMigrationPreversionVersion1).Assembly);
        }
    }
}
