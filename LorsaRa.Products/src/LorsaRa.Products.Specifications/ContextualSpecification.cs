using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// A specification whose states and values are kept per context (operating case, e.g. winter
    /// and summer); the owner's unit gives it its contexts.
    /// </summary>
    public abstract class ContextualSpecification : Specification, IContextualSpecification<string>
    {
        #region Fields

        private IContext<string>[] _contexts;

        #endregion

        #region Properties

        /// <summary>The contexts; null when only context-independent values are kept.</summary>
        public IContext<string>[] Contexts
        {
            get => _contexts;
            set => SetContexts(value);
        }

        #endregion

        #region Methods

        /// <summary>Takes the contexts and reports the change.</summary>
        protected virtual void SetContexts(IContext<string>[] contexts)
        {
            var old = _contexts;
            _contexts = contexts;
            OnPropertyChanged(nameof(Contexts), contexts, old);
        }

        /// <summary>Removes the state values of every context (and the context-independent one), so the default state applies.</summary>
        public void ClearStateValueForEachContext()
        {
            var state = LorsaRa.Physics.Flows.Helper.StateProperty;
            if (_contexts != null)
            {
                foreach (var context in _contexts)
                {
                    DP.ClearValue(state.ForContext(context?.Id));
                }
            }
            DP.ClearValue(state);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            if (_contexts != null)
            {
                data.AddArray(_contexts, nameof(Contexts), true, SerializationType.Reference);
            }
        }

        #endregion

        #region Class Activator

        /// <summary>Builds a specification back with its contexts.</summary>
        public new abstract class Activator : Specification.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                if (item is ContextualSpecification specification
                    && data.GetPropertyValue(nameof(Contexts), null) is System.Collections.IEnumerable contexts)
                {
                    specification._contexts = contexts.OfType<IContext<string>>().ToArray();
                }
            }
        }

        #endregion
    }
}
