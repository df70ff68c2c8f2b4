using System.IO;

namespace RaltaNix.ViewModels
{
    class QRCodeVM
    {
        public QRCodeVM()
        {
            createTDRB();
            createLanguagePreferenceFile();
        }

        /// <summary>
        /// Creates a file, if it doesn't exist, that will save the users language setting, so the preference is stored. 
        /// </summary>
        public void createLanguagePreferenceFile()
        {
            // A missing file means English; a new file starts empty.
            if (!File.Exists(App.languageFilePath))
            {
                File.Create(App.languageFilePath).Close();
                App.language = "en-US";
            }
            else
            {
                // The file's whole text is used as the culture name, and it is compared exactly
                // elsewhere.
                App.language = File.ReadAllText(App.languageFilePath);
            }
        }

        /// <summary>
        /// Creates the folders that the program will use to eventually save data in it.
        /// </summary>
        public void createTDRB()
        {
            // When the root exists, only the missing subfolders are created.
            if (!Directory.Exists(App.TDRBFolderPath))
            {
                Directory.CreateDirectory(App.TDRBFolderPath);
                Directory.CreateDirectory(App.EncryptFolder);
                Directory.CreateDirectory(App.DecryptFolder);
            }
            else
            {
                if (!Directory.Exists(App.EncryptFolder))
                {
                    Directory.CreateDirectory(App.EncryptFolder);
                }
                if (!Directory.Exists(App.DecryptFolder))
                {
                    Directory.CreateDirectory(App.DecryptFolder);
                }
            }
        }
    }
}
