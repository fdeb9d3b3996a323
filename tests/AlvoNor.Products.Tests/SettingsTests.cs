namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// The settings a unit offers (its SettingsProperties, listed for the user as the unit's settings).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void EhrUnitListsOnlySettingsItHas()
        {
            Assert.DoesNotContain(null, new G3.EHR480.Specification().SettingsProperties);
            Assert.DoesNotContain(null, new G3.EHR325.Specification().SettingsProperties);
        }
    }
}
