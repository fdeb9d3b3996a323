// Stand-in for the Direct3D 9 renderer LorsaRa.Modelling.Sharpdx (outside code, see README): the
// Direct3D and device containers with the members AlvoNor.Core.WPF calls. No device is made; the
// device container reports a device so the caller's success path runs.
using System;
using System.Collections.Generic;
using LorsaRa.Common.XML;
using SharpDX.Direct3D9;

namespace LorsaRa.Modelling.Sharpdx
{
    /// <summary>A multisampling level: its type and quality.</summary>
    public class MultisampleMode : ISerializable
    {
        public static readonly MultisampleMode NoMultisampling = new MultisampleMode(MultisampleType.None, 0);

        public MultisampleMode(MultisampleType type, int quality)
        {
            Type = type;
            Quality = quality;
        }

        public MultisampleType Type { get; }

        public int Quality { get; }

        public void Serialize(ISerializationData data)
        {
            data.Add(Type, "Type");
            data.Add(Quality, "Quality");
        }

        /// <summary>Builds a <see cref="MultisampleMode"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) =>
                new MultisampleMode(data.GetPropertyValue("Type", MultisampleType.None), data.GetPropertyValue("Quality", 0));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>The Direct3D object the devices are made from.</summary>
    public class Direct3DContainer : IDisposable
    {
        public Direct3DContainer(bool useEx)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Holds the device of the render windows and its present parameters.</summary>
    public class DeviceContainer : IDisposable
    {
        private readonly List<MultisampleMode> _supportedMultisampleModes = new List<MultisampleMode>();

        public DeviceContainer(bool useEx, bool multithreaded, MultisampleMode multisampleMode)
        {
            SetMultisampleMode(multisampleMode);
        }

        /// <summary>Raised once <see cref="Initialize"/> has made (or failed to make) the device.</summary>
        public event EventHandler DeviceInitialized;

        public Device Device { get; private set; }

        public PresentParameters PresentParameters { get; } = new PresentParameters();

        public IReadOnlyList<MultisampleMode> SupportedMultisampleModes => _supportedMultisampleModes;

        public void SetMultisampleMode(MultisampleMode mode)
        {
            mode = mode ?? MultisampleMode.NoMultisampling;
            PresentParameters.MultiSampleType = mode.Type;
            PresentParameters.MultiSampleQuality = mode.Quality;
        }

        public void Initialize(Direct3DContainer direct3D)
        {
            Device = Device ?? new Device();
            DeviceInitialized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The stand-in's device supports only the mode it was set to.</summary>
        public void UpdateUsableMultiSampleModes(Direct3DContainer direct3D)
        {
            _supportedMultisampleModes.Clear();
            _supportedMultisampleModes.Add(new MultisampleMode(PresentParameters.MultiSampleType, PresentParameters.MultiSampleQuality));
        }

        public void Dispose()
        {
            Device?.Dispose();
            Device = null;
        }
    }
}
