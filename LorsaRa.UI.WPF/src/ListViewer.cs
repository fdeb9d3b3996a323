/*
 * A lookless control that exposes an item sequence, a per-item template and an orientation as
 * dependency properties for its theme template to render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Для вывода простого списка (если ручками сделать - не расходуется память).
    /// </summary>
    public class ListViewer : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Свойство <see cref="Items"/>.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(IEnumerable), typeof(ListViewer));

        /// <summary>
        /// Свойство <see cref="ItemsOrientation"/>.
        /// </summary>
        public static readonly DependencyProperty ItemsOrientationProperty = DependencyProperty.Register(nameof(ItemsOrientation), typeof(Orientation), typeof(ListViewer), new PropertyMetadata(Orientation.Horizontal));


        /// <summary>
        /// Свойство <see cref="ItemTemplate"/>.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListViewer));

        #endregion

        #region Constructors

        static ListViewer()
        {
            // Points DefaultStyleKey at this type, so the control takes its template from the
            // theme style keyed by ListViewer.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewer), new FrameworkPropertyMetadata(typeof(ListViewer)));
        }

        #endregion

        #region Properties

        public IEnumerable Items
        {
            // Items may be any IEnumerable; this class neither enumerates it nor watches it for
            // changes.
            get { return GetValue(ItemsProperty) as IEnumerable; }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Шаблон для одного элемента списка.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Horizontal when unset, as given by the property metadata.
        /// </summary>
        public Orientation ItemsOrientation
        {
            get { return (Orientation)GetValue(ItemsOrientationProperty); }
            set { SetValue(ItemsOrientationProperty, value); }
        }

        #endregion
    }
}
