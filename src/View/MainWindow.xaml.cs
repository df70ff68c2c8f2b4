/*
 * Hosts the main screen with its custom title bar, the tab list that swaps the encrypt, decrypt
 * and about pages, and the language choice. It also keeps checking the paired phone. The
 * constructor starts a BackgroundWorker whose loop calls checkConnection every two seconds. When a
 * ping fails, the loop sets the shared App.connectionEstablished flag to false, opens the QR code
 * window on the UI thread, closes this window and stops.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RaltaNix.ViewModels;
using MessageBox = System.Windows.MessageBox;
using RestSharp;
using RaltaNix.Properties;
using Color = System.Windows.Media.Color;

namespace RaltaNix.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set as the DataContext of container. Its CurrentLanguage culture is read both when the
        /// language changes and when the window closes.
        /// </summary>
        LanguageVM viewModel;
        BackgroundWorker bw;
        /// <summary>
        /// Built once, the first time checkConnection sees a non-empty App.mobileDeviceIP, and
        /// reused for every later ping.
        /// </summary>
        RestClient client;
        public MainWindow()
        {
            InitializeComponent();
            mobileDeviceTextBlock.Text = App.connectedDeviceModel;

            viewModel = new LanguageVM();
            // The saved language is chosen before the bindings read CurrentLanguage, since
            // LanguageVM raises no change.
            viewModel.checkLanguage();
            container.DataContext = viewModel;
            bw = new BackgroundWorker();
            bw.DoWork += worker_DoWork;
            // DoWork runs on a thread-pool thread, so everything checkConnection touches in the UI
            // must go through the Dispatcher.
            bw.RunWorkerAsync();
            client = null;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The culture is saved before shutdown so the chosen language outlives this run.
            File.WriteAllText(App.languageFilePath, viewModel.CurrentLanguage.Culture);

            Settings.Default.Reset();
            Application.Current.Shutdown();
        }


        private void PowerBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is pressed, and MouseDown also fires for
                // other buttons. The catch keeps those clicks from crashing the window.
                this.DragMove();
            }catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
 
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
                // The maximized state always pairs with a 7-unit border and the normal state with
                // 0. The double-click handler below keeps the same pairing.
                this.BorderThickness = (new Thickness(7));
            }
            else
            {
                this.WindowState = WindowState.Normal;
                this.BorderThickness = (new Thickness(0));
            }
        }

        private void PowerBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click toggles maximize. A single press is left to PowerBar_MouseDown
            // for dragging.
            if (e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                    this.BorderThickness = (new Thickness(7));
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                    this.BorderThickness = (new Thickness(0));
                }
            }
        }

        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ListViewMenu.SelectedIndex;
            // Deselection gives a null item and index -1, which changes nothing. Each switch
            // builds a new page, so a page keeps no state after you leave it.
            if (ListViewMenu.SelectedItem != null)
            {
                if (index==0)
                {
                    childPanel.Content = new EncryptPage();
                    SetUpActiveTab(this.encryptColorBlock, this.encryptTextBlock, this.encryptBorder);
                    SetUpInactiveTab(decryptColorBlock, decryptTextBlock, decryptBorder);
                    AboutInactive(infoCircle, infoOutline);
                }
                else if (index == 1)
                {
                    childPanel.Content = new DecryptPage();
                    SetUpInactiveTab(this.encryptColorBlock, this.encryptTextBlock, this.encryptBorder);
                    SetUpActiveTab(decryptColorBlock, decryptTextBlock, decryptBorder);
                    AboutInactive(infoCircle, infoOutline);
                }
                else if (index == 2)
                {
                    childPanel.Content = new AboutPage();
                    SetUpInactiveTab(decryptColorBlock, decryptTextBlock, decryptBorder);
                    SetUpInactiveTab(this.encryptColorBlock, this.encryptTextBlock, this.encryptBorder);
                    AboutActive(infoCircle, infoOutline);
                }

            }
        }
 
        /// <summary>
        /// Active and inactive tabs use the same two colours with the roles swapped, so every
        /// switch must restyle both tabs.
        /// </summary>
        private void SetUpActiveTab(StackPanel sp, TextBlock tb, Border b)
        {
            tb.Foreground= new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FCAC04"));
            sp.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F7F7"));

            b.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F7F7"));
            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F7F7"));
        }

        private void SetUpInactiveTab(StackPanel sp, TextBlock tb, Border b)
        {
            sp.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FCAC04"));
            tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F7F7"));

            b.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FCAC04"));
            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FCAC04"));
        }
        /// <summary>
        /// The about icon uses its own accent and white, not the colours the two text tabs use.
        /// </summary>
        private void AboutActive(Border b, MaterialDesignThemes.Wpf.PackIcon p)
        {
            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F7F7"));
            p.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC000"));
        }
        private void AboutInactive(Border b, MaterialDesignThemes.Wpf.PackIcon p)
        {
            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC000"));
            p.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
        }

        private void ChooseLanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected culture goes into App.language first, then the resource dictionary for
            // that culture is loaded.
            App.language = viewModel.CurrentLanguage.Culture;
            viewModel.SetLanguageDictionary(App.language);
        }

        public void checkConnection()
        {
            // With an empty IP no request is sent and App.connectionEstablished keeps its old
            // value. That value alone decides whether worker_DoWork goes on looping.
            if (!App.mobileDeviceIP.Equals(""))
            {
                if (client == null)
                {
                    client = new RestClient("http://" + App.mobileDeviceIP + ":8080/");
                    // A request that passes 7000 ms comes back without an OK status, so it counts
                    // as a lost connection.
                    client.Timeout = 7000;
                }

                RestRequest request = new RestRequest("ping");
                IRestResponse response = client.Get(request);


                if (!response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    App.connectionEstablished = false;

                    // Invoke blocks the worker until the UI thread has shown the QR window and
                    // closed this one.
                    this.Dispatcher.Invoke(() =>
                    {
                        var stage = new QRCodeWindow();
                        stage.Show();
                        this.Close();
                    });
                }
                else
                {
                    App.connectionEstablished = true;
                }
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A drop is seen at most about 2 s sleep plus 7 s timeout after it happens. After the
            // first failed ping the method returns and no more pings are sent.
            while (true)
            {
                checkConnection();
                if (!App.connectionEstablished)
                    return;
                Thread.Sleep(2000);
            }
        }

    }
}
