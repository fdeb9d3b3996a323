using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.UI.WPF;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace LorsaRa.UI.WPF.MVVM
{
    /// <summary>
    /// Represents a helper class for WPF.
    /// </summary>
    public static class Helper
    {
        //Attached properties
        /// <summary>
        /// Identifies the WindowTitle attached dependency property
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty;

        /// <summary>
        /// Identifies the WindowIcon attached dependency property
        /// </summary>
        public static readonly DependencyProperty WindowIconProperty;

        /// <summary>
        /// Identifies the Model internal attached dependency property
        /// </summary>
        public static readonly DependencyProperty ModelProperty;

        /// <summary>
        /// Identifies the ConvertFunc internal attached dependency property
        /// </summary>
        public static readonly DependencyProperty ConvertFuncProperty;

        //Private fields
        private static List<DependencyObject> _viewModels;

        //Constructors
        static Helper()
        {
            // Both window properties default to an empty string, not null.
            WindowTitleProperty = DependencyProperty.RegisterAttached("WindowTitle", typeof(string), typeof(DependencyObject), new PropertyMetadata(string.Empty));
            WindowIconProperty = DependencyProperty.RegisterAttached("WindowIcon", typeof(string), typeof(DependencyObject), new PropertyMetadata(string.Empty));
            // Model and ConvertFunc both rebuild the host's view model through their change
            // callbacks, so the order in which a template sets them does not matter.
            ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(ViewHost), new PropertyMetadata(null, OnModelChanged));
            ConvertFuncProperty = DependencyProperty.RegisterAttached("ConvertFunc", typeof(Func<ViewHost, object, IViewModel>), typeof(ViewHost), new PropertyMetadata(null, OnConvertFuncChanged));
            _viewModels = new List<DependencyObject>();
        }

        //Event handlers
        private static void OnConvertFuncChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting the factory rebuilds the view model even when a view model already exists.
            ModelToViewModel(d as ViewHost);
        }

        private static void OnModelChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            //Don't worry we use it only for view hosts.
            ViewHost host = d as ViewHost;
            // A host that already has a view model gets only its Model changed. A new view model
            // is built only when the host has none.
            if(host.ViewModel != null)
            {
                host.ViewModel.Model = e.NewValue;
            }
            else if(host.AutoClearViewModel && e.OldValue != null && e.NewValue == null)
            {
                //Skip because we clear view model the view model will be collected anyway.
                return;
            }
            else
            {
                // The view model stays null until a ConvertFunc is present.
                ModelToViewModel(host);
            }
        }

        //Private methods
        private static void ModelToViewModel(ViewHost? viewHost)
        {
            if (viewHost is null)
                return;
            // Does nothing without a ConvertFunc, so the Model can arrive first and the view model
            // is built when the factory is set.
            if (viewHost.GetValue(ConvertFuncProperty) is Func<ViewHost, object, IViewModel> convertFunc)
            {
                viewHost.ViewModel = convertFunc(viewHost, viewHost.GetValue(ModelProperty));
            }
        }

        //Public properties
        public static IList<DependencyObject> ViewModels
        {
            get { return _viewModels; }
        }

        //Exctensions.
        /// <summary>
        /// Converts <see cref="IDataObject"/> to <see cref="DataContainer"/> by preserving contents.
        /// </summary>
        /// <param name="dataObject">
        /// Instance of <see cref="IDataObject"/> to convert from.
        /// </param>
        /// <returns>
        /// New instance of <see cref="DataContainer"/> with contents of <paramref name="dataObject"/>.
        /// </returns>
        public static DataContainer Convert(this IDataObject dataObject)
        {
            var container = new DataContainer();
            var formats = dataObject.GetFormats();
            if(formats != null)
            {
                foreach (string format in formats)
                {
                    try
                    {
                        // Any format that throws is logged and skipped, and the rest are still
                        // copied.
                        var data = dataObject.GetData(format);
                        
                        // Unwraps a WeakReference, should a sender store one. A dead
                        // reference becomes null data under the same format, so the format is
                        // kept.
                        if (data is WeakReference)
                        {
                            if ((data as WeakReference).IsAlive)
                                data = (data as WeakReference).Target;
                            else
                                data = null;
                        }
                        container.SetData(format, data);
                    }
                    catch(Exception ex)
                    {
                        ApplicationLog.Instance.AddException(ex);
                    }
                }
            }
            return container;
        }

        /// <summary>
        /// Converts <see cref="DataContainer"/> to <see cref="IDataObject"/> by preserving contents.
        /// </summary>
        /// <param name="dataObject">
        /// Instance of <see cref="DataContainer"/> to convert from.
        /// </param>
        /// <returns>
        /// New instance of <see cref="IDataObject"/> with contents of <paramref name="dataObject"/>.
        /// </returns>
        public static IDataObject Convert(this DataContainer dataObject)
        {
            var obj = new DataObject();
            var formats = dataObject.GetFormats();
            if (formats != null)
            {
                foreach (string format in formats)
                {
                    // Each value is stored as it is, so receivers can read standard formats. Null
                    // values are skipped, because DataObject does not accept them.
                    var value = dataObject.GetData(format);
                    if (value != null)
                        obj.SetData(format, value);
                }
            }
            return obj;
        }

        /// <summary>
        /// Converts <see cref="LorsaRa.Common.MVVM.DragDropOperation"/> to <see cref="DragDropEffects"/>.
        /// </summary>
        /// <param name="operation">
        /// Instance of <see cref="LorsaRa.Common.MVVM.DragDropOperation"/> to convert from.
        /// </param>
        /// <returns>
        /// New instance os <see cref="DragDropEffects"/> with value corresponding to <paramref name="operation"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when supplied <paramref name="operation"/> has value that does not uniquely correspond to value in <see cref="DragDropEffects"/>.
        /// </exception>
        public static DragDropEffects Convert(this LorsaRa.Common.MVVM.DragDropOperation operation)
        {
            switch(operation)
            {
                case LorsaRa.Common.MVVM.DragDropOperation.Copy:
                    return DragDropEffects.Copy;
                case LorsaRa.Common.MVVM.DragDropOperation.Link:
                    return DragDropEffects.Link;
                case LorsaRa.Common.MVVM.DragDropOperation.Move:
                    return DragDropEffects.Move;
                // Unknown maps to None, and None maps back to Unknown.
                case LorsaRa.Common.MVVM.DragDropOperation.Unknown:
                    return DragDropEffects.None;
                default:
                    throw new InvalidOperationException($"Uknown operation value: {operation}.");
            }
        }

        /// <summary>
        /// Converts <see cref="DragDropEffects"/> to <see cref="LorsaRa.Common.MVVM.DragDropOperation"/>.
        /// </summary>
        /// <param name="effects">
        /// Instance of <see cref="DragDropEffects"/> to convert from.
        /// </param>
        /// <returns>
        /// New instance os <see cref="LorsaRa.Common.MVVM.DragDropOperation"/> with value corresponding to <paramref name="effects"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when supplied <paramref name="effects"/> has value that does not uniquely correspond to value in <see cref="LorsaRa.Common.MVVM.DragDropOperation"/>.
        /// </exception>
        public static LorsaRa.Common.MVVM.DragDropOperation Convert(this DragDropEffects effects)
        {
            // When several flags are set, the first match in the order Copy, Link, Move wins.
            // Copy|Move gives Copy.
            if (effects == DragDropEffects.None)
                return LorsaRa.Common.MVVM.DragDropOperation.Unknown;
            if (effects.HasFlag(DragDropEffects.Copy))
                return LorsaRa.Common.MVVM.DragDropOperation.Copy;
            if (effects.HasFlag(DragDropEffects.Link))
                return LorsaRa.Common.MVVM.DragDropOperation.Link;
            if (effects.HasFlag(DragDropEffects.Move))
                return LorsaRa.Common.MVVM.DragDropOperation.Move;
            // Reached only for flags other than Copy, Link and Move, such as Scroll on its own.
            throw new InvalidOperationException($"Uknown effect value: {effects}.");
        }

        /// <summary>
        /// Converts <see cref="DragEventArgs"/> to <see cref="LorsaRa.Common.MVVM.DragDropEventArgs"/>.
        /// </summary>
        /// <param name="e">
        /// Instance of <see cref="DragEventArgs"/> to convert from.
        /// </param>
        /// <returns>
        /// New instance of <see cref="LorsaRa.Common.MVVM.DragDropEventArgs"/> corresponding to <paramref name="e"/>.
        /// </returns>
        public static DragDropEventArgs Convert(this DragEventArgs e)
        {
            DataContainer data = Convert(e.Data);
            LorsaRa.Common.MVVM.DragDropOperation operation = Convert(e.Effects);
            // The position stays (0,0) when the original source is not an IInputElement.
            Point point = default(Point);
            if(e.OriginalSource is IInputElement)
                point = e.GetPosition(e.OriginalSource as IInputElement);
            return new DragDropEventArgs(data, operation, e.Source, e.OriginalSource, point.X, point.Y);
        }

        /// <summary>
        /// Executes a command on the view model of the nearest parent <see cref="ViewHost"/> whose view model is bound to model of type <typeparamref name="M"/>.
        /// </summary>
        /// <typeparam name="M">
        /// Type of model to which the view model is bound.
        /// </typeparam>
        /// <param name="control">
        /// Instance of <see cref="DependencyObject"/> to start search from.
        /// </param>
        /// <param name="commandName">
        /// Name of the command to execute.
        /// </param>
        public static void FireCommandOnParentViewHost<M>(DependencyObject control, string commandName)
        {
            if (control == null)
                return;
            // Matches only hosts whose view model is a ViewModelBase or SimpleViewModelBase of M,
            // so other hosts in between are skipped. A null control or no match does nothing.
            var viewHost = LorsaRa.UI.WPF.Helper.FindParent(control, d => 
            {
                var vm = (d as ViewHost)?.ViewModel;
                return (vm is ViewModelBase<M> || vm is SimpleViewModelBase<M>);
            }) as ViewHost;
            if (viewHost == null)
                return;
            IViewModel? viewModel = viewHost.ViewModel;
            if (viewModel == null)
                return;
            viewModel.ExecuteCommand(commandName);
        }

        public static VM? FindParentViewModel<VM>(this DependencyObject control)
            where VM : class, IViewModel
        {
            ValidationHelper.ValidateNonNullArgument(control, nameof(control));

            // The search goes up from the control. When no host has a view model of type VM the
            // result is null.
            var viewHost = LorsaRa.UI.WPF.Helper.FindParent(control, d => d is ViewHost && (d as ViewHost).ViewModel is VM) as ViewHost;
            if (TypeHelper.IsNull(viewHost))
                return null;
            return viewHost.ViewModel as VM;
        }

        //Selectors.
        /// <summary>
        /// Creates new instance of <see cref="ViewHost"/> as a root element of the <see cref="DataTemplate"/>.
        /// </summary>
        /// <typeparam name="M">
        /// Type of model bound to the returned <see cref="ViewHost"/>.
        /// </typeparam>
        /// <param name="view">
        /// Instance of <see cref="DataTemplate"/> as a view.
        /// </param>
        /// <param name="modelBinding">
        /// Instance of <see cref="BindingBase"/> derived class that holds binding for <see cref="ViewHost.Model"/> property.
        /// </param>
        /// <param name="modelToViewModel">
        /// Instance of <see cref="Func{T, TResult}"/> that implements a delegate that constructs view model.
        /// </param>
        /// <returns>
        /// A fully constructed <see cref="DataTemplate"/>.
        /// </returns>
        public static DataTemplate CreateViewHostTemplate<M>(this DataTemplate view, BindingBase modelBinding, Func<ViewHost, M, IViewModel> modelToViewModel)
        {
            var viewHostTemplate = new DataTemplate();
            viewHostTemplate.VisualTree = new FrameworkElementFactory(typeof(ViewHost));
            viewHostTemplate.VisualTree.SetBinding(ModelProperty, modelBinding);
            // The typed factory is wrapped, because the ConvertFunc property holds a Func of
            // ViewHost and object. A model that is not an M, null included, reaches the factory as
            // default(M).
            viewHostTemplate.VisualTree.SetValue(ConvertFuncProperty, new Func<ViewHost, object, IViewModel>((host, o) => 
            {
                if (o is M)
                    return modelToViewModel(host, (M)o);
                return modelToViewModel(host, default(M));
            }));
            viewHostTemplate.VisualTree.SetValue(ViewHost.ContentTemplateProperty, view);
            // Templated hosts drop their view model when the model goes to null, so OnModelChanged
            // does not rebuild it.
            viewHostTemplate.VisualTree.SetValue(ViewHost.AutoClearViewModelProperty, true);
            return viewHostTemplate;
        }

        /// <summary>
        /// Creates new instance of <see cref="ViewHost"/> as a root element of the <see cref="DataTemplate"/>.
        /// </summary>
        /// <typeparam name="M">
        /// Type of model bound to the returned <see cref="ViewHost"/>.
        /// </typeparam>
        /// <typeparam name="VH">
        /// Specific <see cref="ViewHost"/> derived class.
        /// </typeparam>
        /// <param name="view">
        /// Instance of <see cref="DataTemplate"/> as a view.
        /// </param>
        /// <param name="modelBinding">
        /// Instance of <see cref="BindingBase"/> derived class that holds binding for <see cref="ViewHost.Model"/> property.
        /// </param>
        /// <param name="modelToViewModel">
        /// Instance of <see cref="Func{T, TResult}"/> that implements a delegate that constructs view model.
        /// </param>
        /// <returns>
        /// A fully constructed <see cref="DataTemplate"/>.
        /// </returns>
        public static DataTemplate CreateViewHostTemplate<M,VH>(this DataTemplate view, BindingBase modelBinding, Func<M, IViewModel> modelToViewModel)
            where VH : ViewHost
        {
            var viewHostTemplate = new DataTemplate();
            // VH sets only the element type. The factory does not receive the host.
            viewHostTemplate.VisualTree = new FrameworkElementFactory(typeof(VH));
            viewHostTemplate.VisualTree.SetBinding(ModelProperty, modelBinding);
            viewHostTemplate.VisualTree.SetValue(ConvertFuncProperty, new Func<ViewHost, object, IViewModel>((vh, o) => 
            {
                if (o is M)
                    return modelToViewModel((M)o);
                return modelToViewModel(default(M));
            }));
            viewHostTemplate.VisualTree.SetValue(ViewHost.ContentTemplateProperty, view);
            viewHostTemplate.VisualTree.SetValue(ViewHost.AutoClearViewModelProperty, true);
            return viewHostTemplate;
        }

        /// <summary>
        /// Creates new instance of <see cref="ViewHost"/> as a root element of the <see cref="DataTemplate"/>.
        /// </summary>
        /// <typeparam name="M">
        /// Type of model bound to the returned <see cref="ViewHost"/>.
        /// </typeparam>
        /// <param name="view">
        /// Instance of <see cref="DataTemplate"/> as a view.
        /// </param>
        /// <param name="modelToViewModel">
        /// Instance of <see cref="Func{T, TResult}"/> that implements a delegate that constructs view model.
        /// </param>
        /// <returns>
        /// A fully constructed <see cref="DataTemplate"/>.
        /// </returns>
        public static DataTemplate CreateViewHostTemplate<M>(this DataTemplate view,  Func<ViewHost, M, IViewModel> modelToViewModel)
        {
            // Uses the binding from ValueControl.CreateAssigningEditorBinding for the model.
            return CreateViewHostTemplate(view, ValueControl.CreateAssigningEditorBinding(), modelToViewModel);
        }

        /// <summary>
        /// Creates new instance of <see cref="ViewHost"/> as a root element of the <see cref="DataTemplate"/>.
        /// </summary>
        /// <typeparam name="M">
        /// Type of model bound to the returned <see cref="ViewHost"/>.
        /// </typeparam>
        /// <typeparam name="VM">
        /// Type of view model bound to the <see cref="ViewHost"/>.
        /// </typeparam>
        /// <param name="view">
        /// Instance of <see cref="DataTemplate"/> as a view.
        /// </param>
        /// <param name="modelBinding">
        /// Instance of <see cref="Binding"/> that holds binding for <see cref="ViewHost.Model"/> property.
        /// </param>
        /// <returns>
        /// A fully constructed <see cref="DataTemplate"/>.
        /// </returns>
        public static DataTemplate CreateViewHostTemplate<M, VM>(this DataTemplate view, Binding modelBinding)
            where VM : IViewModel,new()
        {
            // Builds a new VM for each model through the parameterless constructor and gives it
            // the model.
            return CreateViewHostTemplate<M>(view, modelBinding, new Func<ViewHost, M, IViewModel>((host, m) => { VM vm = new VM(); vm.Model = m; return vm; }));
        }

        //Input bindings.
        /// <summary>
        /// Removes all input bindings fromd taht were specifically created for commands.
        /// </summary>
        /// <param name="source">
        /// Instance of <see cref="UIElement"/> where to remove input bindings.
        /// </param>
        public static void RemoveInputBindings(this UIElement source, CommandsCollection commands)
        {
            ValidationHelper.ValidateNonNullArgument(source, nameof(source));
            if (commands == null)
                return;
            // Goes backward so that RemoveAt does not shift the entries still to be checked.
            for (int i = source.InputBindings.Count - 1; i >= 0; i--)
            {
                // Only bindings whose command is a RelayCommandBase in the collection are removed.
                // All other bindings stay.
                if (source.InputBindings[i]?.Command is not RelayCommandBase command)
                    continue;
                if (commands.Contains(command))
                    source.InputBindings.RemoveAt(i);
            }
        }

        /// <summary>
        /// Setups up input binding for <see cref="UIElement"/> and <see cref="ICommand"/>.
        /// </summary>
        /// <param name="target">
        /// Instance of <see cref="UIElement"/> to bind to.
        /// </param>
        /// <param name="command">
        /// Instance of <see cref="ICommand"/> to binbd from.
        /// </param>
        /// <param name="parameter">
        /// Command parameter.
        /// </param>
        public static void SetInputBinding(this UIElement target, ICommand command, object? parameter = null)
        {
            string? GetName()
            {
                // The command's name is the key into the gesture table. A command with no name
                // gets no keyboard gestures.
                if (command is IName)
                    return (command as IName)?.Name;
                if (command is INameDescription)
                    return (command as INameDescription)?.Name;
                return null;
            }
            ValidationHelper.ValidateNonNullArgument(target, nameof(target));
            ValidationHelper.ValidateNonNullArgument(command, nameof(command));
            InputGestureCollection? kbds = null;
            string name = GetName();
            if (!string.IsNullOrEmpty(name))
                kbds = CommandInputBindings.Instance.GetInputGestures(name);

            // With no gestures, the binding uses a default MouseGesture instead. Each call adds
            // bindings, so calling it twice gives duplicates.
            if (kbds == null || kbds.Count == 0)
            {
                InputBinding binding = new InputBinding(command, new MouseGesture());
                binding.CommandParameter = parameter;
                // Frozen bindings cannot be changed afterwards, so the parameter must be set
                // before this.
                if(binding.CanFreeze) 
                    binding.Freeze();
                target.InputBindings.Add(binding);
            }
            else
            {
                for (int i = 0; i < kbds.Count; i++)
                {
                    InputBinding binding = new InputBinding(command, kbds[i]);
                    binding.CommandParameter = parameter;
                    if (binding.CanFreeze)
                        binding.Freeze();
                    target.InputBindings.Add(binding);
                }
            }
        }

        /// <summary>
        /// Setups input bindings for <see cref="UIElement"/> and <see cref="LorsaRa.Common.MVVM.CommandsCollection"/>.
        /// </summary>
        /// <param name="target">
        /// Instance of <see cref="UIElement"/> to bind to.
        /// </param>
        /// <param name="commands">
        /// Instance of <see cref="LorsaRa.Common.MVVM.CommandsCollection"/> to binbd from.
        /// </param>
        public static void SetInputBindings(this UIElement target, CommandsCollection commands)
        {
            ValidationHelper.ValidateNonNullArgument(target, nameof(target));
            if (commands == null)
                return;
            // The count is read once, so commands added to the collection during the loop are not
            // bound.
            int count = commands.Count;
            for (int i = 0; i < count; i++)
            {
                LorsaRa.Common.MVVM.IRelayCommand command = commands[i];
                SetInputBinding(target, command);
            }
        }

        public static void SetWindowData(this IViewModel viewModel, string title, string icon)
        {
            // Does nothing for a view model that is not a DependencyObject, because the attached
            // properties cannot be stored on it.
            if (viewModel is not DependencyObject obj)
                return;
            obj.SetValue(WindowTitleProperty, title);
            obj.SetValue(WindowIconProperty, icon);
        }

        public static void SetupWindow(this IViewModel viewModel, Window window)
        {
            // The bindings use the view model as the source, whatever the window's DataContext is.
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IViewModel.WindowTitle)) { Source = viewModel });
            window.SetBinding(Window.IconProperty, new Binding(nameof(IViewModel.WindowIcon)) 
            { Source = viewModel, Converter = IconProvider.StringToImageSourceConverter.Instance });
        }

        public static void EnsureShortcutsWork(this UIElement element)
        {
            ValidationHelper.ValidateNonNullArgument(element, nameof(element));
            // Removing the handler first makes repeated calls attach it only once.
            element.PreviewKeyDown -= OnPreviewKeyDown;
            element.PreviewKeyDown += OnPreviewKeyDown;
        }

        public static void SetWPFImplementations(INavigationService navigationService)
        {
            ValidationHelper.ValidateNonNullArgument(navigationService, nameof(navigationService));

            // Needs the concrete NavigationService. Any other implementation makes the cast give
            // null and the calls below fail.
            NavigationService service = navigationService as NavigationService;
            (navigationService as NavigationService).SetIsMouseLeftButtonDownImplementation(() => Mouse.LeftButton == MouseButtonState.Pressed);
            service.SetIsMouseRightButtonDownImplementation(() => Mouse.RightButton == MouseButtonState.Pressed);
            service.SetIsMouseMiddleButtonDownImplementation(() => Mouse.MiddleButton == MouseButtonState.Pressed);
            service.SetIsKeyDownImplementation((key) => Keyboard.IsKeyDown(key));

            navigationService.SetShowMessageBoxImplementation((data) =>
            {
                Window window = LorsaRa.UI.WPF.Helper.GetCurrentWindow();
                MessageBoxResult result;
                // With no current window the message box has no owner.
                if (window == null)
                    result = MessageBox.Show(data.Text, data.Caption, Convert(data.Button), Convert(data.Icon), Convert(data.DefaultResult));
                else
                    result = MessageBox.Show(window, data.Text, data.Caption, Convert(data.Button), Convert(data.Icon), Convert(data.DefaultResult));
                return Convert(result);
            });

            navigationService.SetShowSaveDialogImplementation((data) =>
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Title = data.Title;
                dlg.Filter = data.Filter;
                // The save dialog allows a new file name but requires its folder to exist.
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = true;
                dlg.ValidateNames = true;
                dlg.FileName = data.InitialFileName;
                if(!string.IsNullOrEmpty(data.InitialFolder))
                    dlg.InitialDirectory = data.InitialFolder;
                var result = dlg.ShowDialog();
                // Cancel or close gives null. Success gives the path and the chosen filter index.
                if (result == true)
                    return new SaveDialogResult(dlg.FileName, dlg.FilterIndex);
                return null;
            });

            navigationService.SetShowOpenDialogImplementation((data) =>
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.Multiselect = data.AllowMultiSelection;
                dlg.Title = data.Title;
                dlg.Filter = data.Filter;
                dlg.InitialDirectory = data.InitialDirectory;
                // ShowDialog returns null or false on cancel, and both give null here.
                if (dlg.ShowDialog().GetValueOrDefault())
                    return dlg.FileNames;
                return null;
            });

            // The showButton argument is not used.
            navigationService.SetShowSelectFolderDialogImplementation((title, showButton) => 
            {
                Microsoft.Win32.OpenFolderDialog dlg = new Microsoft.Win32.OpenFolderDialog();
                dlg.Title = title;
                if (dlg.ShowDialog().GetValueOrDefault())
                    return dlg.FolderName;
                return null;
            });
        }

        //Converter methods
        internal static MessageBoxButton Convert(BradazaMessageBoxButton button)
        {
            switch(button)
            {
                case BradazaMessageBoxButton.OK:
                    return MessageBoxButton.OK;
                case BradazaMessageBoxButton.OKCancel:
                    return MessageBoxButton.OKCancel;
                case BradazaMessageBoxButton.YesNo:
                    return MessageBoxButton.YesNo;
                case BradazaMessageBoxButton.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                default:
                    // An enum value with no case here throws.
                    throw new Exception();
            }
        }

        internal static MessageBoxImage Convert(BradazaMessageBoxImage image)
        {
            switch(image)
            {
                case BradazaMessageBoxImage.None:
                    return MessageBoxImage.None;
                case BradazaMessageBoxImage.Warning:
                    return MessageBoxImage.Warning;
                case BradazaMessageBoxImage.Error:
                    return MessageBoxImage.Error;
                case BradazaMessageBoxImage.Information:
                    return MessageBoxImage.Information;
                case BradazaMessageBoxImage.Question:
                    return MessageBoxImage.Question;
                default:
                    throw new Exception();
            }
        }

        internal static MessageBoxResult Convert(BradazaMessageBoxResult result)
        {
            switch(result)
            {
                case BradazaMessageBoxResult.None:
                    return MessageBoxResult.None;
                case BradazaMessageBoxResult.OK:
                    return MessageBoxResult.OK;
                case BradazaMessageBoxResult.Cancel:
                    return MessageBoxResult.Cancel;
                case BradazaMessageBoxResult.Yes:
                    return MessageBoxResult.Yes;
                case BradazaMessageBoxResult.No:
                    return MessageBoxResult.No;
                default:
                    throw new Exception();
            }
        }

        internal static BradazaMessageBoxResult Convert(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.None:
                    return BradazaMessageBoxResult.None;
                case MessageBoxResult.OK:
                    return BradazaMessageBoxResult.OK;
                case MessageBoxResult.Cancel:
                    return BradazaMessageBoxResult.Cancel;
                case MessageBoxResult.Yes:
                    return BradazaMessageBoxResult.Yes;
                case MessageBoxResult.No:
                    return BradazaMessageBoxResult.No;
                default:
                    throw new Exception();
            }
        }

        //Private event handlers.
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = sender as UIElement;
            // Acts only when nothing inside the element has logical focus. Focus then moves to the
            // first child ViewHost, so key bindings under it can fire.
            if (FocusManager.GetFocusedElement(element) != null)
                return;
            UIElement? focusElement = LorsaRa.UI.WPF.Helper.FindChild<ViewHost>(element)!;
            focusElement?.Focus();   
        }
    }
}
