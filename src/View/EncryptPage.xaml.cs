/*
 * Code-behind for the encrypt page. It makes an EncryptVM its binding source and forwards file
 * drops, file clicks, double-click previews, search text, associate clicks and checkbox clicks to
 * it, naming files and users by their IDs.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RaltaNix.Models;
using RaltaNix.View_Models;

namespace RaltaNix.View
{
    /// <summary>
    /// Interaction logic for EncryptPage.xaml
    /// </summary>
    public partial class EncryptPage : Page
    {
        EncryptVM viewModel;

        public EncryptPage()
        {
            InitializeComponent();
            viewModel = new EncryptVM();
            DataContext = viewModel;
            // The associates show without waiting for the phone to post /updateAssociates.
            Task.Run(() => viewModel.extractUsersFromMobileApp());
        }

        private void UploadedFiles_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                viewModel.addDroppedFilesToListView((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        private void UploadedFiles_Click(object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.DataContext is FileModel file)
                viewModel.selectFile(file.fileID);
        }

        private void FilesInTDRB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && (e.OriginalSource as FrameworkElement)?.DataContext is FileModel file)
                viewModel.previewFile(file.FilePath);
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter runs again on every change of the search text, including when the box is
            // cleared.
            viewModel.filterUsers(searchBox.Text);
        }

        private void Associate_Click(object sender, MouseButtonEventArgs e)
        {
            // Unlike the file handlers, this casts without a check, so the sender must be an
            // element whose DataContext is a UserModel; the checkbox handler below has the same
            // requirement.
            viewModel.selectUser(((UserModel)((FrameworkElement)sender).DataContext).userID);
        }

        private void AssociateCheckBox_Click(object sender, RoutedEventArgs e)
        {
            viewModel.onAssociateCheckboxClicked(((UserModel)((FrameworkElement)sender).DataContext).userID);
        }
    }
}
