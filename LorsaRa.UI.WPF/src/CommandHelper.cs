/*
 * Defines a fixed set of static routed commands, each built from a resource text key, a command
 * name and zero or more default key or mouse gestures, and offers extension methods that attach
 * command and input bindings either to every instance of a type through CommandManager or to one
 * element's own InputBindings. The CommandSource attached property links a ButtonBase or MenuItem
 * to another command source. When that property changes, Register runs in removal mode for the old
 * source. The command, parameter and target are then copied onto the element, and one input
 * binding per gesture of the new routed command is added, on the enclosing menu for menu items.
 * The commands are created once in the static initializer and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.Collections;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Shared routed commands with localized texts and default gestures, plus helpers to register
    /// command and input bindings.
    /// </summary>
    public static class CommandHelper
    {
        /// <summary>
        /// Set has no default gesture, so RegisterInputGesturesFor adds no bindings for it unless
        /// gestures are later added to its InputGestures.
        /// </summary>
        public static readonly RoutedUICommandEx SetCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Set"), null, "Set", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx InsertBeforeCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("InsertBefore"), null, "Insert Before", typeof(CommandHelper), new InputGestureCollection(new InputGesture[0]));
        public static readonly RoutedUICommandEx InsertAfterCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("InsertAfter"), null, "Insert After", typeof(CommandHelper), new InputGestureCollection(new InputGesture[0]));
        /// <summary>
        /// Plain Insert adds, while Ctrl+Insert is the separate gesture of AddToLowerLevel below,
        /// so the two never match the same key press.
        /// </summary>
        public static readonly RoutedUICommandEx AddCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Add"), null, "Add", typeof(CommandHelper), 
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Insert),
                }));
        public static readonly RoutedUICommandEx AddToLowerLevelCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("AddToLowerLevel"), null, "AddToLowerLevel", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Insert, ModifierKeys.Control),
                    }));
        /// <summary>
        /// Apply and OK share the Return key, so where both are bound, the first binding that
        /// handles it wins.
        /// </summary>
        public static readonly RoutedUICommandEx ApplyCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Apply"), null, "Apply", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Return),
                    }));
        /// <summary>
        /// Delete triggers Remove; RemoveAll below has no default gesture and is reached through a
        /// command source or code.
        /// </summary>
        public static readonly RoutedUICommandEx RemoveCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Remove"), null, "Remove", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Delete),
                    }));
        public static readonly RoutedUICommandEx RemoveAllCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("RemoveAll"), null, "RemoveAll", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[0]));
        /// <summary>
        /// Edit also responds to a left double-click, so binding its gestures on a list makes
        /// double-clicking an item edit it.
        /// </summary>
        public static readonly RoutedUICommandEx EditCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Edit"), null, "Edit", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.F2),
                    new MouseGesture(MouseAction.LeftDoubleClick),
                    }));
        /// <summary>
        /// F3 follows Edit's F2, and Properties and Refresh continue with F4 and F5.
        /// </summary>
        public static readonly RoutedUICommandEx ViewCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("View"), null, "View", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.F3),
                    }));
        public static readonly RoutedUICommandEx PropertiesCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Properties"), null, "Properties", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.F4),
                    }));
        public static readonly RoutedUICommandEx RefreshCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Refresh"), null, "Refresh", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.F5),
                    }));
        public static readonly RoutedUICommandEx SelectCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Select"), null, "Select", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx SelectAllCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("SelectAll"), null, "SelectAll", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.A, ModifierKeys.Control),
                    }));
        /// <summary>
        /// Ctrl+Shift+A differs from SelectAll's Ctrl+A only by Shift; a key gesture matches only
        /// the exact modifier set, so holding Shift with Ctrl+A selects none instead of all.
        /// </summary>
        public static readonly RoutedUICommandEx SelectNoneCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("SelectNone"), null, "SelectNone", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.A, ModifierKeys.Control | ModifierKeys.Shift),
                    }));
        public static readonly RoutedUICommandEx InvertSelectionCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("InvertSelection"), null, "InvertSelection", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx SearchCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Search"), null, "Search", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.F, ModifierKeys.Control),
                    }));
        /// <summary>
        /// The movement commands Up, Down, Home and End all require Control, so the plain arrow,
        /// Home and End keys are not gestures of them and stay with the focused control's own
        /// navigation.
        /// </summary>
        public static readonly RoutedUICommandEx UpCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Up"), null, "Up", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Up, ModifierKeys.Control),
                    }));
        public static readonly RoutedUICommandEx DownCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Down"), null, "Down", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Down, ModifierKeys.Control),
                    }));
        /// <summary>
        /// The text resource key differs from the command name here and for End.
        /// </summary>
        public static readonly RoutedUICommandEx HomeCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("ToHome"), null, "Home", typeof(CommandHelper),
                        new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Home, ModifierKeys.Control),
                    }));
        public static readonly RoutedUICommandEx EndCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("ToEnd"), null, "End", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.End, ModifierKeys.Control),
                    }));
        public static readonly RoutedUICommandEx ClearCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Clear"), null, "Clear", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        /// <summary>
        /// Clone uses the "Copy" text resource.
        /// </summary>
        public static readonly RoutedUICommandEx CloneCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Copy"), null, "Clone", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx CloseCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Close"), null, "Close", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        /// <summary>
        /// Escape is the default gesture; unlike the neighbouring commands, the gestures are passed
        /// as a plain array rather than wrapped in an InputGestureCollection.
        /// </summary>
        public static readonly RoutedUICommandEx CancelCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Cancel"), null, "Cancel", typeof(CommandHelper),
            new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Escape),
                });
        public static readonly RoutedUICommandEx OKCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("OK"), null, "OK", typeof(CommandHelper),
            new InputGestureCollection(
                new InputGesture[]
                {
                    new KeyGesture(System.Windows.Input.Key.Return),
                    }));
        /// <summary>
        /// CollapseAll, ExpandAll and Back have no default gestures.
        /// </summary>
        public static readonly RoutedUICommandEx CollapseAllCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("CollapseAll"), null, "CollapseAll", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx ExpandAllCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("ExpandAll"), null, "ExpandAll", typeof(CommandHelper), System.Array.Empty<InputGesture>());
        public static readonly RoutedUICommandEx BackCommand = new RoutedUICommandEx(
            ResourceValue<string>.GetValue("Back"), null, "Back", typeof(CommandHelper), System.Array.Empty<InputGesture>());

        /// <summary>
        /// Registers the binding for every instance of T; class bindings cannot be removed again.
        /// </summary>
        public static void RegisterFor<T>(this CommandBinding commandBinding)
        {
            // The binding also applies to types derived from T, because class bindings are
            // consulted for each type up the class hierarchy of the element handling the routed
            // command.
            CommandManager.RegisterClassCommandBinding(typeof(T), commandBinding);

        }

        /// <summary>
        /// Returns the element's own input binding collection; throws for anything that is not a
        /// UIElement, UIElement3D or ContentElement.
        /// </summary>
        public static InputBindingCollection InputBindings(this DependencyObject element)
        {
            // A null element is rejected here, before any type check.
            ValidationHelper.ValidateNonNullArgument(element, nameof(element));

            InputBindingCollection result;
            // The three WPF element bases each declare their own InputBindings property with no
            // shared interface, so the object is matched against each in turn.
            if (element is UIElement uie)
            {
                result = uie.InputBindings;
            }
            else if (element is UIElement3D uie3D)
            {
                result = uie3D.InputBindings;
            }
            else if (element is ContentElement ce)
            {
                result = ce.InputBindings;
            }
            else
            {
                // Other DependencyObjects, such as Freezables, have no input bindings at all.
                throw new ArgumentException("Element must be UIElement or UIElement3D or ContentElement", nameof(element));
            }

            return result;
        }

        /// <summary>
        /// Like the CommandBinding overload, this registers for every instance of T and its
        /// subclasses, with no way to undo it.
        /// </summary>
        public static void RegisterFor<T>(this InputBinding inputBinding)
        {
            CommandManager.RegisterClassInputBinding(typeof(T), inputBinding);
        }

        /// <summary>
        /// Turns each default gesture of the command into a class-wide input binding for T, sharing
        /// one parameter and target.
        /// </summary>
        public static void RegisterInputGesturesFor<T>(this RoutedCommand command, object commandParameter = null, IInputElement commandTarget = null)
        {
            ValidationHelper.ValidateNonNullArgument(command, nameof(command));
            // Cast is needed because InputGestureCollection is non-generic, and the lazy Select
            // creates each InputBinding just before it is registered. A command with no gestures
            // registers nothing, and all bindings made here share the same parameter and target
            // objects by reference.
            foreach (var x in command.InputGestures.Cast<InputGesture>().Select(g => new InputBinding(command, g)
                                                                                        {
                                                                                            CommandParameter = commandParameter,
                                                                                            CommandTarget = commandTarget,
                                                                                        }))
            {
                x.RegisterFor<T>();
            }
        }

        /// <summary>
        /// Adds or removes the binding on a single element instead of on a whole class.
        /// </summary>
        public static void RegisterFor(this InputBinding inputBinding, DependencyObject element, bool register = true)
        {
            // Only the binding is checked here; the element goes through InputBindings, which also
            // throws for element types without input bindings.
            ValidationHelper.ValidateNonNullArgument(inputBinding, nameof(inputBinding));
            var col = element.InputBindings();
            if (register)
            {
                col.Add(inputBinding);
            }
            else
            {
                // InputBinding does not override Equals, so removal matches the same instance
                // only; the caller must keep the object it registered, since a new binding with
                // the same command and gesture is not found.
                col.Remove(inputBinding);
            }
        }

        /// <summary>
        /// Attached property that copies another command source's command, parameter and target
        /// onto a button or menu item and binds the command's gestures.
        /// </summary>
        public static readonly DependencyProperty CommandSourceProperty = DependencyProperty.RegisterAttached(
            "CommandSource", typeof(ICommandSource), typeof(CommandHelper),
            new UIPropertyMetadata(OnCommandSourceChanged));

        /// <summary>
        /// Typed getter and setter for the attached property; the value may be any ICommandSource,
        /// for example another button or an InputBinding.
        /// </summary>
        public static ICommandSource GetCommandSource(DependencyObject obj)
        {
            return (ICommandSource)obj.GetValue(CommandSourceProperty);
        }

        public static void SetCommandSource(DependencyObject obj, ICommandSource value)
        {
            obj.SetValue(CommandSourceProperty, value);
        }

        /// <summary>
        /// Runs on every change of the attached value, including a reset to null. In that case the
        /// old bindings go through removal, and the element's command, parameter and target are all
        /// set to null.
        /// </summary>
        private static void OnCommandSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only elements that are themselves command sources are handled; other targets are
            // ignored.
            if (d is not UIElement element || !(element is ICommandSource))
            {
                return;
            }
            // Bindings from the previous source are dropped before the new ones are added, so
            // gestures are never doubled.
            if (e.OldValue is ICommandSource oldCommandSource)
            {
                Register(false, element, oldCommandSource);
            }
            var newValue = e.NewValue as ICommandSource;
            // Runs even when newValue is null. For a command source that is neither ButtonBase nor
            // MenuItem it throws, after the old source's bindings have already been handled.
            SetCommandSourceProperties(element, newValue);
            if (newValue != null)
            {
                Register(true, element, newValue);
            }
        }

        private static void SetCommandSourceProperties(UIElement element, ICommandSource source)
        {
            DependencyProperty commandProperty;
            DependencyProperty commandParameterProperty;
            DependencyProperty commandTargetProperty;
            // ButtonBase covers Button, ToggleButton, RepeatButton and similar controls; MenuItem
            // is checked separately because it does not derive from ButtonBase.
            if (element is System.Windows.Controls.Primitives.ButtonBase)
            {
                commandProperty = System.Windows.Controls.Primitives.ButtonBase.CommandProperty;
                commandParameterProperty = System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty;
                commandTargetProperty = System.Windows.Controls.Primitives.ButtonBase.CommandTargetProperty;
            }
            else if (element is System.Windows.Controls.MenuItem)
            {
                commandProperty = System.Windows.Controls.MenuItem.CommandProperty;
                commandParameterProperty = System.Windows.Controls.MenuItem.CommandParameterProperty;
                commandTargetProperty = System.Windows.Controls.MenuItem.CommandTargetProperty;
            }
            else
            {
                // Only these two types expose the three command properties used here.
                throw new ArgumentException("CommandHelper.CommandSource can be set only to ButtonBase or MenuItem.", nameof(element));
            }
            // The null-conditional accesses write null into all three properties when source is
            // null, which clears what an earlier source copied in.
            element.SetValue(commandParameterProperty, source?.CommandParameter);
            element.SetValue(commandTargetProperty, source?.CommandTarget);
            // The command is set last so it is evaluated with its parameter and target already in
            // place.
            element.SetValue(commandProperty, source?.Command);
        }

        /// <summary>
        /// Adds one input binding per gesture of a routed command, or removes them; non-routed
        /// commands are skipped.
        /// </summary>
        private static void Register(bool register, UIElement element, ICommandSource commandSource)
        {
            // Only RoutedCommand carries InputGestures, so a plain ICommand or a null command
            // returns here and leaves the element's bindings untouched.
            if (commandSource.Command is not RoutedCommand command)
            {
                return;
            }

            // Gestures of a menu item are bound on its menu, since a closed item never receives
            // keyboard input.
            if (element is System.Windows.Controls.MenuItem)
            {
                // When no MenuBase ancestor is found, the bindings stay on the item itself.
                var menu = Helper.FindParent<System.Windows.Controls.Primitives.MenuBase>(element);
                if (menu != null)
                {
                    element = menu;
                }
            }
            var inputBindings = element.InputBindings;
            // Each gesture gets its own binding; for Edit, with F2 and a left double-click, two
            // bindings are added to the collection.
            foreach (InputGesture inputGesture in command.InputGestures)
            {
                if (register)
                {
                    // The binding invokes the command itself, not the source, and takes the
                    // parameter and target as they are at this moment; later changes on the source
                    // are not reflected in it.
                    var inputBinding = new InputBinding(commandSource.Command, inputGesture)
                        {
                            CommandParameter = commandSource.CommandParameter,
                            CommandTarget = commandSource.CommandTarget
                        };
                    inputBindings.Add(inputBinding);
                }
                else
                {
                    // The removal predicate is handed to the collection helper once per gesture of
                    // the command.
                    LorsaRa.Common.Collections.Helper.Remove(inputBindings, b => b is ICommandSource source && source.Equals(commandSource));
                }
            }
        }
    }
}
