/*
 * A base page that works with the AppInitialization singleton: it triggers UI initialization when
 * the page is initialized and records the display's DPI scale when its template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorsaRa.Common;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Базовый класс страниц основного окна приложения.
    /// </summary>
    public abstract class MainPageBase : Page
    {
        #region Constructors

        public MainPageBase()
            : base()
        {
            Initialized += OnInitialized;
        }

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (AppInitialization.Instance != null)
            {
                AppInitialization.Instance.DpiRatio = GetDPIRatio(this);
            }
        }

        #endregion

        #region Methods - Private

        private void OnInitialized(object sender, EventArgs e)
        {
            if (AppInitialization.Instance != null)
            {
                AppInitialization.Instance.OnInitUI();
            }
        }

        private static double GetDPIRatio(Page page)
        {
            PresentationSource source = PresentationSource.FromVisual(page);
            if (source != null)
            {
                // M11 is the horizontal device scale: 1.0 at 96 DPI and 1.5 at 144 DPI.
                return source.CompositionTarget.TransformToDevice.M11;
            }
            // Before the page is connected to a presentation source, the scale defaults to 1.
            return 1;
        }

        #endregion
    }
}
