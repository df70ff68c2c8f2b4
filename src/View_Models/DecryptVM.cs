using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using RaltaNix.Models;
using RaltaNix.Views.Animations;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.IO.Compression;
using System.Threading;
using System.Net;

namespace RaltaNix.View_Models
{
    /// <summary>
    /// View model for the decrypt view. It keeps the added .yk files and a listing of the decrypt
    /// folder. The file list and the checked paths are saved to user settings as one string each,
    /// with every path followed by the "|" separator.
    /// </summary>
    class DecryptVM
    {
        private DecryptingAnimationWindow animation;
        private Thread newWindowThread;
        private FileSystemWatcher watcher;

        // The collection where all the uploaded files will be stored in.
        public ObservableCollection<FileModel> UploadedFiles { get; set; }

        // The collection where all the decrypted files that are in TDRB folder will be stored in.
        public ObservableCollection<FileModel> DecryptedFilesInTDRB { get; set; }

        // This variable will save the new path file with the right name if the file already exists in the TDRB folder.
        public string newFullPath { get; set; }

        private ICommand _chooseFilesCommand;
        public ICommand ChooseFilesCommand => _chooseFilesCommand ?? (_chooseFilesCommand = new CommandHandler(() => chooseFiles(), () => (true)));

        /// <summary>
        /// If you don't see some decrypted files that you expect to find in it, you can click to open the TDRB folder.
        /// </summary>
        private ICommand _openTDRBCommand;
        public ICommand OpenTDRBCommand => _openTDRBCommand ?? (_openTDRBCommand = new CommandHandler(() => openTDRB(), () => (true)));

        /// <summary>
        /// Lets the user remove a file/s in the ListView. The file/s will not found in the ListView until another upload
        /// </summary>
        private ICommand _removeFilesCommand;
        /// <summary>
        /// Enabled only while at least one file is checked.
        /// </summary>
        public ICommand RemoveFilesCommand => _removeFilesCommand ?? (_removeFilesCommand = new CommandHandler(() => removeFilesInListView(), () => canExecuteRemoveCommand));

        /// <summary>
        /// Decrypts the file/s that are in the ListView
        /// </summary>
        private ICommand _decryptFilesCommand;
        /// <summary>
        /// Enabled only when the list holds at least one checked file.
        /// </summary>
        public ICommand DecryptFilesCommand => _decryptFilesCommand ?? (_decryptFilesCommand = new CommandHandler(() => decryptFiles(), () => canExecuteDecryptCommand));

        /// <summary>
        /// Select all the files that in the ListView
        /// </summary>
        private ICommand _selectAllFilesCommand;
        /// <summary>
        /// Enabled while the list has any file; selectAllFiles toggles between checking all files
        /// and unchecking all files.
        /// </summary>
        public ICommand SelectAllFilesCommand => _selectAllFilesCommand ?? (_selectAllFilesCommand = new CommandHandler(() => selectAllFiles(), () => UploadedFiles.Any()));

        public DecryptVM()
        {
            // Create a new instance of UploadedFiles and DecryptedFilesInTDRB
            UploadedFiles = new ObservableCollection<FileModel>();
            DecryptedFilesInTDRB = new ObservableCollection<FileModel>();

            setupWatcher();

            // Display the decrypted files in the TDRB folder in the ListView
            showDecryptedFilesInTDRB();

            // Split all file paths in UploadedFilesDecrypt setting
            string[] UploadedFilesArray = Properties.Settings.Default.UploadedFilesDecrypt.Split(new string[] { "|" }, StringSplitOptions.None);
            // Remove all empty strings from the array
            UploadedFilesArray = UploadedFilesArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();

            // Split all file paths in CheckedFilesDecryped setting 
            string[] CheckedFilesArray = Properties.Settings.Default.CheckedFilesDecryped.Split(new string[] { "|" }, StringSplitOptions.None);
            // Remove all empty strings from the array
            CheckedFilesArray = CheckedFilesArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();

            // Check if the file exists, then add them to the ListView
            foreach (string file in UploadedFilesArray)
            {
                // Paths whose files no longer exist are left out of the list. The saved setting is
                // not rewritten here, so they stay in it until the next rewrite.
                if (File.Exists(file))
                {
                    UploadedFiles.Add(new FileModel(false, file));
                    CreateFileWatcher(file);
                }
            }

            // Check if the file exists, if it does then find them in the saved uploaded files. When found, set the item
            // as checked.
            foreach (string selectedFile in CheckedFilesArray)
            {
                if (File.Exists(selectedFile))
                {
                    // Restores the checked state by matching the saved path exactly against the
                    // entries just loaded.
                    var item = UploadedFiles.Where(u => u.FilePath == selectedFile).FirstOrDefault();
                    item.IsChecked = true;
                    CreateFileWatcher(selectedFile);
                }
            }
        }

