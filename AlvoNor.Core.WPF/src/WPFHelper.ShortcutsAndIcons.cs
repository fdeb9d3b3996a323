/*
 * Registers keyboard gestures for named commands and icons with the shared singleton registries,
 * and supplies helpers for building WPF data templates, sizing wizards, ordering accessories and
 * handling the report viewer's lifetime. InitCommandShortcuts fills CommandInputBindings.Instance
 * and InitIcons fills IconProvider.Instance, both keyed by command or icon name. The two report
 * viewer handlers work as a pair: the Loaded handler calls RegisterCloseHandlers with false and
 * hooks the main window's Closing event, and the Unloaded handler calls it with true and unhooks
 * Closing again.
 */
using LorsaRa.Common;
using LorsaRa.Common.WPF;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.WPF;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.Data;
using LorsaRa.Physics.WPF;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components;
using static LorsaRa.Products.Electrical.Components.Actuator.Specification;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using AlvoNor.Core;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Core.Project.Wizards.NewUnitWizard;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Core.PostUpdateViewModels;
using AlvoNor.Products;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Service.Common;
using AppInitialization = LorsaRa.Common.AppInitialization<AlvoNor.Core.WPF.AlvoNorInitialization>;
using Helper = LorsaRa.UI.WPF.Helper;
using SImage = System.Windows.Controls.Image;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using AlvoNor.Core.WPF.Project;

namespace AlvoNor.Core.WPF
{
	public static partial class WPFHelper
	{
		#region Resource Keys

		/// <summary>
		/// XAML can reference this key only if a resource with the same owner type and id is
		/// defined in this assembly's theme resources.
		/// </summary>
		public static ComponentResourceKey NewUnitWizardControlsResourceKey =  new ComponentResourceKey(typeof(WPFHelper), "NewUnitWizardControls");

		#endregion

		/// <summary>
		/// Escape and Return are each registered under several names (Escape for Cancel and GoBack,
		/// Return for GoNext, CloseAndSave and Login), so one key press can match more than one of
		/// these names.
		/// </summary>
		public static void InitCommandShortcuts()
		{
			var input = CommandInputBindings.Instance;

			// application commands - common
			input.AddInputGesture("Cancel", new KeyGesture(Key.Escape));
			input.AddInputGesture("GoBack", new KeyGesture(Key.Escape));
			input.AddInputGesture("GoNext", new KeyGesture(Key.Return));
			input.AddInputGesture("CloseAndSave", new KeyGesture(Key.Return));
			input.AddInputGesture("Login", new KeyGesture(Key.Return));

			// application commands - common - directional navigation
			input.AddInputGesture("Up", new KeyGesture(Key.Up, ModifierKeys.Control));
			input.AddInputGesture("Down", new KeyGesture(Key.Down, ModifierKeys.Control));
			input.AddInputGesture("Home", new KeyGesture(Key.Home, ModifierKeys.Control));
			input.AddInputGesture("End", new KeyGesture(Key.End, ModifierKeys.Control));

			// application commands - file
			input.AddInputGesture("New", ApplicationCommands.New.InputGestures);
			input.AddInputGesture("Open", ApplicationCommands.Open.InputGestures);
			input.AddInputGesture("Save", ApplicationCommands.Save.InputGestures);
			// SaveAs and SaveAll extend Save's Ctrl+S with Shift or Alt; the close family below
			// does the same with both Ctrl+F4 and Ctrl+W, using Alt for all documents and Shift
			// for all but the current one.
			input.AddInputGesture("SaveAs", new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));
			input.AddInputGesture("SaveAll", new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Alt));
			input.AddInputGesture("Close", new KeyGesture(Key.F4, ModifierKeys.Control), new KeyGesture(Key.W, ModifierKeys.Control));
			input.AddInputGesture("CloseAll", new KeyGesture(Key.F4, ModifierKeys.Control | ModifierKeys.Alt), new KeyGesture(Key.W, ModifierKeys.Control | ModifierKeys.Alt));
			input.AddInputGesture("CloseAllButCurrent", new KeyGesture(Key.F4, ModifierKeys.Control | ModifierKeys.Shift), new KeyGesture(Key.W, ModifierKeys.Control | ModifierKeys.Shift));
			input.AddInputGesture("Print", ApplicationCommands.Print.InputGestures);
			input.AddInputGesture("Help", ApplicationCommands.Help.InputGestures);

