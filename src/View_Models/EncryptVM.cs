/*
 * Backs the encryption screen. It keeps three lists: the files the user picked, the associates
 * fetched from the paired mobile device, and the encrypted files found in App.EncryptFolder. File
 * and user checkmarks are saved in application settings as pipe-delimited strings so they survive
 * restarts. Commands bound to the view add, check and remove files. encryptFiles shows an
 * animation window on its own STA thread, then Encrypt posts the checked files and recipient
 * emails as multipart form data, unpacks the returned zip and copies each result into
 * EncryptFolder. File system watchers keep the file lists current, and the associate list reloads
 * whenever App.associateChange reports "reloadAssociates".
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using RaltaNix.Models;
using RaltaNix.Properties;
using RaltaNix.Views.Animations;

namespace RaltaNix.View_Models
{
    class EncryptVM
    {
        /// <summary>
        /// Created on newWindowThread in ThreadStartingPoint, so only that thread can touch the
        /// window.
        /// </summary>
        private EncryptingAnimationWindow animation;
        /// <summary>
        /// Background STA thread that runs the animation's dispatcher; Encrypt ends it through
        /// Dispatcher.FromThread on both success and failure.
        /// </summary>
        private Thread newWindowThread;
        /// <summary>
        /// Watcher on App.EncryptFolder, held in a field, unlike the per-file watchers from
        /// CreateFileWatcher, which live only in local variables.
        /// </summary>
        private FileSystemWatcher watcher;




        /// <summary>
        /// Files picked for encryption; their paths are persisted in
        /// Settings.Default.UploadedFilesEncrypt as "path|" entries.
        /// </summary>
        public ObservableCollection<FileModel> UploadedFiles { get; set; }
        /// <summary>
        /// Associates currently shown; after filterUsers these are clones of matching FilteredUsers
        /// entries. takeSelectedUsers and the encrypt command's enablement read only this list.
        /// </summary>
        public ObservableCollection<UserModel> AssociatedUsers { get; set; }
        /// <summary>
        /// Despite its name, holds every associate returned by the device; filterUsers uses it as
        /// the source when rebuilding AssociatedUsers.
        /// </summary>
        public ObservableCollection<UserModel> FilteredUsers { get; set; }
        /// <summary>
        /// Files ending in .yk found in App.EncryptFolder, rebuilt by showEncryptedFilesInTDRB.
        /// </summary>
        public ObservableCollection<FileModel> EncryptedFilesInTDRB { get; set; }

        /// <summary>
        /// Output of isInDirectory: the path, possibly renamed with a counter, that Encrypt reads
        /// right after each isInDirectory call; the next call overwrites it.
        /// </summary>
        public string newFullPath { get; set; }

        /// <summary>
        /// True when at least one uploaded file is checked, which is exactly the set
        /// removeFilesInListView deletes.
        /// </summary>
        private bool canExecuteRemoveCommand
        {
            get
            {
                return UploadedFiles != null && UploadedFiles.Where(f => f.IsChecked).Any();
            }
        }

        private bool canExecuteEncryptCommand
        {
            get
            {
                // Needs at least one checked file and one checked user in the visible
                // AssociatedUsers list; a user checked only in FilteredUsers does not count.
                return UploadedFiles != null && UploadedFiles.Any() && AssociatedUsers.Where(u => u.IsChecked).Any() && UploadedFiles.Any(f => f.IsChecked);
            }
        }

        //Command to open the file dialog to choose the files
        private ICommand _chooseFilesCommand;
        public ICommand ChooseFilesCommand
        {
            get
            {
                // Each command is created on first access and cached, so the view binds to the
                // same instance every time.
                return _chooseFilesCommand ?? (_chooseFilesCommand = new CommandHandler(() => chooseFiles(), () => true));
            }
        }

        //Command to open the encrypted files folder
        private ICommand _openTDRBCommand;
        public ICommand OpenTDRBCommand
        {
            get
            {
                return _openTDRBCommand ?? (_openTDRBCommand = new CommandHandler(() => openTDRB(), () => true));
            }
        }

        //Command to select/deselect all the files
        private ICommand _selectAllFilesCommand;
        public ICommand SelectAllFilesCommand
        {
            get
            {
                // Enabled only when there is at least one uploaded file; selectAllFiles then
                // toggles everything on or off.
                return _selectAllFilesCommand ?? (_selectAllFilesCommand = new CommandHandler(() => selectAllFiles(), () => UploadedFiles.Any()));
            }
        }

        //Command to remove selected files
        private ICommand _removeFilesCommand;
        public ICommand RemoveFilesCommand
        {
            get
            {
                return _removeFilesCommand ?? (_removeFilesCommand = new CommandHandler(() => removeFilesInListView(), () => canExecuteRemoveCommand));
            }
        }

        //Command to encrypt selected files and send it to the selected/checked Associated User/s
        private ICommand _encryptFilesCommand;
        public ICommand EncryptFilesCommand
        {
            get
            {
                return _encryptFilesCommand ?? (_encryptFilesCommand = new CommandHandler(() => encryptFiles(), () => canExecuteEncryptCommand));
            }
        }

        //Command to select/deselect all the Associated Users
        private ICommand _selectAllAssociatedUsersCommand;
        public ICommand SelectAllAssociatedUsersCommand
        {
            get
            {
                return _selectAllAssociatedUsersCommand ?? (_selectAllAssociatedUsersCommand = new CommandHandler(() => selectAllAssociatedUsers(), () => AssociatedUsers.Any()));
            }
        }


        /// <summary>
        /// Order matters: the collections must exist before setupWatcher and
        /// showEncryptedFilesInTDRB fill EncryptedFilesInTDRB. The uploaded list must also be
        /// rebuilt before checked paths are looked up in it.
        /// </summary>
        public EncryptVM()
        {
            UploadedFiles = new ObservableCollection<FileModel>();
            AssociatedUsers = new ObservableCollection<UserModel>();
            FilteredUsers = new ObservableCollection<UserModel>();
            EncryptedFilesInTDRB = new ObservableCollection<FileModel>();
            
            setupWatcher();
            showEncryptedFilesInTDRB();
            App.associateChange.PropertyChanged += associateChange_PropertyChanged;

            // Saved lists are "|"-delimited; splitting and dropping empty pieces tolerates
            // leading, trailing or doubled separators, e.g. "a.txt|b.txt||" yields two paths.
            string[] uploadedFiles = Settings.Default.UploadedFilesEncrypt.Split(new string[] { "|" }, StringSplitOptions.None);
            uploadedFiles = uploadedFiles.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            string[] checkedFiles = Settings.Default.CheckedFilesEncrypted.Split(new string[] { "|" }, StringSplitOptions.None);
            checkedFiles = checkedFiles.Where(x => !string.IsNullOrEmpty(x)).ToArray();

            foreach (string selectedFile in uploadedFiles)
            {
                // Paths whose file no longer exists are skipped, so deleted files drop out of the
                // list on restart even though the setting still holds them.
                if (File.Exists(selectedFile))
                {
                    UploadedFiles.Add(new FileModel(false, selectedFile));
                    CreateFileWatcher(selectedFile);
                }
            }
            foreach (string selectedFile in checkedFiles)
            {
                if (File.Exists(selectedFile))
                {
                    // Relies on every checked path also being in the uploaded list, matched by
                    // exact path string.
                    var f = UploadedFiles.Where(u => u.FilePath == selectedFile).FirstOrDefault();
                    f.IsChecked = true;
                    CreateFileWatcher(selectedFile);
                }
            }

            
        }

        /// <summary>
        /// Raised by the shared App.associateChange object; any other property name is ignored.
        /// </summary>
        private void associateChange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "reloadAssociates")
            {
                extractUsersFromMobileApp();
            }
        }




        /// <summary>
        /// FileSystemWatcher raises events on a worker thread, so Watcher_Changed marshals the
        /// reload onto the UI dispatcher. Any create, change, delete or rename in the folder
        /// triggers a full rescan.
        /// </summary>
        private void setupWatcher()
        {
            watcher = new FileSystemWatcher(App.EncryptFolder);

            watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
            watcher.Deleted += new FileSystemEventHandler(Watcher_Changed);
            watcher.Created += new FileSystemEventHandler(Watcher_Changed);
            watcher.Renamed += new RenamedEventHandler(Watcher_Changed);

            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Watches just the one file by setting Path to its folder and Filter to its name; only
        /// deletion is handled, through OnChanged.
        /// </summary>
        public void CreateFileWatcher(string path)
        {
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = Path.GetDirectoryName(path);
            watcher.Filter = Path.GetFileName(path);
            watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            watcher.Deleted += new FileSystemEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Rebuilds UploadedFiles without the deleted path on the UI thread, since the collection
        /// is bound to the view. Settings are left as they are; the constructor's File.Exists check
        /// drops the path on the next start.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                List<FileModel> newList = UploadedFiles.Where(f => !f.FilePath.Equals(e.FullPath)).ToList();
                UploadedFiles.Clear();

                for (int i = 0; i < newList.Count(); i++)
                {
                    UploadedFiles.Add(newList[i]);
                }
            }));
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                showEncryptedFilesInTDRB();
            }));
        }

        /// <summary>
        /// Toggles the user in both lists, and both lookups must find the id because the results
        /// are dereferenced. CheckedUsers stores emails as "|email|" pieces. Example: "|a@x||b@x|"
        /// splits to a@x and b@x; unchecking a@x rebuilds "|" + "|b@x|" + "|", giving "||b@x||".
        /// </summary>
        public void selectUser(long userID)
        {
            UserModel mainListUser = AssociatedUsers.Where(u => u.userID == userID).FirstOrDefault();
            UserModel subListUser = FilteredUsers.Where(u => u.userID == userID).FirstOrDefault();
            mainListUser.IsChecked = !mainListUser.IsChecked;
            subListUser.IsChecked = !subListUser.IsChecked;

            if(mainListUser.IsChecked)
            {
                Properties.Settings.Default.CheckedUsers += "|" + mainListUser.Email + "|";
            }
            else if(!mainListUser.IsChecked)
            {
                var newCheckedUsers = "|";
                string[] checkedUsers = Settings.Default.CheckedUsers.Split(new string[] { "|" }, StringSplitOptions.None);
                checkedUsers = checkedUsers.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                foreach(string str in checkedUsers)
                {
                    if(mainListUser.Email != str)
                    {
                        newCheckedUsers += "|" + str + "|";
                    }
                }
                Properties.Settings.Default.CheckedUsers = newCheckedUsers + "|";
            }
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Same persistence as selectUser, but toggles only the FilteredUsers copy and leaves
        /// AssociatedUsers as is. The copy's state reaches AssociatedUsers the next time
        /// filterUsers clones it.
        /// </summary>
        public void onAssociateCheckboxClicked(long userID)
        {
            UserModel subListUser = FilteredUsers.Where(u => u.userID == userID).FirstOrDefault();
            subListUser.IsChecked = !subListUser.IsChecked;

            if (subListUser.IsChecked)
            {
                Properties.Settings.Default.CheckedUsers += "|" + subListUser.Email + "|";
            }
            else if (!subListUser.IsChecked)
            {
                var newCheckedUsers = "|";
                string[] checkedUsers = Settings.Default.CheckedUsers.Split(new string[] { "|" }, StringSplitOptions.None);
                checkedUsers = checkedUsers.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                foreach (string str in checkedUsers)
                {
                    if (subListUser.Email != str)
                    {
                        newCheckedUsers += "|" + str + "|";
                    }
                }
                Properties.Settings.Default.CheckedUsers = newCheckedUsers + "|";
            }
            Properties.Settings.Default.Save();
        }

        
        /// <summary>
        /// Opens the folder through the shell's default handler for directories.
        /// </summary>
        public void openTDRB()
        {
            System.Diagnostics.Process.Start(App.EncryptFolder);
        }
        /// <summary>
        /// CheckedFilesEncrypted holds "path|" pieces, and checking appends one. Unchecking
        /// rebuilds the string without the path: "a|b|" minus a gives "b|" plus a trailing "|", so
        /// "b||", which parses back to just b.
        /// </summary>
        public void selectFile(long fileID)
        {
            FileModel file = UploadedFiles.Where(u => u.fileID == fileID).FirstOrDefault();
            file.IsChecked = !file.IsChecked;

            if (file.IsChecked)
            {
                Properties.Settings.Default.CheckedFilesEncrypted += file.FilePath + "|";
            }
            else if (!file.IsChecked)
            {
                var newCheckedFiles = "";
                string[] checkedFiles = Settings.Default.CheckedFilesEncrypted.Split(new string[] { "|" }, StringSplitOptions.None);
                checkedFiles = checkedFiles.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                foreach (string str in checkedFiles)
                {
                    if (file.FilePath != str)
                    {
                        newCheckedFiles += str + "|";
                    }
                }
                Properties.Settings.Default.CheckedFilesEncrypted = newCheckedFiles + "|";
            }
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Clears the list and rescans the folder. The extension match is ordinal and
        /// case-sensitive, so a file ending in .YK is not listed.
        /// </summary>
        public void showEncryptedFilesInTDRB()
        {
            EncryptedFilesInTDRB.Clear();
            string[] filesInTDRB = Directory.GetFiles(App.EncryptFolder);
            foreach (string fileInTDRB in filesInTDRB)
            {
                if (Path.GetExtension(fileInTDRB).Equals(".yk"))
                {
                    EncryptedFilesInTDRB.Add(new FileModel(false, fileInTDRB));
                }
            }
        }
        /// <summary>
        /// Uses exact string comparison, so the same file reached by a different case or path form
        /// counts as new.
        /// </summary>
        private bool containsFile(string filepath)
        {
            if (UploadedFiles.Where(f => f.FilePath.Equals(filepath)).Any())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Skips files already in the list and files with a .yk extension; a single message after
        /// the loop reports that some were skipped. Each accepted path gets a deletion watcher and
        /// is appended to UploadedFilesEncrypt, with one save per file.
        /// </summary>
        private void chooseFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.Filter = "All files|*.*";
            bool isShowingMessageFlag = false;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == true)
            {
                foreach (String selectedFile in openFileDialog.FileNames)
                {

                    if (!containsFile(selectedFile) && !Path.GetExtension(selectedFile).Equals(".yk"))
                    {
                        UploadedFiles.Add(new FileModel(false, selectedFile));
                        CreateFileWatcher(selectedFile);
                        Settings.Default.UploadedFilesEncrypt += selectedFile + "|";
                        Settings.Default.Save();
                    }
                    else
                    {
                        isShowingMessageFlag = true;
                    }
                }
                if (isShowingMessageFlag)
                {
                    // Any language other than en-US gets the Italian text.
                    if(App.language == "en-US")
                    {
                        MessageBox.Show("You can only add File/s that are not RaltaNix or files that aren't already uploaded", "Some of the files cannot be added", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Puoi aggiungere solo file che non sono RaltaNix o file che non sono già caricati", "Alcuni dei file non possono essere aggiunti", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }

        /// <summary>
        /// If any file is unchecked, every file is checked and its path appended, so
        /// already-checked paths are appended again; on restore, duplicates only re-check the same
        /// entry. Otherwise every file is unchecked and each path is stripped from the setting in
        /// turn.
        /// </summary>
        private void selectAllFiles()
        {
            if (UploadedFiles.Where(x => x.IsChecked == false).Any())
            {
                foreach (FileModel selectedFile in UploadedFiles)
                {
                    selectedFile.IsChecked = true;
                    Properties.Settings.Default.CheckedFilesEncrypted += selectedFile.FilePath + "|";
                    Properties.Settings.Default.Save();
                }
            }
            else
            {
                foreach (FileModel selectedFile in UploadedFiles)
                {
                    selectedFile.IsChecked = false;
                    string[] checkedFiles = Settings.Default.CheckedFilesEncrypted.Split(new string[] { "|" }, StringSplitOptions.None);
                    checkedFiles = checkedFiles.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                    var newCheckedFiles = "";
                    foreach (string str in checkedFiles)
                    {
                        if (selectedFile.FilePath != str)
                        {
                            newCheckedFiles += str + "|";
                        }
                    }
                    Properties.Settings.Default.CheckedFilesEncrypted = newCheckedFiles + "|";
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Only checked files are removed, so the checked-files setting is simply emptied;
        /// UploadedFilesEncrypt is rewritten from the remaining list.
        /// </summary>
        private void removeFilesInListView()
        {
            List<FileModel> deleteList = UploadedFiles.Where(f => f.IsChecked).ToList();
            // All is used to run Remove on each item. It would stop at the first false, but every
            // item came from UploadedFiles, so each Remove returns true.
            deleteList.All(i => UploadedFiles.Remove(i));
            var newUploadedNotEncryptedFiles = "";
            foreach(FileModel file in UploadedFiles)
            {
                newUploadedNotEncryptedFiles += file.FilePath + "|";
            }
            Properties.Settings.Default.UploadedFilesEncrypt = newUploadedNotEncryptedFiles + "|";
            Properties.Settings.Default.CheckedFilesEncrypted = "";
            Properties.Settings.Default.Save();
        }
        

        /// <summary>
        /// Runs on the caller's thread and blocks it until the upload finishes; only the animation
        /// runs elsewhere.
        /// </summary>
        private void encryptFiles()
        {
            newWindowThread = new Thread(new ThreadStart(ThreadStartingPoint));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start();
            // Encrypt shuts down this thread's dispatcher to close the animation, so it must exist first.
            SpinWait.SpinUntil(() => Dispatcher.FromThread(newWindowThread) != null);

            // Recipients come from AssociatedUsers only, as semicolon-terminated emails.
            string selectedString = takeSelectedUsers();

            List<String> paths = UploadedFiles.Where(f => f.IsChecked).Select(f => f.FilePath).ToList();
            
            this.Encrypt("http://" + App.mobileDeviceIP+ ":8080/encryptFile/", selectedString, paths);
        }

        /// <summary>
        /// ShowDialog runs this thread's message loop until Encrypt calls InvokeShutdown on its
        /// dispatcher.
        /// </summary>
        private void ThreadStartingPoint()
        {
            animation = new EncryptingAnimationWindow();
            animation.ShowDialog();
            animation.Focus();
        }
        /// <summary>
        /// Temporary zip and folder names use a fresh GUID under App.TDRBFolderPath, so separate
        /// runs do not share temporary files.
        /// </summary>
        private void Encrypt(string actionUrl, string paramString, List<String> allFilePaths)
        {
            HttpContent stringContentEmails = new StringContent(paramString);

            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Reverse().Skip(2).Reverse();
            var deviceOS = "Windows(v" + string.Concat(version) + ")";

            var randomZipName = Guid.NewGuid().ToString();

            using (var client = new HttpClient())
            using (var formData = new MultipartFormDataContent())
            {
                // MultipartFormDataContent puts its generated boundary in quotes in the
                // Content-Type header. The quotes are removed here and the header is rebuilt below
                // with the bare value, which matches the delimiter written in the body.
                var boundary = formData.Headers.ContentType.Parameters.First(o => o.Name == "boundary");
                boundary.Value = boundary.Value.Replace("\"", string.Empty);

                formData.Add(stringContentEmails, name:"emails");
                formData.Add(new StringContent(deviceOS), "type");

                try
                {
                    foreach (string selectedFileFullPath in allFilePaths)
                    {
                        // Sets newFullPath to the source path plus ".yk", with a counter added if
                        // that name already exists in EncryptFolder; the part name below is that
                        // name minus ".yk". Example: report.pdf, with report.pdf.yk already
                        // present, gives the part name report(1).pdf.
                        isInDirectory(selectedFileFullPath + ".yk", 1);
                        // Opened with useAsync set; the stream is disposed along with formData at
                        // the end of the using block.
                        var fileStream = new FileStream(selectedFileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);
                        HttpContent fileStreamContent = new StreamContent(fileStream);
                        formData.Add(fileStreamContent, Path.GetFileName(newFullPath.Substring(0, newFullPath.Length - 3)), Path.GetFileName(newFullPath.Substring(0, newFullPath.Length - 3)));
                    }

                    formData.Headers.Remove("Content-Type");
                    formData.Headers.TryAddWithoutValidation("Content-Type", String.Format("multipart/form-data; boundary={0}", boundary.Value));

                    // .Result blocks the calling thread until the response arrives; the body is
                    // then treated as a zip of encrypted files.
                    var response = client.PostAsync(actionUrl, formData).Result;

                    File.WriteAllBytes(App.TDRBFolderPath + "\\"+randomZipName+".zip", response.Content.ReadAsByteArrayAsync().Result);
                    if(!Directory.Exists(App.TDRBFolderPath + "\\" + randomZipName))
                    {
                        Directory.CreateDirectory(App.TDRBFolderPath + "\\" + randomZipName);
                    }
                    ZipFile.ExtractToDirectory(App.TDRBFolderPath + "\\" + randomZipName + ".zip", App.TDRBFolderPath + "\\" + randomZipName);
                    // Each extracted file is renamed inside the temporary folder if its name
                    // clashes with one in EncryptFolder, then copied into EncryptFolder under that
                    // name. With no clash, newFullPath equals filePath.
                    foreach (string filePath in Directory.GetFiles(App.TDRBFolderPath + "\\" + randomZipName))
                    {
                        isInDirectory(filePath, 1);
                        File.Move(filePath, newFullPath);
                        File.Copy(newFullPath, App.EncryptFolder + "\\" + Path.GetFileName(newFullPath));
                        // The EncryptFolder watcher also triggers a full rescan after the copy,
                        // which replaces this list with what is on disk.
                        EncryptedFilesInTDRB.Add(new FileModel(false, App.EncryptFolder + "\\" + Path.GetFileName(newFullPath)));
                    }
                    File.Delete(App.TDRBFolderPath + "\\" + randomZipName + ".zip");
                    Directory.Delete(App.TDRBFolderPath + "\\" + randomZipName, true);

                    // Clears all checkmarks after success, both in the models and in the saved
                    // settings.
                    foreach (UserModel user in AssociatedUsers.Where(user => user.IsChecked))
                    {
                        user.IsChecked = false;
                        Properties.Settings.Default.CheckedUsers = "";
                        Properties.Settings.Default.Save();
                    }
                    foreach (UserModel filteredUser in FilteredUsers.Where(user => user.IsChecked))
                    {
                        filteredUser.IsChecked = false;
                    }
                    foreach (FileModel fileUploaded in UploadedFiles.Where(file => file.IsChecked))
                    {
                        fileUploaded.IsChecked = false;
                        Properties.Settings.Default.CheckedFilesEncrypted = "";
                        Properties.Settings.Default.Save();
                    }
                    
                    // Closes the animation by ending its thread's dispatcher loop.
                    Dispatcher.FromThread(newWindowThread).InvokeShutdown();
                    return;
                }
                catch (Exception)
                {
                    // Any exception during upload or unpacking lands here. Temporary files are
                    // removed, the animation is closed, and the timeout message is shown
                    // regardless of the exception type.
                    if (Directory.Exists(App.TDRBFolderPath + "\\" + randomZipName))
                    {
                        Directory.Delete(App.TDRBFolderPath + "\\" + randomZipName, true);
                    }
                    if(File.Exists(App.TDRBFolderPath + "\\" + randomZipName + ".zip"))
                    {
                        File.Delete(App.TDRBFolderPath + "\\" + randomZipName + ".zip");
                    }
                    Dispatcher.FromThread(newWindowThread).InvokeShutdown();
                    if (App.language == "en-US")
                    {
                        MessageBox.Show("Connection timeout", "Encryption failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show("Connesione finita", "Crittografia non riuscita", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return;
                }
            }
        }
        
        /// <summary>
        /// Recursive. If a file with the same name exists in EncryptFolder, a counter goes before
        /// the last two dot-separated parts, so "report.pdf.yk" becomes "report(1).pdf.yk". If that
        /// name is taken too, the next call strips the last three characters of the part ending in
        /// ')' and adds the next counter, giving "report(2).pdf.yk". The result lands in
        /// newFullPath, in filePath's own folder.
        /// </summary>
        public void isInDirectory(string filePath, int count)
        {
            bool fileExists = false;
            newFullPath = filePath;
            // The folder listing is re-read on each check, and matching compares file names only.
            for (int i = 0; i < Directory.GetFiles(App.EncryptFolder).Length; i++)
            {
                if (Path.GetFileName(filePath).Equals(Path.GetFileName(Directory.GetFiles(App.EncryptFolder)[i])))
                {
                    string[] fileNameSplit = Path.GetFileName(filePath).Split('.');
                    string fileNameRename = "";
                    for(int j = 0; j < fileNameSplit.Length; j++)
                    {
                        // A name without an extension ("name.yk") takes the counter on its first part.
                        if(j == Math.Max(fileNameSplit.Length - 3, 0))
                        {
                            if(fileNameSplit[j].Length > 3 && fileNameSplit[j][fileNameSplit[j].Length-1].Equals(')'))
                            {
                                fileNameRename += fileNameSplit[j].Substring(0, fileNameSplit[j].Length - 3) + "(" + count.ToString() + ").";
                            }
                            else
                            {
                                fileNameRename += fileNameSplit[j] + "(" + count.ToString() + ").";
                            }
                        }
                        else
                        {   if(j == fileNameSplit.Length - 1)
                            {
                                fileNameRename += fileNameSplit[j];
                            }
                            else
                            {
                                fileNameRename += fileNameSplit[j] + ".";
                            }
                        }
                    }
                    
                    newFullPath = Path.Combine(Path.GetDirectoryName(filePath), fileNameRename);
                    fileExists = true;
                    break;
                }
            }
            if (fileExists){
                isInDirectory(newFullPath, count + 1);
            }
        }
        /// <summary>
        /// Example: two checked users give "a@x;b@x;", with a trailing semicolon.
        /// </summary>
        private string takeSelectedUsers()
        {
            StringBuilder s = new StringBuilder();
            foreach (UserModel user in AssociatedUsers)
            {
                if (user.IsChecked)
                {
                    s.Append(user.Email);
                    s.Append(";");
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Drag-and-drop counterpart of chooseFiles, with the same rules and message.
        /// </summary>
        public void addDroppedFilesToListView(IEnumerable<string> filePaths)
        {
            bool isShowingMessageFlag = false;
            foreach (string selectedFile in filePaths)
            {
                if (!Path.GetExtension(selectedFile).Equals(".yk") && !containsFile(selectedFile))
                {
                    UploadedFiles.Add(new FileModel(false, selectedFile));
                    CreateFileWatcher(selectedFile);
                    Settings.Default.UploadedFilesEncrypt += selectedFile + "|";
                    Settings.Default.Save();
                }
                else
                {
                    isShowingMessageFlag = true;
                }
            }
            if (isShowingMessageFlag)
            {
                if (App.language == "en-US")
                {
                    MessageBox.Show("You can only add File/s that are not RaltaNix or files that aren't already uploaded", "Some of the files cannot be added", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Puoi aggiungere solo file che non sono RaltaNix o file che non sono già caricati", "Alcuni dei file non possono essere aggiunti", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        /// <summary>
        /// Works on the visible AssociatedUsers and mirrors each change into the FilteredUsers
        /// entry with the same userID, which must exist. If any user is unchecked, all are checked;
        /// otherwise all are unchecked.
        /// </summary>
        private void selectAllAssociatedUsers()
        {
            if (AssociatedUsers.Where(u=> !u.IsChecked).Any())
            {
                foreach (var user in AssociatedUsers)
                {
                    if (!user.IsChecked)
                    {
                        user.IsChecked = true;
                        var sideUser = FilteredUsers.Where(u => u.userID == user.userID).FirstOrDefault();
                        sideUser.IsChecked = true;
                        Properties.Settings.Default.CheckedUsers += "|" + user.Email + "|";
                        Properties.Settings.Default.Save();
                    }
                }
            }
            else
            {
                foreach (var user in AssociatedUsers)
                {
                    if (user.IsChecked)
                    {
                        user.IsChecked = false;
                        var sideUser = FilteredUsers.Where(u => u.userID == user.userID).FirstOrDefault();
                        sideUser.IsChecked = false;
                        string[] checkedUsers = Settings.Default.CheckedUsers.Split(new string[] { "|" }, StringSplitOptions.None);
                        checkedUsers = checkedUsers.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        var newCheckedUsers = "|";
                        foreach (string str in checkedUsers)
                        {
                            if (user.Email != str)
                            {
                                newCheckedUsers += "|" + str + "|";
                            }
                        }
                        Properties.Settings.Default.CheckedUsers = newCheckedUsers + "|";
                    }
                }
            }
        }


        /// <summary>
        /// Fetches associates from the device's getUsers endpoint. The JSON must have a getUsers
        /// array whose items carry firstName, lastName, email and phone values.
        /// </summary>
        public void extractUsersFromMobileApp()
        {
            try
            {
                var client = new RestClient("http://" + App.mobileDeviceIP + ":8080/");
                var request = new RestRequest("getUsers");

                request.AddHeader("Content-Type", "application/json");
                var response = client.Get(request);

                dynamic data = JObject.Parse(response.Content);
                // oneTest allows one retry on an empty list. The first empty response sets it to
                // false and calls again; a second empty response then clears both lists, and
                // oneTest is set back to true afterwards.
                if (data.getUsers.Count == 0 && Properties.Settings.Default.oneTest)
                {
                    Properties.Settings.Default.oneTest = false;
                    Properties.Settings.Default.Save();
                    this.extractUsersFromMobileApp();
                    return;
                }
                // Collection changes go through Application.Current.Dispatcher so they happen on
                // the UI thread, whichever thread calls this method.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    this.AssociatedUsers.Clear();
                    this.FilteredUsers.Clear();
                }));
                for (int i = 0; i < data.getUsers.Count; i++)
                {
                    // Invoke is synchronous, so the lambda reads i before the loop advances it.
                    // FilteredUsers gets a clone, so the two lists hold separate objects.
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        UserModel model = new UserModel(false, data.getUsers[i].firstName.Value, data.getUsers[i].lastName.Value, data.getUsers[i].email.Value, data.getUsers[i].phone.Value);
                        this.AssociatedUsers.Add(model);
                        this.FilteredUsers.Add((UserModel)model.Clone());
                    }));

                }
                Properties.Settings.Default.oneTest = true;
                Properties.Settings.Default.Save();
                string[] checkedUsers = Settings.Default.CheckedUsers.Split(new string[] { "|" }, StringSplitOptions.None);
                checkedUsers = checkedUsers.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                foreach (string selectedUser in checkedUsers)
                {
                    // The second Where assigns IsChecked = true as a side effect, and Any forces
                    // evaluation. Because Any stops at the first match, at most one unchecked user
                    // per saved email gets checked in each list.
                    AssociatedUsers.Where(u => u.IsChecked == false && u.Email.Equals(selectedUser)).Where(u => u.IsChecked = true).Any();
                    FilteredUsers.Where(u => u.IsChecked == false && u.Email.Equals(selectedUser)).Where(u => u.IsChecked = true).Any();
                }
            }
            catch (Exception e)
            {
                // Network or parse failures are only written to the console, and the lists keep
                // whatever state they had reached.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the visible AssociatedUsers from clones of the matching FilteredUsers entries.
        /// An empty filter matches everyone, since every string contains the empty string.
        /// </summary>
        public void filterUsers(string filterText)
        {
            List<UserModel> associates = FilteredUsers.Where(x => isFilteredAssociate(x, filterText.ToLower())).ToList();
            AssociatedUsers.Clear();
            associates.ForEach(u => AssociatedUsers.Add((UserModel) u.Clone()));
        }
        public bool isFilteredAssociate(UserModel userModel,string filterText)
        {
            // Name and email are compared case-insensitively, but the phone number is matched as
            // typed, since only the filter text was lowercased.
            if(userModel.Email.ToLower().Contains(filterText) || userModel.FirstName.ToLower().Contains(filterText) || userModel.LastName.ToLower().Contains(filterText) || userModel.PhoneNumber.Contains(filterText))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the file with the shell's associated program, using the file's own folder as the
        /// working directory.
        /// </summary>
        public void previewFile(string filePath)
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo(filePath);
            startInfo.Arguments = Path.GetFileName(filePath);
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Path.GetDirectoryName(filePath);
            startInfo.FileName = filePath;
            startInfo.Verb = "OPEN";
            System.Diagnostics.Process.Start(startInfo);
        }

    }

}
