/*
 * Connects WPF element events to view-model ICommand objects through attached dependency
 * properties, so XAML can send mouse, key, focus, lifetime, selection, drag and scroll events to
 * commands. Setting a property runs its change callback, which subscribes a static handler on that
 * element. Later, the handler reads the property back from the sender, calls CanExecute and then
 * Execute. Per-element state lives only in the attached values and event subscriptions; the class
 * has no fields beyond the property keys. Drag targets delegate to an IDragDropTarget and scroll
 * their container near its edges, and ScrollToItem acts once and then clears itself.
 */
using LorsaRa.Common.MVVM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LorsaRa.UI.WPF.MVVM
{
    /// <summary>
    /// All members are static; the class is the owner type that every attached property below is
    /// registered against.
    /// </summary>
    public class Behaviour
    {
        /// <summary>
        /// Each registration names the static callback that WPF calls whenever the attached value
        /// changes on an element, including the first assignment and a reset to null. That callback
        /// is the only place event subscription happens, so a property registered without one is
        /// plain storage.
        /// </summary>
        public static readonly DependencyProperty MouseEnterCommandProperty = DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(MouseEnterCommandChanged));
        public static readonly DependencyProperty MouseLeaveCommandProperty = DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(MouseLeaveCommandChanged));
        /// <summary>
        /// Works on any UIElement: Controls use their own MouseDoubleClick event, and other
        /// elements fall back to MouseDown filtered by click count.
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickedCommandProperty = DependencyProperty.RegisterAttached("MouseDoubleClickedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(MouseDoubleClickedCommandChanged));
        public static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.RegisterAttached("MouseUpCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(MouseUpCommandChanged));
        public static readonly DependencyProperty MouseDownCommandProperty = DependencyProperty.RegisterAttached("MouseDownCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(MouseDownCommandChanged));
        public static readonly DependencyProperty KeyUpCommandProperty = DependencyProperty.RegisterAttached("KeyUpCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(KeyUpCommandChanged));
        public static readonly DependencyProperty KeyDownCommandProperty = DependencyProperty.RegisterAttached("KeyDownCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(KeyDownCommandChanged));
        public static readonly DependencyProperty PreviewKeyDownCommandProperty = DependencyProperty.RegisterAttached("PreviewKeyDownCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(PreviewKeyDownCommandChanged));
        /// <summary>
        /// Listens to a routed event defined in PropertyDefinitions.PropertyTable rather than to a
        /// built-in WPF event, so it only fires where that event is raised.
        /// </summary>
        public static readonly DependencyProperty RowDoubleClickedCommandProperty = DependencyProperty.RegisterAttached("RowDoubleClickedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(RowDoubleClickedCommandChanged));
        /// <summary>
        /// Has no change callback; OnRowDoubleClicked reads it at event time, and when it is null
        /// the routed event args go to the command instead.
        /// </summary>
        public static readonly DependencyProperty RowDoubleClickedCommandParameterProperty = DependencyProperty.RegisterAttached("RowDoubleClickedCommandParameter", typeof(object), typeof(Behaviour),
        new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ComboBoxOpenedCommandProperty = DependencyProperty.RegisterAttached("ComboBoxOpenedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(ComboBoxOpenedCommandChanged));
        public static readonly DependencyProperty GotFocusCommandProperty = DependencyProperty.RegisterAttached("GotFocusCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(GotFocusCommandChanged));
        public static readonly DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(LoadedCommandChanged));
        public static readonly DependencyProperty UnloadedCommandProperty = DependencyProperty.RegisterAttached("UnloadedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(UnloadedCommandChanged));
        public static readonly DependencyProperty InitializedCommandProperty = DependencyProperty.RegisterAttached("InitializedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(InitializedCommandChanged));
        public static readonly DependencyProperty LostFocusCommandProperty = DependencyProperty.RegisterAttached("LostFocusCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(LostFocusCommandChanged));
        /// <summary>
        /// Runs its command when the left button is pressed on the element and the pointer then
        /// leaves the element while still held, passing the element's DataContext.
        /// </summary>
        public static readonly DependencyProperty DragStartCommandProperty = DependencyProperty.RegisterAttached("DragStartCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(OnDragStartCommandChanged));

        /// <summary>
        /// Typed as IDragDropTarget rather than ICommand: one object supplies separate commands for
        /// enter, leave, over and drop, plus the factory that builds the drop payload.
        /// </summary>
        public static readonly DependencyProperty DragDropTargetProperty = DependencyProperty.RegisterAttached("DragDropTarget", typeof(IDragDropTarget), typeof(Behaviour),
        new FrameworkPropertyMetadata(OnDragDropTargetChanged));

        public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.RegisterAttached("SelectionChangedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(SelectionChangedCommandChanged));

        public static readonly DependencyProperty SelectedCellsChangedCommandProperty = DependencyProperty.RegisterAttached("SelectedCellsChangedCommand", typeof(ICommand), typeof(Behaviour),
        new FrameworkPropertyMetadata(SelectedCellsChangedCommandChanged));

        /// <summary>
        /// Typed as object and holding an item to bring into view; the callback clears it after
        /// use, so it behaves as a one-shot request rather than a lasting state.
        /// </summary>
        public static readonly DependencyProperty ScrollToItemProperty = DependencyProperty.RegisterAttached(
            "ScrollToItem",
            typeof(object),
            typeof(Behaviour),
            new PropertyMetadata(null, OnScrollToItemChanged));

        public static void SetMouseEnterCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseEnterCommandProperty, value);
        }
        /// <summary>
        /// The handlers call this getter on the sender for every event, so a binding that swaps the
        /// command is picked up at the next event without resubscribing.
        /// </summary>
        public static ICommand GetMouseEnterCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseEnterCommandProperty);
        }
        /// <summary>
        /// Every command property follows the same pattern. A non-null command subscribes the
        /// static handler, and null unsubscribes it. The handler is removed before it is added,
        /// so replacing one command with another keeps a single subscription. The handler always reads the
        /// current property value, so it uses the latest command.
        /// </summary>
        private static void MouseEnterCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast makes FrameworkElement a precondition; attaching this property to any other
            // DependencyObject throws InvalidCastException in this callback.
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.MouseEnter -= OnMouseEnter;
                element.MouseEnter += OnMouseEnter;
            }
            else
            {
                element.MouseEnter -= OnMouseEnter;
            }
        }
        private static void OnMouseEnter(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // Read from the sender at event time rather than captured when subscribing, because
            // the handler is one static delegate shared by every element that uses the property.
            var command = GetMouseEnterCommand(element);
            // The MouseEventArgs object itself is passed to both CanExecute and Execute, so the
            // view model receives WPF event data; when CanExecute returns false the event is
            // silently skipped.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetMouseLeaveCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseLeaveCommandProperty, value);
        }
        public static ICommand GetMouseLeaveCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseLeaveCommandProperty);
        }
        private static void MouseLeaveCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.MouseLeave -= OnMouseLeave;
                element.MouseLeave += OnMouseLeave;
            }
            else
            {
                element.MouseLeave -= OnMouseLeave;
            }
        }
        /// <summary>
        /// MouseEnter and MouseLeave are direct events raised on the element itself as the pointer
        /// crosses its bounds, not bubbled up from children.
        /// </summary>
        private static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetMouseLeaveCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetMouseDoubleClickedCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseDoubleClickedCommandProperty, value);
        }
        public static ICommand GetMouseDoubleClickedCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseDoubleClickedCommandProperty);
        }
        private static void MouseDoubleClickedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Branches on Control because only Control exposes MouseDoubleClick; a plain UIElement
            // or FrameworkElement such as a Border has no such event.
            if (d is Control)
            {
                var element = d as Control;

                if (e.NewValue is ICommand)
                {
                    element.MouseDoubleClick -= OnControlMouseDoubleClicked;
                    element.MouseDoubleClick += OnControlMouseDoubleClicked;
                }
                else
                {
                    element.MouseDoubleClick -= OnControlMouseDoubleClicked;
                }
            }
            else
            {
                // d is not a Control here; if it is not a UIElement either, there are no mouse
                // events to hook, so the callback returns without subscribing.
                var element = d as UIElement;
                if (element == null)
                {
                    return;
                }

                if (e.NewValue is ICommand)
                {
                    // A plain UIElement gets its double clicks from the MouseDown stream, which
                    // OnUIElementMouseDoubleClicked filters by ClickCount.
                    element.MouseDown -= OnUIElementMouseDoubleClicked;
                    element.MouseDown += OnUIElementMouseDoubleClicked;
                }
                else
                {
                    element.MouseDown -= OnUIElementMouseDoubleClicked;
                }
            }
        }
        private static void OnControlMouseDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // MouseDoubleClick is raised for any mouse button, so this check lets only left-button
            // double clicks reach the command; a right double click is ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                var element = (FrameworkElement)sender;
                var command = GetMouseDoubleClickedCommand(element);
                if (command != null && command.CanExecute(e))
                {
                    command.Execute(e);
                }
            }
        }
        private static void OnUIElementMouseDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // MouseDown fires on every press. In a rapid left-button series the first press
            // reports ClickCount 1, the second 2 and a third 3, so only the second press runs the
            // command.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                var element = (FrameworkElement)sender;
                var command = GetMouseDoubleClickedCommand(element);
                if (command != null && command.CanExecute(e))
                {
                    command.Execute(e);
                }
            }
        }

        public static void SetMouseUpCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseUpCommandProperty, value);
        }
        public static ICommand GetMouseUpCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseUpCommandProperty);
        }
        private static void MouseUpCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.MouseUp -= OnMouseUp;
                element.MouseUp += OnMouseUp;
            }
            else
            {
                element.MouseUp -= OnMouseUp;
            }
        }
        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetMouseUpCommand(element);
            // Runs for any mouse button; the command can inspect ChangedButton in the args it
            // receives to tell them apart.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetMouseDownCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseDownCommandProperty, value);
        }
        public static ICommand GetMouseDownCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseDownCommandProperty);
        }
        private static void MouseDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.MouseDown -= OnMouseDown;
                element.MouseDown += OnMouseDown;
            }
            else
            {
                element.MouseDown -= OnMouseDown;
            }
        }
        /// <summary>
        /// MouseDown bubbles, and controls such as Button mark the press handled, so a command here
        /// may not see presses that land on such children.
        /// </summary>
        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetMouseDownCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetKeyUpCommand(UIElement element, ICommand value)
        {
            element.SetValue(KeyUpCommandProperty, value);
        }
        public static ICommand GetKeyUpCommand(UIElement element)
        {
            return (ICommand)element.GetValue(KeyUpCommandProperty);
        }
        private static void KeyUpCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.KeyUp -= OnKeyUp;
                element.KeyUp += OnKeyUp;
            }
            else
            {
                element.KeyUp -= OnKeyUp;
            }
        }
        private static void OnKeyUp(object sender, KeyEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetKeyUpCommand(element);
            // KeyUp and KeyDown bubble, so keys pressed in a focused child also reach this handler
            // unless the child marked them handled; the command receives the KeyEventArgs and can
            // read Key or set Handled.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetKeyDownCommand(UIElement element, ICommand value)
        {
            element.SetValue(KeyDownCommandProperty, value);
        }
        public static ICommand GetKeyDownCommand(UIElement element)
        {
            return (ICommand)element.GetValue(KeyDownCommandProperty);
        }
        private static void KeyDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                element.KeyDown -= OnKeyDown;
                element.KeyDown += OnKeyDown;
            }
            else
            {
                element.KeyDown -= OnKeyDown;
            }
        }
        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetKeyDownCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetPreviewKeyDownCommand(UIElement element, ICommand value)
        {
            element.SetValue(PreviewKeyDownCommandProperty, value);
        }
        public static ICommand GetPreviewKeyDownCommand(UIElement element)
        {
            return (ICommand)element.GetValue(PreviewKeyDownCommandProperty);
        }
        private static void PreviewKeyDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                // PreviewKeyDown is the tunnelling event raised before KeyDown, so this element
                // sees a key before any descendant, such as a TextBox, gets to handle it.
                element.PreviewKeyDown -= OnPreviewKeyDown;
                element.PreviewKeyDown += OnPreviewKeyDown;
            }
            else
            {
                element.PreviewKeyDown -= OnPreviewKeyDown;
            }
        }
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = GetPreviewKeyDownCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetRowDoubleClickedCommand(UIElement element, ICommand value)
        {
            element.SetValue(RowDoubleClickedCommandProperty, value);
        }
        public static void SetRowDoubleClickedCommandParameter(UIElement element, ICommand value)
        {
            element.SetValue(RowDoubleClickedCommandParameterProperty, value);
        }
        public static ICommand GetRowDoubleClickedCommand(UIElement element)
        {
            return (ICommand)element.GetValue(RowDoubleClickedCommandProperty);
        }
        public static object GetRowDoubleClickedCommandParameter(UIElement element)
        {
            return element.GetValue(RowDoubleClickedCommandParameterProperty);
        }
        private static void RowDoubleClickedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only UIElement is required here, because the routed event is hooked through
            // AddHandler rather than through a CLR event.
            var element = (UIElement)d;

            if (e.NewValue is ICommand)
            {
                // RemoveHandler with a freshly created delegate still matches the earlier one,
                // because delegates to the same static method compare equal.
                element.RemoveHandler(PropertyDefinitions.PropertyTable.RowDoubleClickedEvent, new RoutedEventHandler(OnRowDoubleClicked));
                element.AddHandler(PropertyDefinitions.PropertyTable.RowDoubleClickedEvent, new RoutedEventHandler(OnRowDoubleClicked));
            }
            else
            {
                element.RemoveHandler(PropertyDefinitions.PropertyTable.RowDoubleClickedEvent, new RoutedEventHandler(OnRowDoubleClicked));
            }
        }
        private static void OnRowDoubleClicked(object sender, RoutedEventArgs e)
        {
            var element = (UIElement)sender;
            var command = GetRowDoubleClickedCommand(element);
            // The explicit parameter wins when set, for example a bound item; otherwise the
            // RoutedEventArgs are passed, matching what the other handlers send.
            var param = GetRowDoubleClickedCommandParameter(element) ?? e;

            if (command != null && command.CanExecute(param))
            {
                command.Execute(param);
            }

        }

        public static void SetComboBoxOpenedCommand(UIElement element, ICommand value)
        {
            element.SetValue(ComboBoxOpenedCommandProperty, value);
        }
        public static ICommand ComboBoxOpenedCommand(UIElement element)
        {
            return (ICommand)element.GetValue(ComboBoxOpenedCommandProperty);
        }
        private static void ComboBoxOpenedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ComboBox exposes DropDownOpened; on any other element the value is stored but
            // the callback returns and nothing is hooked.
            var element = d as ComboBox;
            if (element == null)
            {
                return;
            }

            if (e.NewValue is ICommand)
            {
                element.DropDownOpened -= OnComboBoxDropDownOpened;
                element.DropDownOpened += OnComboBoxDropDownOpened;
            }
            else
            {
                element.DropDownOpened -= OnComboBoxDropDownOpened;
            }
        }
        private static void OnComboBoxDropDownOpened(object sender, EventArgs e)
        {
            var element = (ComboBox)sender;
            var command = ComboBoxOpenedCommand(element);
            // DropDownOpened fires each time the list opens and carries plain EventArgs with no
            // data, so the command acts as a notification.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetGotFocusCommand(UIElement element, ICommand value)
        {
            element.SetValue(GotFocusCommandProperty, value);
        }
        public static ICommand GotFocusCommand(UIElement element)
        {
            return (ICommand)element.GetValue(GotFocusCommandProperty);
        }
        private static void GotFocusCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // GotFocus and LostFocus are bubbling routed events, so this also fires when a
            // descendant gets focus; OriginalSource in the args tells which element it was.
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }

            if (e.NewValue is ICommand)
            {
                element.GotFocus -= OnElementGotFocus;
                element.GotFocus += OnElementGotFocus;
            }
            else
            {
                element.GotFocus -= OnElementGotFocus;
            }
        }
        private static void OnElementGotFocus(object sender, EventArgs e)
        {
            var element = (UIElement)sender;
            var command = GotFocusCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        /// <summary>
        /// Loaded, Unloaded and Initialized are FrameworkElement events, so their setters and
        /// getters take FrameworkElement instead of UIElement.
        /// </summary>
        public static void SetLoadedCommand(FrameworkElement element, ICommand value)
        {
            element.SetValue(LoadedCommandProperty, value);
        }
        public static ICommand LoadedCommand(FrameworkElement element)
        {
            return (ICommand)element.GetValue(LoadedCommandProperty);
        }
        private static void LoadedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // If the element is already loaded when the command arrives, its Loaded event has
            // passed, so the command runs at once here. It runs before subscribing, and the
            // subscription below still catches later Loaded events when the element returns to the
            // tree.
            if (element.IsLoaded && e.NewValue is ICommand)
            {
                var command = e.NewValue as ICommand;
                // Built to resemble the real event, with LoadedEvent as RoutedEvent and the
                // element as source, so the command can treat both paths alike.
                var args = new RoutedEventArgs(FrameworkElement.LoadedEvent, d);
                if (command.CanExecute(args))
                {
                    command.Execute(args);
                }
            }

            if (e.NewValue is ICommand)
            {
                element.Loaded -= OnElementLoaded;
                element.Loaded += OnElementLoaded;
            }
            else
            {
                element.Loaded -= OnElementLoaded;
            }
        }
        /// <summary>
        /// Every later Loaded event runs the command again, so an element loaded several times, for
        /// example content in a tab that is switched away and back, executes it each time.
        /// </summary>
        private static void OnElementLoaded(object sender, EventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = LoadedCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetUnloadedCommand(FrameworkElement element, ICommand value)
        {
            element.SetValue(UnloadedCommandProperty, value);
        }
        public static ICommand UnloadedCommand(FrameworkElement element)
        {
            return (ICommand)element.GetValue(UnloadedCommandProperty);
        }
        private static void UnloadedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Unloaded runs the command each time the element leaves the loaded tree; no immediate
            // run is attempted when the command is set.
            if (e.NewValue is ICommand)
            {
                element.Unloaded -= OnElementUnloaded;
                element.Unloaded += OnElementUnloaded;
            }
            else
            {
                element.Unloaded -= OnElementUnloaded;
            }
        }
        private static void OnElementUnloaded(object sender, EventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = UnloadedCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetInitializedCommand(FrameworkElement element, ICommand value)
        {
            element.SetValue(InitializedCommandProperty, value);
        }
        public static ICommand InitializedCommand(FrameworkElement element)
        {
            return (ICommand)element.GetValue(InitializedCommandProperty);
        }
        private static void InitializedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Initialized is raised once per element, so once IsInitialized is true a subscription
            // would never fire; the command then runs immediately and no handler is attached.
            // Before that point the handler waits for the event.
            var command = e.NewValue as ICommand;
            if (command != null)
            {
                if (element.IsInitialized)
                {
                    // The parameter is the element itself, not event args, in both the immediate
                    // path and the deferred path through OnElementInitialized.
                    if (command.CanExecute(element))
                    {
                        command.Execute(element);
                    }
                }
                else
                {
                    element.Initialized -= OnElementInitialized;
                    element.Initialized += OnElementInitialized;
                }
            }
            else
            {
                element.Initialized -= OnElementInitialized;
            }
        }
        private static void OnElementInitialized(object sender, EventArgs e)
        {
            var element = (FrameworkElement)sender;
            var command = InitializedCommand(element);
            if (command != null && command.CanExecute(element))
            {
                command.Execute(element);
            }
        }

        public static void SetLostFocusCommand(UIElement element, ICommand value)
        {
            element.SetValue(LostFocusCommandProperty, value);
        }
        public static ICommand LostFocusCommand(UIElement element)
        {
            return (ICommand)element.GetValue(LostFocusCommandProperty);
        }
        private static void LostFocusCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }

            // Same pattern as GotFocus; LostFocus also bubbles from descendants that lose focus.
            if (e.NewValue is ICommand)
            {
                element.LostFocus -= OnElementLostFocus;
                element.LostFocus += OnElementLostFocus;
            }
            else
            {
                element.LostFocus -= OnElementLostFocus;
            }
        }
        private static void OnElementLostFocus(object sender, EventArgs e)
        {
            var element = (UIElement)sender;
            var command = LostFocusCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetDragStartCommand(UIElement element, ICommand value)
        {
            element.SetValue(DragStartCommandProperty, value);
        }
        public static ICommand GetDragStartCommand(UIElement element)
        {
            return (ICommand)element.GetValue(DragStartCommandProperty);
        }
        private static void OnDragStartCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is ICommand)
            {
                // Preview events tunnel, so the press and release are seen even when a child marks
                // the bubbling button events handled. Only press and release are hooked here; the
                // MouseLeave handler is attached per press.
                element.PreviewMouseLeftButtonDown -= OnDragStartMouseLeftButtonDown;
                element.PreviewMouseLeftButtonDown += OnDragStartMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp -= OnDragStartMouseLeftButtonUp;
                element.PreviewMouseLeftButtonUp += OnDragStartMouseLeftButtonUp;
            }
            else
            {
                // Also removes a MouseLeave handler a press may have left attached, so a pending
                // drag cannot run after the command is cleared.
                element.PreviewMouseLeftButtonDown -= OnDragStartMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp -= OnDragStartMouseLeftButtonUp;
                element.MouseLeave -= OnDragStartMouseLeave;
            }
        }

        /// <summary>
        /// Arms the drag: until release or leave, the pointer leaving the element counts as the
        /// start of a drag.
        /// </summary>
        private static void OnDragStartMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            (sender as FrameworkElement).MouseLeave += OnDragStartMouseLeave;
        }

        /// <summary>
        /// Disarms on release inside the element, so a plain click never runs the command.
        /// </summary>
        private static void OnDragStartMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            (sender as FrameworkElement).MouseLeave -= OnDragStartMouseLeave;
        }

        private static void OnDragStartMouseLeave(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            // The handler removes itself first, so one press yields at most one command run even
            // if the pointer re-enters and leaves again.
            element.MouseLeave -= OnDragStartMouseLeave;

            // If the button is no longer down when the pointer leaves, the handler only disarms
            // and no drag starts.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var command = GetDragStartCommand(element);
                // Passes the DataContext rather than the event args, so the view model receives
                // the data object behind the pressed element.
                if (command != null && command.CanExecute(element.DataContext))
                {
                    command.Execute(element.DataContext);
                }
            }
        }

        public static void SetDragDropTarget(UIElement element, IDragDropTarget value)
        {
            element.SetValue(DragDropTargetProperty, value);
        }
        public static IDragDropTarget GetDragDropTarget(UIElement element)
        {
            return (IDragDropTarget)element.GetValue(DragDropTargetProperty);
        }
        private static void OnDragDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            if (e.NewValue is IDragDropTarget)
            {
                // WPF raises DragEnter, DragOver, DragLeave and Drop only on elements with
                // AllowDrop true, so it is set whenever a target is attached.
                element.AllowDrop = true;
                element.DragOver -= OnDragOver;
                element.DragOver += OnDragOver;
                element.DragEnter -= OnDragEnter;
                element.DragEnter += OnDragEnter;
                element.DragLeave -= OnDragLeave;
                element.DragLeave += OnDragLeave;
                element.Drop -= OnDragDrop;
                element.Drop += OnDragDrop;
            }
            else
            {
                element.DragEnter -= OnDragEnter;
                element.DragLeave -= OnDragLeave;
                element.DragOver -= OnDragOver;
                element.Drop -= OnDragDrop;
            }
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var target = GetDragDropTarget(element);
            // A null target gives a null command through ?. and TryExecute returns at once,
            // leaving the event unhandled.
            TryExecute(e, target?.DragEnterCommand);
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var target = GetDragDropTarget(element);
            TryExecute(e, target?.DragLeaveCommand);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var target = GetDragDropTarget(element);
            TryExecute(e, target?.DragOverCommand);

            // Runs after the command on every DragOver, whether or not the command accepted, and
            // DragOver repeats while the pointer is over the element, so holding a drag near a
            // list edge keeps scrolling it line by line.
            EnsureScroll(element);
        }

        private static void OnDragDrop(object sender, DragEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var target = GetDragDropTarget(element);

            // Drop does not use TryExecute: the payload comes from CreateDragDropData, a null
            // payload means the drop is ignored, and Effects and Handled are left as they are.
            if (target != null)
            {
                var command = target.DragDropCommand;
                if (command != null)
                {
                    var arg = target.CreateDragDropData(e);
                    if (arg != null && command.CanExecute(arg))
                    {
                        command.Execute(arg);
                    }
                }
            }
        }

        private static void TryExecute(DragEventArgs e, ICommand command)
        {
            if (command == null)
            {
                return;
            }
            // Converts the WPF args into the object the command receives; that object is also the
            // one whose Operation is read back after Execute.
            var arg = Helper.Convert(e);
            if (command.CanExecute(arg))
            {
                command.Execute(arg);
                // The Operation left on the argument after Execute is turned back into
                // DragDropEffects, which tells the drag source what the drop would do.
                e.Effects = Helper.Convert(arg.Operation);
                // Handled and Effects are set only when the command ran, so a command whose
                // CanExecute returns false leaves the WPF defaults in place.
                e.Handled = true;
            }
        }

        private static void EnsureScroll(FrameworkElement element)
        {
            FrameworkElement parentElement = null;

            // Only items hosted in these containers auto-scroll; for any other element
            // parentElement stays null and the method returns.
            if (element is TreeViewItem)
                parentElement = LorsaRa.UI.WPF.Helper.FindParent<TreeView>(element);
            else if (element is DataGridRow)
                parentElement = LorsaRa.UI.WPF.Helper.FindParent<DataGrid>(element);
            else if (element is ListBoxItem)
                parentElement = LorsaRa.UI.WPF.Helper.FindParent<ListBox>(element);
            else if (element is ListViewItem)
                parentElement = LorsaRa.UI.WPF.Helper.FindParent<ListView>(element);

            if (parentElement == null)
            {
                return;
            }

            var scrollViewer = LorsaRa.UI.WPF.Helper.FindChild<ScrollViewer>(parentElement);
            if (scrollViewer == null)
            {
                return;
            }

            // Expects the ScrollViewer's visual tree to put a Grid directly under it holding a
            // ScrollContentPresenter, as the default WPF template does; with another layout sp is
            // null and no scrolling happens.
            var rootGrid = LorsaRa.UI.WPF.Helper.FindDirectVisualChild<Grid>(scrollViewer);
            var sp = rootGrid == null ? null : LorsaRa.UI.WPF.Helper.FindDirectVisualChild<ScrollContentPresenter>(rootGrid);
            if (sp == null)
            {
                return;
            }

            var elementHeight = element.ActualHeight;
            // For an item with children, such as an expanded TreeViewItem, ActualHeight includes
            // its child items; subtracting the ItemsPresenter height leaves about the header.
            // Example: 120 total with a presenter 96 high gives 24.
            if (element is ItemsControl)
            {
                var header = LorsaRa.UI.WPF.Helper.FindChild<ItemsPresenter>(element);
                if (header != null)
                {
                    elementHeight -= header.ActualHeight;
                }
            }
            // The trigger zone is twice the item height at each edge. Example: elementHeight 24
            // gives 48; with a viewport 400 high the list scrolls up while y is below 48, scrolls
            // down once y plus 24 exceeds 352, and does nothing between.
            var triggerHeight = elementHeight * 2;

            // y is in the ScrollContentPresenter's coordinates, so it is relative to the visible
            // viewport rather than the whole content, and is negative for an item partly scrolled
            // out above.
            var y = element.TranslatePoint(new Point(0, 0), sp).Y;
            if (y < triggerHeight)
            {
                scrollViewer.LineUp();
            }
            else if (y + elementHeight > sp.ActualHeight - triggerHeight)
            {
                scrollViewer.LineDown();
            }
        }

        public static void SetSelectionChangedCommand(Selector element, ICommand value)
        {
            element.SetValue(SelectionChangedCommandProperty, value);
        }
        public static ICommand SelectionChangedCommand(Selector element)
        {
            return (ICommand)element.GetValue(SelectionChangedCommandProperty);
        }
        private static void SelectionChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Selector is the base of ListBox, ComboBox, DataGrid and TabControl; other elements
            // are ignored by the early return.
            var element = d as Selector;
            if (element == null)
            {
                return;
            }

            if (e.NewValue is ICommand)
            {
                element.SelectionChanged -= OnElementSelectionChanged;
                element.SelectionChanged += OnElementSelectionChanged;
            }
            else
            {
                element.SelectionChanged -= OnElementSelectionChanged;
            }
        }
        private static void OnElementSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var element = (Selector)sender;
            var command = SelectionChangedCommand(element);
            // SelectionChanged bubbles, so a nested selector, such as a ComboBox inside a DataGrid
            // cell, also runs this command; the args carry AddedItems, RemovedItems and
            // OriginalSource to tell changes apart.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetSelectedCellsChangedCommand(DataGrid element, ICommand value)
        {
            element.SetValue(SelectedCellsChangedCommandProperty, value);
        }
        public static ICommand SelectedCellsChangedCommand(DataGrid element)
        {
            return (ICommand)element.GetValue(SelectedCellsChangedCommandProperty);
        }
        private static void SelectedCellsChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only DataGrid has SelectedCellsChanged, which reports cell-level changes with
            // AddedCells and RemovedCells instead of row items.
            var element = d as DataGrid;
            if (element == null)
            {
                return;
            }

            if (e.NewValue is ICommand)
            {
                element.SelectedCellsChanged -= OnDataGridSelectedCellsChanged;
                element.SelectedCellsChanged += OnDataGridSelectedCellsChanged;
            }
            else
            {
                element.SelectedCellsChanged -= OnDataGridSelectedCellsChanged;
            }
        }
        private static void OnDataGridSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var element = (DataGrid)sender;
            var command = SelectedCellsChangedCommand(element);
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public static void SetScrollToItem(DependencyObject source, object value)
        {
            source.SetValue(ScrollToItemProperty, value);
        }
        public static object GetScrollToItem(DependencyObject source)
        {
            return source.GetValue(ScrollToItemProperty);
        }
        private static void OnScrollToItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ClearValue below resets the property to its null default, which calls this callback
            // again; returning on null ends that second pass and makes assigning null a no-op.
            if (e.NewValue == null)
            {
                return;
            }

            // ListBox here includes derived types such as ListView. Only a visible control is
            // scrolled at once; an invisible one defers the request until its visibility changes.
            if (d is ListBox)
            {
                var element = d as ListBox;
                if (element.IsVisible)
                {
                    element.ScrollIntoView(e.NewValue);
                }
                else
                {
                    element.IsVisibleChanged -= OnScrollToItemControlIsVisibleChanged;
                    element.IsVisibleChanged += OnScrollToItemControlIsVisibleChanged;
                    // Returns before ClearValue so the pending item stays stored for
                    // OnScrollToItemControlIsVisibleChanged to read.
                    return;
                }
            }
            else if (d is DataGrid)
            {
                var element = d as DataGrid;
                if (element.IsVisible)
                {
                    element.ScrollIntoView(e.NewValue);
                }
                else
                {
                    element.IsVisibleChanged -= OnScrollToItemControlIsVisibleChanged;
                    element.IsVisibleChanged += OnScrollToItemControlIsVisibleChanged;
                    return;
                }
            }

            // Clearing makes the property a one-shot trigger: assigning the same item again later
            // is a new change and scrolls again. Elements that are neither ListBox nor DataGrid
            // reach here directly, so their value is just cleared.
            d.ClearValue(e.Property);
        }
        private static void OnScrollToItemControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                var element = sender as ListBox;
                // Unsubscribes first, so the handler runs once per deferred request; it was
                // attached while the control was not visible, so the change it sees is the control
                // becoming visible.
                element.IsVisibleChanged -= OnScrollToItemControlIsVisibleChanged;

                // Reads the current value rather than a captured one, so if the item was replaced
                // while hidden the latest request wins, and a null value skips the scroll.
                var item = element.GetValue(ScrollToItemProperty);
                if (item != null)
                {
                    element.ScrollIntoView(item);
                }
                // Clearing re-enters OnScrollToItemChanged with null, which returns at once.
                element.ClearValue(ScrollToItemProperty);
            }
            else if (sender is DataGrid)
            {
                // Same steps as the ListBox branch; DataGrid does not derive from ListBox, so it
                // needs its own cast to reach ScrollIntoView.
                var element = sender as DataGrid;
                element.IsVisibleChanged -= OnScrollToItemControlIsVisibleChanged;

                var item = element.GetValue(ScrollToItemProperty);
                if (item != null)
                {
                    element.ScrollIntoView(item);
                }
                element.ClearValue(ScrollToItemProperty);
            }
        }
    }
}
