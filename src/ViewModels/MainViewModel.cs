/*
 * Holds the tray panel's state: whether the process runs privileged, a blocker switch only such a
 * process may change, and two commands that only raise events for the window's owner to act on.
 */
namespace AdEnoughTray.ViewModels
{
    using Common;
    using System;
    using System.Windows.Input;

    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts switched on, so a user without admin rights sees the blocker on and cannot turn
        /// it off.
        /// </summary>
        private bool _isAdBlockerActivated = true;

        public MainViewModel()
        {
            IsAdminUser = Environment.IsPrivilegedProcess;
            // The event field is read when the command runs, not here, so handlers attached after
            // construction still receive it.
            ShutDownCommand = new RelayCommand(() => OnRequested(ShutDownRequested));
            HideIconCommand = new RelayCommand(() => OnRequested(HideIconRequested));
        }

        public event EventHandler ShutDownRequested;

        public event EventHandler HideIconRequested;

        public ICommand ShutDownCommand { get; private set; }

        public ICommand HideIconCommand { get; private set; }

        public bool IsAdminUser { get; private set; }

        public bool IsAdBlockerActivated
        {
            get { return _isAdBlockerActivated; }
            set
            {
                // Only an administrator may switch the ad blocker; for others the value stays as it was
                if (IsAdminUser && _isAdBlockerActivated != value)
                {
                    _isAdBlockerActivated = value;
                    RaisePropertyChanged("IsAdBlockerActivated");
                }
            }
        }

        private void OnRequested(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
