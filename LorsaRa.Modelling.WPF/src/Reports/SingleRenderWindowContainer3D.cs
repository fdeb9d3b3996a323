/*
 * Wraps the 3D render window container so it takes part in report page events. On page connect, it
 * creates a render window from the factory for the stored context, if the host has none.
 */
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D3;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.WPF.Reports
{
    public class SingleRenderWindowContainer3D : LorsaRa.Modelling.WPF.Scene.SingleRenderWindowContainer3D, IReportControl
    {
        /// <summary>
        /// Context name given to the render window factory; the parameterless constructor uses
        /// "Report".
        /// </summary>
        private string _renderWindowContext;



        public SingleRenderWindowContainer3D(string renderWindowContext)
            : base()
        {
            _renderWindowContext = renderWindowContext;
            Report.AddReportControl(this);
        }

        public SingleRenderWindowContainer3D()
            : this(@"Report")
        {
        }



        public virtual void OnPageConnected()
        {
            if (SceneViewerHost == null) return;

            if (SceneViewerHost.CurrentRenderWindow == null)
            {
                RenderWindow<Vector3> renderWindow = RenderWindowFactory<Vector3>.Instance.CreateRenderWindow(SceneViewerHost, _renderWindowContext);
                if (renderWindow != null)
                {
                    SceneViewerHost.AddRenderWindow(renderWindow);
                }
            }
        }

        public virtual void OnPageDisconnected()
        {
            // Unlike the 2D container, this always disposes the whole scene viewer host rather
            // than only its render window, with no flag to turn it off.
            SceneViewerHost?.Dispose();
        }

        public virtual void OnFlowDocumentReady()
        {
        }

        protected override void OnRenderWindowRemoved(object sender, ValueEventArgs<RenderWindow<Vector3>> e)
        {
        }
    }
}
