/*
 * Wraps the 2D render window container so it takes part in report page events. On page connect, it
 * creates a render window from the factory for the stored context, if the host has none yet. On
 * disconnect, when DisposeOnPageDisconnected is true, it removes and disposes that window but
 * keeps the host.
 */
using System.Windows;
using LorsaRa.Common.Events;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.WPF.Reports
{
    public class SingleRenderWindowContainer2D : LorsaRa.Modelling.WPF.Scene.SingleRenderWindowContainer2D, IReportControl
    {
        /// <summary>
        /// Defaults to true, so render windows are released on every page disconnect unless this is
        /// switched off.
        /// </summary>
        public static readonly DependencyProperty DisposeOnPageDisconnectedProperty = DependencyProperty.Register(@"DisposeOnPageDisconnected", typeof(bool), typeof(SingleRenderWindowContainer2D), new PropertyMetadata(true));



        /// <summary>
        /// Context name given to the render window factory; the parameterless constructor uses
        /// "Report".
        /// </summary>
        private string _renderWindowContext;



        public SingleRenderWindowContainer2D(string renderWindowContext)
            : base()
        {
            _renderWindowContext = renderWindowContext;
            // Registers with the report so the page and document callbacks reach this control.
            Report.AddReportControl(this);
        }

        public SingleRenderWindowContainer2D()
            : this(@"Report")
        {
        }



        public bool DisposeOnPageDisconnected
        {
            get { return (bool)GetValue(DisposeOnPageDisconnectedProperty); }
            set { SetValue(DisposeOnPageDisconnectedProperty, value); }
        }



        public virtual void OnPageConnected()
        {
            if (SceneViewerHost == null) return;

            // Only creates a window when none exists, so repeated connects do not add a second
            // window.
            if (SceneViewerHost.CurrentRenderWindow == null)
            {
                RenderWindow<Vector2> renderWindow = RenderWindowFactory<Vector2>.Instance.CreateRenderWindow(SceneViewerHost, _renderWindowContext);
                // If the factory returns null, the host is left without a render window.
                if (renderWindow != null)
                {
                    SceneViewerHost.AddRenderWindow(renderWindow);
                }
            }
        }

        public virtual void OnPageDisconnected()
        {
            if (DisposeOnPageDisconnected)
            {
                // Frees only the render window; the host stays usable so the page can reconnect.
                RenderWindow<Vector2> renderWindow = SceneViewerHost?.CurrentRenderWindow;
                if (renderWindow != null)
                {
                    SceneViewerHost.RemoveRenderWindow(renderWindow);
                    renderWindow.Dispose();
                }
            }
        }

        public virtual void OnFlowDocumentReady()
        {
        }

        /// <summary>
        /// The empty override means the base class's handling of removed render windows is not run
        /// here.
        /// </summary>
        protected override void OnRenderWindowRemoved(object sender, ValueEventArgs<LorsaRa.Modelling.Scene.RenderWindow<Vector2>> e)
        {
        }
    }
}
