/*
 * WPF control that shows a single 3D scene node in its own scene viewer, where binding SceneNode
 * makes the viewer display that node as its whole scene.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace AlvoNor.Core.WPF {
    public class Appearance3DNodeViewer : Control {
        public static readonly DependencyProperty SceneNodeProperty;
        static Appearance3DNodeViewer() {
            // Defaults to null, and every change, including a change back to null, is passed to
            // the viewer by OnSceneNodeChanged.
            SceneNodeProperty = DependencyProperty.Register(nameof(SceneNode), typeof(ISceneNode<Vector3>), typeof(Appearance3DNodeViewer), new PropertyMetadata(null, OnSceneNodeChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Appearance3DNodeViewer), new FrameworkPropertyMetadata(typeof(Appearance3DNodeViewer)));
        }
        public Appearance3DNodeViewer() {
            // Each control creates its own viewer with the working plane disabled, so SceneViewer
            // is set before SceneNode ever is.
            SceneViewer = new ProductModelControl.SceneViewerControl(true);
            SceneViewer.WorkingPlane.IsEnabled = false;
        }
        public ISceneNode<Vector3> SceneNode {
            get => (ISceneNode<Vector3>)GetValue(SceneNodeProperty);
            set => SetValue(SceneNodeProperty, value);
        }
        public SceneViewer3D SceneViewer { get; }
        private static void OnSceneNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Appearance3DNodeViewer sphereSchemaViewer = d as Appearance3DNodeViewer;
            // Reads the property again instead of e.NewValue; both hold the new node when this
            // callback runs.
            sphereSchemaViewer.SceneViewer.Scene = sphereSchemaViewer.SceneNode;
        }
    }
}
