/*
 * Contract for showing windows, message boxes and file or folder pickers for a view model passed
 * as ownerViewModel; views are registered into and unregistered from the read-only Views
 * collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;

namespace Valrolor.DriveManager.Service
{
    public interface IDialogService
    {
        ReadOnlyCollection<FrameworkElement> Views { get; }
        void Register(FrameworkElement view);
        void Unregister(FrameworkElement view);
        bool? ShowDialog<T>(object ownerViewModel) where T : Window;
        bool? ShowDialog<T>(object ownerViewModel, object viewModel) where T : Window;
        /// <summary>
        /// Control is written out in full because System.Windows.Forms and System.Windows.Controls,
        /// both imported, each define a Control type.
        /// </summary>
        bool? ShowDialog<T>(object ownerViewModel, object viewModel, System.Windows.Controls.Control control) where T : Window;
        MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText,
            string caption, MessageBoxButton button, MessageBoxImage icon);

        DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog);
        DialogResult ShowFolderBrowserDialog(object ownerViewModel, IFolderBrowserDialog folderBrowserDialog);
    }
}
