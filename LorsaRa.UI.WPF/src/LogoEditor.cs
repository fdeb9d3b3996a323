/*
 * Lets the user replace or clear an ImageData logo through two routed commands bound on the
 * control. SelectFileCommand loads an image from a file picked in a dialog, and the shared
 * RemoveCommand sets Logo to null. The default style key makes the look come from the theme style
 * for LogoEditor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Input;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.WPF;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Штука, которая позволяет редактировать логотип.
    /// </summary>
    public class LogoEditor : Control
    {
        #region Constructors

        static LogoEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LogoEditor), new FrameworkPropertyMetadata(typeof(LogoEditor)));
        }

        public LogoEditor()
        {
            IsTabStop = false;
            CommandBindings.Add(new CommandBinding(SelectFileCommand,OnSelectFile));

            CommandBindings.Add(new CommandBinding(CommandHelper.RemoveCommand, OnRemove));
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty LogoProperty = DependencyProperty.Register(nameof(Logo), typeof(ImageData), typeof(LogoEditor), new PropertyMetadata(null));

        /// <summary>
        /// Логотип.
        /// </summary>
        public ImageData Logo
        {
            get { return (ImageData)GetValue(LogoProperty); }
            set { SetValue(LogoProperty, value); }
        }


       public static readonly RoutedUICommand SelectFileCommand = new RoutedUICommand();

        #endregion

        #region Methods - Private

        private void OnSelectFile(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the command as handled stops it from routing on to ancestors.
            e.Handled = true;
            SelectFile();
        }
        private void OnRemove(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            Logo = null;
        }

        private void SelectFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Shortcut files resolve to their targets.
            dialog.DereferenceLinks = true;
            // A cancelled dialog returns false, and a null result also counts as false, so Logo
            // stays as it was.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    Logo = LorsaRa.Common.WPF.Helper.CreateImageData(dialog.FileName);
                }
                catch (Exception e)
                {
                    // Files that fail to load are logged, and the previous Logo stays.
                    ApplicationLog.Instance.AddException(e);
                }
            }
        }

        #endregion
    }
}
