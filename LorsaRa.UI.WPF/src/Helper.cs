using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Documents;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Reports;
using LorsaRa.Common.XML;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.Reports;
using Rectangle = System.Drawing.Rectangle;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Helpers of the WPF views: data templates and resources, the visual tree, windows, the
    /// application's start and settings, and the XML registrations of this assembly's types.
    /// </summary>
    public static class Helper
    {
        #region Fields

        /// <summary>
        /// Inherited flag: the values shown inside the element cannot be changed.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.RegisterAttached(
            "IsReadOnly", typeof(bool), typeof(Helper), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        #region Templates and resources

        /// <summary>A template of a <typeparamref name="T"/> whose <paramref name="property"/> binds <paramref name="path"/> of the data.</summary>
        public static DataTemplate CreateTemplate<T>(DependencyProperty property = null, string path = "") where T : FrameworkElement
        {
            return CreateTemplate<T>(property, new Binding(path));
        }

        /// <summary>A template of a <typeparamref name="T"/> whose <paramref name="property"/> (when given) is set by <paramref name="binding"/>.</summary>
        public static DataTemplate CreateTemplate<T>(DependencyProperty property, BindingBase binding) where T : FrameworkElement
        {
            var template = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(T)) };
            if (property != null && binding != null)
            {
                template.VisualTree.SetBinding(property, binding);
            }
            return template;
        }

        /// <summary>The template of <typeparamref name="TData"/> values, shown by a <typeparamref name="TControl"/>.</summary>
        public static DataTemplate CreateTemplate<TData, TControl>(DependencyProperty property = null, string path = "") where TControl : FrameworkElement
        {
            return CreateTemplate<TData, TControl>(property, new Binding(path));
        }

        /// <summary>The template of <typeparamref name="TData"/> values, shown by a <typeparamref name="TControl"/>.</summary>
        public static DataTemplate CreateTemplate<TData, TControl>(DependencyProperty property, BindingBase binding) where TControl : FrameworkElement
        {
            var template = CreateTemplate<TControl>(property, binding);
            template.DataType = typeof(TData);
            return template;
        }

        /// <summary>A template that shows the properties of its data in a <see cref="PropertiesControl"/>.</summary>
        public static DataTemplate CreatePropertiesControlEditorTemplate()
        {
            return CreateTemplate<PropertiesControl>(PropertiesControl.ValueProperty, "");
        }

        /// <summary>Adds the template under the key of its data type.</summary>
        public static void Add(this ResourceDictionary resources, DataTemplate template)
        {
            ValidationHelper.ValidateNonNullArgument(template, nameof(template));
            resources[new DataTemplateKey(template.DataType)] = template;
        }

        /// <summary>Adds the template for values of <paramref name="type"/> in <paramref name="context"/> (see <see cref="ContextualDataTemplateSelector"/>).</summary>
        public static void Add(this ResourceDictionary resources, DataTemplate template, object context, Type type)
        {
            resources[new ContextualDataTemplateKey(type, context)] = template;
        }

        /// <summary>Adds the template for values of each of <paramref name="types"/> in <paramref name="context"/>.</summary>
        public static void Add(this ResourceDictionary resources, DataTemplate template, object context, params Type[] types)
        {
            foreach (var type in types)
            {
                Add(resources, template, context, type);
            }
        }

        /// <summary>Adds the template of <typeparamref name="TData"/> values, shown by a <typeparamref name="TControl"/> whose <paramref name="property"/> binds <paramref name="path"/>.</summary>
        public static void AddTemplate<TData, TControl>(this ResourceDictionary resources, DependencyProperty property, string path = "") where TControl : FrameworkElement
        {
            Add(resources, CreateTemplate<TData, TControl>(property, path));
        }

        /// <summary>The data template of the application's resources under <c>ComponentResourceKey(type, key)</c>, or null.</summary>
        public static DataTemplate FindDataTemplate(Type type, object key)
        {
            return System.Windows.Application.Current?.TryFindResource(new ComponentResourceKey(type, key)) as DataTemplate;
        }

        /// <summary>The style of the application's resources under <c>ComponentResourceKey(type, key)</c>, or null.</summary>
        public static Style FindStyle(Type type, object key)
        {
            return System.Windows.Application.Current?.TryFindResource(new ComponentResourceKey(type, key)) as Style;
        }

        /// <summary>The resource lookup of the element (of the application for other objects).</summary>
        public static Func<object, object> FindResourceMethod(this DependencyObject obj)
        {
            switch (obj)
            {
                case FrameworkElement element:
                    return element.TryFindResource;
                case FrameworkContentElement element:
                    return element.TryFindResource;
                default:
                    return key => System.Windows.Application.Current?.TryFindResource(key);
            }
        }

        /// <summary>
        /// The content of the template with <paramref name="dataContext"/>; with
        /// <paramref name="updateBindings"/> its bindings are read at once (for printing).
        /// </summary>
        public static object LoadTemplatedContentWithBindings(DataTemplate template, object dataContext, bool updateBindings)
        {
            ValidationHelper.ValidateNonNullArgument(template, nameof(template));
            DependencyObject content = template.LoadContent();
            if (content is FrameworkElement element)
            {
                element.DataContext = dataContext;
            }
            else if (content is FrameworkContentElement contentElement)
            {
                contentElement.DataContext = dataContext;
            }
            if (updateBindings)
            {
                foreach (var obj in ThisAndAllChildren(content, true))
                {
                    var values = obj.GetLocalValueEnumerator();
                    while (values.MoveNext())
                    {
                        BindingOperations.GetBindingExpressionBase(obj, values.Current.Property)?.UpdateTarget();
                    }
                }
            }
            return content;
        }

        /// <summary>
        /// The report settings editors: the page margin is chosen from <paramref name="pageMargins"/>
        /// (a margin with its name), the page size from the selector's sizes.
        /// </summary>
        public static void InitReportSettingsTemplates(params Tuple<Margin, string>[] pageMargins)
        {
            var marginTemplate = CreateTemplate<PageMarginEditor>(PageMarginEditor.SelectedPageMarginProperty, ValueControl.CreateAssigningEditorBinding());
            marginTemplate.VisualTree.SetValue(PageMarginEditor.PageMarginOptionsProperty, pageMargins);
            Common.WPF.Metadata.AssigningEditorTemplate[ReportSettingsData.PageMarginProperty.Metadata] = marginTemplate;
            Common.WPF.Metadata.AssigningEditorTemplate[ReportSettingsData.PageSizeProperty.Metadata] =
                CreateTemplate<PageSizeSelector>(PageSizeSelector.SelectedSizeProperty, ValueControl.CreateAssigningEditorBinding());
        }

        /// <summary>Makes the collection hold the items, in their order.</summary>
        public static void SetFrom<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                collection.Add(item);
            }
        }

        /// <summary>Compares the texts of the current culture.</summary>
        public static int CompareCurrent(IMultiCulture<string> a, IMultiCulture<string> b)
        {
            return string.Compare(a?.Current, b?.Current, StringComparison.CurrentCulture);
        }

        #endregion

        #region Visual tree

        /// <summary>
        /// The direct children: in the logical tree (<paramref name="logicalTree"/> true), in the
        /// visual tree (false), or by default the visual ones of a visual and, with
        /// <paramref name="logicalOfContentElements"/>, the logical ones of other elements (e.g.
        /// the blocks of a flow document).
        /// </summary>
        public static IEnumerable<DependencyObject> Children(this DependencyObject obj, bool logicalOfContentElements = true, bool? logicalTree = null)
        {
            if (obj == null)
            {
                yield break;
            }
            bool isVisual = obj is Visual || obj is Visual3D;
            if (logicalTree == false || (logicalTree == null && isVisual))
            {
                if (isVisual)
                {
                    int count = VisualTreeHelper.GetChildrenCount(obj);
                    for (int i = 0; i < count; i++)
                    {
                        yield return VisualTreeHelper.GetChild(obj, i);
                    }
                }
            }
            else if (logicalTree == true || logicalOfContentElements)
            {
                foreach (var child in LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().ToList())
                {
                    yield return child;
                }
            }
        }

        /// <summary>All descendants, parents before their children (see <see cref="Children"/> for <paramref name="logicalTree"/>).</summary>
        public static IEnumerable<DependencyObject> AllChildren(this DependencyObject obj, bool? logicalTree = null)
        {
            return AllChildrenWithLeafFilter(obj, null, logicalTree);
        }

        /// <summary>All descendants; the children of those <paramref name="isLeaf"/> accepts are skipped.</summary>
        public static IEnumerable<DependencyObject> AllChildrenWithLeafFilter(this DependencyObject obj, Func<DependencyObject, bool> isLeaf, bool? logicalTree = null)
        {
            foreach (var child in Children(obj, true, logicalTree))
            {
                yield return child;
                if (isLeaf == null || !isLeaf(child))
                {
                    foreach (var descendant in AllChildrenWithLeafFilter(child, isLeaf, logicalTree))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>The object and all its descendants (see <see cref="Children"/> for <paramref name="logicalTree"/>).</summary>
        public static IEnumerable<DependencyObject> ThisAndAllChildren(this DependencyObject obj, bool? logicalTree = null)
        {
            yield return obj;
            foreach (var descendant in AllChildren(obj, logicalTree))
            {
                yield return descendant;
            }
        }

        /// <summary>The parents up to the root: the visual parent, else the logical one.</summary>
        public static IEnumerable<DependencyObject> Parents(DependencyObject obj)
        {
            while (obj != null)
            {
                DependencyObject parent = (obj is Visual || obj is Visual3D) ? VisualTreeHelper.GetParent(obj) : null;
                obj = parent ?? LogicalTreeHelper.GetParent(obj);
                if (obj != null)
                {
                    yield return obj;
                }
            }
        }

        /// <summary>The nearest parent of type <typeparamref name="T"/>, or null.</summary>
        public static T FindParent<T>(this DependencyObject obj) where T : class
        {
            return Parents(obj).OfType<T>().FirstOrDefault();
        }

        /// <summary>The nearest parent that <paramref name="predicate"/> accepts, or null.</summary>
        public static DependencyObject FindParent(this DependencyObject obj, Func<DependencyObject, bool> predicate)
        {
            return Parents(obj).FirstOrDefault(predicate);
        }

        /// <summary>
        /// The nearest descendant (or the object itself with <paramref name="includeThis"/>) of type
        /// <typeparamref name="T"/>; null when there is none, unless <paramref name="throwIfNotFound"/>.
        /// </summary>
        public static T FindChild<T>(this DependencyObject obj, bool includeThis = true, bool throwIfNotFound = false) where T : class
        {
            return FindChild(obj, c => c is T, includeThis, throwIfNotFound, typeof(T).Name) as T;
        }

        /// <summary>The nearest descendant (or the object itself with <paramref name="includeThis"/>) that <paramref name="predicate"/> accepts, or null.</summary>
        public static DependencyObject FindChild(this DependencyObject obj, Func<DependencyObject, bool> predicate, bool includeThis = true)
        {
            return FindChild(obj, predicate, includeThis, false, null);
        }

        /// <summary>The nearest descendant named <paramref name="name"/>; null when there is none, unless <paramref name="throwIfNotFound"/>.</summary>
        public static DependencyObject FindChild(this DependencyObject obj, string name, bool includeThis = true, bool throwIfNotFound = false)
        {
            return FindChild(obj, c => (c as FrameworkElement)?.Name == name, includeThis, throwIfNotFound, name);
        }

        /// <summary>The nearest descendant named <paramref name="name"/> of <paramref name="type"/> (any type when null), or null.</summary>
        public static DependencyObject FindChild(this DependencyObject obj, string name, Type type, bool includeThis = true)
        {
            return FindChild(obj, c => (c as FrameworkElement)?.Name == name && (type == null || type.IsInstanceOfType(c)), includeThis, false, name);
        }

        private static DependencyObject FindChild(DependencyObject obj, Func<DependencyObject, bool> predicate, bool includeThis, bool throwIfNotFound, string what)
        {
            ValidationHelper.ValidateNonNullArgument(obj, nameof(obj));
            if (includeThis && predicate(obj))
            {
                return obj;
            }
            (obj as FrameworkElement)?.ApplyTemplate();
            var queue = new Queue<DependencyObject>(Children(obj));
            while (queue.Count > 0)
            {
                var child = queue.Dequeue();
                if (predicate(child))
                {
                    return child;
                }
                (child as FrameworkElement)?.ApplyTemplate();
                foreach (var grandChild in Children(child))
                {
                    queue.Enqueue(grandChild);
                }
            }
            if (throwIfNotFound)
            {
                throw new InvalidOperationException($"{what} was not found in {obj}.");
            }
            return null;
        }

        /// <summary>The first direct visual child of type <typeparamref name="T"/>, or null.</summary>
        public static T FindDirectVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            return obj == null ? null : Children(obj).OfType<T>().FirstOrDefault();
        }

        /// <summary>True when the object or one of its descendants has a validation error.</summary>
        public static bool HasValidationErrors(DependencyObject obj)
        {
            return obj != null && ThisAndAllChildren(obj).Any(Validation.GetHasError);
        }

        /// <summary>Lays the element out at its desired size, e.g. before it is rendered off screen.</summary>
        public static void Measure(UIElement element)
        {
            ValidationHelper.ValidateNonNullArgument(element, nameof(element));
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
            element.UpdateLayout();
        }

        /// <summary>Sets the size of the element; with <paramref name="fixedSize"/> also its minimum and maximum.</summary>
        public static void SetSize(FrameworkElement element, Size size, bool fixedSize)
        {
            element.Width = size.Width;
            element.Height = size.Height;
            if (fixedSize)
            {
                element.MinWidth = element.MaxWidth = size.Width;
                element.MinHeight = element.MaxHeight = size.Height;
            }
        }

        /// <summary>Binds <paramref name="property"/> two-way to <paramref name="path"/> of the data, reporting source updates and conversion errors.</summary>
        public static void SetValueBinding(FrameworkElement element, DependencyProperty property, string path)
        {
            element.SetBinding(property, new Binding(path)
            {
                Mode = BindingMode.TwoWay,
                NotifyOnSourceUpdated = true,
                ValidatesOnExceptions = true,
            });
        }

        /// <summary>The text of a key or mouse gesture, e.g. "Ctrl+C".</summary>
        public static string GetGestureText(this InputGesture gesture)
        {
            switch (gesture)
            {
                case KeyGesture key:
                    return key.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentUICulture);
                case MouseGesture mouse:
                    string modifiers = mouse.Modifiers == ModifierKeys.None
                        ? string.Empty
                        : new KeyGesture(Key.None, mouse.Modifiers).GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentUICulture);
                    string action = Properties.Resources.ResourceManager.GetString("MouseAction_" + mouse.MouseAction) ?? mouse.MouseAction.ToString();
                    return string.IsNullOrEmpty(modifiers) ? action : modifiers.TrimEnd('+') + "+" + action;
                default:
                    return gesture?.ToString();
            }
        }

        #endregion

        #region Windows

        /// <summary>The active window of the application, else its main window.</summary>
        public static Window GetCurrentWindow()
        {
            var application = System.Windows.Application.Current;
            if (application == null)
            {
                return null;
            }
            return application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
        }

        /// <summary>The working area (without the task bar) of the screen that shows most of the window.</summary>
        public static Rectangle GetScreenBounds(this Window window)
        {
            Rect area = SystemParameters.WorkArea;
            IntPtr handle = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
            var info = new MonitorInfo { Size = Marshal.SizeOf<MonitorInfo>() };
            if (handle != IntPtr.Zero && GetMonitorInfo(MonitorFromWindow(handle, 2), ref info))
            {
                var source = PresentationSource.FromVisual(window);
                Matrix toDevice = source?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
                area = new Rect(toDevice.Transform(new Point(info.WorkLeft, info.WorkTop)),
                    toDevice.Transform(new Point(info.WorkRight, info.WorkBottom)));
            }
            return new Rectangle((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);
        }

        /// <summary>A window of <typeparamref name="T"/> that shows the view, titled by its view model.</summary>
        public static T CreateWindow<T>(this ViewHost host, Window owner, bool showInTaskbar, double width, double height, ResizeMode resizeMode,
            WindowStyle windowStyle, SizeToContent sizeToContent, WindowStartupLocation startupLocation) where T : Window, new()
        {
            var window = CreateWindow<T>(host, null, null, owner, showInTaskbar, width, height, resizeMode, windowStyle, sizeToContent, startupLocation);
            if (host?.ViewModel != null)
            {
                host.ViewModel.SetupWindow(window);
            }
            return window;
        }

        /// <summary>A window of <typeparamref name="T"/> that shows the view with the given title and icon.</summary>
        public static T CreateWindow<T>(this ViewHost host, string title, ImageSource icon, Window owner, bool showInTaskbar, double width, double height,
            ResizeMode resizeMode, WindowStyle windowStyle, SizeToContent sizeToContent, WindowStartupLocation startupLocation) where T : Window, new()
        {
            return CreateWindow<T>((object)host, title, icon, owner, showInTaskbar, width, height, resizeMode, windowStyle, sizeToContent, startupLocation);
        }

        /// <summary>
        /// A window of <typeparamref name="T"/> with <paramref name="content"/>; a width or height
        /// of 0 leaves it to the content.
        /// </summary>
        public static T CreateWindow<T>(object content, string title, ImageSource icon, Window owner, bool showInTaskbar, double width, double height,
            ResizeMode resizeMode, WindowStyle windowStyle, SizeToContent sizeToContent, WindowStartupLocation startupLocation) where T : Window, new()
        {
            var window = new T
            {
                Content = content,
                ShowInTaskbar = showInTaskbar,
                ResizeMode = resizeMode,
                WindowStyle = windowStyle,
                SizeToContent = sizeToContent,
                WindowStartupLocation = startupLocation,
            };
            if (title != null)
            {
                window.Title = title;
            }
            if (icon != null)
            {
                window.Icon = icon;
            }
            if (width > 0)
            {
                window.Width = width;
            }
            if (height > 0)
            {
                window.Height = height;
            }
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            return window;
        }

        /// <summary>
        /// Closes the window of the element, with <paramref name="result"/> as the dialog result of
        /// a modal one; false when the element is in no window.
        /// </summary>
        public static bool CloseParentWindow(this DependencyObject obj, bool? result)
        {
            Window window = obj as Window ?? obj.FindParent<Window>() ?? (obj != null ? Window.GetWindow(obj) : null);
            if (window == null)
            {
                return false;
            }
            if (result != null && ComponentDispatcher.IsThreadModal)
            {
                try
                {
                    window.DialogResult = result;
                    return true;
                }
                catch (InvalidOperationException)
                {
                    // Not shown as a dialog.
                }
            }
            window.Close();
            return true;
        }

        /// <summary>
        /// Makes closing the main window close the documents of <paramref name="documents"/> first,
        /// asking to save the changed ones (cancelling keeps the window open); with
        /// <paramref name="register"/> false, the window closes without asking.
        /// </summary>
        public static void RegisterCloseHandlers(bool register, System.Windows.Application application, DocumentsViewModel documents)
        {
            Window window = application?.MainWindow;
            if (window == null || documents == null)
            {
                return;
            }
            _closingDocuments = documents;
            window.Closing -= OnMainWindowClosing;
            if (register)
            {
                window.Closing += OnMainWindowClosing;
            }
        }

        private static DocumentsViewModel _closingDocuments;

        private static void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            var close = _closingDocuments?.Commands.FirstOrDefault("Close");
            if (close == null)
            {
                return;
            }
            foreach (var document in _closingDocuments.Model.Where(d => d.IsChanged).ToList())
            {
                close.Execute(document);
                if (_closingDocuments.Model.Contains(document))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MonitorInfo
        {
            public int Size;
            public int Left, Top, Right, Bottom;
            public int WorkLeft, WorkTop, WorkRight, WorkBottom;
            public int Flags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info);

        #endregion

        #region Application

        /// <summary>
        /// Reads the program's name and the offered and chosen cultures from the settings;
        /// with <paramref name="useSystemCulture"/> the chosen culture is ignored.
        /// </summary>
        public static void InitApplicationAndInfo(SettingsBase settings, bool useSystemCulture)
        {
            ValidationHelper.ValidateNonNullArgument(settings, nameof(settings));
            InitAppInfo(settings);
            string names = settings["UICultureNames"] as string;
            if (!string.IsNullOrWhiteSpace(names))
            {
                CultureSelector.UsableCultureNames = names.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (!useSystemCulture)
            {
                CultureSelector.InitialCultureName = settings["UICultureName"] as string;
            }
        }

        /// <summary>Takes the program's name from the settings when they give one.</summary>
        public static void InitAppInfo()
        {
            InitAppInfo(Properties.Settings.Default);
        }

        private static void InitAppInfo(SettingsBase settings)
        {
            string name = settings["ApplicationInfo_Name"] as string;
            if (!string.IsNullOrEmpty(name))
            {
                ApplicationInfo.Instance.Name = name;
            }
        }

        /// <summary>Remembers the chosen culture for the next start.</summary>
        public static void StoreCultureSelectorData()
        {
            var culture = CultureSelector.Instance?.Culture;
            if (culture != null)
            {
                Properties.Settings.Default.UICultureName = culture.Name;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Asks (with <paramref name="question"/>, by default the resources' question) whether to
        /// restart the program; on yes starts it again with <paramref name="arguments"/> and ends
        /// this one.
        /// </summary>
        public static void RestartCurrentProcessWithQuestion(string caption, string question, string arguments)
        {
            var answer = MessageBox.Show(question ?? Properties.Resources.RestartProgramQuestion, caption,
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer != MessageBoxResult.Yes)
            {
                return;
            }
            Process.Start(new ProcessStartInfo(ApplicationInfo.Instance.Path, arguments ?? string.Empty) { UseShellExecute = false });
            System.Windows.Application.Current?.Shutdown();
        }

        /// <summary>The installed .NET runtimes, for bug reports.</summary>
        public static string GetFramewordsFromRegistry()
        {
            var frameworks = new List<string> { RuntimeInformation.FrameworkDescription };
            if (OperatingSystem.IsWindows())
            {
                using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
                if (key != null)
                {
                    frameworks.AddRange(key.GetSubKeyNames().Where(n => n.StartsWith("v")));
                }
            }
            return string.Join(", ", frameworks);
        }

        #endregion

        #region XML

        /// <summary>Registers the activators and parsers of this assembly's stored types with a reader.</summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            activators[typeof(UserSettings.ColumnsSizeUserSettings).ToString()] = new UserSettings.ColumnsSizeUserSettings.Activator();
            activators[typeof(UserSettings.GridSettings).ToString()] = new UserSettings.GridSettings.Activator();
            activators[typeof(UserSettings.PropertyTableSettings).ToString()] = new UserSettings.PropertyTableSettings.Activator();
            activators[typeof(UserSettings.ToolBarTraySettings).ToString()] = new UserSettings.ToolBarTraySettings.Activator();
            activators[typeof(ImageData).ToString()] = new XML.PngImageSourceActivator();
            parsers.AddEnumParser<WindowState>();
            Common.WPF.Helper.AddXMLActivators(version, activators, parsers);
        }

        /// <summary>Registers the writers of this assembly's stored types with a writer.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            writer.AddEnumXmlWriter<WindowState>();
            Common.WPF.Helper.AddXMLSerializators(writer);
        }

        #endregion
    }
}
