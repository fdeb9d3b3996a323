using System.Globalization;
using AlvoNor.Core.Project.Wizards.NewUnitWizard;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The rules of the new-unit wizard that hold without a catalogue.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void WizardFlow_IsAcceptedAboveZeroUpTo17000CubicMetresPerHourOnly()
        {
            var rule = LorsaRa.Common.Metadata.ValueValidator[PageTwoData.InletVolumeFlowProperty.Metadata];

            Assert.True(string.IsNullOrEmpty(rule.Validate(17000 / 3600.0, CultureInfo.InvariantCulture)));
            Assert.False(string.IsNullOrEmpty(rule.Validate(0.0, CultureInfo.InvariantCulture)));
            Assert.False(string.IsNullOrEmpty(rule.Validate(17100 / 3600.0, CultureInfo.InvariantCulture)));
        }
    }
}
