/*
 * Checks two small view models. NumberOfCircuitsViewModel keeps an integer Model and four
 * exclusive flags in step. WaterTemperatureDataViewModel shows a WaterTemperatureData as an input
 * temperature and a difference, and derives the output by subtracting or adding that difference.
 */
using AlvoNor.Products;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The small editors AlvoNor.Core.WPF opens for a direct evaporator's circuits and a coil's water
    /// temperatures.
    /// </summary>
    public class EditorTests
    {
        [Fact]
        public void NumberOfCircuits_FlagAndCountFollowEachOther()
        {
            var editor = new NumberOfCircuitsViewModel();

            editor.Model = 3;
            Assert.Equal(new[] { false, false, true, false }, new[] { editor.One, editor.Two, editor.Three, editor.Four });

            editor.Four = true;
            Assert.Equal(4, editor.Model);
            Assert.False(editor.Three);
        }

        [Fact]
        public void WaterTemperatures_AreEditedAsInputAndDifference()
        {
            var editor = new WaterTemperatureDataViewModel { SubtractDifference = true };

            // 343.15 − 323.15 gives a difference of 20 K.
            editor.Model = new WaterTemperatureData(343.15, 323.15);
            Assert.Equal(343.15, editor.InputTemperature, 6);
            Assert.Equal(20, editor.TemperatureDifference, 6);

            // Subtracting: 343.15 − 10 = 333.15.
            editor.TemperatureDifference = 10;
            Assert.Equal(333.15, editor.Model.OutputTemperature, 6);

            editor.SubtractDifference = false;
            // Adding the kept difference of 10: 353.15 + 10 = 363.15.
            editor.InputTemperature = 353.15;
            Assert.Equal(363.15, editor.Model.OutputTemperature, 6);
        }
    }
}
