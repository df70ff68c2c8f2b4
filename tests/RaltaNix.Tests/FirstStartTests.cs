/*
 * Checks what constructing a QRCodeVM does to the TDRB folders and the language file. App's paths
 * point at a fresh temporary folder, so the user's Documents folder is never touched.
 */
using System.IO;
using RaltaNix.ViewModels;
using Xunit;

namespace RaltaNix.Tests
{
    [Collection("App")]
    public class FirstStartTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder, and
        /// Dispose deletes it with everything inside.
        /// </summary>
        private readonly string documents = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FirstStartTests()
        {
            App.TDRBFolderPath = Path.Combine(documents, "TDRB");
            App.EncryptFolder = Path.Combine(App.TDRBFolderPath, "Encrypt");
            App.DecryptFolder = Path.Combine(App.TDRBFolderPath, "Decrypt");
            App.languageFilePath = Path.Combine(App.TDRBFolderPath, "language.txt");
            // Cleared so the assertions show only what the constructor read or defaulted.
            App.language = null;
        }

        public void Dispose()
        {
            Directory.Delete(documents, true);
        }

        [Fact]
        public void FirstStartMakesTheFoldersAndLanguageFileInEnglish()
        {
            new QRCodeVM();

            Assert.True(Directory.Exists(App.EncryptFolder));
            Assert.True(Directory.Exists(App.DecryptFolder));
            Assert.True(File.Exists(App.languageFilePath));
            Assert.Equal("en-US", App.language);
            // MainWindow writes the chosen language to the same file on close.
            File.WriteAllText(App.languageFilePath, "it-IT");
        }

        [Fact]
        public void SavedLanguageIsReadBack()
        {
            Directory.CreateDirectory(App.TDRBFolderPath);
            File.WriteAllText(App.languageFilePath, "it-IT");

            new QRCodeVM();

            Assert.Equal("it-IT", App.language);
            Assert.True(Directory.Exists(App.EncryptFolder));
        }

        [Fact]
        public void MissingSubfolderIsMadeWhenTDRBExists()
        {
            // Creating Encrypt also creates TDRB, so this proves the constructor adds Decrypt when
            // the parent folder already exists.
            Directory.CreateDirectory(App.EncryptFolder);

            new QRCodeVM();

            Assert.True(Directory.Exists(App.DecryptFolder));
        }
    }
}
