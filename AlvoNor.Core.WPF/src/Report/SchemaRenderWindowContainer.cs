/*
 * Hosts a 2D product schema control inside a report render container and supplies its scene
 * viewer. UnitData and Context share one change callback, which passes both current values to the
 * control. A change to either property therefore keeps the control in step with both.
 */
using AlvoNor.Core.Project;
using System.Windows;

namespace AlvoNor.Core.WPF.Report
{
    public class SchemaRenderWindowContainer : LorsaRa.Modelling.WPF.Reports.SingleRenderWindowContainer2D
    {
        public static readonly DependencyProperty UnitDataProperty =
            DependencyProperty.Register("UnitData", typeof(UnitData),
            typeof(SchemaRenderWindowContainer), new PropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(string),
            typeof(SchemaRenderWindowContainer), new PropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// The control is created before any property value arrives, so the change callback can
        /// always reach it.
        /// </summary>
        public SchemaRenderWindowContainer()
        {
            _productSchemaControl = new ProductSchemaControl(new ProductSchemaControl.SchemaSceneViewerControl());
            SceneViewerHost = _productSchemaControl.SceneViewer;
        }

        public UnitData UnitData
        {
            get { return (UnitData)GetValue(UnitDataProperty); }
            set { SetValue(UnitDataProperty, value); }
        }

        public string Context
        {
            get { return (string)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SchemaRenderWindowContainer container = d as SchemaRenderWindowContainer;
            container._productSchemaControl.Unit = container.UnitData;
            container._productSchemaControl.Context = container.Context;
        }

        private ProductSchemaControl _productSchemaControl;
    }
}
