/*
 * Checks that the licence is invalid when no licence file is present. Test parallelization is
 * disabled for the whole assembly.
 */
using myCoilLic;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlvoNor.Service.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void LicenceIsRefusedWithoutLicenceFile()
        {
            // Guards the premise: if the file were present, the refusal would prove nothing.
            Assert.False(File.Exists(Path.Combine(AppContext.BaseDirectory, "myCoil.acd")));

            Assert.False(new clsLicence().Valid);
        }
    }
}
