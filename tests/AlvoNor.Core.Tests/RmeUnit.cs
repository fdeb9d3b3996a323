using LorsaRa.Common;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The electric "RME 500/250 F7 H1" unit of the shipped catalogue in a new project, set up as
    /// UnitComputationTests does (the wizard's steps): 400 m³/h in, 22 °C requested in winter.
    /// </summary>
    internal static class RmeUnit
    {
        public static UnitData AddTo(AlvoNor.Core.Project.Project project)
        {
            var catalogue = Startup.Open();
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var selected = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RME 500/250 F7 H1");
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            project.SetupUnitBranchData(unit, 400 / 3600.0, 100, 295.15, 293.15, 400 / 3600.0, 100);
            project.Products.Add(unit);
            return unit;
        }

        /// <summary>Waits for the branch regeneration and the queued flow distribution to finish.</summary>
        public static void WaitForFlow(UnitData unit)
        {
            Assert.True(SpinWait.SpinUntil(() => !unit.RegeneratingBranches && !unit.WillDistributeFlow, 20000));
        }
    }
}
