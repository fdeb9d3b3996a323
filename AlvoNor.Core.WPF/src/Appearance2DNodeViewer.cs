/*
 * WPF control that shows a single 2D scene node in its own schema scene viewer, where binding
 * SceneNode makes the viewer display that node as its whole scene.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace AlvoNor.Core.WPF {
    public class Appearance2DNodeViewer : Control {
        public static readonly DependencyProperty SceneNodeProperty;
        static Appearance2DNodeViewer() {
            // Defaults to null, and every change, including a change back to null, is passed to
            // the viewer by OnSceneNodeChanged.
            SceneNodeProperty = DependencyProperty.Register(nameof(SceneNode), typeof(ISceneNode<Vector2>), typeof(Appearance2DNodeViewer), new PropertyMetadata(null, OnSceneNodeChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Appearance2DNodeViewer), new FrameworkPropertyMetadata(typeof(Appearance2DNodeViewer)));
        }
        public Appearance2DNodeViewer() {
            // Each control creates its own viewer with the working plane disabled, so SceneViewer
            // is set before SceneNode ever is.
            SceneViewer = new ProductSchemaControl.SchemaSceneViewerControl();
            SceneViewer.WorkingPlane.IsEnabled = false;
        }
        public ISceneNode<Vector2> SceneNode {
            get => (ISceneNode<Vector2>)GetValue(SceneNodeProperty);
            set => SetValue(SceneNodeProperty, value);
        }
        public SceneViewer2D SceneViewer { get; }
        private static void OnSceneNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Appearance2DNodeViewer sphereSchemaViewer = d as Appearance2DNodeViewer;
            // Reads the property again instead of e.NewValue; both hold the new node when this
            // callback runs.
            sphereSchemaViewer.SceneViewer.Scene = sphereSchemaViewer.SceneNode;
        }
    }
}
