using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// One way of showing an item: an image, a 3D model, a schema symbol ...; the tag says which.
    /// </summary>
    public interface IAppearance
    {
        object Tag { get; }
    }

    /// <summary>
    /// Base of the appearances: a named, tagged item.
    /// </summary>
    public abstract class Appearance : ItemWithNameDescription, IAppearance
    {
        private object _tag;

        public object Tag
        {
            get => _tag;
            set => SetValue(nameof(Tag), !Equals(_tag, value), value, ref _tag, false);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(Tag, nameof(Tag));
        }

        public new abstract class Activator : ItemWithNameDescription.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                ((Appearance)item).Tag = data.GetPropertyValue(nameof(Tag), null);
            }
        }
    }

    /// <summary>
    /// An appearance shown as the image at <see cref="Uri"/>.
    /// </summary>
    public class ImageAppearance : Appearance
    {
        #region Definitions

        public static readonly IProperty UriProperty;

        static ImageAppearance()
        {
            UriProperty = new ReflectionProperty(typeof(ImageAppearance), nameof(Uri));
            Metadata.Name[UriProperty.Metadata] = new ResourceValue<string>("ImageAppearance_Uri");
        }

        #endregion

        private IUri _uri;

        public ImageAppearance()
        {
        }

        public ImageAppearance(IUri uri)
        {
            _uri = uri;
        }

        /// <summary>
        /// Where the image is; its <c>Value</c> is the address.
        /// </summary>
        public IUri Uri
        {
            get => _uri;
            set => SetValue(nameof(Uri), !ReferenceEquals(_uri, value), value, ref _uri);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            get { return base.AvailableProperties.Concat(new[] { UriProperty }); }
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(Uri, nameof(Uri));
        }

        public new class Activator : Appearance.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new ImageAppearance();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                ((ImageAppearance)item).Uri = data.GetPropertyValue<IUri>(nameof(Uri), null);
            }
        }
    }

    /// <summary>
    /// The appearances of an item (e.g. a product's), whose changes are told.
    /// </summary>
    public class AppearanceList<T> : NotifyChangeList<T>
        where T : IAppearance
    {
    }
}
