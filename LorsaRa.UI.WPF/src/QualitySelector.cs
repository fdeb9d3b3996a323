/*
 * Lets a quality be chosen from a list that can fill itself from the quality's context. When
 * AutoLoadQualities is true, which is the default, assigning a non-null Quality or switching
 * AutoLoadQualities on replaces Qualities. The new list is the one that
 * QualifiedValueEditor.GetQualitiesFromQualityContext returns for that quality.
 */
using LorsaRa.Common;
using LorsaRa.Common.Qualities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public class QualitySelector : Control
    {
        //---------------------------------------------------------------
        static QualitySelector()
        {
            QualityProperty = DependencyProperty.Register("Quality", typeof(IQuality), typeof(QualitySelector), new PropertyMetadata(OnQualityChanged));
            // Qualities has no change callback; a list assigned directly stays until the next
            // automatic load replaces it.
            QualitiesProperty = DependencyProperty.Register("Qualities", typeof(IEnumerable<IQuality>), typeof(QualitySelector));
            AutoLoadQualitiesProperty = DependencyProperty.Register("AutoLoadQualities", typeof(bool), typeof(QualitySelector), new PropertyMetadata(true, OnAutoLoadQualitiesChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(QualitySelector), new FrameworkPropertyMetadata(typeof(QualitySelector)));
        }

        //---------------------------------------------------------------
        #region Properties

        public IQuality Quality
        {
            get
            {
                return GetValue(QualityProperty) as IQuality;
            }

            set
            {
                SetValue(QualityProperty, value);
            }
        }
        public static readonly DependencyProperty QualityProperty;

        public IEnumerable<IQuality> Qualities
        {
            get
            {
                return GetValue(QualitiesProperty) as IEnumerable<IQuality>;
            }

            set
            {
                SetValue(QualitiesProperty, value);
            }
        }
        public static readonly DependencyProperty QualitiesProperty;

        public bool AutoLoadQualities
        {
            get
            {
                return (bool)GetValue(AutoLoadQualitiesProperty);
            }
            set
            {
                SetValue(AutoLoadQualitiesProperty, value);
            }
        }
        public static readonly DependencyProperty AutoLoadQualitiesProperty;

        #endregion

        //---------------------------------------------------------------
        #region Callbacks

        private static void OnAutoLoadQualitiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var qualitySelector = d as QualitySelector;
            var autoLoadQualities = (bool)e.NewValue;

            var quality = qualitySelector.Quality;
            // Switching the flag off leaves the loaded list in place, while switching it on loads
            // the list for the current quality at once.
            if (autoLoadQualities && (quality != null))
            {
                // The lookup returns null when the quality has no Guid context or its context is
                // unknown, and that null clears Qualities.
                qualitySelector.Qualities = QualifiedValueEditor.GetQualitiesFromQualityContext(quality);
            }
        }

        private static void OnQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var qualitySelector = d as QualitySelector;
            var autoLoadQualities = qualitySelector.AutoLoadQualities;
            var quality = (IQuality)e.NewValue;

            // Assigning a null Quality leaves the previous list untouched, and a new quality's
            // list replaces the old one.
            if (autoLoadQualities && (quality != null))
            {
                qualitySelector.Qualities = QualifiedValueEditor.GetQualitiesFromQualityContext(quality);
            }
        }

        #endregion
    }
}
