/*
 * A Hyperlink that navigates only after a real left-button release or an explicit DoClickEx call,
 * and then opens its target through the operating-system shell rather than WPF navigation. A
 * private flag set by those two entry points is consumed by OnRequestNavigate, so each click
 * allows one navigation and any other RequestNavigate is swallowed. For an out-of-browser link
 * with TargetName "_blank", the URI string is launched directly, with site-of-origin pack URIs
 * turned into paths when ProcessUri is true; other links go through StartProcess. Launch failures
 * go to the overridable ProcessException, which logs them and shows an error box.
 */
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.WPF;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace LorsaRa.UI.WPF
{
    public class HyperlinkEx : Hyperlink
    {
        /// <summary>
        /// Defaults to true. OnRequestNavigate reads it to decide whether a site-of-origin pack URI
        /// is resolved to a path before the shell launch.
        /// </summary>
        public static readonly DependencyProperty ProcessUriProperty = DependencyProperty.Register("ProcessUri",
            typeof(bool),
            typeof(HyperlinkEx),
            new PropertyMetadata(true));

        /// <summary>
        /// Gate for OnRequestNavigate. A mouse left-button release or DoClickEx sets it, and the
        /// handler resets it when it uses it; a RequestNavigate that arrives while it is false is
        /// marked handled and dropped.
        /// </summary>
        private bool _canNavigate = false;

        public HyperlinkEx()
        {
            // Keeps the link out of the Tab order. Both constructors do the same setup.
            KeyboardNavigation.SetIsTabStop(this, false);
            // Subscribes once per instance, so every RequestNavigate raised by this link passes
            // through the gate.
            RequestNavigate += new RequestNavigateEventHandler(OnRequestNavigate);
        }

        public HyperlinkEx(Inline childInline)
            : base(childInline)
        {
            KeyboardNavigation.SetIsTabStop(this, false);
            RequestNavigate += new RequestNavigateEventHandler(OnRequestNavigate);
        }

        public bool ProcessUri
        {
            get
            {
                return (bool)GetValue(ProcessUriProperty);
            }
            set
            {
                SetValue(ProcessUriProperty, value);
            }
        }

        /// <summary>
        /// Programmatic click: opens the gate first, so the navigation that DoClick raises is not
        /// suppressed.
        /// </summary>
        public void DoClickEx()
        {
            _canNavigate = true;
            this.DoClick();
        }

        /// <summary>
        /// Lets derived classes read or open the same gate that OnRequestNavigate consumes.
        /// </summary>
        protected bool CanNavigate
        {
            get
            {
                return _canNavigate;
            }
            set
            {
                _canNavigate = value;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The flag must be set before the base handler runs, because it raises the click and
            // with it RequestNavigate synchronously.
            _canNavigate = true;
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Logs exception
        /// </summary>
        protected virtual void ProcessException(Exception e, ProcessStartInfo processInfo)
        {
            // Records the launch target and verb ahead of the exception, so the log shows what was
            // being started. The message box appears only when a NavigationService is current.
            ApplicationLog.Instance.AddEntry("ProcessInfo.FileName", processInfo.FileName, 30);
            ApplicationLog.Instance.AddEntry("ProcessInfo.Verb", processInfo.Verb, 30);
            ApplicationLog.Instance.AddException(e);
            if (e.Message != null)
            {
                LorsaRa.Common.MVVM.NavigationService.Current?.ShowErrorMessageBox(e.Message);
            }
        }

        protected virtual void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops any further handling of a navigation that did not
            // come from a click.
            if (!_canNavigate)
            {
                e.Handled = true;
                return;
            }

            // Reset before launching, so the gate is closed for the next request even if the
            // launch below throws.
            _canNavigate = false;

            Uri uri = this.NavigateUri;
            string name = uri.OriginalString;
            // Shell branch: requires a non-browser host, a non-empty original string and
            // TargetName "_blank". HyperlinkPresenter always sets that target name.
            if (!BrowserInteropHelper.IsBrowserHosted && !string.IsNullOrEmpty(name) && this.TargetName == "_blank")
            {
                ProcessStartInfo processInfo = null;
                try
                {
                    if (ProcessUri)
                    {
                        // A site-of-origin pack URI is replaced by the path that
                        // PackStreamHelper.GetPath returns; any other URI string is launched
                        // unchanged.
                        if (PackStreamHelper.IsSiteOfOriginUri(uri))
                        {
                            name = PackStreamHelper.GetPath(uri);
                        }
                        processInfo = new ProcessStartInfo(name, (string)null);
                        processInfo.UseShellExecute = true;
                        Process.Start(processInfo);
                    }
                    else
                    {
                        // With ProcessUri false, the original string is launched as written, even
                        // for pack URIs.
                        processInfo = new ProcessStartInfo(name);
                        processInfo.UseShellExecute = true;
                        Process.Start(processInfo);
                    }
                }
                catch (Exception ex)
                {
                    ProcessException(ex, processInfo);
                }
                // In this branch the event is marked handled whether or not the launch succeeded,
                // so WPF does not also try to navigate.
                e.Handled = true;
            }
            else
            {
                // All other cases fall back to StartProcess, and the event is left unhandled.
                StartProcess(uri);
            }

        }

        protected void StartProcess(Uri uri)
        {
            // Relative URIs are ignored without any report.
            if (!uri.IsAbsoluteUri)
            {
                return;
            }

            string name = string.Empty;

            if (uri.IsFile)
            {
                name = uri.LocalPath;
            }
            else
            {
                name = uri.OriginalString;
            }

            ProcessStartInfo processInfo = null;

            try
            {
                processInfo = new ProcessStartInfo(name);
                processInfo.UseShellExecute = true;
                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                // Failures are reported through ProcessException and not rethrown.
                ProcessException(ex, processInfo);
            }
        }
    }
}
