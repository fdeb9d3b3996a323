/*
 * Adds drag-and-drop reordering of report items and two preset commands to the report view model.
 * Dragging an Item over a row shows a light-blue line above or below that row's Grid. Dropping the
 * Item moves it to the target's position in the ReportSettingsData item list, and the adorner is
 * removed afterwards. The two presets switch item visibility: one shows only a short technical
 * description, the other shows everything.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.WPF.GraphCharacteristics;
using LorsaRa.Products.Electrical;
using LorsaRa.UI.WPF;
using static LorsaRa.UI.WPF.DnDAdorner;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report;
using AlvoNor.Products.G9;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlvoNor.Core.WPF.Report
{
    public class ReportViewViewModel : LorsaRa.UI.WPF.Reports.ReportViewViewModel, IDragDropTarget
    {
        #region fields + ctor   
        /// <summary>
        /// One static pen is shared by every adorner this class creates.
        /// </summary>
        public static readonly Pen DragDropPen = new Pen(new SolidColorBrush(Colors.LightBlue), 2);

        public ReportViewViewModel() : base(GetDefaultPrinterName(), false)
        {
        }
        #endregion

        #region props
        public RelayCommand<DragDropEventArgs> DragEnterCommand { get; private set; }
        public RelayCommand<DragDropEventArgs> DragLeaveCommand { get; private set; }
        public RelayCommand<DragDropData> DragDropCommand { get; private set; }
        public RelayCommand<DragDropEventArgs> DragOverCommand { get; private set; }
        #endregion

        /// <summary>
        /// Returns data only when the drag carries an Item, and marks the event handled only in
        /// that case. The target Item is taken from the DataContext of the element under the
        /// pointer.
        /// </summary>
        public DragDropData CreateDragDropData(EventArgs e)
        {
            DragEventArgs dataArgs = e as DragEventArgs;
            if (!(dataArgs.OriginalSource is FrameworkElement ofe))
                return null;

            if (dataArgs.Data.GetDataPresent(typeof(Item)))
            {
                DataContainer container = dataArgs.Data.Convert();
                dataArgs.Handled = true;
                return new DragDropData(container, ofe.DataContext as Item);
            }
            return null;
        }

        #region methods
        /// <summary>
        /// The drag commands are registered without a can-execute test. Both presets can run only
        /// when ReportSettings is a ReportSettingsData.
        /// </summary>
        protected override void InitCommands()
        {
            base.InitCommands();
            DragEnterCommand = Commands.Add<DragDropEventArgs>(OnDragEnter, null, "DragEnter", "DragEnter");
            DragLeaveCommand = Commands.Add<DragDropEventArgs>(OnDragLeave, null, "DragLeave", "DragLeave");
            DragDropCommand = Commands.Add<DragDropData>(OnDragDrop, null, "DragDrop", "DragDrop");
            DragOverCommand = Commands.Add<DragDropEventArgs>(OnDragOver, null, "DragOver", "DragOver");
            Commands.Add<object>(OnDragStart, null, "DragStart", "DragStart");
            Commands.Add(OnSetShortTechnicalDescription, OnCanSetItems, "SetShortTechnicalDescription", Core.Properties.Resources.ShortTechnicalDescription);
            Commands.Add(OnSetAll, OnCanSetItems, "SetAll", Core.Properties.Resources.PrintAll);
        }

        /// <summary>
        /// The project's report content is updated before the base refresh, so the rebuilt template
        /// uses the current project data.
        /// </summary>
        protected override async Task RefreshTemplate()
        {
            (Model as Core.Project.Project)?.UpdateReportContent();
            await base.RefreshTemplate();
        }

        private void OnDragStart(object parameter)
        {
            if (parameter is Item)
            {
                NavigationService.Current.DragStart(new DataContainer(parameter), DragDropOperation.Copy);
            }
        }

        /// <summary>
        /// The adorner is attached to the row's Grid, which is the element itself or its nearest
        /// Grid parent. It goes at the top when the target comes before the source: source 3 and
        /// target 1 gives Top. It goes at the bottom otherwise. When the row being dragged is also
        /// the target, no adorner is shown.
        /// </summary>
        private void OnDragEnter(DragDropEventArgs args)
        {            
            if(!(args.OriginalSource is FrameworkElement element))
                return;
            
            if (!(element is Grid))
                element = element.FindParent<Grid>();
            if (element == null)
                return;

            Item data = args.Data.GetData(typeof(Item)) as Item;
            if (!data.IsNull())
            {
                args.Operation = DragDropOperation.Copy;

                NotifyChangeList<Item> items = (ReportSettings as ReportSettingsData).Items;

                int idxTarget = items.IndexOf(element.DataContext as Item);
                int idxSource = items.IndexOf(data);
                Placement placement = Placement.Bottom;
                if (idxTarget < idxSource)
                    placement = Placement.Top;

                if (idxTarget != idxSource)
                {
                    DnDAdorner adorner = new DnDAdorner(element, placement);
                    adorner.Pen = DragDropPen;
                    AdornerManager.Instance.SetAdorner(adorner);
                }
            }
        }

        /// <summary>
        /// Move takes the source's current index and places the item at the target's index, so
        /// dropping item 4 on item 1 moves it to position 1. The adorner is removed on every path
        /// except when the dragged data is not an Item.
        /// </summary>
        private void OnDragDrop(DragDropData data)
        {
            if (data.Data.ContainsData(typeof(Item)) && data.Item is Item target)
            {
                NotifyChangeList<Item> items = (ReportSettings as ReportSettingsData)?.Items;
                if (items?.Count > 0)
                {
                    if (!(data.Data.GetData(typeof(Item)) is Item source))
                        return;
                    int idxSource = items.IndexOf(source);
                    int idxTarget = items.IndexOf(target);
                    items.Move(idxSource, idxTarget);
                }
            }
            AdornerManager.Instance.RemoveAdorner();
        }

        private void OnDragLeave(DragDropEventArgs args)
        {
            AdornerManager.Instance.RemoveAdorner();
        }
        private void OnDragOver(DragDropEventArgs args)
        {

        }
        /// <summary>
        /// Turns on the logo, turns off custom computation, and enables only the items whose Id is
        /// in names. Every other item is disabled.
        /// </summary>
        private void OnSetShortTechnicalDescription()
        {
            ReportSettingsData Settings = ReportSettings as ReportSettingsData;
            Settings.ShowAlvoNorLogo = true;
            Settings.PrintCustomComputation = false;
            string[] names = new string[] { "UnitTechnicalData", "Report_ShowDimensions", "SummaryInformation" };
            foreach (Item item in Settings.Items)
            {
                if (Array.IndexOf(names, item.Id) >= 0)
                    item.IsEnabled = true;
                else
                    item.IsEnabled = false;
            }
        }
        /// <summary>
        /// Enables every item, the logo and custom computation.
        /// </summary>
        private void OnSetAll()
        {
            ReportSettingsData Settings = ReportSettings as ReportSettingsData;
            Settings.ShowAlvoNorLogo = true;
            Settings.PrintCustomComputation = true;
            foreach (Item item in Settings.Items)
            {
                item.IsEnabled = true;
            }
        }

        private bool OnCanSetItems()
        {
            return ReportSettings is ReportSettingsData;
        }
        #endregion
    }
}
