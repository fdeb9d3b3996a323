/*
 * Wraps a data object of type T as a document with a name, a location and a changed flag, each
 * raising a property change when it is set to a new value. The constructor hooks the data into the
 * change notifications under the name Data, and the factory that created or opened the document is
 * kept in Factory. Serialization writes only Data, and the nested activator rebuilds a document
 * from that one value, so the name, location and changed flag are not stored with it.
 */
using System;
using System.IO;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// A document holding data of type <typeparamref name="T"/>. Changes of the data are raised as
    /// changes of "Data.*".
    /// </summary>
    public class Document<T> : NotifyPropertyChange, IDocument, ISerializable
    {
        #region Fields

        private string _name;
        private Uri _uri;
        private bool _isChanged;

        #endregion

        #region Constructors

        public Document(T data)
        {
            Data = data;
            // Data has no setter, so this one registration at construction is the only place its
            // changes are hooked in under the Data prefix.
            RegisterSubChange(true, data, nameof(Data));
        }

        #endregion

        #region Properties

        public T Data { get; }

        object IDocument.Data => Data;

        public string Name
        {
            get => _name ?? (_uri != null ? Path.GetFileName(_uri.LocalPath) : null);
            set => SetValue(nameof(Name), _name != value, value, ref _name, false);
        }

        public Uri Uri
        {
            get => _uri;
            set
            {
                if (SetValue(nameof(Uri), _uri != value, value, ref _uri, false))
                {
                    // IsNew is derived from _uri alone, so it is raised only when SetValue reports
                    // that the location really changed.
                    OnPropertyChanged(nameof(IsNew));
                }
            }
        }

        public bool IsChanged
        {
            get => _isChanged;
            set => SetValue(nameof(IsChanged), _isChanged != value, value, ref _isChanged, false);
        }

        public bool IsNew => _uri == null;

        public IDocumentFactory Factory { get; set; }

        #endregion

        #region Methods

        public void Serialize(ISerializationData data)
        {
            data.Add(Data, nameof(Data));
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region Nested

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                return new Document<T>(data.GetPropertyValue<T>(nameof(Data)));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        #endregion
    }
}
