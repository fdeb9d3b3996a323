/*
 * Creates, opens and saves project documents with the .edv extension, and builds the printed
 * report for an open project. A new document wraps a freshly initialized Project. Reading and
 * writing depend on activator and serializator tables that this factory fills once, on its first
 * open and its first save. The reader table also maps type names under older namespaces onto the
 * current project, unit, branch and report types. MarkDocumentAsChanged keeps listed property
 * changes from flagging the document as modified.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Documents;
using LorsaRa.Common.Reports;
using LorsaRa.Common.WPF;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Modelling;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.UI.WPF.Documents;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report;
using AlvoNor.Core.WPF.Report;
using AlvoNor.Products;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace AlvoNor.Core.WPF
{
    public class DocumentFactory : XMLOpcDocumentFactory
    {
        public const string ProjectFileExtension = ".edv";

        /// <summary>
        /// Relative path, combined with ApplicationInfo.Instance.Folder each time the report
        /// template is loaded.
        /// </summary>
        private string _reportTemplatePath;
        /// <summary>
        /// Guard flags that keep InitReader and InitWriter from being registered or run more than
        /// once per factory instance.
        /// </summary>
        private bool _readerInitialized;
        private bool _writerInitialized;

        /// <summary>
        /// The template path is validated before it is stored. The base factory receives a
        /// delegate, so every new document starts from Project.CreateInitialized().
        /// </summary>
        public DocumentFactory(string reportTemplatePath)
         : base(() => new Document<Core.Project.Project>(Core.Project.Project.CreateInitialized()),
             new DocumentType(Resources.Projects_DocumentTypeName, ProjectFileExtension))
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(reportTemplatePath, "reportTemplatePath");
            _reportTemplatePath = reportTemplatePath;
        }

        /// <summary>
        /// Picks the header logo by culture: LCID 1051 (Slovak) selects the _sk image, and any
        /// other culture keeps the default. Template loading is passed as a delegate, so it runs
        /// when the report calls it, not here. document.Data must be a Project, because its
        /// ReportSettings are read with no null check.
        /// </summary>
        public LorsaRa.UI.WPF.Reports.Report CreateReport(IDocument document)
        {
            var logoUri = "pack://application:,,,/Images/AlvoNorEU.png";
            // If CultureSelector.Instance is null, culture stays null and the default logo is
            // used.
            CultureInfo culture = CultureSelector.Instance?.Culture;
            if (culture != null)
                if (culture.LCID == 1051)
                    logoUri = "pack://application:,,,/Images/AlvoNorEU_sk.png";

            return new Core.WPF.Report.Report(r =>
                {
                    // The relative template path is turned into an absolute URI under the
                    // application folder on every load.
                    var template = ReportTemplate.Load(new Uri(Path.Combine(ApplicationInfo.Instance.Folder, _reportTemplatePath), UriKind.Absolute));

                    // LoadContent creates a new border element from the DataTemplate each time, so
                    // each loaded template gets its own UIElement instead of sharing one that
                    // already has a parent.
                    var topBorder = (Application.Current.FindResource(Core.WPF.Report.Report.PageBorderTopKey) as DataTemplate).LoadContent() as UIElement;
                    template.PageBorderList.Add(topBorder);

                    return template;

                }, "pack://application:,,,/Images/ReportLogo.png", logoUri)
            {
                DataContext = document,
                ReportSettings = (document.Data as Core.Project.Project).ReportSettings
            };
        }

        /// <summary>
        /// Property paths are matched by suffix. For example, a change reported as
        /// "Products[0].Branches" returns false and leaves the document unmodified. Anything not
        /// filtered out falls through to the base decision. e.PropertyName must not be null, since
        /// string methods are called on it directly.
        /// </summary>
        public override bool MarkDocumentAsChanged(PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;

            if (name.EndsWith(".Contexts")) return false;

            if (name.EndsWith(".AmbienceNoise")) return false;
            if (name.EndsWith(".OutputIsValid")) return false;
            if (name.EndsWith(".Branches")) return false;
            if (name.EndsWith(".AirInletBranch")) return false;
            if (name.EndsWith(".AirOutletBranch")) return false;
            if (name.EndsWith(".RegeneratingBranches")) return false;
            if (name.EndsWith(".Printer")) return false;

            // These suffixes include the ReportSettings prefix, so a property with the same name
            // on another object still marks the document changed.
            if (name.EndsWith("ReportSettings.AvailableOutputColors")) return false;
            if (name.EndsWith("ReportSettings.AvailableStaplings")) return false;
            if (name.EndsWith("ReportSettings.AvailableDuplexing")) return false;
            if (name.EndsWith("ReportSettings.AvailablePageSizes")) return false;
            if (name.EndsWith("ReportSettings.ActualPageWithoutMarginAndBorderSize")) return false;

            if (name.Contains(".State@")) return false;

            return base.MarkDocumentAsChanged(e);
        }

        /// <summary>
        /// InitReader is added to the reader's initializer list on the first open only, so the list
        /// does not gain a second copy on later opens. After the base parses the stream, each
        /// product's Branches must be non-null.
        /// </summary>
        protected override IDocument DoOpen(Stream stream, ref bool readOnly)
        {
            if (!_readerInitialized)
            {
                Reader.Initializators.Add(InitReader);
                _readerInitialized = true;
            }

            var createdDocument = base.DoOpen(stream, ref readOnly);
            // Data that is not a Project skips the branch check.
            var project = createdDocument.Data as Core.Project.Project;
            if (project != null)
            {
                foreach (var unitData in project.Products)
                {
                    ValidationHelper.ValidateNonNullArgument(unitData.Branches, "branches");
                }
            }

            // Cleared last, so a freshly opened document starts unmodified whatever notifications
            // were raised while it was read.
            createdDocument.IsChanged = false;
            return createdDocument;
        }

        protected override void DoSave(IDocument document, Stream fileStream)
        {
            // Serializators are added on the first save only, and before the base writes the
            // stream, which needs them.
            if (!_writerInitialized)
            {
                InitWriter();
                _writerInitialized = true;
            }
            base.DoSave(document, fileStream);
        }

        /// <summary>
        /// Fills the writer's serializator and equality-comparer tables from each library's helper,
        /// then adds entries for branch collections and context lists. The BranchData[] entry is
        /// set through the indexer, so it replaces any entry a helper registered earlier for that
        /// type.
        /// </summary>
        private void InitWriter()
        {
            LorsaRa.Common.Helper.AddXMLSerializators(Writer);
            LorsaRa.Common.Helper.AddXMLBasicTypeSerializators(Writer);
            LorsaRa.Common.WPF.Helper.AddXMLSerializators(Writer);
            LorsaRa.Math.Helper.AddXMLSerializators(Writer);
            LorsaRa.Physics.Helper.AddXMLSerializators(Writer);
            LorsaRa.Modelling.Helper.AddXMLSerializators(Writer);
            LorsaRa.Products.Electrical.Helper.AddXMLSerializators(Writer);
            AlvoNor.Products.Helper.AddXMLSerializators(Writer);
            AlvoNor.Products.Helper.AddXMLSerializators(Writer);
            Writer.Serializators[typeof(UnitData.BranchData[])] = new ArraySerializator();
            LorsaRa.Common.XML.Helper.AddListSerializator<UnitData.BranchData>(Writer);
            LorsaRa.Common.XML.Helper.AddNotifyChangeListWithCurrentSerializator<IContext<string>>(Writer);
            // CurveDashStyle values are compared with Equals by the writer.
            Writer.EqualityComparers[typeof(LorsaRa.Modelling.Materials.CurveDashStyle)] = (a, b) => a.Equals(b);
            LorsaRa.Common.XML.Helper.UseEqualsForResourceComparison<StaticBaseAndDefaultUriContainer<IAppearance>>(Writer);
        }

        /// <summary>
        /// Static, and works only on the reader it is given. Each library helper receives
        /// reader.Version along with the activator and parser tables. Helpers run before the
        /// explicit entries below, which read some activators back out of the table.
        /// </summary>
        private static void InitReader(IReader reader)
        {
            LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Common.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Common.WPF.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Data.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Math.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Modelling.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Physics.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Products.Electrical.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            AlvoNor.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            AlvoNor.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);

            // One activator instance serves both the UIDocument and the plain Document root names,
            // so either name yields a Document<Project>.
            var documentActivator = new Document<Core.Project.Project>.Activator();
            reader.Activators["LorsaRa.UI.WPF.Documents.UIDocument`1[AlvoNor.Project.Project]"] = documentActivator;
            reader.Activators["LorsaRa.Common.Documents.Document`1[AlvoNor.Project.Project]"] = documentActivator;
            // Older files name types by their earlier namespaces, such as AlvoNor.Project
            // and nested Project+UnitData; each of those names is mapped to the current type's
            // activator.
            reader.Activators["AlvoNor.Project.Project"] = new Core.Project.Project.Activator();
            // The nested and top-level report-settings names each get their own ReportSettingsData
            // activator.
            reader.Activators["AlvoNor.Project.Project+ReportSettingsData"] = new Core.Report.ReportSettingsData.Activator();
            reader.Activators["AlvoNor.Report.ReportSettingsData"] = new Core.Report.ReportSettingsData.Activator();
            LorsaRa.Common.XML.Helper.AddNotifyChangeListWithCurrentActivator<IContext<string>>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<IContext<string>>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddNotifyChangeListActivator<UnitData>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddDictionaryActivator<IContext<string>, IEnumerable<UnitData.BranchData>>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<UnitData.BranchData>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddListActivator<UnitData.BranchData>(reader.Activators);
            // Axis gets a dedicated activator, keyed by its runtime type name.
            reader.Activators[typeof(LorsaRa.Math.Axis).ToString()] = new AxisActivator();
            LorsaRa.Common.XML.Helper.AddListActivator<LorsaRa.Data.Contact>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<MultiCultureContext<string>>(reader.Activators);
            reader.Activators["AlvoNor.Report.Item"] = new AlvoNor.Core.Report.Item.Activator();
            // Old report item lists are read as NotifyChangeList of the current Item type.
            reader.Activators["LorsaRa.Common.Collections.NotifyChangeList`1[AlvoNor.Report.Item]"] = new NotifyChangeList<Core.Report.Item>.Activator();
            // This alias reuses the activator stored under the current NotifyChangeList<UnitData>
            // name, so it must run after AddNotifyChangeListActivator<UnitData> above.
            reader.Activators["LorsaRa.Common.Collections.NotifyChangeList`1[AlvoNor.Project.Project+UnitData]"] = reader.Activators[typeof(NotifyChangeList<Core.Project.UnitData>).ToString()];
            reader.Activators["LorsaRa.Common.Collections.NotifyChangeList`1[AlvoNor.Project.UnitData]"] = reader.Activators[typeof(NotifyChangeList<Core.Project.UnitData>).ToString()];
            reader.Activators["AlvoNor.Project.Project+UnitData"] = new Core.Project.UnitData.Activator();
            reader.Activators["AlvoNor.Project.UnitData"] = new Core.Project.UnitData.Activator();
            // These aliases copy activators already stored under the current Dictionary type
            // names. The IContext-keyed one is added above, and the string-keyed one must already
            // have been added by an earlier helper.
            reader.Activators["System.Collections.Generic.Dictionary`2[LorsaRa.Common.Contexts.IContext`1[System.String],System.Collections.Generic.IEnumerable`1[AlvoNor.Project.Project+UnitData+BranchData]]"] = reader.Activators[typeof(Dictionary<IContext<string>, IEnumerable<UnitData.BranchData>>).ToString()];
            // The old string-keyed dictionary of BranchData arrays is read by the same activator
            // as the IEnumerable form.
            reader.Activators["System.Collections.Generic.Dictionary`2[System.String,AlvoNor.Project.UnitData+BranchData[]]"] = reader.Activators[typeof(Dictionary<string, IEnumerable<UnitData.BranchData>>).ToString()];
            reader.Activators["System.Collections.Generic.Dictionary`2[System.String,System.Collections.Generic.IEnumerable`1[AlvoNor.Project.UnitData+BranchData]]"] = reader.Activators[typeof(Dictionary<string, IEnumerable<UnitData.BranchData>>).ToString()];
            reader.Activators["System.Collections.Generic.Dictionary`2[LorsaRa.Common.Contexts.IContext`1[System.String],System.Collections.Generic.IEnumerable`1[AlvoNor.Project.UnitData+BranchData]]"] = reader.Activators[typeof(Dictionary<IContext<string>, IEnumerable<UnitData.BranchData>>).ToString()];
            // Old array names reuse the BranchData[] activator that
            // AddArrayActivator<UnitData.BranchData> registered above.
            reader.Activators["AlvoNor.Project.Project+UnitData+BranchData[]"] = reader.Activators[typeof(UnitData.BranchData[]).ToString()];
            reader.Activators["AlvoNor.Project.UnitData+BranchData[]"] = reader.Activators[typeof(UnitData.BranchData[]).ToString()];
            // Nested and top-level BranchData names each get a separate BranchData activator.
            reader.Activators["AlvoNor.Project.Project+UnitData+BranchData"] = new UnitData.BranchData.Activator();
            reader.Activators["AlvoNor.Project.UnitData+BranchData"] = new UnitData.BranchData.Activator();
        }
    }
}
