using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// What a drop does with the dragged data.
    /// </summary>
    public enum DragDropOperation
    {
        Unknown,
        Copy,
        Move,
        Link
    }

    /// <summary>
    /// Dragged data by format; a format is a type's full name or any other text.
    /// </summary>
    public class DataContainer
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public DataContainer()
        {
        }

        /// <summary>
        /// Holds <paramref name="data"/> under the full name of its type.
        /// </summary>
        public DataContainer(object data)
        {
            if (data != null)
            {
                SetData(data.GetType().FullName, data);
            }
        }

        public void SetData(string format, object data)
        {
            ValidationHelper.ValidateNonNullArgument(format, nameof(format));
            _data[format] = data;
        }

        public object GetData(string format)
        {
            _data.TryGetValue(format, out object data);
            return data;
        }

        /// <summary>
        /// The data of the type's format, or else the first data that is of the type.
        /// </summary>
        public object GetData(Type type)
        {
            if (_data.TryGetValue(type.FullName, out object data))
            {
                return data;
            }
            return _data.Values.FirstOrDefault(type.IsInstanceOfType);
        }

        public bool ContainsData(Type type)
        {
            return GetData(type) != null;
        }

        public bool ContainsData(string format)
        {
            return _data.ContainsKey(format);
        }

        public string[] GetFormats()
        {
            return _data.Keys.ToArray();
        }
    }

    /// <summary>
    /// A drag event as a view model sees it.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(DataContainer data, DragDropOperation operation, object source, object originalSource, double x, double y)
        {
            Data = data;
            Operation = operation;
            Source = source;
            OriginalSource = originalSource;
            X = x;
            Y = y;
        }

        public DataContainer Data { get; }

        /// <summary>
        /// The operation the drop would do; a command sets it to accept the data.
        /// </summary>
        public DragDropOperation Operation { get; set; }

        public object Source { get; }

        public object OriginalSource { get; }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// Dropped data and the item it was dropped on.
    /// </summary>
    public class DragDropData
    {
        public DragDropData(DataContainer data, object item)
        {
            Data = data;
            Item = item;
        }

        public DataContainer Data { get; }

        public object Item { get; }
    }

    /// <summary>
    /// A view model that takes dropped data.
    /// </summary>
    public interface IDragDropTarget
    {
        RelayCommand<DragDropEventArgs> DragEnterCommand { get; }

        RelayCommand<DragDropEventArgs> DragLeaveCommand { get; }

        RelayCommand<DragDropEventArgs> DragOverCommand { get; }

        RelayCommand<DragDropData> DragDropCommand { get; }

        /// <summary>
        /// The data of a drop, made from the view's event; null ignores the drop.
        /// </summary>
        DragDropData CreateDragDropData(EventArgs e);
    }
}
