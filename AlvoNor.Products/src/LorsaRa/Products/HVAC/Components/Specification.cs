/*
 * Gives HVAC component specifications lazily built 3D and schema-symbol factories, and pushes the
 * data's port regions and dimensions to the owning product. Subclasses supply both factories
 * through the two abstract Create methods. Each factory is built on first access and cached, and
 * AppearanceFactories yields only those that are not null. SetToOwner lets the data refresh its
 * port regions, runs the base step, then copies width, height and depth to Owner. Cloning drops
 * the cached factories.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.HVAC.Components;

public abstract class Specification : SpecificationWithOwnPorts
{
    #region Fields

    private Model3DFactory _model3DFactory;
    private IProductAppearanceFactory _schemaSymbolFactory;
    #endregion

    #region Properties

    public new Data Data
    {
        get => base.Data as Data;
        set => base.Data = value;
    }

    public Model3DFactory Model3DFactory
    {
        get
        {
            if (_model3DFactory == null)
            {
                // If the created factory is not a Model3DFactory, the cast gives null, nothing is
                // cached and creation is retried on every access.
                _model3DFactory = CreateModel3DFactory() as Model3DFactory;
            }

            return _model3DFactory;
        }
    }

    protected IProductAppearanceFactory SchemaSymbolFactory
    {
        get
        {
            if (_schemaSymbolFactory == null)
            {
                _schemaSymbolFactory = CreateSchemaSymbolFactory();
            }

            return _schemaSymbolFactory;
        }
    }

    protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
    {
        get
        {
            // The 3D model comes first, then the schema symbol; a null factory is skipped rather
            // than yielded.
            if (Model3DFactory != null)
                yield return Model3DFactory;
            if (SchemaSymbolFactory != null)
                yield return SchemaSymbolFactory;
        }
    }
    #endregion

    #region Methods

    protected abstract IProductAppearanceFactory CreateModel3DFactory();

    protected abstract IProductAppearanceFactory CreateSchemaSymbolFactory();

    protected override bool SetToOwner(bool updateAppearances)
    {
        if (Data != null)
            Data.UpdatePortRegions(this);

        base.SetToOwner(updateAppearances);

        if (Data != null)
        {
            var product = Owner;
            double width = Data.Width;
            double height = Data.Height;
            double depth = Data.Depth;
            // A negative dimension leaves the owner's value untouched, while zero is still
            // applied; for example, Width 0.6 with Height -1 sets only the width.
            if (width >= 0)
                product.SetWidth(width);
            if (height >= 0)
                product.SetHeight(height);
            if (depth >= 0)
                product.SetDepth(depth);
        }
        // Returns true whatever the base call returned.
        return true;
    }

    protected override object DoClone(object context)
    {
        var result = base.DoClone(context) as Specification;
        // Clearing the copied references makes the clone create its own factories on first use
        // instead of reusing those created by the source instance.
        result._model3DFactory = null;
        result._schemaSymbolFactory = null;
        return result;
    }
    #endregion
}
