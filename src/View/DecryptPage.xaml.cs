/*
 * Code-behind for the decrypt page. It passes drops, clicks and double-clicks on the file lists to
 * a DecryptVM, which is also the page's binding source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RaltaNix.Models;
using RaltaNix.View_Models;

namespace RaltaNix.View
{
    /// <summary>
    /// Interaction logic for DecryptPage.xaml
    /// </summary>
    public partial class DecryptPage : Page
    {
        DecryptVM viewModel;

        public DecryptPage()
        {
            InitializeComponent();
            viewModel = new DecryptVM();
            DataContext = viewModel;
        }

        private void UploadedFiles_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                viewModel.addDroppedFilesToListView((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        private void UploadedFiles_Click(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element actually hit inside the list item, and its DataContext
            // is that item's FileModel; a click on empty space fails the pattern and does nothing.
            if ((e.OriginalSource as FrameworkElement)?.DataContext is FileModel file)
                viewModel.selectFile(file.fileID);
        }

        private void FilesInTDRB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && (e.OriginalSource as FrameworkElement)?.DataContext is FileModel file)
                viewModel.previewFile(file.FilePath);
        }
    }
}
