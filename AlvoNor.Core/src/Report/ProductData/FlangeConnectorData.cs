/*
 * Report entry for a flange connector that hides drawings and adds no report properties: its
 * override leaves the list unchanged and does not call the base.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using System.Collections.Generic;

namespace AlvoNor.Core.Report.ProductData
{
    public class FlangeConnectorData : BaseItem
    {
        public FlangeConnectorData(Product flangeConnector, UnitData unitData, bool isComponent) : base(flangeConnector, unitData, isComponent)
        {

        }

        public override bool ShowDrawings => false;

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
        }
    }
}
