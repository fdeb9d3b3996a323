using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LorsaRa.Common.Events
{
    /// <summary>
    /// Base of objects that report property changes with old and new values, pass on changes of
    /// their registered sub-objects as "Name.Property", can hold notifications back and clone
    /// themselves.
    /// </summary>
    public abstract class NotifyPropertyChange : INotifyPropertyChanged, ICloneable
    {
        private Dictionary<(object Sub, object Data), Delegate> _subHandlers;
        private int _suppressCount;
        private bool _changedWhileSuppressed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True while notifications are held back.</summary>
        public bool SuppressingChangeNotifications => _suppressCount > 0;

        /// <summary>
        /// Holds notifications back until the returned object is disposed; then one change with no
        /// property name is reported when anything changed meanwhile.
        /// </summary>
        public IDisposable SuppressChangeNotifications()
        {
            _suppressCount++;
            return new Suppression(this);
        }

        private sealed class Suppression : IDisposable
        {
            private NotifyPropertyChange _owner;

            public Suppression(NotifyPropertyChange owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner == null)
                {
                    return;
                }
                owner._suppressCount--;
                if (owner._suppressCount == 0 && owner._changedWhileSuppressed)
                {
                    owner._changedWhileSuppressed = false;
                    owner.DoOnPropertyChanged(new PropertyChangedEventArgs(null));
                }
            }
        }

        /// <summary>Reports a change of <paramref name="propertyName"/>.</summary>
        protected void OnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (SuppressingChangeNotifications)
            {
                _changedWhileSuppressed = true;
                return;
            }
            DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        /// <summary>Reports a change described by <paramref name="e"/>.</summary>
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SuppressingChangeNotifications)
            {
                _changedWhileSuppressed = true;
                return;
            }
            DoOnPropertyChanged(e);
        }

        /// <summary>Called for each reported change; the base raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            DoOnPropertyChanged(new PropertyChangedEventArgs(propertyName, newValue, oldValue));
        }

        /// <summary>Raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sets <paramref name="field"/> to <paramref name="value"/> and reports the change when
        /// <paramref name="setFlag"/> is true. With <paramref name="registerSubChange"/>, changes of
        /// the new value are passed on as changes of <paramref name="name"/>; without
        /// <paramref name="raiseOnPropertyChangedCallback"/>, the change is raised without calling
        /// <see cref="DoOnPropertyChanged(string, object, object)"/>.
        /// </summary>
        protected bool SetValue<T>(string name, bool setFlag, T value, ref T field, bool registerSubChange = true, bool raiseOnPropertyChangedCallback = true)
        {
            if (!setFlag)
            {
                return false;
            }
            T oldValue = field;
            if (registerSubChange)
            {
                RegisterSubChange(false, oldValue, name);
            }
            field = value;
            if (registerSubChange)
            {
                RegisterSubChange(true, value, name);
            }
            RaisePropertyChanged(name, value, oldValue, raiseOnPropertyChangedCallback);
            return true;
        }

        /// <summary>
        /// Reports a change of <paramref name="propertyName"/>; without
        /// <paramref name="raiseOnPropertyChangedCallback"/>, <see cref="PropertyChanged"/> is
        /// raised without calling <see cref="DoOnPropertyChanged(string, object, object)"/>.
        /// </summary>
        private void RaisePropertyChanged(string propertyName, object newValue, object oldValue, bool raiseOnPropertyChangedCallback)
        {
            if (raiseOnPropertyChangedCallback)
            {
                OnPropertyChanged(propertyName, newValue, oldValue);
            }
            else
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName, newValue, oldValue));
            }
        }

        /// <summary>
        /// Sets <paramref name="field"/> to <paramref name="value"/> and reports the change when
        /// the value differs (by <see cref="object.Equals(object, object)"/>); changes of the new
        /// value are passed on as changes of <paramref name="propertyName"/>.
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, ref T field)
        {
            return SetValue(propertyName, !EqualityComparer<T>.Default.Equals(field, value), value, ref field, true);
        }

        /// <summary>
        /// As <see cref="SetValue{T}(string, T, ref T)"/>; <paramref name="registerSubChange"/> says
        /// whether changes of the new value are passed on, <paramref name="raiseOnPropertyChangedCallback"/>
        /// whether <see cref="DoOnPropertyChanged(string, object, object)"/> is called.
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, ref T field, bool registerSubChange = true, bool raiseOnPropertyChangedCallback = true)
        {
            return SetValue(propertyName, !EqualityComparer<T>.Default.Equals(field, value), value, ref field, registerSubChange, raiseOnPropertyChangedCallback);
        }

        /// <summary>
        /// When <paramref name="value"/> differs from <paramref name="oldValue"/>, stores it with
        /// <paramref name="setter"/> and reports the change (passing on the new value's changes
        /// with <paramref name="registerSubChange"/>).
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, T oldValue, Action<T> setter, bool registerSubChange = true)
        {
            if (EqualityComparer<T>.Default.Equals(value, oldValue))
            {
                return false;
            }
            if (registerSubChange)
            {
                RegisterSubChange(false, oldValue, propertyName);
            }
            setter?.Invoke(value);
            if (registerSubChange)
            {
                RegisterSubChange(true, value, propertyName);
            }
            OnPropertyChanged(propertyName, value, oldValue);
            return true;
        }

        /// <summary>
        /// When <paramref name="setFlag"/> is true, stores <paramref name="value"/> with
        /// <paramref name="setter"/> and reports the change from <paramref name="oldValue"/>
        /// (see <see cref="SetValue{T}(string, bool, T, ref T, bool, bool)"/>).
        /// </summary>
        protected bool SetValue<T>(string name, bool setFlag, T value, T oldValue, Action<T> setter, bool raiseOnPropertyChangedCallback = true)
        {
            if (!setFlag)
            {
                return false;
            }
            setter?.Invoke(value);
            RaisePropertyChanged(name, value, oldValue, raiseOnPropertyChangedCallback);
            return true;
        }

        /// <summary>
        /// Sets <paramref name="field"/> of the calling property to <paramref name="value"/> and
        /// reports the change when the value differs.
        /// </summary>
        protected bool SetValue<T>(T value, ref T field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            return SetValue(propertyName, value, ref field);
        }

        /// <summary>
        /// Sets <paramref name="field"/> of the calling property to <paramref name="value"/>; the
        /// caller tells whether it <paramref name="changed"/>.
        /// </summary>
        protected bool SetValue<T>(bool changed, T value, ref T field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            return SetValue(propertyName, changed, value, ref field);
        }

        /// <summary>
        /// Starts (<paramref name="register"/> true) or stops passing on the changes of
        /// <paramref name="sub"/>; <paramref name="data"/> names it in the passed-on change.
        /// </summary>
        protected void RegisterSubChange(bool register, object sub, object data)
        {
            if (sub is null || ReferenceEquals(sub, this))
            {
                return;
            }
            _subHandlers ??= new Dictionary<(object, object), Delegate>();
            var key = (sub, data);
            if (register)
            {
                if (_subHandlers.ContainsKey(key))
                {
                    return;
                }
                if (sub is INotifyPropertyChanged npc)
                {
                    PropertyChangedEventHandler handler = (s, e) => PassOnSubChange(s, e, data);
                    npc.PropertyChanged += handler;
                    _subHandlers[key] = handler;
                }
                else if (sub is INotifyCollectionChanged ncc)
                {
                    NotifyCollectionChangedEventHandler handler = (s, e) => PassOnSubChange(s, e, data);
                    ncc.CollectionChanged += handler;
                    _subHandlers[key] = handler;
                }
            }
            else if (_subHandlers.Remove(key, out Delegate handler))
            {
                if (sub is INotifyPropertyChanged npc && handler is PropertyChangedEventHandler ph)
                {
                    npc.PropertyChanged -= ph;
                }
                else if (sub is INotifyCollectionChanged ncc && handler is NotifyCollectionChangedEventHandler ch)
                {
                    ncc.CollectionChanged -= ch;
                }
            }
        }

        [ThreadStatic]
        private static HashSet<(object, object)> _passingOn;

        /// <summary>
        /// Passes a change of a sub-object on, unless this object is already passing one of the
        /// same sub-object on further up the same chain: objects that register each other (an
        /// owner and its part) would otherwise pass a change around forever. A change another
        /// sub-object makes meanwhile (e.g. the object's own dynamic properties, set while it
        /// handles a change of its regulator) is passed on.
        /// </summary>
        private void PassOnSubChange(object sender, EventArgs e, object data)
        {
            _passingOn ??= new HashSet<(object, object)>(EqualityComparer<(object, object)>.Create((a, b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2), p => HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2))));
            if (!_passingOn.Add((this, sender)))
            {
                return;
            }
            try
            {
                OnSubChanged(sender, e, data);
            }
            finally
            {
                _passingOn.Remove((this, sender));
            }
        }

        /// <summary>
        /// Called when a registered sub-object changed; the base reports the change as
        /// "<paramref name="data"/>.Property" with the sub-object's arguments nested.
        /// </summary>
        protected virtual void OnSubChanged(object sender, EventArgs e, object data)
        {
            string subName = Helper.PropertyName(e);
            string name = data?.ToString();
            if (!string.IsNullOrEmpty(subName))
            {
                name = string.IsNullOrEmpty(name) ? subName : name + "." + subName;
            }
            OnPropertyChanged(new PropertyChangedEventArgs(name, e));
        }

        /// <summary>A copy of this object.</summary>
        public object Clone() => DoClone(null);

        /// <summary>A copy of this object made for <paramref name="context"/>.</summary>
        public object Clone(object context) => DoClone(context);

        /// <summary>
        /// Makes the copy; the base copies the fields and gives the copy no listeners and no
        /// registered sub-objects. Subclasses clone what they own.
        /// </summary>
        protected virtual object DoClone(object context)
        {
            var clone = (NotifyPropertyChange)MemberwiseClone();
            clone.PropertyChanged = null;
            clone._subHandlers = null;
            clone._suppressCount = 0;
            clone._changedWhileSuppressed = false;
            return clone;
        }
    }

    /// <summary>
    /// Base of objects that only report property changes by name.
    /// </summary>
    public abstract class NotifyPropertyChangeSimple : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Reports a change of <paramref name="propertyName"/>.</summary>
        protected void OnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        /// <summary>Called for each reported change; the base raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            DoOnPropertyChanged(new PropertyChangedEventArgs(propertyName, newValue, oldValue));
        }

        /// <summary>Raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sets <paramref name="field"/> to <paramref name="value"/> and reports the change when
        /// <paramref name="changed"/> is true.
        /// </summary>
        protected bool SetValue<T>(string propertyName, bool changed, T value, ref T field)
        {
            if (!changed)
            {
                return false;
            }
            T oldValue = field;
            field = value;
            OnPropertyChanged(propertyName, value, oldValue);
            return true;
        }
    }
}
