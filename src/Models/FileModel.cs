/*
 * Wraps one file path as a bindable item with a check box state and a unique id, and derives the
 * display values from the file on disk. IsChecked and FilePath go through SetField, which raises
 * PropertyChanged only when the value really changes. The derived values (time, name, size, type)
 * are read afresh on each access and raise no event of their own, so changing FilePath announces
 * only "FilePath".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace RaltaNix.Models
{
    class FileModel : INotifyPropertyChanged
    {
        private bool isChecked;
        private string filePath;
        /// <summary>
        /// Shared counter for every instance; the constructor increments it atomically, so the
        /// first FileModel gets id 1, the next 2, and so on.
        /// </summary>
        public static long globalFileID;

        public bool IsChecked
        {
            get => isChecked;
            set { this.SetField<bool>(ref isChecked, value, "IsChecked"); }
        }
        public string FilePath
        {
            get => filePath;
            set { this.SetField<string>(ref filePath, value, "FilePath"); }
        }
        /// <summary>
        /// Reads the last write time from disk on every get, so the value follows the file's
        /// current state rather than the moment of construction.
        /// </summary>
        public string FileTime => File.GetLastWriteTime(filePath).ToString("dd-MM-yy HH:mm");
        public string FileName => Path.GetFileNameWithoutExtension(filePath);
        /// <summary>
        /// FileInfo.Length throws if the path does not name an existing file, and each size
        /// property here goes through this call.
        /// </summary>
        public long FileSizeInBytes => new FileInfo(filePath).Length;
        public string FileNameWithExtension => Path.GetFileName(filePath);
        public string FileSize
        {
            get
            {                
                // Picks the largest unit the size reaches, using 1024-based steps; 1572864 bytes
                // passes the MB test and shows as "1.5 MB", while 900 bytes falls through to "900
                // B".
                if( FileSizeInBytes >= 1073741824)
                    return string.Format("{0:F1} GB", FileSizeInBytes * 1.0 / 1073741824);
                else if(FileSizeInBytes >= 1048576)
                    return string.Format("{0:F1} MB", FileSizeInBytes * 1.0 / 1048576);
                else if(FileSizeInBytes >= 1024)
                    return string.Format("{0:F1} KB", FileSizeInBytes * 1.0 / 1024);
                return FileSizeInBytes.ToString() + " B";
            }
        }
        public string FileType
        {
            get
            {
                string extension = Path.GetExtension(filePath);
                if (string.IsNullOrEmpty(extension))
                    return string.Empty;
                // Drops the leading dot and upper-cases the rest, so ".txt" becomes "TXT"; a path
                // with no extension yields an empty string.
                return extension.ToUpper().Substring(1, extension.Length - 1);
            }
        }

        public long fileID { get; private set; }

        public FileModel(bool isChecked, string filePath)
        {
            this.isChecked = isChecked;
            this.filePath = filePath;
            fileID = Interlocked.Increment(ref globalFileID);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // Returns false without raising an event when the value is unchanged, so re-assigning
            // the same value never triggers a binding refresh.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
