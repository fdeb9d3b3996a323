using LorsaRa.Common;
using LorsaRa.Common.Collections;

namespace LorsaRa.Products.Regulators
{
    /// <summary>
    /// A regulator made of regulators (<see cref="CompoundData.Components"/>): setting it makes
    /// the components the content of its owner.
    /// </summary>
    public abstract class CompoundSpecification : SpecificationBase, ICompoundSpecification
    {
        public new CompoundData Data
        {
            get => base.Data as CompoundData;
            set => base.Data = value;
        }

        /// <summary>The components of the data are the owner's content.</summary>
        public override bool GeneratesOwnerContent => true;

        /// <summary>The regulator products of the data.</summary>
        public IEnumerable<Product> Components => Data?.Components ?? Enumerable.Empty<Product>();

        /// <summary>The components become the owner's content; those no longer listed leave it.</summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            bool changed = base.SetToOwner(updateAppearances);
            var owner = Owner;
            var components = Components.Where(p => p != null).ToList();
            foreach (var item in owner.Content.ToList())
            {
                if (!components.Contains(item.Item))
                {
                    owner.Content.Remove(item);
                    changed = true;
                }
            }
            foreach (var component in components)
            {
                if (!owner.Content.Any(i => ReferenceEquals(i.Item, component)))
                {
                    owner.Content.Add(new ItemQuantity<Product, double>(component, 1.0));
                    changed = true;
                }
                component.Container = owner;
            }
            return changed;
        }
    }
}
