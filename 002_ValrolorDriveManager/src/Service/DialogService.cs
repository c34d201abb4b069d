/*
 * Shows WPF and WinForms dialogs for view models, which never hold windows themselves. Views are
 * registered in a list, and the owner of a dialog is found by searching for the view whose
 * DataContext is the very object passed as owner view model. ShowDialog creates the WPF window by
 * type and can set its DataContext or its content. The file and folder dialogs are filled from
 * their settings objects, and the chosen paths are copied back into those objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// Shows dialogs on behalf of view models: the owner window is the registered view whose
    /// DataContext is the owner view model.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Searched in registration order, so when two views share a DataContext the first one
        /// registered becomes the owner.
        /// </summary>
        private readonly List<FrameworkElement> views = new List<FrameworkElement>();

        public ReadOnlyCollection<FrameworkElement> Views
        {
            // The wrapper is new on each call but shares the list, so it reflects later Register
            // and Unregister calls.
            get { return new ReadOnlyCollection<FrameworkElement>(views); }
        }

        public void Register(FrameworkElement view)
        {
            // There is no duplicate check. A view registered twice is listed twice, and one
            // Unregister removes only its first occurrence.
            views.Add(view);
        }

        public void Unregister(FrameworkElement view)
        {
            views.Remove(view);
        }

        public bool? ShowDialog<T>(object ownerViewModel) where T : Window
        {
            return ShowDialog<T>(ownerViewModel, null, null);
        }

        public bool? ShowDialog<T>(object ownerViewModel, object viewModel) where T : Window
        {
            return ShowDialog<T>(ownerViewModel, viewModel, null);
        }

        public bool? ShowDialog<T>(object ownerViewModel, object viewModel, System.Windows.Controls.Control control) where T : Window
        {
            // T needs a public parameterless constructor for Activator to create it.
            T dialog = (T)Activator.CreateInstance(typeof(T));
            // No matching view leaves Owner null, and the dialog then opens without an owner
            // window.
            dialog.Owner = FindOwnerWindow(ownerViewModel);
            if (viewModel != null)
                dialog.DataContext = viewModel;
            // A given control replaces the window's content, while the view model set above still
            // serves as its DataContext.
            if (control != null)
                dialog.Content = control;
            // Blocks until the dialog closes and returns its DialogResult, which is true, false or
            // null.
            return dialog.ShowDialog();
        }

        public MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            // Without an owner window the overload without an owner is used.
            return owner == null
                ? System.Windows.MessageBox.Show(messageBoxText, caption, button, icon)
                : System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }

        public DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog)
        {
            // The owner view model is not used here. The dialog is disposed when the block ends,
            // after its results have been copied out.
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.AddExtension = openFileDialog.AddExtension;
                dialog.CheckFileExists = openFileDialog.CheckFileExists;
                dialog.CheckPathExists = openFileDialog.CheckPathExists;
                // Null strings in the settings become empty strings before they reach the dialog.
                dialog.DefaultExt = openFileDialog.DefaultExt ?? string.Empty;
                dialog.FileName = openFileDialog.FileName ?? string.Empty;
                dialog.Filter = openFileDialog.Filter ?? string.Empty;
                dialog.InitialDirectory = openFileDialog.InitialDirectory ?? string.Empty;
                dialog.Title = openFileDialog.Title ?? string.Empty;
                dialog.Multiselect = openFileDialog.Multiselect;
                DialogResult result = dialog.ShowDialog();
                // The names are copied back whatever the result, even after Cancel, so callers
                // must check the returned DialogResult.
                openFileDialog.FileName = dialog.FileName;
                openFileDialog.FileNames = dialog.FileNames;
                return result;
            }
        }

        public DialogResult ShowFolderBrowserDialog(object ownerViewModel, IFolderBrowserDialog folderBrowserDialog)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = folderBrowserDialog.Description ?? string.Empty;
                dialog.SelectedPath = folderBrowserDialog.SelectedPath ?? string.Empty;
                dialog.ShowNewFolderButton = folderBrowserDialog.ShowNewFolderButton;
                DialogResult result = dialog.ShowDialog();
                folderBrowserDialog.SelectedPath = dialog.SelectedPath;
                return result;
            }
        }

        private Window FindOwnerWindow(object viewModel)
        {
            // The match is by reference, so an Equals override on the view model has no effect.
            // For a view that is not a Window, the window hosting it is used.
            FrameworkElement view = views.FirstOrDefault(v => ReferenceEquals(v.DataContext, viewModel));
            return view == null ? null : (view as Window ?? Window.GetWindow(view));
        }
    }
}
