/*
 * A registry of icon images keyed by size and by case-insensitive name. It is filled from embedded
 * bitmap resources, component resource keys or a ResourceDictionary, and read through GetIcon, the
 * value converters and a type descriptor. Each entry is an IValue<ImageSource>, so bitmap and
 * component-resource entries load and freeze their image only on first access. GetIcon looks in
 * the requested size, then in the size -1 table, then records the miss in UnknownIcons and tries
 * an optional default name. Through ICustomTypeDescriptor, each stored entry appears as a
 * read-only property named name_size, whose list is cached until SetIcon or Clear resets it.
 */
using LorsaRa.Common;
using LorsaRa.Common.WPF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Provides display of icon using name and size of the icon
    /// </summary>
    public class IconProvider : ICustomTypeDescriptor
    {
        /// <summary>
        /// The outer key is the icon size (-1 for size-independent entries); the inner key is the
        /// icon name.
        /// </summary>
        private Dictionary<int, Dictionary<string, IValue<ImageSource>>> _icons = new Dictionary<int, Dictionary<string, IValue<ImageSource>>>();
        /// <summary>
        /// Cached result of GetProperties. Null means it must be rebuilt from _icons.
        /// </summary>
        private PropertyDescriptorCollection _iconDescriptors = null;
        /// <summary>
        /// Shared instance used by the converters and by IconProviderImage.
        /// </summary>
        public static readonly IconProvider Instance = new IconProvider();

        public IconProvider()
        {
            UnknownIcons = new Dictionary<string, HashSet<int>>();
        }

        /// <summary>
        /// When true, a lookup miss throws from UpdateUnknownIcons before any default icon is
        /// tried.
        /// </summary>
        public bool ThrowExceptionWhenGetUnknownIcon { get; set; }

        /// <summary>
        /// Each name that GetIcon failed to find, with every size it was requested at. Entries are
        /// not removed by Clear or by adding the icon later.
        /// </summary>
        public Dictionary<string, HashSet<int>> UnknownIcons { get; }

        #region ICustomTypeDescriptor

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this.GetType());
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(this.GetType());
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this.GetType());
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this.GetType());
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this.GetType());
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this.GetType(), editorBaseType);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this.GetType(), attributes);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return ((ICustomTypeDescriptor)this).GetEvents((Attribute[])null);
        }

        /// <summary>
        /// The attribute filter is ignored, and the same full list is returned.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return ((ICustomTypeDescriptor)this).GetProperties();
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            if (_iconDescriptors == null)
            {
                // The array is sized to the total entry count across all size tables, so each
                // name_size pair gets exactly one slot.
                var descriptors = new PropertyDescriptor[_icons.Sum(i => i.Value.Count)];
                int index = 0;
                foreach (var item in _icons)
                {
                    foreach (var innerItem in item.Value)
                    {
                        // Example: the name save in the 16 table gives the property save_16; in
                        // the -1 table it gives save_-1. Descriptor splits the name back apart at
                        // the last underscore.
                        var name = innerItem.Key + "_" + item.Key.ToString();
                        descriptors[index++] = new Descriptor(name);
                    }
                }

                _iconDescriptors = new PropertyDescriptorCollection(descriptors);
            }

            return _iconDescriptors;
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion ICustomTypeDescriptor

        public void InitBitmapIcons(Assembly asm, string resourcePrefix)
        {
            var assemblyName = asm.GetName();
            var resouceName = assemblyName.Name + ".g.resources";
            // Group 2 holds the size digits, group 4 the alphanumeric name and group 5 the
            // extension; resourcePrefix is inserted as regex text. Example with prefix icons/: the
            // key icons/16/save.png gives size 16 and name save. Keys that do not match are
            // skipped.
            Regex r = new Regex(@"^(" + resourcePrefix + @")([0-9]+)(/)([a-zA-Z0-9]+)(.png|.jpg|.bmp)$");

            // Reads the assembly's compiled WPF resource container, named after the assembly with
            // the .g.resources suffix.
            using (var stream = asm.GetManifestResourceStream(resouceName))
            using (var reader = new System.Resources.ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    string key = (string)entry.Key;
                    var m = r.Match(key);
                    if (m.Success)
                    {
                        var iconSize = Int32.Parse(m.Groups[2].Value);
                        var iconName = m.Groups[4].Value;

                        // Only the resource key is stored; the bitmap is built from a pack URI
                        // when it is first requested.
                        SetIcon(iconName, iconSize, new LazyImageResourceFile(assemblyName, key));

                    }
                }
            }
        }

        public void InitResourceIcons(Type typeInTargetAssembly, IList<string> iconNames, params int[] iconSizes)
        {
            

            // Passing no sizes registers one size-independent entry per name, under size -1.
            if (iconSizes == null || (iconSizes.Length == 0))
            {
                iconSizes = new[] {-1};
            }

            foreach (var iconName in iconNames)
            {
                ComponentResourceKey componentResourceKey = new ComponentResourceKey(typeInTargetAssembly, iconName);
                // One lazy holder is shared by all sizes of this name, so the resource is looked
                // up at most once.
                var lazyImageResource = new LazyImageResource(componentResourceKey);

                foreach (var iconSize in iconSizes)
                {
                    SetIcon(iconName, iconSize, lazyImageResource);
                }
            }
        }

        public void InitResourceIcons(ResourceDictionary resourceDictionary, int iconSize = -1)
        {
            // Registers only ComponentResourceKey entries that have a non-empty string ResourceId
            // and an ImageSource value, all under the single given size. These images are stored
            // as they are, not lazily.
            foreach (var componentResourceKey in resourceDictionary.Keys.OfType<ComponentResourceKey>())
            {
                String resourceId = componentResourceKey.ResourceId as String;
                if (!string.IsNullOrEmpty(resourceId))
                {
                    var imageSource = resourceDictionary[componentResourceKey] as ImageSource;
                    if (imageSource != null)
                    {
                        SetIcon(resourceId, iconSize, new ImageSourceValue(imageSource));
                    }
                }
            }
        }

        public void SetIcon(string name, int size, IValue<ImageSource> image)
        {
            // Invalidates the descriptor cache so the new name_size appears. Setting the same name
            // and size again replaces the earlier entry.
            _iconDescriptors = null;

            var dictionary = GetDictionary(size, true);
            dictionary[name] = image;
        }

        /// <summary>
        /// Example: GetIcon("save", 24) with save stored only at 16 and -1 finds no match in a 24
        /// table, so the -1 entry is returned. A null name returns null without recording anything.
        /// </summary>
        public ImageSource GetIcon(string name, int size = -1, string defaultIconName = null)
        {
            if (name == null)
            {
                return null;
            }

            IValue<ImageSource> holder = null;

            Dictionary<string, IValue<ImageSource>> dictionary = GetDictionary(size, false);
            // The size -1 table is the fallback whenever the requested size has no table or no
            // such name. Asking for -1 directly just repeats the same lookup.
            if (dictionary == null || !dictionary.TryGetValue(name, out holder))
            {
                dictionary = GetDictionary(-1, false);
            }

            if (dictionary != null && dictionary.TryGetValue(name, out holder))
            {
                var imageSource = holder.Value;
                // Freezing makes the image read-only and usable across threads. ImageSourceValue
                // entries get frozen here, on their first read.
                if(!imageSource.IsFrozen && imageSource.CanFreeze) imageSource.Freeze();
                return imageSource;
            }

            // The miss is recorded with the originally requested size, not with -1.
            UpdateUnknownIcons(name, size);

            // Use default icon if any
            if (!string.IsNullOrEmpty(defaultIconName))
            {
                // The default is looked up without a further default, so the fallback goes only
                // one level deep. A missing default is recorded as unknown too.
                return GetIcon(defaultIconName, size);
            }

            return null;
        }

        /// <summary>
        /// Returns the live table for that exact size, with no -1 fallback, or null if no such
        /// table exists.
        /// </summary>
        public Dictionary<string, IValue<ImageSource>> GetIcons(int size)
        {
            Dictionary<string, IValue<ImageSource>> icons;
            _icons.TryGetValue(size, out icons);

            return icons;
        }

        /// <summary>
        /// In every size table that holds name, each alias maps to the same holder object, so all
        /// of them share one lazily loaded image. Tables without name get no alias, and existing
        /// entries under an alias name are overwritten.
        /// </summary>
        public void AddAliases(string name, params string[] aliases)
        {
            foreach (var icons in _icons)
            {
                var dictionary = icons.Value;
                IValue<ImageSource> source = null;
                if (dictionary.TryGetValue(name, out source))
                {
                    foreach (var alias in aliases)
                    {
                        dictionary[alias] = source;
                    }
                }
            }

        }

        /// <summary>
        /// Empties all size tables and the descriptor cache. UnknownIcons and
        /// ThrowExceptionWhenGetUnknownIcon keep their values.
        /// </summary>
        public void Clear()
        {
            _iconDescriptors = null;
            _icons.Clear();
        }

        private Dictionary<string, IValue<ImageSource>> GetDictionary(int size, bool createIfNone)
        {
            Dictionary<string, IValue<ImageSource>> dictionary = null;
            if (!_icons.TryGetValue(size, out dictionary))
            {
                if (createIfNone)
                {
                    // Names compare case-insensitively under the invariant culture, so Save and
                    // save are one entry.
                    dictionary = new Dictionary<string, IValue<ImageSource>>(StringComparer.InvariantCultureIgnoreCase);
                    _icons[size] = dictionary;
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Repeated misses at the same size collapse into one HashSet entry.
        /// </summary>
        private void UpdateUnknownIcons(string name, int size)
        {
            HashSet<int> iconSizes = null;
            if (!UnknownIcons.TryGetValue(name, out iconSizes))
            {
                iconSizes = new HashSet<int>();
                UnknownIcons.Add(name, iconSizes);
            }

            iconSizes.Add(size);
            if (ThrowExceptionWhenGetUnknownIcon)
            {
                throw new KeyNotFoundException($"Icon '{name}' of {size} size has not been found");
            }

        }

        /// <summary>
        /// Lazy holder for an embedded bitmap: it builds a BitmapImage from a pack URI on first
        /// read and caches it. defaultValue is not used.
        /// </summary>
        private class LazyImageResourceFile : IValue<ImageSource>
        {
            private ImageSource _imageSource;
            private AssemblyName _assemblyName;
            private string _imageName;

            public LazyImageResourceFile(AssemblyName assemblyName, string imageName)
            {
                _assemblyName = assemblyName;
                _imageName = imageName;
            }

            public ImageSource Value
            {
                get { return GetValue(null); }
            }

            public ImageSource GetValue(ImageSource defaultValue)
            {
                if (_imageSource == null)
                {
                    _imageSource = new System.Windows.Media.Imaging.BitmapImage(PackStreamHelper.CreateApplicationUri(_imageName, _assemblyName, false, false));
                    if (_imageSource.CanFreeze) _imageSource.Freeze();
                }
                return _imageSource;
            }
        }

        /// <summary>
        /// Lazy holder for a component resource: the first read searches the application's
        /// resources for the key and caches the result.
        /// </summary>
        private class LazyImageResource : IValue<ImageSource>
        {
            private ImageSource _imageSource;
            private ComponentResourceKey _resourceKey;

            public LazyImageResource(ComponentResourceKey resourceKey)
            {
                _resourceKey = resourceKey;
            }

            public ImageSource Value
            {
                get { return GetValue(null); }
            }

            public ImageSource GetValue(ImageSource defaultValue)
            {
                if (_imageSource == null)
                {
                    _imageSource = Application.Current.FindResource(_resourceKey) as ImageSource;
                    if (_imageSource.CanFreeze) _imageSource.Freeze();
                }
                return _imageSource;
            }
        }

        /// <summary>
        /// Non-lazy holder that wraps an image that already exists.
        /// </summary>
        public class ImageSourceValue : IValue<ImageSource>
        {
            public ImageSourceValue(ImageSource source)
            {
                Value = source;
            }

            public ImageSource Value { get; }

            public ImageSource GetValue(ImageSource defaultValue)
            {
                return Value;
            }
        }

        /// <summary>
        /// Converts names of icons to ImageSource
        /// </summary>
        public class StringToImageSourceConverter : IValueConverter
        {
            public static readonly StringToImageSourceConverter Instance = new StringToImageSourceConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Non-string values, including null, produce no image.
                if (!(value is string)) return null;

                return IconProvider.Instance.GetIcon(value as string, ParameterToSize(parameter));
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Gets the size from a converter parameter. An int is used directly, and a string is
            /// parsed with Int32.Parse, so non-numeric text throws; anything else gives -1.
            /// Example: ConverterParameter=16 written as text gives 16.
            /// </summary>
            internal static int ParameterToSize(object parameter)
            {
                int iconSize = -1;
                if (parameter is int)
                {
                    iconSize = (int)parameter;
                }
                else if (parameter is string)
                {
                    iconSize = Int32.Parse(parameter as string);
                }

                return iconSize;
            }
        }

        /// <summary>
        /// Converts names of icons to ImageSource
        /// </summary>
        public class ImageSourceMultiConverter : IMultiValueConverter
        {
            public static readonly ImageSourceMultiConverter Instance = new ImageSourceMultiConverter();

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // values[0] is the icon name and values[1] the size, which is handled like a
                // converter parameter. A name that is not a string becomes null, and GetIcon
                // returns null for it.
                string name = values[0] as string;
                int iconSize = StringToImageSourceConverter.ParameterToSize(values[1]);

                return IconProvider.Instance.GetIcon(name, iconSize);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Converts names of icons to Image
        /// </summary>
        public class StringToImageConverter : IValueConverter
        {
            public static readonly StringToImageConverter Instance = new StringToImageConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Reuses the single-value converter, so the lookup and the size parsing match it.
                ImageSource source = StringToImageSourceConverter.Instance.Convert(value, typeof(ImageSource), parameter, culture) as ImageSource;
                if (source == null)
                {
                    return null;
                }

                // A negative size leaves Width and Height unset, so the Image takes the source's size.
                int size = StringToImageSourceConverter.ParameterToSize(parameter);

                var image = new System.Windows.Controls.Image();
                image.Source = source;
                if (size >= 0)
                {
                    image.Width = size;
                    image.Height = size;
                }

                return image;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class Descriptor : PropertyDescriptor
        {
            private string _name;
            private int _size;

            public Descriptor(string name)
                : base(name, null)
            {
                // Splits at the last underscore so that names containing underscores survive.
                // Example: save_as_16 gives the name save_as and size 16, and save_-1 gives size
                // -1.
                int index = name.LastIndexOf("_");
                _name = name.Substring(0, index++);
                _size = Int32.Parse(name.Substring(index, name.Length - index));
            }

            public override Type ComponentType
            {
                get
                {
                    return typeof(IconProvider);
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public override Type PropertyType
            {
                get
                {
                    return typeof(ImageSource);
                }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Object GetValue(Object component)
            {
                // Reading the property runs the normal GetIcon lookup, including the -1 fallback
                // and unknown-icon tracking.
                return (component as IconProvider).GetIcon(_name, _size);
            }

            public override void ResetValue(Object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(Object component, Object value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(Object component)
            {
                return false;
            }
        }
    }
}
