using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using static LorsaRa.Products.Specifications.UniversalCompoundSpecificationData;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Products;

namespace AlvoNor.Core.Project
{
    public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor,
        IDeserializable
    {
    }
}
