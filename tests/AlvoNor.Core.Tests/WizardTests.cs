/*
 * Checks the wizard's value validators and the filtration-class condition without loading a
 * catalogue. A validator accepts a value when Validate returns a null or empty message, and
 * rejects it when the message has any text.
 */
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

            // Volume flow is kept in m³/s: 17000 / 3600 ≈ 4.722 is accepted, while 17100 / 3600 =
            // 4.75 and 0 are rejected.
            Assert.True(string.IsNullOrEmpty(rule.Validate(17000 / 3600.0, CultureInfo.InvariantCulture)));
            Assert.False(string.IsNullOrEmpty(rule.Validate(0.0, CultureInfo.InvariantCulture)));
            Assert.False(string.IsNullOrEmpty(rule.Validate(17100 / 3600.0, CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void WizardPressureLossesAndTemperatures_AreAcceptedInTheirRangesOnly()
        {
            // Looks up the validator registered for the property's metadata and applies it in the
            // invariant culture.
            bool Accepts(LorsaRa.Common.PropertyDefinitions.IProperty property, double value) =>
                string.IsNullOrEmpty(LorsaRa.Common.Metadata.ValueValidator[property.Metadata].Validate(value, CultureInfo.InvariantCulture));

            foreach (var loss in new[] { PageTwoData.InletExternalPressureLossProperty, PageTwoData.OutletExternalPressureLossProperty })
            {
                // Each external pressure loss accepts 1500 and rejects 0 and 1600.
                Assert.True(Accepts(loss, 1500));
                Assert.False(Accepts(loss, 0));
                Assert.False(Accepts(loss, 1600));
            }
            // -50 °C .. 50 °C, kept in kelvin
            foreach (var temperature in new[] { PageTwoData.RequestedTemperatureProperty, PageTwoData.RequestedSummerTemperatureProperty, PageTwoData.WinterInputTemperatureProperty, PageTwoData.SummerInputTemperatureProperty })
            {
                // 323.15 K (50 °C) is accepted, while 223.15 K (−50 °C) and 324.15 K (51 °C) are
                // rejected.
                Assert.True(Accepts(temperature, 273.15 + 50));
                Assert.False(Accepts(temperature, 273.15 - 50));
                Assert.False(Accepts(temperature, 273.15 + 51));
            }
        }

        [Fact]
        public void WizardFilterClassCondition_WithNoClassTicked_IsInvalid()
        {
            var condition = new AlvoNor.Core.Project.Wizards.FiltrationClassCondition();
            // A new condition starts valid. Clearing both G4 and F7 leaves no class ticked, which
            // must make it invalid and set the invalid-condition resource text as its tooltip.
            Assert.True(condition.IsValid);

            condition.G4 = false;
            condition.F7 = false;

            Assert.False(condition.IsValid);
            Assert.Equal(AlvoNor.Core.Properties.Resources.InvalidCondition, condition.ToolTip);
        }
    }
}
