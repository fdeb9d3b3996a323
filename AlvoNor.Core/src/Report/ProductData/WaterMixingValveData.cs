/*
 * Exposes a water mixing valve product for reporting, with no drawings and a single report
 * property naming the valve's pump type.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;

namespace AlvoNor.Core.Report.ProductData
{
	public class WaterMixingValveData : BaseItem
	{
		public string ReportPump
		{
			get
			{
				// Yields null when the specification is not a mixing valve specification or has no
				// pump.
				LorsaRa.Products.Product pump = (Value.Specification as LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)?.Pump;
				return pump?.Type.CurrentOrDefault();
			}
		}

		public override bool ShowDrawings => false;

		public WaterMixingValveData(LorsaRa.Products.Product waterMixingValve, UnitData unitData, bool isComponent)
			: base(waterMixingValve, unitData, isComponent)
		{
		}

		protected override void CreateReportProperties(List<IProperty> reportProperties)
		{
			reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<WaterMixingValveData>("ReportPump", new ResourceValue<string>("Pump")));
		}
	}
}
