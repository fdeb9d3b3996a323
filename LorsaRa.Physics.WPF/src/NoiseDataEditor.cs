/*
 * Defines a templated WPF editor for the acoustic value of one octave band of a Noise. Two
 * dependency properties choose the Noise and the band. A plain property reads and writes the
 * noise's acoustic data at that band, so the template can bind to one value.
 */
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Physics.Noises;

namespace LorsaRa.Physics.WPF
{
    public class NoiseDataEditor : Control
    {
        #region Properties

        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty NoiseProperty = DependencyProperty.Register(
            nameof(Noise),
            typeof(Noise),
            typeof(NoiseDataEditor)
        );

        public Noise Noise
        {
            get => (Noise)GetValue(NoiseProperty);
            set => SetValue(NoiseProperty, value);
        }

        public static readonly DependencyProperty OctaveBandwitdthProperty = DependencyProperty.Register(
            nameof(OctaveBandwitdth),
            typeof(double),
            typeof(NoiseDataEditor)
        );

         /// <summary>
         /// Oktávové pásmo typu 1/1
         /// </summary>
         /// <see cref="LorsaRa.Physics.Noises.OctaveData.OctaveBandwidth"/>
        public double OctaveBandwitdth
        {
            get => (double)GetValue(OctaveBandwitdthProperty);
            set => SetValue(OctaveBandwitdthProperty, value);
        }

        /// <summary>
        /// This is a CLR property, not a dependency property, and it raises no change notification.
        /// Changing Noise or OctaveBandwitdth does not make a binding on it re-read. For example,
        /// with OctaveBandwitdth set to 500, the getter returns Noise.AcousticData[500].
        /// </summary>
        public double AcousticPressure
        {
            get => this.Noise.AcousticData[OctaveBandwitdth];
            set => this.Noise.AcousticData[OctaveBandwitdth] = value;
        }
        #endregion

        /// <summary>
        /// Points the default style key at this type, so the theme style supplies the template.
        /// </summary>
        static NoiseDataEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NoiseDataEditor), new FrameworkPropertyMetadata(typeof(NoiseDataEditor)));
        }
    }
}
