/*
 * Shows a value together with a quality, a string format and a value template as dependency
 * properties. Each defaults to null and has no change callback. The class never reads them itself,
 * so its display comes from the template of the default style chosen by DefaultStyleKey.
 */
using LorsaRa.Common;
using LorsaRa.Common.Qualities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public class QualifiedValueViewer : Control
    {
        //-----------------------------------------------------------------------
        static QualifiedValueViewer()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof(Object), typeof(QualifiedValueViewer), new PropertyMetadata(null));
            QualityProperty = DependencyProperty.Register("Quality", typeof(IQuality), typeof(QualifiedValueViewer), new PropertyMetadata(null));
            StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(String), typeof(QualifiedValueViewer), new PropertyMetadata(null));
            ValueTemplateProperty = DependencyProperty.Register("ValueTemplate", typeof(DataTemplate), typeof(QualifiedValueViewer), new PropertyMetadata(null));

            // Makes the style keyed to QualifiedValueViewer the default style, which supplies the
            // control's visual tree.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QualifiedValueViewer), new FrameworkPropertyMetadata(typeof(QualifiedValueViewer)));
        }

        //-----------------------------------------------------------------------
        #region Properties
        public Object Value
        {
            get
            {
                return this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }
        /// <summary>
        /// Value is typed object, so any value, whether it has a quality or not, is accepted
        /// without checks.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        public IQuality Quality
        {
            get
            {
                return (IQuality)this.GetValue(QualityProperty);
            }

            set
            {
                SetValue(QualityProperty, value);
            }
        }
        public static readonly DependencyProperty QualityProperty;

        public String StringFormat
        {
            get
            {
                return (String)this.GetValue(StringFormatProperty);
            }

            set
            {
                SetValue(StringFormatProperty, value);
            }
        }
        /// <summary>
        /// Null is the default, which leaves the format unset.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty;

        public DataTemplate ValueTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ValueTemplateProperty);
            }

            set
            {
                this.SetValue(ValueTemplateProperty, value);
            }
        }
        public static readonly DependencyProperty ValueTemplateProperty;
        #endregion
    }
}
