/*
 * A recuperator specification for this product line that has no 3D model factory and builds its
 * schema symbol with the local SchemaSymbolFactory; its Activator creates this type during
 * deserialization.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.DuoventModularDV.Recuperator;

public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
{
    protected override IProductAppearanceFactory CreateModel3DFactory() => null;
    protected override IProductAppearanceFactory CreateSchemaSymbolFactory() => new SchemaSymbolFactory(this);

    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
    {
        public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
    }
}
