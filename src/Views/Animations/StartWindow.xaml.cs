using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows;
using RaltaNix.View;
using RaltaNix.Network;

namespace RaltaNix.Views.Animations
{
    /// <summary>
    /// Interaction logic for StartWindow.xaml
    /// </summary>
    public partial class StartWindow : Window
    {
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Splash screen that fills its progress bar, then opens the pairing window.
        /// </summary>
        public StartWindow()
        {
            InitializeComponent();
            // The listener the phone posts to runs once for the whole run, on a background thread.
            Task.Run(() => MobileDeviceListener.StartServer());
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Adds Maximum/10 = 10 per 100 ms tick, so 100 is reached after 10 ticks, about one
            // second.
            startProgressBar.Value = startProgressBar.Value + startProgressBar.Maximum / 10;
            if (startProgressBar.Value == startProgressBar.Maximum)
            {
                // Stopped first so the pairing window opens only once.
                dispatcherTimer.Stop();
                QRCodeWindow stage = new QRCodeWindow();//launch main screen if loading animation has elapsed
                stage.Show();
                this.Close();
            }
        }
    }
}
