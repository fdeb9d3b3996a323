using System.ComponentModel;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// What a product is made of: data (dimensions, characteristics, components) that the
    /// specification sets to its owner product as ports, appearances and dynamic properties.
    /// </summary>
    public interface ISpecification : INotifyPropertyChanged, ICloneable, ISerializable, IHaveDynamicProperties
    {
        /// <summary>Display name of the kind of product.</summary>
        string Name { get; }

        /// <summary>The product the specification is set to, or null.</summary>
        Product Owner { get; }

        /// <summary>The data of the specification.</summary>
        object Data { get; set; }

        /// <summary>The properties the user may set on the owner through the specification.</summary>
        IEnumerable<IProperty> SettingsProperties { get; }

        /// <summary>True while <see cref="SuppressSpecificationSet"/> holds setting back.</summary>
        bool IsSpecificationSetSuppressed { get; }

        /// <summary>Raised before the specification sets itself to its owner.</summary>
        event EventHandler<SpecificationSetEventArgs> SpecificationSetStarted;

        /// <summary>Raised after the specification has set itself to its owner.</summary>
        event EventHandler<SpecificationSetEventArgs> SpecificationSetCompleted;

        /// <summary>True when the specification can be set to <paramref name="target"/>.</summary>
        bool CanSet(Product target);

        /// <summary>
        /// Makes <paramref name="owner"/> the owner and sets the data to it (ports, dimensions and,
        /// with <paramref name="updateAppearances"/>, appearances). Returns true when the owner's
        /// resources changed.
        /// </summary>
        bool Set(Product owner, bool updateAppearances = true);

        /// <summary>
        /// Holds back the setting to the owner that changes would cause until the returned object
        /// is disposed; then, with <paramref name="suppress"/> true, the specification is set once
        /// if anything asked for it, and with false what was held back is dropped.
        /// </summary>
        IDisposable SuppressSpecificationSet(bool suppress = true);
    }

    /// <summary>
    /// A specification whose values are kept per context (operating case).
    /// </summary>
    public interface IContextualSpecification<T>
    {
        /// <summary>The contexts; null when the specification has only context-independent values.</summary>
        IContext<T>[] Contexts { get; set; }
    }
}