			//// application commands - edit
			input.AddInputGesture("RemoveUnit", new KeyGesture(Key.Delete, ModifierKeys.Shift));
			input.AddInputGesture("RemoveComponent", new KeyGesture(Key.Delete));
			input.AddInputGesture("AddUnit", new KeyGesture(Key.Insert, ModifierKeys.Shift));
			input.AddInputGesture("AddComponent", new KeyGesture(Key.Insert));
			input.AddInputGesture("ProjectProperties", new KeyGesture(Key.F12));
			input.AddInputGesture("UnitProperties", new KeyGesture(Key.F12, ModifierKeys.Control));
			input.AddInputGesture("ComponentProperties", new KeyGesture(Key.F12, ModifierKeys.Control | ModifierKeys.Shift));

			// Ctrl+D exports 3D and Ctrl+Shift+D exports 2D.
			input.AddInputGesture("DxfExport2D", new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift));
			input.AddInputGesture("DxfExport3D", new KeyGesture(Key.D, ModifierKeys.Control));

			// specific commands
			input.AddInputGesture("ClipboardCopy", ApplicationCommands.Copy.InputGestures);
			input.AddInputGesture("ClipboardPaste", ApplicationCommands.Paste.InputGestures);
		}

		/// <summary>
		/// Each size array has a single element, so adding a size there registers every listed name
		/// at that size too. The "edv" icon is not a file: it is drawn in code by
		/// CreateVentiCadImageSource and registered at size 16.
		/// </summary>
		public static void InitIcons()
		{
			foreach (var size in new[] { 22 })
			{
				AddPngIcons("BackView", size);
				AddPngIcons("BottomView", size);
				AddPngIcons("FrontView", size);
				AddPngIcons("LeftView", size);
				AddPngIcons("RightView", size);
				AddPngIcons("TopView", size);
				AddPngIcons("IzoView", size);
				AddPngIcons("ManipulationView", size);
				AddPngIcons("DimensionsView", size);
				AddPngIcons("BranchLines", size);
			}

			// custom icons
			IconProvider.Instance.SetIcon("edv", 16,
				new LazyValue<ImageSource>(CreateVentiCadImageSource));

			foreach (var size in new[] { 16 })
			{
				AddPngIcons("cs", size);
				AddPngIcons("sk", size);
				AddPngIcons("en", size);
			}

			// The pack URI loads Themes/Icons.xaml from this assembly's compiled resources, and
			// InitResourceIcons registers the icons it defines.
			var iconsDic = new ResourceDictionary {
				Source = new Uri("pack://application:,,,/AlvoNor.Core.WPF;component/Themes/Icons.xaml")
			};
			IconProvider.Instance.InitResourceIcons(iconsDic);

			// Each call groups the listed command names with the first name, so several commands
			// can share one icon without their own image files.
			IconProvider.Instance.AddAliases("Swap", "SwapHeaterAndCooler");
			IconProvider.Instance.AddAliases("Add", "AddUnit", "AddComponent", "AddSensor", "AddRegulation", "AddAntivibrationCoupling");
			IconProvider.Instance.AddAliases("Remove", "RemoveUnit", "RemoveComponent", "Cancel");
			IconProvider.Instance.AddAliases("Close", "ClosePopup", "CloseAll", "CloseAllButCurrent");
			IconProvider.Instance.AddAliases("Save", "SaveAll", "SaveAs");
			IconProvider.Instance.AddAliases("Properties", "ProjectProperties", "UnitProperties", "ComponentProperties");
			IconProvider.Instance.AddAliases("Info", "Help");
			IconProvider.Instance.AddAliases("DxfExport", "DxfExport3D", "DxfExport2D", "ExportSchemaToDxf");
		}

		/// <summary>
		/// The path is built from the Images/Icons folder, then the size, then the name plus
		/// ".png", so "TopView" at size 22 resolves inside the "22" folder; the URI is made against
		/// the assembly that contains D3D9Helper. A factory is passed rather than an image, and
		/// each loop iteration captures its own size.
		/// </summary>
		private static void AddPngIcons(string name, params int[] sizes)
		{
			foreach (var size in sizes)
			{
				IconProvider.Instance.SetIcon(name, size, new LazyValue<ImageSource>(() => new BitmapImage(PackStreamHelper.CreateApplicationUri(Path.Combine(@"Images/Icons/", size.ToString(), name) + ".png", typeof(D3D9Helper)))));
			}
		}

		private static ImageSource CreateVentiCadImageSource()
		{
			var redBrush = new SolidColorBrush(new Color { R = 200, G = 50, B = 50, A = 255 });

			var drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(new GeometryDrawing(redBrush, null,
				new RectangleGeometry(new Rect(0, 0, 10, 10)) { RadiusX = 1, RadiusY = 1 }));
			drawingGroup.Children.Add(new GeometryDrawing(
				Brushes.White, null,
				new EllipseGeometry(new Point(5, 5), 4.5, 4.5)));

			var pathGeometry = new GeometryGroup();
			pathGeometry.Children.Add(new LineGeometry(new Point(0, 5), new Point(10, 5)));
			pathGeometry.Children.Add(new LineGeometry(new Point(2, 1), new Point(8, 9)));
			pathGeometry.Children.Add(new LineGeometry(new Point(2, 9), new Point(8, 1)));
			drawingGroup.Children.Add(new GeometryDrawing(null,
				new Pen(redBrush, 1.5), pathGeometry));

			var drawingImage = new DrawingImage(drawingGroup);
			drawingImage.Freeze();
			return drawingImage;
		}

		/// <summary>
		/// The TextBlock binding has no path, so it shows the whole data item passed through the
		/// converter, while the InfoControl takes its key from infoKeyPath on that item.
		/// </summary>
		private static DataTemplate CreateInfoItemTemplate(string infoKeyPath, IValueConverter converter)
		{
			var textElement = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
			textElement.SetBinding(System.Windows.Controls.TextBlock.TextProperty,
				new Binding { Mode = BindingMode.OneWay, Converter = converter });
			textElement.SetValue(DockPanel.DockProperty, Dock.Left);

			var infoControlElement = new FrameworkElementFactory(typeof(InfoControl));
			infoControlElement.SetBinding(InfoControl.InfoKeyProperty, new Binding(infoKeyPath));
			infoControlElement.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));
			// The InfoControl is the last child, so the DockPanel gives it the remaining space,
			// and right alignment keeps it against the right edge.
			infoControlElement.SetValue(DockPanel.DockProperty, Dock.Right);
			infoControlElement.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Right);

			var dataTemplate = LorsaRa.UI.WPF.Helper.CreateTemplate<DockPanel>(FrameworkElement.DataContextProperty);
			dataTemplate.VisualTree.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
			dataTemplate.VisualTree.AppendChild(textElement);
			dataTemplate.VisualTree.AppendChild(infoControlElement);

			return dataTemplate;
		}

		/// <summary>
		/// Setting Source to the specification makes the items resolve from
		/// Regulator.Specification.Data.ValidStates on that object instead of the data context,
		/// while the selected item uses the editor binding.
		/// </summary>
		public static DataTemplate CreateFanRegulationTemplate(LorsaRa.Products.HVAC.Components.Fan.Specification specification)
		{
			var template = LorsaRa.UI.WPF.Helper.CreateTemplate<ComboBox>(ComboBox.SelectedItemProperty,
				ValueControl.CreateAssigningEditorBinding());
			template.VisualTree.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new Binding("Regulator.Specification.Data.ValidStates") { Source = specification });
			return template;
		}

		/// <summary>
		/// The width is 95% of the width of the screen bounds returned for the control's parent
		/// window, capped at maxWidth. For example, 1920 gives 1824, which is capped to 1300, while
		/// 1280 gives 1216.
		/// </summary>
		public static double GetWizardWidth(UIElement control, double maxWidth = 1300)
		{
			var bounds = LorsaRa.UI.WPF.Helper.GetScreenBounds(LorsaRa.UI.WPF.Helper.FindParent<Window>(control));
			var screenWidth = bounds.Width;
			var width = 0.95 * screenWidth;
			return width > maxWidth ? maxWidth : width;
		}

		/// <summary>
		/// Products without a specification sort before those with one. Otherwise products are
		/// ordered by specification name, and electric heaters with equal names are then ordered by
		/// input power.
		/// </summary>
		private static int CompareAccessories(Product a, Product b)
		{
			var specificationA = a.Specification;
			var specificationB = b.Specification;
			// When both specifications are null the products are reported as equal.
			if (specificationA == null)
				return specificationB == null ? 0 : -1;
			if (specificationB == null)
				return 1;

			var nameResult = specificationA.Name.CompareTo(specificationB.Name);
			if (nameResult != 0)
				return nameResult;

			if (specificationA is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
			{
				return a.InputPower().CompareTo(b.InputPower());
			}

			// Here the names are equal and the specification is not an electric heater, so the
			// products compare as equal.
			return nameResult;
		}

		/// <summary>
		/// Undoes the Loaded handler's setup: it detaches itself, calls RegisterCloseHandlers with
		/// true, gives focus back to the current project view when that is a ProjectViewModel, and
		/// removes the Closing handler.
		/// </summary>
		private static void OnReportViewerUnloaded(object sender, RoutedEventArgs e)
		{
			(sender as ViewHost).Unloaded -= OnReportViewerUnloaded;
			LorsaRa.UI.WPF.Helper.RegisterCloseHandlers(true, System.Windows.Application.Current, AppInitialization.Instance.ProjectsViewModel);
			(AppInitialization.Instance.ProjectsViewModel.CurrentProjectViewModel as ProjectViewModel)?.Focus();
			System.Windows.Application.Current.MainWindow.Closing -= OnWindowClosing;
		}

		/// <summary>
		/// Detaching first makes this setup run only once for this host, even if it is loaded
		/// again. Adding the Closing handler here is matched by its removal in
		/// OnReportViewerUnloaded.
		/// </summary>
		private static void OnReportViewerLoaded(object sender, RoutedEventArgs e)
		{
			var viewHost = sender as ViewHost;
			viewHost.Loaded -= OnReportViewerLoaded;
			viewHost.Focus();
			LorsaRa.UI.WPF.Helper.RegisterCloseHandlers(false, System.Windows.Application.Current, AppInitialization.Instance.ProjectsViewModel);
			System.Windows.Application.Current.MainWindow.Closing += OnWindowClosing;
			// The shown report is built (its template made and its pages laid out) once the page
			// is loaded; later changes of its settings rebuild it by themselves.
			viewHost.ViewModel?.ExecuteCommand("Refresh", null);
		}

		/// <summary>
		/// While the report is shown, every attempt to close the main window is cancelled and
		/// turned into the Back command of the first ViewHost found in the window; this lasts until
		/// the Unloaded handler removes it.
		/// </summary>
		private static void OnWindowClosing(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			var viewModel = (sender as Window)?.FindChild<ViewHost>()?.ViewModel;
			viewModel?.ExecuteCommand("Back", null);
		}

	}
}
