/*
 * Extends WPF's routed UI command with a description, a text form of its key gestures and a
 * combined multi-line info text, and supplies shared styles for menu items and buttons that show
 * such commands. Each style is looked up by a component resource key in the current application's
 * resources on first read and then cached in a static field. The toolbar icon style is instead
 * built once from the toolbar's own button style together with the icon style. CreateToolbar and
 * CreateMenu put these cached styles into a new control's resources, so the application's
 * resources should hold them before either is called.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace LorsaRa.UI.WPF
{
    public class RoutedUICommandEx : RoutedUICommand
    {
        public RoutedUICommandEx() { }

        public RoutedUICommandEx(string text, string description, string name, Type ownerType, InputGestureCollection inputGestures) :
            base(text, name, ownerType, inputGestures)
        {
            Description = description;
        }

        /// <summary>
        /// An empty gesture array is passed to the base as null rather than as an empty
        /// InputGestureCollection.
        /// </summary>
        public RoutedUICommandEx(string text, string description, string name, Type ownerType, params InputGesture[] inputGestures) :
            base(text, name, ownerType, (inputGestures.Length == 0) ? null : new InputGestureCollection(inputGestures))
        {
            Description = description;
        }

        /// <summary>
        /// Component resource keys let a resource dictionary define these styles under keys tied to
        /// this type; the style properties below resolve them.
        /// </summary>
        public static ResourceKey MenuItemStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "MenuItemStyle");
        public static ResourceKey MenuItemShortStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "MenuItemShortStyle");

        public static Style MenuItemStyle
        {
            get
            {
                // A lookup happens only while the cache is null and an application exists, and a
                // found style is then kept for the process. If the resource is found but is not a
                // Style, the as-cast leaves null and the next read searches again.
                if (_menuItemStyle == null && Application.Current != null)
                    _menuItemStyle = Application.Current.FindResource(MenuItemStyleKey) as Style;
                    
                return _menuItemStyle;
            }
        }

        public static Style MenuItemShortStyle
        {
            get
            {
                if (_menuItemShortStyle == null && Application.Current != null)
                    _menuItemShortStyle = Application.Current.FindResource(MenuItemShortStyleKey) as Style;

                return _menuItemShortStyle;
            }
        }

        public static ResourceKey ButtonIconStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "ButtonIconStyle");
        public static ResourceKey ButtonIconAndTextStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "ButtonIconAndTextStyle");
        public static ResourceKey ButtonIconAndTextHorizontalStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "ButtonIconAndTextHorizontalStyle");
        public static ResourceKey ButtonTextStyleKey = new ComponentResourceKey(typeof(RoutedUICommandEx), "ButtonTextStyle");

        public static Style ButtonIconStyle
        {
            get
            {
                if (_buttonIconStyle == null && Application.Current != null)
                    _buttonIconStyle = Application.Current.FindResource(ButtonIconStyleKey) as Style;

                return _buttonIconStyle;
            }
        }

        public static Style ButtonTextStyle
        {
            get
            {
                if (_buttonTextStyle == null && Application.Current != null)
                    _buttonTextStyle = Application.Current.FindResource(ButtonTextStyleKey) as Style;

                return _buttonTextStyle;
            }
        }

        public static Style ButtonIconAndTextStyle
        {
            get
            {
                if (_buttonIconAndTextStyle == null && Application.Current != null)
                    _buttonIconAndTextStyle = Application.Current.FindResource(ButtonIconAndTextStyleKey) as Style;

                return _buttonIconAndTextStyle;
            }
        }

        public static Style ButtonIconAndTextHorizontalStyle
        {
            get
            {
                if (_buttonIconAndTextHorizontalStyle == null && Application.Current != null)
                    _buttonIconAndTextHorizontalStyle = Application.Current.FindResource(ButtonIconAndTextHorizontalStyleKey)as Style;

                return _buttonIconAndTextHorizontalStyle;
            }
        }

        public static Style ButtonToolbarIconStyle
        {
            get
            {
                // Built on the first read after ButtonIconStyle resolves: a new Button style based
                // on the toolbar's button style, which is passed to StyleHelper.MergeWith together
                // with the icon style.
                if (_buttonToolbarIconStyle == null && ButtonIconStyle != null)
                {
                    Style buttonIconStyle = ButtonIconStyle;
                    _buttonToolbarIconStyle = new Style(typeof(Button), Application.Current.FindResource(ToolBar.ButtonStyleKey) as Style);
                    StyleHelper.MergeWith(buttonIconStyle, _buttonToolbarIconStyle);
                }

                return _buttonToolbarIconStyle;
            }
        }

        private static Style _menuItemStyle;
        private static Style _menuItemShortStyle;
        private static Style _buttonIconStyle;
        private static Style _buttonIconAndTextStyle;
        private static Style _buttonIconAndTextHorizontalStyle;
        private static Style _buttonTextStyle;
        private static Style _buttonToolbarIconStyle;

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Static, so a change affects the Shortcuts text of every command read afterwards.
        /// </summary>
        public static string ShortcutsDelimiter = " | ";

        public string Shortcuts
        {
            get
            {
                // No gestures gives null rather than an empty string, and InfoText then leaves out
                // the shortcut line. With several gestures the texts are joined in collection
                // order, so gesture texts Ctrl+O and F3 give "Ctrl+O | F3".
                if (InputGestures.Count == 0)
                    return null;

                if (InputGestures.Count == 1)
                    return Helper.GetGestureText(InputGestures[0]);

                StringBuilder sb = new StringBuilder();
                foreach (InputGesture gesture in InputGestures)
                {
                    string gestureText = Helper.GetGestureText(gesture);
                    if (sb.Length > 0)
                        sb.Append(ShortcutsDelimiter);
                    sb.Append(gestureText);
                }
                return sb.ToString();
            }
        }

        public string InfoText
        {
            get
            {
                // Joins up to three lines, Text, Shortcuts and Description, leaving out empty
                // ones. For Text "Open", a single gesture shown as Ctrl+O and no description, the
                // result is "Open" and "Ctrl+O" separated by a newline.
                if (!string.IsNullOrEmpty(Shortcuts))
                {
                    if (!string.IsNullOrEmpty(Description))
                        return Text + '\n' + Shortcuts + '\n' + Description;
                    else
                        return Text + '\n' + Shortcuts;
                }
                else
                {
                    if (!string.IsNullOrEmpty(Description))
                        return Text + '\n' + Description;
                    else
                        return Text;
                }
            }
        }

        private string _description;

        public static ToolBar CreateToolbar(object header, Dock dock)
        {
            ToolBar toolbar = new ToolBar();

            // Continue mode lets Tab move on past the toolbar's last item into the next controls
            // instead of cycling inside the toolbar.
            KeyboardNavigation.SetTabNavigation(toolbar, KeyboardNavigationMode.Continue);

            toolbar.Header = header;
            DockPanel.SetDock(toolbar, dock);

            // Putting ButtonIconStyle under the ToolBar's own style keys replaces the toolbar's
            // built-in look for buttons, toggle buttons, check boxes and radio buttons placed in
            // it. RepeatButton has no such toolbar key, so it gets an implicit style keyed by its
            // type instead.
            toolbar.Resources.Add(typeof(RepeatButton), ButtonIconStyle);
            toolbar.Resources.Add(ToolBar.ButtonStyleKey, ButtonIconStyle);
            toolbar.Resources.Add(ToolBar.ToggleButtonStyleKey, ButtonIconStyle);
            toolbar.Resources.Add(ToolBar.CheckBoxStyleKey, ButtonIconStyle);
            toolbar.Resources.Add(ToolBar.RadioButtonStyleKey, ButtonIconStyle);

            toolbar.Focusable = true;

            return toolbar;
        }

        public static T CreateMenu<T>() where T : MenuBase, new()
        {
            var menu = new T();
            // Keyed by type, this becomes the implicit MenuItem style for every item in the menu,
            // nested ones included, unless an item sets its own style.
            menu.Resources.Add(typeof(MenuItem), MenuItemStyle);

            return menu;
        }
    }
}
