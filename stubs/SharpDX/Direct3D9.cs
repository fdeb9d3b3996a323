// Stand-in for the outside library SharpDX.Direct3D9 (Direct3D 9 bindings): only the members that
// AlvoNor.Core.WPF and the renderer stand-in call. Nothing here talks to a graphics device.
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct3D9
{
    /// <summary>Multisampling levels of a device.</summary>
    public enum MultisampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples = 2,
        FourSamples = 4,
        EightSamples = 8,
        SixteenSamples = 16,
    }

    /// <summary>Which faces are culled.</summary>
    public enum Cull
    {
        None = 1,
        Clockwise = 2,
        Counterclockwise = 3,
    }

    /// <summary>How a device presents its frames.</summary>
    public class PresentParameters
    {
        public MultisampleType MultiSampleType { get; set; }

        public int MultiSampleQuality { get; set; }
    }

    /// <summary>A device; it keeps its viewport and draws nothing.</summary>
    public class Device : DisposeBase
    {
        public RawViewport Viewport { get; set; }

        protected override void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A shader effect.</summary>
    public class Effect : DisposeBase
    {
        protected override void Dispose(bool disposing)
        {
        }
    }
}
