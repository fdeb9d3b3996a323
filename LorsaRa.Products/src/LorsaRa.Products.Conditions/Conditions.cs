using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.Conditions
{
    /// <summary>
    /// Accepts the products whose specification is of the given kind: assignable to
    /// <see cref="SpecificationType"/> (when given) and, when <see cref="Specifications"/> are
    /// listed, of exactly one of those types.
    /// </summary>
    public class ProductSpecificationCondition : Condition<Product>
    {
        #region Constructors

        public ProductSpecificationCondition(Type specificationType)
            : this(specificationType, null)
        {
        }

        public ProductSpecificationCondition(Type[] specifications)
            : this(null, specifications)
        {
        }

        public ProductSpecificationCondition(Type specificationType, Type[] specifications)
        {
            SpecificationType = specificationType;
            Specifications = specifications ?? Array.Empty<Type>();
        }

        #endregion

        #region Properties

        /// <summary>The type the specification must be assignable to; null for any.</summary>
        public Type SpecificationType { get; }

        /// <summary>The exact types the specification may have; empty for any.</summary>
        public IReadOnlyList<Type> Specifications { get; }

        #endregion

        #region Methods

        public override bool IsSatisfied(Product item)
        {
            var type = item?.Specification?.GetType();
            if (type == null)
            {
                return false;
            }
            if (SpecificationType != null && !SpecificationType.IsAssignableFrom(type))
            {
                return false;
            }
            return Specifications.Count == 0 || Specifications.Contains(type);
        }

        public override bool IsAlwaysSatisfied() => false;

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(SpecificationType?.AssemblyQualifiedName, nameof(SpecificationType));
            data.AddArray(Specifications.Select(t => t.AssemblyQualifiedName).ToArray(), nameof(Specifications), true);
        }

        #endregion

        #region Class Activator

        public new class Activator : Condition<Product>.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                var type = data.GetPropertyValue<string>(nameof(SpecificationType), null);
                var types = (data.GetPropertyValue(nameof(Specifications), null) as System.Collections.IEnumerable)?.OfType<string>()
                    .Select(n => Type.GetType(n)).Where(t => t != null).ToArray();
                return new ProductSpecificationCondition(type == null ? null : Type.GetType(type), types);
            }
        }

        #endregion
    }

    /// <summary>
    /// Accepts the products that stand on their own: not part of another product's content.
    /// </summary>
    public class ProductContainerCondition : Condition<Product>
    {
        /// <summary>The shared instance.</summary>
        public static readonly ProductContainerCondition Instance = new ProductContainerCondition();

        public override bool IsSatisfied(Product item) => item != null && item.Container == null;

        public new class Activator : Condition<Product>.Activator
        {
            public override object CreateObject(IDeserializationData data) => new ProductContainerCondition();
        }
    }

    /// <summary>
    /// Accepts the products whose ports meet a condition on them together (e.g. the flow
    /// conditions the new-unit wizard asks of a unit's ports).
    /// </summary>
    public class PortProviderCondition : Condition<Product>
    {
        public PortProviderCondition(ICondition<IEnumerable<IConnectionPort>> portsCondition)
        {
            PortsCondition = portsCondition;
        }

        /// <summary>The condition the product's ports must meet.</summary>
        public ICondition<IEnumerable<IConnectionPort>> PortsCondition { get; }

        public override bool IsSatisfied(Product item) => item != null && (PortsCondition == null || PortsCondition.IsSatisfied(item.Ports()));
    }
}
