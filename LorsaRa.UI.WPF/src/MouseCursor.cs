using System;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Shows <see cref="Cursor"/> over the whole application until disposed, then the cursor
    /// shown before.
    /// </summary>
    public sealed class MouseCursor : IDisposable
    {
        private readonly Cursor _previous;
        private bool _disposed;

        public MouseCursor(Cursor cursor)
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                Mouse.OverrideCursor = _previous;
            }
        }
    }
}
