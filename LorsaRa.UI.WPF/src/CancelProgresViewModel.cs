/*
 * Holds the bindable state of a cancellable progress display: header, percentage, cancel-button
 * content, visibility and a preparing flag, plus optional mirroring of progress onto the main
 * window's taskbar button. Each property setter goes through SetValue, and DoOnPropertyChanged
 * reacts when a ProgressPercentage change is reported. A progress value below 100 ends the
 * preparing phase through ShowPrepared and passes the fraction on to SetTaskbarProgress. The
 * cancel command registered in InitCommands runs Cancel and is enabled only by AllowCancel. Cancel
 * calls Clear, and subclasses can override both.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using System.Windows;

namespace LorsaRa.UI.WPF
{
    public class CancelProgresViewModel : SimpleViewModelBase<object>
    {
        /// <summary>
        /// Static, so one template is shared by every instance of this view model and its
        /// subclasses.
        /// </summary>
        public static DataTemplate DefaultContentTemplate;

        #region Properties

        #region ProgressPercentage Property

        private int _progressPercentage;
        public int ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }
            set
            {
                SetValue("ProgressPercentage", _progressPercentage != value, value, ref _progressPercentage);
            }
        }

        private object _header;
        public object Header
        {
            get { return _header; }
            // For object-typed properties != compares references, so an equal but distinct object
            // still counts as a change.
            set { SetValue("Header", _header != value, value, ref _header);  }
        }


        #endregion

        #region AllowCancel Property

        private bool _allowCancel;
        public bool AllowCancel
        {
            get { return _allowCancel; }
            set { SetValue("AllowCancel", _allowCancel != value, value, ref _allowCancel); }
        }
        #endregion

        #region CancelContent Property

        private object _cancelContent;
        public object CancelContent
        {
            get { return _cancelContent; }
            set { SetValue("CancelContent", _cancelContent != value, value, ref _cancelContent);  }
        }
        #endregion

        /// <summary>
        /// When false, SetTaskbarProgress returns at once and the taskbar button is left alone.
        /// </summary>
        private bool _setTaskbarInfo;
        public bool SetTaskbarInfo
        {
            get {  return _setTaskbarInfo; }
            set { SetValue("SetTaskbarInfo", _setTaskbarInfo != value, value, ref _setTaskbarInfo);  }
        }

        /// <summary>
        /// Starts true from the constructor and is turned off by ShowPrepared on the first progress
        /// update below 100.
        /// </summary>
        private bool _preparingProgress;

        public bool PreparingProgress
        {
            get { return _preparingProgress; }
            set { SetValue("PreparingProgress", _preparingProgress != value, value, ref _preparingProgress);  }
        }

        #region IsVisible Property

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetValue("IsVisible", _isVisible != value, value, ref _isVisible); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Fields are set directly rather than through the properties, so no change notifications
        /// fire during construction. The cancel label comes from the resource lookup for the key
        /// Cancel.
        /// </summary>
        public CancelProgresViewModel()
        {
            _preparingProgress = true;
            _allowCancel = true;
            _cancelContent = ResourceValue<string>.GetValue("Cancel");
        }

        #region Methods

        public virtual void Cancel()
        {
            Clear();
        }

        /// <summary>
        /// Puts the display back into the preparing phase and makes it visible.
        /// </summary>
        public void ShowPreparingProgress()
        {
            PreparingProgress = true;
            IsVisible = true;
        }

        /// <summary>
        /// Acts only while still preparing, so repeated progress updates end the phase and show the
        /// display once. Later calls do nothing.
        /// </summary>
        public void ShowPrepared()
        {
            if (PreparingProgress)
            {
                PreparingProgress = false;
                IsVisible = true;
            }
        }

        protected override void InitCommands()
        {
            // Hands the cancel command to the helper, with OnCancel as its action and OnCanCancel,
            // which reads AllowCancel, as its enabled check.
            LorsaRa.Common.MVVM.Helper.AddCancelCommand(Commands, OnCancel, OnCanCancel);
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            // The base handler runs first, and only ProgressPercentage gets extra handling here.
            // Subclasses add their own cases after calling this method.
            switch (propertyName)
            {
                case "ProgressPercentage":
                    OnProgressPercentageChanged((int)newValue, (int)oldValue);
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Only values below 100 are passed on. For example, 45 ends the preparing phase and sets
        /// the taskbar to 0.45, and 100 leaves both as they were. A negative value such as -1
        /// becomes -0.01, which clears the taskbar progress.
        /// </summary>
        protected virtual void OnProgressPercentageChanged(int newValue, int oldValue)
        {
            if (newValue < 100)
            {
                ShowPrepared();
                SetTaskbarProgress(newValue / 100.0);
            }
        }

        private bool OnCanCancel()
        {
            return AllowCancel;
        }

        private void OnCancel()
        {
            Cancel();
        }

        private void SetTaskbarProgress(double progress)
        {
            if (!SetTaskbarInfo)
            {
                return;
            }
            // Without a main window there is nothing to update.
            var window = Application.Current.MainWindow;
            if (window == null)
            {
                return;
            }
            if (progress >= 0.0)
            {
                // The first update creates the taskbar info with Normal state. Later updates
                // change only the value and keep whatever state is already set.
                if (window.TaskbarItemInfo == null)
                {
                    window.TaskbarItemInfo = new System.Windows.Shell.TaskbarItemInfo()
                    {
                        ProgressValue = progress,
                        ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal
                    };
                }
                else
                {
                    window.TaskbarItemInfo.ProgressValue = progress;
                }
            }
            else
            {
                // Any negative fraction removes the taskbar progress entirely.
                window.TaskbarItemInfo = null;
            }
        }

        #endregion
    }
}
