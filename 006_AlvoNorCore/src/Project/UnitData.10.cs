using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.IO;
using LorsaRa.Common.Processors;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Collections;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.ProductXmlProcessors;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications.UniversalCompoundSpecificationData;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Core.Specifications.Products.Processor.Xml;
using AlvoNor.Products;
using AlvoNor.Products.Processor.Xml;

namespace AlvoNor.Core.Project
{
    public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor,
        IDeserializable
    {
    }
}
