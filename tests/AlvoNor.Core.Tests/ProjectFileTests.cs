/*
 * CreateFactory builds the XMLOpcDocumentFactory for .edv project files. It registers the writer's
 * serializators up front and the reader's activators through an initializer that receives the
 * reader being set up and its file version. NewProject_IsSavedAndOpenedAgain saves a project with
 * one unit to a temporary file, reopens it and compares contexts, units and default branch data.
 * OlderProjectWithoutAllContexts_GetsThemWhenOpened removes a context and checks that OnActivated
 * restores it.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Documents;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.Tests
{
    public class ProjectFileTests
    {
        /// <summary>
        /// The project file factory as AlvoNor.Core.WPF's DocumentFactory sets it up, without its WPF parts.
        /// </summary>
        internal static XMLOpcDocumentFactory CreateFactory()
        {
            // New documents wrap an initialized project and are typed as "Project" with the .edv
            // extension.
            var factory = new XMLOpcDocumentFactory(() => new Document<Project.Project>(Project.Project.CreateInitialized()), new DocumentType("Project", ".edv"));
            var writer = factory.Writer;
            LorsaRa.Common.Helper.AddXMLSerializators(writer);
            LorsaRa.Common.Helper.AddXMLBasicTypeSerializators(writer);
            LorsaRa.Math.Helper.AddXMLSerializators(writer);
            LorsaRa.Physics.Helper.AddXMLSerializators(writer);
            LorsaRa.Modelling.Helper.AddXMLSerializators(writer);
            LorsaRa.Products.Electrical.Helper.AddXMLSerializators(writer);
            AlvoNor.Products.Helper.AddXMLSerializators(writer);
            // BranchData arrays and lists are written by the serializators registered here and
            // read back by the array and list activators below, so the two sides are changed
            // together.
            writer.Serializators[typeof(UnitData.BranchData[])] = new ArraySerializator();
            LorsaRa.Common.XML.Helper.AddListSerializator<UnitData.BranchData>(writer);
            LorsaRa.Common.XML.Helper.AddNotifyChangeListWithCurrentSerializator<IContext<string>>(writer);
            // The initializer receives the reader and passes on its Version, so the activators are
            // set up for the file being read.
            factory.Reader.Initializators.Add(reader =>
            {
                LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Common.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Data.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Math.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Modelling.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Physics.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Products.Electrical.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                AlvoNor.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Common.XML.Helper.AddNotifyChangeListWithCurrentActivator<IContext<string>>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddArrayActivator<IContext<string>>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddNotifyChangeListActivator<UnitData>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddDictionaryActivator<IContext<string>, IEnumerable<UnitData.BranchData>>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddArrayActivator<UnitData.BranchData>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddListActivator<UnitData.BranchData>(reader.Activators);
                // Activators are keyed by the type's name string, here the Axis type's.
                reader.Activators[typeof(LorsaRa.Math.Axis).ToString()] = new AxisActivator();
                LorsaRa.Common.XML.Helper.AddListActivator<LorsaRa.Data.Contact>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddArrayActivator<MultiCultureContext<string>>(reader.Activators);
            });
            return factory;
        }

        [Fact]
        public void NewProject_IsSavedAndOpenedAgain()
        {
            var factory = CreateFactory();
            // The factory's new document already holds an initialized project with its contexts.
            var project = (Project.Project)factory.Create().Data;
            // The unit starts in the summer context; the reopened unit must keep it.
            var newUnit = new UnitData(new Product { Type = "DUO 1500".Invariant(), Specification = new LorsaRa.Products.HVAC.Units.Universal.Specification() }, project.Contexts.ToArray(), Contexts.SummerContextId);
            // As the new-unit wizard gives a unit its conditions: 1000 m³/h in and out.
            project.SetupUnitBranchData(newUnit, 1000 / 3600.0, 100, 295.15, 293.15, 1000 / 3600.0, 100);
            project.Products.Add(newUnit);
            // An initialized project has six contexts, "Winter / Summer" first.
            Assert.Equal(6, project.Contexts.Count);
            Assert.Equal("Winter / Summer", project.Contexts[0].Name.Current);
            // Default branch data is kept under every context's id and nothing else.
            Assert.Equal(project.Contexts.Select(c => c.Id).OrderBy(id => id), project.DefaultBranchesData.Keys.OrderBy(id => id));

            // A unique name in the temporary folder keeps parallel runs apart.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".edv");
            try
            {
                factory.Save(new Document<Project.Project>(project), new Uri(file));
                var opened = (Project.Project)factory.Open(new Uri(file)).Data;

                Assert.Equal(project.Contexts.Select(c => c.Id), opened.Contexts.Select(c => c.Id));
                Assert.Equal(project.Contexts.Current.Id, opened.Contexts.Current.Id);
                var unit = Assert.Single(opened.Products);
                Assert.Equal("DUO 1500", unit.Unit.Type.Current);
                Assert.Equal(Contexts.SummerContextId, unit.CurrentContext);
                // 1000 m³/h is 1000 / 3600 ≈ 0.2778 m³/s, compared to nine decimal places after
                // the round trip.
                Assert.Equal(1000 / 3600.0, unit.BranchesData[Contexts.WinterContextId].First().RequestedVolumeFlow, 9);
                foreach (string context in project.DefaultBranchesData.Keys)
                {
                    // Per context, the default branches must come back in the same order with the
                    // same tag, flow and temperature.
                    Assert.Equal(
                        project.DefaultBranchesData[context].Select(b => (b.FlowConnectionTag, b.RequestedVolumeFlow, b.RequestedOutputTemperature)),
                        opened.DefaultBranchesData[context].Select(b => (b.FlowConnectionTag, b.RequestedVolumeFlow, b.RequestedOutputTemperature)));
                }
            }
            finally
            {
                // Deleted in finally so a failed assert leaves no file behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void OlderProjectWithoutAllContexts_GetsThemWhenOpened()
        {
            var project = Project.Project.CreateInitialized();
            // Removing the context and its default branch data stands for a project saved before
            // that context existed.
            project.Contexts.Remove(project.Contexts.First(c => c.Id == Contexts.WinterWithoutRecuperationContextId));
            project.DefaultBranchesData.Remove(Contexts.WinterWithoutRecuperationContextId);

            // OnActivated is what restores missing contexts on opening.
            project.OnActivated(null);

            Assert.Contains(project.Contexts, c => c.Id == Contexts.WinterWithoutRecuperationContextId);
            Assert.Equal(6, project.DefaultBranchesData.Count);
            // Afterwards the current context is Winter / Summer.
            Assert.Equal(Contexts.WinterSummerContextId, project.Contexts.Current.Id);
        }
    }
}
