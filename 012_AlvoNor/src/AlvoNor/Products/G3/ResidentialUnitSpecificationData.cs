using System;
using System.Runtime.CompilerServices;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3
{
    /// <summary>
    /// Empty abstract base that lets residential units share a common recuperator data type.
    /// </summary>
    public abstract class ResidentialUnitSpecificationData : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {

    }
}
