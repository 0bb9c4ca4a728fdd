/*
 * Tray window for the main view model: a Windows Forms notify icon toggles the window, which sits
 * at the bottom right of the work area and hides itself whenever it loses activation. The view
 * model asks for the icon to be removed or the app to shut down through two events. Closing the
 * window hides and disposes the icon. For non-admin users, the toggle button's click handler puts
 * the checkbox back to the view model's state.
 */
namespace AdEnoughTray
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using ViewModels;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Public so that App can hide and dispose it. It is set to null once disposed, and the
        /// handlers here that use the field check for null first.
        /// </summary>
        public Forms.NotifyIcon _notifyIcon = new Forms.NotifyIcon();
        private readonly MainViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();

            _viewModel = new MainViewModel();
            this.DataContext = _viewModel;
            _viewModel.ShutDownRequested += _viewModel_ShutDownRequested;
            _viewModel.HideIconRequested += _viewModel_HideIconRequested;

            _notifyIcon.Visible = true;
            _notifyIcon.MouseClick += new Forms.MouseEventHandler(NotifyIcon_Click);
            // Hides and disposes the icon that showed the balloon, but the field still refers to
            // it.
            _notifyIcon.BalloonTipClosed += (sender, e) =>
            {
                var thisIcon = (Forms.NotifyIcon)sender;
                thisIcon.Visible = false;
                thisIcon.Dispose();
            };
            _notifyIcon.Text = "Ad-Enough! Free Ad Blocker";
            _notifyIcon.Icon = AdEnoughTray.Properties.Resources.AdEnoughLogo;
        }

        private void _viewModel_HideIconRequested(object sender, EventArgs e)
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
        }

        private void _viewModel_ShutDownRequested(object sender, EventArgs e)
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
            }
            // Close raises Window_Closing, which disposes the icon.
            Close();
        }

        private void NotifyIcon_Click(object sender, Forms.MouseEventArgs e)
        {
            Rect workingArea = SystemParameters.WorkArea;
            // Aligned 20 units from the right edge and 10 above the bottom: a 1920x1040 work area
            // and a 300x400 window give Left 1600 and Top 630.
            this.Left = workingArea.Right - (Width + 20);
            this.Top = workingArea.Bottom - (Height + 10);

            // A hidden or collapsed window becomes visible; a visible one is collapsed.
            this.Visibility = this.Visibility != Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
            this.Activate();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Rect workingArea = SystemParameters.WorkArea;
            this.Left = workingArea.Right - (Width + 20);
            this.Top = workingArea.Bottom - (Height + 10);

            // Hooks the key handler, then hides the window right after its first load, so at start
            // only the tray icon is visible.
            Window.GetWindow(this).PreviewKeyDown += new KeyEventHandler(Window_KeyDown);
            Focusable = true;
            this.Focus();
            Visibility = Visibility.Hidden;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing W shows and activates the window.
            if (e.Key == Key.W)
            {
                this.Visibility = Visibility.Visible;
                this.Activate();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
        }

        private void Toggle_Click(object sender, RoutedEventArgs e)
        {
            // Non-admin users cannot change the state: restore current button activation (cancel the click)
            if (!_viewModel.IsAdminUser)
            {
                adBlockerToggle.IsChecked = _viewModel.IsAdBlockerActivated;
            }
        }

        /// <summary>
        /// Hides the window whenever it loses activation, for example on a click elsewhere, so it
        /// behaves like a tray flyout.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            this.Visibility = Visibility.Hidden;
        }
    }
}
