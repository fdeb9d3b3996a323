using System.Collections.Concurrent;
using LorsaRa.Common;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The electric "RME 500/250 F7 H1" unit of the shipped catalogue in a new project, set up as
    /// the wizard does: 400 m³/h in, 22 °C requested in winter.
    /// </summary>
    internal static class RmeUnit
    {
        public static UnitData AddTo(AlvoNor.Core.Project.Project project, string type = "RME 500/250 F7 H1", double flow = 400, bool waterHeater = false) =>
            AddTo(project, p => p.Type?.Current == type, o => { o.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit; o.HorizontalConstruction = true; o.WaterHeater = waterHeater; }, flow, 100, flow, 100, 295.15);

        /// <summary>
        /// The first catalogue unit <paramref name="select"/> takes among those the wizard offers
        /// under <paramref name="options"/>, with the inlet and outlet flows (m³/h) and losses (Pa)
        /// and the winter supply temperature (K) requested (<see cref="Startup.Catalogue"/> is its catalogue).
        /// </summary>
        public static UnitData AddTo(AlvoNor.Core.Project.Project project, Func<Product, bool> select, Action<DataSource.GeneratorOptions> options,
            double inletFlow, double inletLoss, double outletFlow, double outletLoss, double winterTemperature)
        {
            // what the unit queues continues on this thread, as it does on the program's UI thread
            SynchronizationContext.SetSynchronizationContext(new Dispatcher());
            var catalogue = Startup.Open();
            options(catalogue.CurrentOptions);
            var selected = catalogue.Query<Product>().AsEnumerable().First(select);
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            project.SetupUnitBranchData(unit, inletFlow / 3600.0, inletLoss, winterTemperature, 293.15, outletFlow / 3600.0, outletLoss);
            project.Products.Add(unit);
            WaitForFlow(unit);
            return unit;
        }

        /// <summary>
        /// Runs the branch regeneration and the queued flow distribution (debounced; the flag
        /// WillDistributeFlow only says one is queued and drops as it starts) to their end.
        /// </summary>
        public static void WaitForFlow(UnitData unit)
        {
            // a unit not added by AddTo runs its queued work on the thread pool
            var dispatcher = SynchronizationContext.Current as Dispatcher;
            var end = DateTime.UtcNow.AddSeconds(20);
            while (unit.RegeneratingBranches || unit.WillDistributeFlow || dispatcher?.Queue.Count > 0)
            {
                Assert.True(DateTime.UtcNow < end);
                if (dispatcher == null)
                {
                    Thread.Sleep(50);
                }
                else if (dispatcher.Queue.TryTake(out var work, 50))
                {
                    work.Callback(work.State);
                }
            }
        }

        /// <summary>Stands in for the WPF dispatcher: queues what is posted until WaitForFlow runs it.</summary>
        internal sealed class Dispatcher : SynchronizationContext
        {
            public readonly BlockingCollection<(SendOrPostCallback Callback, object State)> Queue = new();

            public override void Post(SendOrPostCallback d, object state) => Queue.Add((d, state));
        }
    }
}