        private void setupWatcher()
        {
            // The decrypt folder must already exist, since FileSystemWatcher throws
            // ArgumentException for a missing directory.
            watcher = new FileSystemWatcher(App.DecryptFolder);

            watcher.NotifyFilter = NotifyFilters.FileName
             | NotifyFilters.DirectoryName
             | NotifyFilters.LastWrite
             | NotifyFilters.LastAccess;

            // All four events share one handler because the reaction is a full re-listing of the
            // folder, not an incremental update.
            watcher.Changed += Watcher_Changed;
            watcher.Deleted += Watcher_Changed;
            watcher.Created += Watcher_Changed;
            watcher.Renamed += Watcher_Changed;

            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Watches a single file, so that deleting it removes it from UploadedFiles. The filter is
        /// the exact file name, so other files in that folder raise nothing.
        /// </summary>
        public void CreateFileWatcher(string path)
        {
            // Create a new FileSystemWatcher and set its properties.
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = Path.GetDirectoryName(path);

            /* Watch for changes in LastAccess and LastWrite times, and 
               the renaming of files or directories. */
            watcher.Filter = Path.GetFileName(path);
            watcher.NotifyFilter = NotifyFilters.FileName
             | NotifyFilters.DirectoryName
             | NotifyFilters.LastWrite
             | NotifyFilters.LastAccess;

            // Add event handlers.
            watcher.Deleted += OnChanged;

            // Begin watching.
            watcher.EnableRaisingEvents = true;
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Watcher events arrive on a thread-pool thread. The collection is bound to the UI, so
            // it must be changed on the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The removal compares paths exactly and is case-sensitive. The saved setting is
                // not updated here.
                List<FileModel> newUploadedFiles = UploadedFiles.Where(f => !f.FilePath.Equals(e.FullPath)).ToList();

                UploadedFiles.Clear();
                for (int i = 0; i < newUploadedFiles.Count(); i++)
                {
                    UploadedFiles.Add(newUploadedFiles[i]);
                }
            }));
        }


        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Same dispatcher hop as OnChanged, since DecryptedFilesInTDRB is bound to the UI.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                showDecryptedFilesInTDRB();
            }));
        }

        /// <summary>
        /// Display the decrypted files in the TDRB folder in the ListView.
        /// </summary>
        public void showDecryptedFilesInTDRB()
        {
            // Remove all the data in the ListView, so that the user has the most recent decrypted files, 
            // or the user has the decrypted files.
            DecryptedFilesInTDRB.Clear();

            // Bind the decrypted files in TDRB to the ListView.
            foreach (string file in Directory.GetFiles(App.DecryptFolder))
            {
                // Only top-level files are listed, and every entry starts unchecked.
                DecryptedFilesInTDRB.Add(new FileModel(false, file));
            }
        }

        /// <summary>
        /// Add the dropped in files to the ListView, if they don't already exist in it. 
        /// </summary>
        /// <param name="filePaths"></param>
        public void addDroppedFilesToListView(IEnumerable<string> filePaths)
        {
            // Any rejected path sets this to false, so the message appears once however many paths
            // were rejected.
            bool allAdded = true;
            foreach (string filepath in filePaths)
            {
                // The extension must be exactly ".yk"; the comparison is case-sensitive, so ".YK"
                // is rejected.
                if (Path.GetExtension(filepath).Equals(".yk") && !containsFile(filepath))
                {
                    UploadedFiles.Add(new FileModel(false, filepath));
                    CreateFileWatcher(filepath);

                    // Saved after each file. For example, adding C:\a.yk and then C:\b.yk makes
                    // the setting "C:\a.yk|C:\b.yk|".
                    Properties.Settings.Default.UploadedFilesDecrypt += filepath + "|";
                    Properties.Settings.Default.Save();
                }
                else
                {
                    allAdded = false;
                }
            }

            if (!allAdded)
            {
                // Any language other than "en-US" gets the Italian text.
                if (App.language == "en-US")
                {
                    MessageBox.Show("You can only add RaltaNix File/s that aren't already uploaded", "Some of the files cannot be added", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show("Puoi aggiungere solo file RaltaNix che non sono già stati caricati", "Alcuni dei file non possono essere aggiunti", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// This property checks if any file is selected and if the ListView is empty.
        /// </summary>
        private bool canExecuteRemoveCommand
        {
            get
            {
                if (UploadedFiles != null && UploadedFiles.Where(f => (f.IsChecked)).Any())
                {
                    // There are selected files in the ListView
                    return true;
                }
                // No files are selected
                return false;
            }
        }

        /// <summary>
        /// Remove all the selected files in the ListView.
        /// </summary>
        private void removeFilesInListView()
        {
            // The checked items are copied with ToList first, because removing from UploadedFiles
            // while enumerating it would throw. All is used here only to call Remove on each item.
            UploadedFiles.Where(f => (f.IsChecked)).ToList().All(i => UploadedFiles.Remove(i));

            string allPaths = "";
            foreach (var file in UploadedFiles)
            {
                allPaths += $"{file.FilePath}|";
            }

            // Rewrites the whole setting from the remaining entries. The extra trailing separator
            // does no harm, because empty pieces are dropped on load. For example, if only C:\b.yk
            // remains, the setting becomes "C:\b.yk||".
            Properties.Settings.Default.UploadedFilesDecrypt = allPaths + "|";
            // Every checked file was just removed, so nothing remains checked.
            Properties.Settings.Default.CheckedFilesDecryped = "";
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Open the TDRB folder.
        /// </summary>
        public void openTDRB()
        {
            // Passing a folder path to Process.Start opens it in the shell.
            Process.Start(App.DecryptFolder);
        }

        /// <summary>
        /// Check if the ListView contains a file/s.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>true if ListView contains the files. false if the ListView doesn't contain any files.</returns>
        private bool containsFile(string filepath)
        {
            // An exact, case-sensitive comparison: the same file reached through a differently
            // cased path counts as new.
            if (UploadedFiles.Where(f => f.FilePath.Equals(filepath)).Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lets the user choose one or more RaltaNix file/s to add it in the ListView.
        /// </summary>
        void chooseFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "RaltaNix files (*.yk) | *.yk";
            openFileDialog.InitialDirectory = App.EncryptFolder;
            openFileDialog.Multiselect = true;
            bool duplicateFound = false;

            if (openFileDialog.ShowDialog() == true)
            {
                foreach (string filename in openFileDialog.FileNames)
                {
                    // There is no extension check after the dialog; the dialog's filter is the
                    // only restriction.
                    if (!(containsFile(filename)))
                    {
                        UploadedFiles.Add(new FileModel(false, filename));
                        CreateFileWatcher(filename);

                        Properties.Settings.Default.UploadedFilesDecrypt += filename + "|";
                        Properties.Settings.Default.Save();
                    }
                    else
                    {
                        duplicateFound = true;
                    }
                }

                if (duplicateFound)
                {
                    if (App.language == "en-US")
                    {
                        MessageBox.Show("You can only add RaltaNix File/s that aren't already uploaded", "Some of the files cannot be added", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("Puoi aggiungere solo file RaltaNix che non sono già stati caricati", "Alcuni dei file non possono essere aggiunti", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
        }

        /// <summary>
        /// This property chechs if the ListView is empty or if there is any file/s selected.
        /// </summary>
        private bool canExecuteDecryptCommand
        {
            get
            {
                // The Any() check is implied by the checked-file check that follows it.
                if (UploadedFiles != null
                    && UploadedFiles.Any()
                    && UploadedFiles.Where(f => (f.IsChecked)).Any()
                    )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Decrypt the file/s that are in the ListView
        /// </summary>
        void decryptFiles()
        {
            // Start a new thread
            newWindowThread = new Thread(new ThreadStart(ThreadStartingPoint));
            // Set it to STA - it needs to be for a UI activity
            newWindowThread.SetApartmentState(ApartmentState.STA);
            // Make the thread a background thread
            newWindowThread.IsBackground = true;

            // Start the thread
            newWindowThread.Start();
            // Decrypt shuts down this thread's dispatcher to close the animation, so it must exist first.
            SpinWait.SpinUntil(() => Dispatcher.FromThread(newWindowThread) != null);

            // Only checked entries are sent, in list order.
            List<string> allFilePaths = takeAllFilePaths();

            // Send the users mobile devices a request that they will accept or decline with the files in the body.
            // When the users accept the files will be decrypted on the users mobile devices.
            Decrypt("http://" + App.mobileDeviceIP + ":8080/decryptFile/", allFilePaths);
        }

        /// <summary>
        /// Runs on its own STA thread with its own dispatcher, so the animation keeps drawing while
        /// Decrypt blocks the UI thread. ShowDialog returns only when Decrypt shuts this dispatcher
        /// down.
        /// </summary>
        void ThreadStartingPoint()
        {
            animation = new DecryptingAnimationWindow();
            animation.ShowDialog();
            animation.Focus();
        }

        private List<string> takeAllFilePaths()
        {
            List<string> filePathsList = new List<string>();

            // Create a new list of filePaths that the users want to decrypt
            foreach (FileModel file in UploadedFiles.Where(f => (f.IsChecked)))
            {
                filePathsList.Add(file.FilePath);
            }

            return filePathsList;
        }

        /// <summary>
        /// Send user mobile device a encrypt/decrypt request  with the file path as the request body.
        /// </summary>
        /// <param name="actionUrl">The url path to where the request will be sent to.(http://&lt;device IP&gt;:8080/(encryptFile or decryptFile)/</param>
        /// <param name="allFilePaths">The application path to the file/s that will be encrypt/decrypt.C:/path/to/file/filename.exe or *.yk/</param>
        private void Decrypt(string actionUrl, List<string> allFilePaths)
        {
            // The GUID names both the temporary zip and its extraction folder, so separate runs
            // never share paths.
            string GUID = Guid.NewGuid().ToString();

            string deviceType = "Windows(v" + new string(Assembly.GetExecutingAssembly().GetName().Version.ToString()
                .Reverse().Skip(2).Reverse().ToArray()) + ")";

            // Starts with a failure status, so the catch block can read it even if the request
            // never completed and reports the connection as lost.
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.RequestTimeout);

            using (var client = new HttpClient())
            {
                // Create a form that will hold the file paths in
                using (var formData = new MultipartFormDataContent())
                {
                    // MultipartFormDataContent puts quotes around its boundary. Only the header is
                    // re-quoted; the boundary text in the body stays the same.
                    var boundary = formData.Headers.ContentType.Parameters.First(o => o.Name == "boundary");
                    boundary.Value = boundary.Value.Replace("\"", string.Empty);

                    formData.Add(new StringContent(deviceType), "type");

                    try
                    {
                        // Each part's name and file name are the file name without its folder. Two
                        // files with the same name from different folders therefore give identically
                        // named parts. The streams are closed when formData is disposed.
                        foreach (string file in allFilePaths)
                        {
                            // Opens up a stream for a file
                            var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true);
                            // Gets content from the file stream
                            HttpContent fileStreamContent = new StreamContent(fileStream);
                            // Adds a part that contains the file paths to the form
                            formData.Add(fileStreamContent, Path.GetFileName(file), Path.GetFileName(file));
                        }

                        formData.Headers.Remove("Content-Type");
                        // Added without validation so the header carries the unquoted boundary
                        // exactly as written.
                        formData.Headers.TryAddWithoutValidation("Content-Type", string.Format("multipart/form-data; boundary={0}", boundary.Value));

                        // .Result blocks the calling thread until the phone answers or
                        // HttpClient's default 100-second timeout expires. A timeout throws and
                        // lands in the catch block.
                        response = client.PostAsync(actionUrl, formData).Result;

                        // A 400 is taken to mean files meant for another user. The list on screen
                        // is cleared, but the saved settings are not, so the files return on the
                        // next start.
                        if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            UploadedFiles.Clear();
                            Dispatcher.FromThread(newWindowThread).InvokeShutdown();

                            if (App.language == "en-US")
                            {
                                MessageBox.Show("Some of the files are encrypted for other users", "Some of the files cannot be decrypted", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                            else
                            {
                                MessageBox.Show("Alcuni file sono crittografati per altri utenti", "Alcuni file non possono essere decrittografati", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            // Otherwise write the response content to a zip file named after the GUID
                            File.WriteAllBytes(App.TDRBFolderPath + @"\" + GUID + ".zip", response.Content.ReadAsByteArrayAsync().Result);

                            // If the directory doesn't exist, create the directory
                            if (!Directory.Exists(App.TDRBFolderPath + @"\" + GUID))
                            {
                                Directory.CreateDirectory(App.TDRBFolderPath + @"\" + GUID);
                            }
                            // Extract the zip file to the GUID folder.
                            ZipFile.ExtractToDirectory(App.TDRBFolderPath + @"\" + GUID + ".zip", App.TDRBFolderPath + @"\" + GUID);

                            // Takes all files in the decrypt folder tdrb/GUID/ and move all of these to the decrypt folder.
                            foreach (var filepath in Directory.GetFiles(App.TDRBFolderPath + @"\" + GUID))
                            {
                                // isInDirectory sets newFullPath to a name not yet used in the
                                // decrypt folder, still inside the GUID folder. The file is
                                // renamed there first and then copied out, so the copy never
                                // overwrites. For example, report.pdf becomes report(1).pdf if
                                // report.pdf already exists.
                                isInDirectory(filepath, 1);
                                File.Move(filepath, newFullPath);
                                File.Copy(newFullPath, App.DecryptFolder + @"\" + Path.GetFileName(newFullPath));
                                DecryptedFilesInTDRB.Add(new FileModel(false, App.DecryptFolder + "\\" + Path.GetFileName(newFullPath)));
                            }

                            // Deletes the .zip file.
                            File.Delete(App.TDRBFolderPath + @"\" + GUID + ".zip");

                            // The recursive delete also removes the renamed originals, leaving
                            // only the copies in the decrypt folder.
                            Directory.Delete(App.TDRBFolderPath + @"\" + GUID, true);

                            // When the files is decrypted, set IsChecked to false
                            foreach (var file in UploadedFiles.Where(file => (file.IsChecked)).ToList())
                            {
                                file.IsChecked = false;
                            }

                            // Shutting down the animation thread's dispatcher closes its window
                            // and lets that background thread end.
                            Dispatcher.FromThread(newWindowThread).InvokeShutdown();
                        }
                    }
                    catch (Exception)
                    {
                        // Deletes the .zip file.
                        if (File.Exists(App.TDRBFolderPath + @"\" + GUID + ".zip"))
                        {
                            File.Delete(App.TDRBFolderPath + @"\" + GUID + ".zip");
                        }

                        // Deletes the GUID folder.
                        if (Directory.Exists(App.TDRBFolderPath + @"\" + GUID))
                        {
                            Directory.Delete(App.TDRBFolderPath + @"\" + GUID, true);
                        }

                        if (!response.IsSuccessStatusCode)
                        {
                            if (App.language == "en-US")
                            {
                                MessageBox.Show("Connection timeout", "Decryption failed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                            else
                            {
                                MessageBox.Show("Connesione finita", "Decrittografia non riuscita", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            if (App.language == "en-US")
                            {
                                MessageBox.Show("Some of the files are encrypted for other users", "Some of the files cannot be decrypted", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                            else
                            {
                                MessageBox.Show("Alcuni file sono crittografati per altri utenti", "Alcuni file non possono essere decrittografati", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }

                        Dispatcher.FromThread(newWindowThread).InvokeShutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Each change is saved immediately. Unchecking rewrites the setting without that path,
        /// re-reading it each time so earlier removals are kept.
        /// </summary>
        void selectAllFiles()
        {
            if (UploadedFiles.Where(f => (!f.IsChecked)).Any())
            {
                foreach (var file in UploadedFiles)
                {
                    if (!file.IsChecked)
                    {
                        file.IsChecked = true;
                        Properties.Settings.Default.CheckedFilesDecryped += file.FilePath + "|";
                        Properties.Settings.Default.Save();
                    }
                }
            }
            else
            {
                foreach (var file in UploadedFiles)
                {
                    if (file.IsChecked)
                    {
                        file.IsChecked = false;

                        // Split all file paths in CheckedFilesDecryped setting 
                        string[] CheckedFilesArray = Properties.Settings.Default.CheckedFilesDecryped.Split(new string[] { "|" }, StringSplitOptions.None);
                        // Remove all empty strings from the array
                        CheckedFilesArray = CheckedFilesArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();

                        string allPaths = "";
                        foreach (var filepath in CheckedFilesArray)
                        {
                            if (file.FilePath != filepath)
                            {
                                allPaths += $"{filepath}|";
                            }
                        }

                        Properties.Settings.Default.CheckedFilesDecryped = allPaths + "|";
                        Properties.Settings.Default.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Compares only the file name, case-sensitively, against the names in the decrypt folder.
        /// The counter goes before the last dot, for example "x.tar.gz" becomes "x.tar(1).gz". On a
        /// clash it calls itself again with count + 1 until the name is free; the result is left in
        /// newFullPath, in filePath's folder.
        /// </summary>
        public void isInDirectory(string filePath, int count)
        {
            bool fileExists = false;

            newFullPath = filePath;

            // Check if the file exists
            for (int i = 0; i < Directory.GetFiles(App.DecryptFolder).Length; i++)
            {
                if (Path.GetFileName(filePath).Equals(Path.GetFileName(Directory.GetFiles(App.DecryptFolder)[i])))
                {
                    // Split the file name at every dot
                    string[] listSplit = Path.GetFileName(filePath).Split('.');
                    string fileNamewCount = "";

                    for (int j = 0; j < listSplit.Length; j++)
                    {
                        // A name without a dot takes the counter at its end.
                        if (j == Math.Max(listSplit.Length - 2, 0))
                        {
                            // Check if the file has name(1) pattern. If it has, remove the (1) and add the count to it.
                            if (listSplit[j].Length > 3 && listSplit[j][listSplit[j].Length - 1].Equals(')'))
                            {
                                fileNamewCount += listSplit[j].Substring(0, listSplit[j].Length - 3) + "(" + count + ")";
                            }
                            else
                            {
                                fileNamewCount += listSplit[j] + "(" + count + ")";
                            }
                            fileNamewCount += j < listSplit.Length - 1 ? "." : "";
                        }
                        else if (j == listSplit.Length - 1)
                        {
                            fileNamewCount += listSplit[j];
                        }
                        else
                        {
                            fileNamewCount += listSplit[j] + ".";
                        }
                    }

                    // Set the new path with the right name
                    newFullPath = Path.Combine(Path.GetDirectoryName(filePath), fileNamewCount);
                    fileExists = true;
                    break;
                }
            }
            if (fileExists)
            {
                isInDirectory(newFullPath, count + 1);
            }
        }

        /// <summary>
        /// Preview the file.
        /// </summary>
        /// <param name="filePath">The file that's wants to be previewd</param>
        public void previewFile(string filePath)
        {
            ProcessStartInfo info = new ProcessStartInfo(filePath);
            info.Arguments = Path.GetFileName(filePath);
            // Shell execution with the "OPEN" verb starts the program registered for the file
            // type.
            info.UseShellExecute = true;
            info.WorkingDirectory = Path.GetDirectoryName(filePath);
            info.FileName = filePath;
            info.Verb = "OPEN";
            // Preview the selected file
            Process.Start(info);
        }

        /// <summary>
        /// Toggle the checked state of the item. If it becomes checked, add it to the saved checked files. If it isn't, remove it from them.
        /// </summary>
        /// <param name="fileID">The id of the item that is checked or not checked.</param>
        public void selectFile(long fileID)
        {
            FileModel file = UploadedFiles.Where(u => u.fileID == fileID).FirstOrDefault();
            // If the item is checked, set it un checked. If it isn't checked, set it to checked.
            file.IsChecked = !file.IsChecked;

            if (file.IsChecked)
            {
                // The path is appended without checking for duplicates; the removal branch drops
                // every copy of it.
                Properties.Settings.Default.CheckedFilesDecryped += file.FilePath + "|";
            }
            else if (!file.IsChecked)
            {
                // Split all file paths in CheckedFilesDecryped setting 
                string[] CheckedFilesArray = Properties.Settings.Default.CheckedFilesDecryped.Split(new string[] { "|" }, StringSplitOptions.None);
                // Remove all empty strings from the array
                CheckedFilesArray = CheckedFilesArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();

                string allPaths = "";
                foreach (var filepath in CheckedFilesArray)
                {
                    if (file.FilePath != filepath)
                    {
                        allPaths += $"{filepath}|";
                    }
                }

                Properties.Settings.Default.CheckedFilesDecryped = allPaths + "|";
            }
            // Saved on both branches.
            Properties.Settings.Default.Save();
        }
    }
}
