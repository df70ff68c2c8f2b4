using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Gma.QrCodeNet.Encoding;
using RaltaNix.ViewModels;

namespace RaltaNix.View
{
    /// <summary>
    /// Interaction logic for QRCodeWindow.xaml
    /// </summary>
    public partial class QRCodeWindow : Window
    {
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        QRCodeVM viewModel;

        /// <summary>
        /// Pairing window: shows this PC's IPv4 address as a QR code for the phone app to scan, and
        /// opens the main window once the phone has posted /myInformation.
        /// </summary>
        public QRCodeWindow()
        {
            InitializeComponent();
            viewModel = new QRCodeVM();
            QRCodeImage.Source = createQRCode(localIPAddress());
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            dispatcherTimer.Start();
        }

        private static string localIPAddress()
        {
            IPAddress address = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }

        private static BitmapSource createQRCode(string text)
        {
            QrCode qrCode = new QrEncoder(ErrorCorrectionLevel.M).Encode(text);
            int width = qrCode.Matrix.Width;
            byte[] pixels = new byte[width * width];
            for (int y = 0; y < width; y++)
                for (int x = 0; x < width; x++)
                    pixels[y * width + x] = qrCode.Matrix[x, y] ? (byte)0 : (byte)255;
            return BitmapSource.Create(width, width, 96, 96, PixelFormats.Gray8, null, pixels, width);
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (App.connectionEstablished)
            {
                // Stopped first so the main window opens only once.
                dispatcherTimer.Stop();
                MainWindow stage = new MainWindow();
                stage.Show();
                this.Close();
            }
        }
    }
}
