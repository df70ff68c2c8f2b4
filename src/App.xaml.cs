using System;
using System.IO;
using RaltaNix.Models;

namespace RaltaNix
{
    /// <summary>
    /// Interaction logic for App.xaml. The state shared by the windows, the view models and the
    /// listener that the phone posts to.
    /// </summary>
    public partial class App
    {
        public static string mobileDeviceIP = "";
        public static string connectedDeviceModel;
        public static bool connectionEstablished;
        public static AssociateChange associateChange = new AssociateChange();
        public static string language;

        public static string TDRBFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TDRB");
        public static string EncryptFolder = Path.Combine(TDRBFolderPath, "Encrypt");
        public static string DecryptFolder = Path.Combine(TDRBFolderPath, "Decrypt");
        public static string languageFilePath = Path.Combine(TDRBFolderPath, "language.txt");
    }
}
