using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// Base of the specifications. It holds the data and dynamic properties, sets itself to its
    /// owner product when set or when a change asks for it (<see cref="IsSetRequired"/>), and makes
    /// the owner's appearances with its <see cref="AppearanceFactories"/>.
    /// </summary>
    public abstract class Specification : NotifyPropertyChange, ISpecification, IHaveAvailableProperties, IDeserializable
    {
        #region Definitions

        /// <summary>The property for <see cref="Data"/>.</summary>
        public static readonly IProperty DataProperty;

        static Specification()
        {
            DataProperty = PropertyHelper.PropertyOf<Specification>(nameof(Data), true, false, new ResourceValue<string>("Specification_Data"));
        }

        #endregion

        #region Fields

        private object _data;
        private Product _owner;
        private DynamicProperties _dp;
        private int _suppressCount;
        private bool _setPending;
        private int _settingCount;

        #endregion

        #region Events

        public event EventHandler<SpecificationSetEventArgs> SpecificationSetStarted;

        public event EventHandler<SpecificationSetEventArgs> SpecificationSetCompleted;

        #endregion

        #region Properties

        /// <summary>Display name of the kind of product; the type name by default.</summary>
        public virtual string Name => GetType().Name;

        /// <summary>The product the specification is set to, or null.</summary>
        public Product Owner => _owner;

        /// <summary>The data; it is validated by <see cref="ValidateData"/> and its changes are passed on as "Data.Property".</summary>
        public object Data
        {
            get => _data;
            set
            {
                if (ReferenceEquals(value, _data))
                {
                    return;
                }
                ValidateData(value);
                var old = _data;
                SetValue(nameof(Data), true, value, ref _data, true);
                if (old is Specifications.Data oldData && ReferenceEquals(oldData.Specification, this))
                {
                    oldData.Specification = null;
                }
                if (value is Specifications.Data newData)
                {
                    newData.Specification = this;
                }
            }
        }

        /// <summary>The dynamic properties (states, settings) of the specification.</summary>
        public DynamicProperties DP
        {
            get
            {
                if (_dp == null)
                {
                    _dp = new DynamicProperties();
                    RegisterSubChange(true, _dp, nameof(DP));
                }
                return _dp;
            }
        }

        /// <summary>
        /// True when setting the specification makes the owner's content (its components), so a
        /// copy of the owner gets its content from the copy of the specification; false by default.
        /// </summary>
        public virtual bool GeneratesOwnerContent => false;

        /// <summary>The properties the user may set on the owner; none by default.</summary>
        public virtual IEnumerable<IProperty> SettingsProperties => Enumerable.Empty<IProperty>();

        public virtual IEnumerable<IProperty> AvailableProperties
        {
            get { yield return DataProperty; }
        }

        public bool IsSpecificationSetSuppressed => _suppressCount > 0;

        /// <summary>True while the specification sets itself to its owner.</summary>
        protected bool IsSettingToOwner => _settingCount > 0;

        /// <summary>The factories of the owner's appearances; none by default.</summary>
        protected virtual IEnumerable<IProductAppearanceFactory> AppearanceFactories => Enumerable.Empty<IProductAppearanceFactory>();

        /// <summary>True when the data can be set to an owner: there is data.</summary>
        protected virtual bool DataIsValid => _data != null;

        #endregion

        #region Methods - Dynamic properties

        /// <summary>Sets a dynamic property of the specification and reports the change.</summary>
        public void SetValue(DynamicProperty property, object value) => DP.SetValue(property, value);

        /// <summary>Sets a dynamic property of the specification without reporting the change.</summary>
        public void SetValueFast(DynamicProperty property, object value) => DP.SetValueFast(property, value);

        /// <summary>True when the boolean dynamic property <paramref name="property"/> is set.</summary>
        public bool Is(DynamicProperty property) => DP.Value<bool>(property);

        /// <summary>The operating state in the context (see <see cref="LorsaRa.Physics.Flows.Helper.State"/>).</summary>
        public double State(string context = null) => LorsaRa.Physics.Flows.Helper.State(this, context);

        /// <summary>Sets the operating state in the context.</summary>
        public void SetState(string context, double state) => LorsaRa.Physics.Flows.Helper.SetState(this, context, state);

        /// <summary>
        /// The operating state of <paramref name="owner"/> in the context; lets derived classes call
        /// <see cref="LorsaRa.Physics.Flows.Helper.State"/> unqualified, which the instance
        /// <see cref="State(string)"/> would otherwise hide.
        /// </summary>
        protected static double State(IHaveDynamicProperties owner, string context = null) => LorsaRa.Physics.Flows.Helper.State(owner, context);

        /// <summary>Sets the operating state of <paramref name="owner"/> in the context.</summary>
        protected static void SetState(IHaveDynamicProperties owner, string context, double state) => LorsaRa.Physics.Flows.Helper.SetState(owner, context, state);

        /// <summary>
        /// Sets <paramref name="field"/> and reports the change when the value differs from the
        /// field's.
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, ref T field, bool registerSubChange = true)
        {
            return SetValue(propertyName, !EqualityComparer<T>.Default.Equals(value, field), value, ref field, registerSubChange);
        }

        #endregion

        #region Methods - Setting to the owner

        public virtual bool CanSet(Product target) => target != null && DataIsValid;

        public bool Set(Product owner, bool updateAppearances = true)
        {
            var oldOwner = _owner;
            if (!ReferenceEquals(oldOwner, owner))
            {
                _owner = owner;
                OnOwnerChanged(oldOwner, owner);
                OnPropertyChanged(nameof(Owner), owner, oldOwner);
            }
            if (owner == null)
            {
                return false;
            }
            if (_suppressCount > 0)
            {
                _setPending = true;
                return false;
            }
            if (_settingCount > 0 || !CanSet(owner))
            {
                return false;
            }
            _settingCount++;
            try
            {
                OnSpecificationSetStarted(owner);
                bool result = SetToOwner(updateAppearances);
                if (updateAppearances)
                {
                    _setPending = false;
                    UpdateOwnerAppearances();
                    // The factories write into the data where the ports sit on the new
                    // appearances; the ports take it now rather than at the next set.
                    if (_setPending)
                    {
                        result |= SetToOwner(false);
                    }
                }
                _setPending = false;
                OnSpecificationSetCompleted(owner);
                return result;
            }
            finally
            {
                _settingCount--;
            }
        }

        /// <summary>Called before the specification sets itself to <paramref name="target"/>; raises <see cref="SpecificationSetStarted"/>.</summary>
        protected virtual void OnSpecificationSetStarted(object target)
        {
            SpecificationSetStarted?.Invoke(this, new SpecificationSetEventArgs(this, target));
        }

        /// <summary>Called after the specification has set itself to <paramref name="target"/>; raises <see cref="SpecificationSetCompleted"/>.</summary>
        protected virtual void OnSpecificationSetCompleted(object target)
        {
            SpecificationSetCompleted?.Invoke(this, new SpecificationSetEventArgs(this, target));
        }

        public IDisposable SuppressSpecificationSet(bool suppress = true)
        {
            _suppressCount++;
            return new Suppression(this, suppress);
        }

        private sealed class Suppression : IDisposable
        {
            private Specification _owner;
            private readonly bool _callSpecificationSet;

            public Suppression(Specification owner, bool callSpecificationSet)
            {
                _owner = owner;
                _callSpecificationSet = callSpecificationSet;
            }

            public void Dispose()
            {
                var specification = _owner;
                _owner = null;
                if (specification == null || --specification._suppressCount > 0)
                {
                    return;
                }
                bool pending = specification._setPending;
                specification._setPending = false;
                if (pending && _callSpecificationSet && specification._owner != null)
                {
                    specification.Set(specification._owner);
                }
            }
        }

        /// <summary>
        /// Sets the data to the owner; returns true when the owner's resources changed. Nothing
        /// by default.
        /// </summary>
        protected virtual bool SetToOwner(bool updateAppearances) => false;

        /// <summary>
        /// Replaces the owner's appearances made by factories with new ones from
        /// <see cref="AppearanceFactories"/>: their scenes carry the owner as their tag, and are
        /// placed by the owner's connections as when these were made.
        /// </summary>
        protected void UpdateOwnerAppearances()
        {
            var owner = _owner;
            if (owner == null)
            {
                return;
            }
            var appearances = new List<IAppearance>();
            foreach (var factory in AppearanceFactories)
            {
                var appearance = factory?.CreateAppearance();
                if (appearance != null)
                {
                    var node = (LorsaRa.Modelling.Scene.ISceneItem)(appearance as LorsaRa.Modelling.SceneNodeAppearance<LorsaRa.Math.LinearAlgebra.Vector3>)?.SceneNode
                               ?? (appearance as LorsaRa.Modelling.SceneNodeAppearance<LorsaRa.Math.LinearAlgebra.Vector2>)?.SceneNode;
                    if (node != null)
                    {
                        node.Tag = owner;
                    }
                    appearances.Add(appearance);
                }
            }
            var tags = appearances.Select(a => a.Tag).ToList();
            foreach (var old in owner.Appearances.Where(a => a is ProductSceneNodeAppearance<LorsaRa.Math.LinearAlgebra.Vector3>
                                                             || a is ProductSceneNodeAppearance<LorsaRa.Math.LinearAlgebra.Vector2>
                                                             || tags.Contains(a.Tag)).ToList())
            {
                owner.Appearances.Remove(old);
            }
            foreach (var appearance in appearances)
            {
                owner.Appearances.Add(appearance);
            }
            LorsaRa.Products.Connections.Model3DConnectionReactor.PlaceAgain(owner);
        }

        /// <summary>
        /// Called when the owner changes; the base passes the owner's dynamic property changes on
        /// as "Owner.Property".
        /// </summary>
        protected virtual void OnOwnerChanged(Product oldOwner, Product newOwner)
        {
            if (oldOwner != null)
            {
                RegisterSubChange(false, oldOwner.DP, nameof(Owner));
            }
            if (newOwner != null)
            {
                RegisterSubChange(true, newOwner.DP, nameof(Owner));
            }
        }

        /// <summary>
        /// True when the change of <paramref name="propertyName"/> requires the specification to
        /// be set to its owner again: by default a change of the data or within it, but not of a
        /// value a product in it holds per context (an operating value: a regulator turned down, a
        /// heater's immediate power), which that product carries to its connections itself.
        /// </summary>
        protected virtual bool IsSetRequired(EventArgs args, string propertyName)
        {
            return propertyName == nameof(Data) || (propertyName.StartsWith(nameof(Data) + ".", StringComparison.Ordinal)
                && (args.LastSubArguments() as DynamicProperties.PropertyChangedEventArgs)?.Property.Context == null);
        }

        /// <summary>Checks data before it is set; throws for data this specification cannot use. Any data by default.</summary>
        protected virtual void ValidateData(object data)
        {
        }

        /// <summary>Sets the data without validation and notification (while reading).</summary>
        protected void SetDataFast(object data)
        {
            RegisterSubChange(false, _data, nameof(Data));
            _data = data;
            if (data is Specifications.Data newData)
            {
                newData.Specification = this;
            }
            RegisterSubChange(true, _data, nameof(Data));
        }

        #endregion

        #region Methods - Changes

        /// <summary>Called when a dynamic property of the specification changed; nothing by default.</summary>
        protected virtual void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
        }

        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);
            string name = e.PropertyName;
            if (_owner != null && !string.IsNullOrEmpty(name) && IsSetRequired(e, name))
            {
                if (_suppressCount > 0)
                {
                    _setPending = true;
                }
                else if (_settingCount == 0)
                {
                    Set(_owner);
                }
                else
                {
                    _setPending = true;
                }
            }
        }

        /// <summary>A change of a dynamic property of the specification is reported with its own arguments.</summary>
        protected override void OnSubChanged(object sender, EventArgs e, object data)
        {
            if (ReferenceEquals(sender, _dp) && e is DynamicProperties.PropertyChangedEventArgs dpe)
            {
                DoOnPropertyChanged(dpe.Property, dpe.NewValue, dpe.OldValue);
                OnPropertyChanged(dpe);
                return;
            }
            base.OnSubChanged(sender, e, data);
        }

        #endregion

        #region Methods - Storage and cloning

        public virtual void Serialize(ISerializationData data)
        {
            data.AddReferenceType(_data, nameof(Data));
            if (_dp != null && _dp.Count > 0)
            {
                data.AddReferenceType(_dp, nameof(DP));
            }
        }

        /// <summary>Called once the document the specification was read from is complete; nothing by default.</summary>
        public virtual void OnActivated(IReader reader)
        {
        }

        /// <summary>The copy has no owner and its own copies of the data and dynamic properties.</summary>
        protected override object DoClone(object context)
        {
            var clone = (Specification)base.DoClone(context);
            clone._owner = null;
            clone._suppressCount = 0;
            clone._setPending = false;
            clone._settingCount = 0;
            clone.SpecificationSetStarted = null;
            clone.SpecificationSetCompleted = null;
            clone._dp = null;
            if (_dp != null)
            {
                _dp.CopyTo(clone.DP);
            }
            clone._data = null;
            clone.SetDataFast(LorsaRa.Common.Helper.CloneWithContext(_data, context));
            return clone;
        }

        #endregion

        #region Class Activator

        /// <summary>
        /// Builds a specification back; a subclass creates it, the base reads the data and the
        /// dynamic properties, the latter without change notices (the specification has no ports
        /// yet, which the handlers of its subclasses reach for).
        /// </summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var specification = (Specification)item;
                specification.SetDataFast(data.GetPropertyValue(nameof(Data), null));
                data.GetPropertyValue<DynamicProperties>(nameof(DP), null)?.CopyTo(specification.DP, true);
            }
        }

        #endregion
    }
}
