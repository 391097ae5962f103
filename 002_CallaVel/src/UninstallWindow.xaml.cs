/*
 * Runs an uninstall dialog: clicking uninstall swaps the prompt for a progress panel, runs
 * Installer.Uninstall on a worker thread and relays its percent and status reports to the UI.
 * Afterwards it shows a completion message and a done button. Closing after that hands the
 * detected folder to Installer.ScheduleSelfDelete.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CallaVel
{
    public partial class UninstallWindow : Window
    {
        private string _folder;
        /// <summary>
        /// True only while the uninstall runs, so Cancel_Click ignores clicks then.
        /// </summary>
        private bool _busy;

        public UninstallWindow()
        {
            InitializeComponent();
            _folder = Installer.InstalledFolder();   // detect current install at start
        }

        private async void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            _busy = true;
            XBtn.IsEnabled = false;
            AskPanel.Visibility = Visibility.Collapsed;
            WorkPanel.Visibility = Visibility.Visible;

            await Task.Run(() => Installer.Uninstall(_folder, (pct, status) =>
            {
                // The callback runs on the worker thread, so UI updates go through the dispatcher;
                // pct 50 on a 300-pixel track animates Fill to 150 pixels over 160 ms.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    WorkStatus.Text = status;
                    Fill.BeginAnimation(FrameworkElement.WidthProperty,
                        new DoubleAnimation(Track.ActualWidth * pct / 100.0,
                                            TimeSpan.FromMilliseconds(160)));
                }));
            }));

            // Gives the last 160 ms width animation time to finish before the completion text
            // appears.
            await Task.Delay(300);
            WorkTitle.Text = "Dortania Attendance was removed";
            WorkStatus.Text = "Thank you for using Dortania Software.";
            DoneBtn.Visibility = Visibility.Visible;
            XBtn.IsEnabled = true;
            _busy = false;
        }

        private void Done_Click(object sender, RoutedEventArgs e) { Close(); }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (_busy) return;
            Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer pressed, so the exception is
            // swallowed.
            try { DragMove(); } catch { }
        }

        /// <summary>
        /// A visible DoneBtn marks a finished uninstall, so closing before that schedules no
        /// deletion.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // remove the install folder after finishing
            if (DoneBtn.Visibility == Visibility.Visible)
                Installer.ScheduleSelfDelete(_folder);
            base.OnClosed(e);
        }
    }
}
