/*
 * Shows the result of the update check as coloured text and opens the update dialog when an update
 * becomes available. It listens weakly for ServerDataState changes on the deployment manager, so
 * the manager does not keep the control alive. It writes its text into the ContentPresenter found
 * once the template is applied.
 */
using LorsaRa.UI.WPF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlvoNor.Core.WPF
{
	public class UpdateStatusControl : Control, IWeakEventListener
	{
		public static readonly DependencyProperty ContentProperty;

		private ContentPresenter _contentPresenter;

		static UpdateStatusControl()
		{
			ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(UpdateStatusControl));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateStatusControl), new FrameworkPropertyMetadata(typeof(UpdateStatusControl)));
		}

		public UpdateStatusControl()
		{
			System.ComponentModel.PropertyChangedEventManager.AddListener(DeploymentManager.Instance, this, nameof(DeploymentManager.Instance.ServerDataState));
		}

		public object Content
		{
			get
			{
				return GetValue(ContentProperty);
			}

			set
			{
				SetValue(ContentProperty, value);
			}
		}

		/// <summary>
		/// Every notification refreshes the text, and the modal update dialog opens each time the
		/// state changes to UpdateAvailable. Returning true tells the event manager that the event
		/// was handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (sender == DeploymentManager.Instance)
			{
				UpdateContent();

				if (DeploymentManager.Instance.ServerDataState == ServerDataState.UpdateAvailable)
					DoUpdate();
			}
			
			return true;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_contentPresenter = this.FindChild<ContentPresenter>();
			UpdateContent();
		}

		private void UpdateContent()
		{
			// Before the template is applied there is no presenter and nothing is shown; states
			// not listed in the switch leave the previous text in place.
			if(_contentPresenter != null)
			{
				switch (DeploymentManager.Instance.ServerDataState)
				{
					case ServerDataState.UpdateAvailable:
						_contentPresenter.Content = new TextBlock { Text = AlvoNor.Core.Properties.Resources.UpdateAvailable, Foreground = Brushes.Gray };
						break;

					case ServerDataState.UpToDate:
						_contentPresenter.Content = new TextBlock { Text = AlvoNor.Core.Properties.Resources.VersionIsUpToDate, Foreground = Brushes.Green };
						break;

					case ServerDataState.Verifying:
						_contentPresenter.Content = new TextBlock { Text = AlvoNor.Core.Properties.Resources.UpdateCheckInProgress, Foreground = Brushes.Gray };
						break;

					case ServerDataState.InvalidData:
						_contentPresenter.Content = new TextBlock { Text = AlvoNor.Core.Properties.Resources.UpdateCheckFailed, Foreground = Brushes.Red };
						break;
				}
			}
		}

		private void DoUpdate()
		{
			var win = LorsaRa.UI.WPF.Helper.CreateWindow<AutoCenterWindow>(new UpdateControl(), AlvoNor.Core.Properties.Resources.UpdateAvailable, null,
				Application.Current.MainWindow, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow, SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
			// The dialog sizes to its content but is never narrower than 400 device-independent
			// units; ShowDialog blocks until it closes.
			win.MinWidth = 400;
			win.ShowDialog();
		}
	}
}
