/*
 * Resource key for data templates that match on a data type plus an extra context object, so one
 * type can have several templates told apart by context. Equality and the cached hash both combine
 * the base key with Context.
 */
using System.Windows;
using System.Windows.Markup;

namespace LorsaRa.UI.WPF
{
    public class ContextualDataTemplateKey : DataTemplateKey
    {
        private object _context;
        /// <summary>
        /// Cached hash. Null means it is not yet computed, and the Context setter resets it.
        /// </summary>
        private int? _hash;

        public ContextualDataTemplateKey(object dataType, object context) : base(dataType)
        { 
            Context = context;
        }

        /// <summary>
        /// Parameterless form for XAML, where the data type and Context are then set as properties.
        /// </summary>
        public ContextualDataTemplateKey() : base()
        { }

        /// <summary>
        /// Lets XAML serialization map Context to the constructor parameter named context.
        /// </summary>
        [ConstructorArgument("context")]
        public object Context
        {
            get { return _context; }
            set 
            { 
                _context = value;
                _hash = null;
            }
        }

        public override bool Equals(object o)
        {
            // When this key has a Context, the other object must be the same key type with an
            // equal context. When it has none, only the base comparison decides.
            if (Context != null)
            {
                if (!(o is ContextualDataTemplateKey) || !Context.Equals((o as ContextualDataTemplateKey).Context))
                {
                    return false;
                }
            }
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            if (_hash == null)
            {
                int hash = base.GetHashCode();
                if (Context != null)
                {
                    // Adds the context hash to the base hash; for example, 10 and 7 give 17. The
                    // addition wraps on overflow in the default unchecked context.
                    hash += Context.GetHashCode();
                }
                _hash = hash;
            }
            return _hash.Value;
        }
    }
}
