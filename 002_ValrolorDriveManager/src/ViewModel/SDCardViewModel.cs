/*
 * Lets the user find a memory card, format it, and list, add, save and delete its files through
 * bindable commands. The detect command is the only place that sets the card object sd and the
 * FS2020 instance fs, and every other command does nothing unless both are non-null. After a
 * format, add or delete, the file list is rebuilt from fs.GetFileList() and announced with
 * OnPropertyChanged. The detection flags are raised only by the detect and format commands, and
 * they drive the CanExecute checks that enable or disable each button.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Properties;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// One row of the card's file list, with every column as a string. Size and ID come from
    /// ToString on each listed file. The row added for an unformatted card uses "0" and "-1".
    /// </summary>
    public class SDCardDetails
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public string FileID { get; set; }
    }


    internal class SDCardViewModel : AbstractViewModel
    {
        /// <summary>
        /// Both fields are assigned together, and only by the detect command. When Format() returns
        /// false, fs alone is set back to null, which leaves format, save, add and remove doing
        /// nothing from then on.
        /// </summary>
        SDCard sd;
        FS2020 fs;
        
        private SDCardDetails fileSelected;
        public SDCardDetails FileSelected
        {
            get { return fileSelected; }
            set
            {
                fileSelected = value;
                OnPropertyChanged("FileSelected");
            }
        }

        /// <summary>
        /// Gates the CanExecute of format, save, add and remove. Detect is enabled only while this
        /// is false.
        /// </summary>
        private bool isSDCardDetected;
        public bool IsSDCardDetected
        {
            get { return isSDCardDetected; }
            set 
            { 
                isSDCardDetected = value;
                OnPropertyChanged("IsSDCardDetected");

            }
        }
        private bool isSDCardNotDetected = true;
        public bool IsSDCardNotDetected
        {
            get { return isSDCardNotDetected; }
            set
            {
                isSDCardNotDetected = value;
                OnPropertyChanged("IsSDCardNotDetected");

            }
        }
        private bool isSDCardDetectedAndFormatted;
        public bool IsSDCardDetectedAndFormatted
        {
            get { return isSDCardDetectedAndFormatted; }
            set 
            { 
                isSDCardDetectedAndFormatted = value;
                OnPropertyChanged("IsSDCardDetectedAndFormatted");

            }
        }

        private bool isSDCardDetectedAndNotFormatted;
        public bool IsSDCardDetectedAndNotFormatted
        {
            get { return isSDCardDetectedAndNotFormatted; }
            set
            {
                isSDCardDetectedAndNotFormatted = value;
                OnPropertyChanged("IsSDCardDetectedAndNotFormatted");

            }
        }

        /// <summary>
        /// FileSelected starts as an empty row rather than null, so the null checks in save and
        /// remove only trigger once a binding has set it to null.
        /// </summary>
        public SDCardViewModel() 
        {
            FileSelected = new SDCardDetails();
        }

        private bool isSDFormatted;
        public bool IsSDFormatted
        {
            get { return isSDFormatted; }
            set 
            { 
                isSDFormatted = value;
                OnPropertyChanged("IsSDFormatted");
            }
        }
        private DelegateCommand formatCommand;
        public ICommand FormatCommand
        {
            get
            {
                if (formatCommand == null)
                    formatCommand = new DelegateCommand(FormatCommandExecuted
                                                      , FormatCommandCanExecute);
                return formatCommand;
            }
        }
        /// <summary>
        /// The non-short-circuit &amp; evaluates both operands but gives the same result as
        /// &amp;&amp;: format is enabled only when a card is detected and IsSDFormatted is false.
        /// </summary>
        private bool FormatCommandCanExecute()
        {
            return !IsSDFormatted & this.IsSDCardDetected;
        }
        /// <summary>
        /// Does nothing unless detection has set both sd and fs. If Format() returns false, the
        /// method returns without a message and fs becomes null.
        /// </summary>
        private void FormatCommandExecuted()
        {
            if (sd != null && fs != null)
            {
                if(!fs.Format())
                {
                    fs = null;
                    return;
                }
                else
                {
                    IsSDCardDetectedAndFormatted = true;
                    MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgMemoryCardIsFormattedSuccessfully, UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
                // This assigns the backing field rather than the setter, so the explicit
                // OnPropertyChanged after the loop is what makes the view pick up the new list.
                sDCardList = new List<SDCardDetails>();

                foreach (SDFile file in fs.GetFileList())
                    sDCardList.Add(new SDCardDetails()
                    {
                        FileName = file.FileName,
                        FileSize = file.FileSize.ToString(),
                        FileID = file.FileID.ToString()
                    });

               
                OnPropertyChanged("SDCardList");
            }
            else IsSDFormatted = false;
                                       
        }

        private bool isFileSaved;
        public bool IsFileSaved
        {
            get { return isFileSaved; }
            set
            {
                isFileSaved = value;
                OnPropertyChanged("IsFileSaved");
            }
        }
        private DelegateCommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                    saveCommand = new DelegateCommand(SaveCommandExecuted
                                                      , SaveCommandCanExecute);
                return saveCommand;
            }
        }

        /// <summary>
        /// Needs at least one row. The placeholder row shown for an unformatted card also counts as
        /// a row.
        /// </summary>
        private bool SaveCommandCanExecute()
        {
            return IsSDCardDetected && SDCardList.Count > 0;
        }

        private void SaveCommandExecuted()
        {
            if (sd != null && fs != null)
            {
                try
                {
                    if (FileSelected == null)
                    {
                        MessageBox.Show(Application.Current.MainWindow, UIStrings.dlgSelectOneFileFromTheList, UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // Inside this block, the local dialog named sd hides the sd field.
                    System.Windows.Forms.SaveFileDialog sd = 
                        new System.Windows.Forms.SaveFileDialog();

                    // Builds a default name of the form stem_YYYY.MM.DD_hh.mm.ss plus the original
                    // extension, with every part zero-padded. For example, "data.bin" becomes
                    // "data_" followed by the timestamp and then ".bin".
                    var auxfilename = Path.GetFileNameWithoutExtension(FileSelected.FileName) + "_"
                        + DateTime.Now.Year.ToString("0000") + "."+ DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Day.ToString("00") + "_"
                        + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00") 
                        + Path.GetExtension(FileSelected.FileName);

                    // For a ".bin" file the filter is "File (.bin)|*.bin". A name with no
                    // extension gives "File ()|*".
                    sd.Filter = "File (" + Path.GetExtension(FileSelected.FileName) + ")|*"
                                        + Path.GetExtension(FileSelected.FileName);

                    sd.FileName = auxfilename;

                    if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Passes the card-side file name and the path chosen on the PC.
                        // IsFileSaved becomes true only when this call does not throw and the
                        // dialog returned OK.
                        fs.ReadStandardFile(FileSelected.FileName, sd.FileName);
                        IsFileSaved = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is shown in a dialog, and IsFileSaved keeps its previous
                    // value.
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else  IsFileSaved = false;

                       
        }

        private DelegateCommand detectSDCardCommand;
        public ICommand DetectSDCardCommand
        {
            get
            {
                if (detectSDCardCommand == null)
                    detectSDCardCommand = new DelegateCommand(DetectSDCardCommandExecuted
                                                                , DetectSDCardCommandCanExecute);
                return detectSDCardCommand;
            }
        }
        private bool DetectSDCardCommandCanExecute()
        {
            
            // Detection is offered only while no card is marked detected.
            return !this.IsSDCardDetected;
        }

        private List<SDCardDetails> sDCardList;
        public List<SDCardDetails> SDCardList
        {
            get { return sDCardList; }
            set
            {
                sDCardList = value;
                OnPropertyChanged("SDCardList");
            }
        }

        /// <summary>
        /// Only the first card in the list from SDCard.GetSDCards() is used. Mount() then decides
        /// between showing a single placeholder row and listing the card's files.
        /// </summary>
        private void DetectSDCardCommandExecuted()
        {
            try
            {
                // Going through the setter notifies the view of the empty list at once. The Add
                // calls below fill this same instance, which is why OnPropertyChanged is raised
                // again after the loop.
                SDCardList = new List<SDCardDetails>();

                var listdetectedSDCard = SDCard.GetSDCards();
                if (listdetectedSDCard.Count > 0)
                {
                   var mysd = listdetectedSDCard[0];

                    if (mysd != null)
                    {
                        sd = mysd;
                        fs = new FS2020(mysd);

                        // When Mount() returns false, a single placeholder row is listed instead
                        // of files. Its name joins the label with DriveInfo's text; the ?.
                        // together with string concatenation turns a null DriveInfo into empty
                        // text.
                        if (!fs.Mount())
                        {
                            sDCardList.Add(new SDCardDetails()
                            {
                                FileName = UIStrings.labelUnformattedMemoryCard + " - " + mysd.DriveInfo?.ToString(),
                                FileSize = "0".ToString(),
                                FileID = "-1".ToString(),
                            });
                            OnPropertyChanged("SDCardList");

                            MessageBox.Show(UIStrings.DlgMemoryCardIsNotValrolorFSFormatted, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);

                            // The chained assignment sets IsSDCardDetected first, then the
                            // not-formatted flag, both to true.
                            IsSDCardDetectedAndNotFormatted = IsSDCardDetected = true;
                        }
                        else
                        {
                            foreach (SDFile file in fs.GetFileList())
                            {
                                sDCardList.Add(new SDCardDetails()
                                {
                                    FileName = file.FileName,
                                    FileSize = file.FileSize.ToString(),
                                    FileID = file.FileID.ToString(),
                                });

                            }
                            OnPropertyChanged("SDCardList");

                            IsSDCardDetectedAndFormatted = IsSDCardDetected = true;

                        }
                    }
                    
                }
                else
                {
                    // With no card found, IsSDCardDetected is set to false, while sd and fs keep
                    // whatever an earlier detection gave them.
                    MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowSDCardNotDetected, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                    IsSDCardDetected = false;
                }


            }
            catch (IOException ex)
            {
                // Only IOException is caught here. Any other exception from detection or listing
                // leaves this method.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
                                
        }

        private DelegateCommand addFileCommand;
        public ICommand AddFileCommand
        {
            get
            {
                if (addFileCommand == null)
                    addFileCommand = new DelegateCommand(AddFileCommandExecuted
                                                      , AddFileCommandCanExecute);
                return addFileCommand;
            }
        }

        private bool AddFileCommandCanExecute()
        {
            return IsSDCardDetected;
        }

        /// <summary>
        /// Opens a file picker and hands the chosen file's stream to WriteStandardFile. The list is
        /// then rebuilt whether or not the write succeeded.
        /// </summary>
        private void AddFileCommandExecuted()
        {
           
            if (sd != null && fs != null)
            {
				System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					FileStream fileStreamIn;
                    try
                    {
                        fileStreamIn = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    try
                    {
                        // A failed write is reported, but execution continues so the stream is
                        // closed and the list is reloaded from fs.
                        fs.WriteStandardFile(fileStreamIn);
                    }

                    catch (Exception ex)
                    {
                        MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
					fileStreamIn.Close();

                    // Rebuilds the list from the backing field, then notifies the view explicitly.
                    sDCardList = new List<SDCardDetails>();
                    foreach (SDFile file in fs.GetFileList())
                        sDCardList.Add(new SDCardDetails()
                            {
                                FileName = file.FileName,
                                FileSize = file.FileSize.ToString(),
                                FileID = file.FileID.ToString()
                            });

                    OnPropertyChanged("SDCardList");
				}
			}
        }

        private DelegateCommand removeFileCommand;
        public ICommand RemoveFileCommand
        {
            get
            {
                if (removeFileCommand == null)
                    removeFileCommand = new DelegateCommand(RemoveFileCommandExecuted
                                                      , RemoveFileCommandCanExecute);
                return removeFileCommand;
            }
        }

        private bool RemoveFileCommandCanExecute()
        {
            // Same rule as save: a detected card and at least one row, which may be the
            // placeholder.
            return IsSDCardDetected && SDCardList.Count > 0;
        }

        private void RemoveFileCommandExecuted()
        {
            if (sd != null && fs != null)
            {
                try
                {
                    if (FileSelected == null)
                    {
                        MessageBox.Show(Application.Current.MainWindow, UIStrings.dlgSelectOneFileFromTheList, UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // The entry to delete is chosen by its FileName; FileID is not used.
                    fs.DeleteStandardFile(FileSelected.FileName);

                    // The list is rebuilt only when the delete did not throw. On an exception, the
                    // old list stays on screen.
                    sDCardList = new List<SDCardDetails>();
                    foreach (SDFile file in fs.GetFileList())
                        sDCardList.Add(new SDCardDetails()
                        {
                            FileName = file.FileName,
                            FileSize = file.FileSize.ToString(),
                            FileID = file.FileID.ToString()
                        });


                    OnPropertyChanged("SDCardList");

                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private DelegateCommand exitCommand;
        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                    exitCommand = new DelegateCommand(ExitCommandExecuted);
                return exitCommand;
            }
        }

        private void ExitCommandExecuted()
        {
            // UnMount is called only when fs is set. The sd and fs fields keep their values.
            if (fs != null)
			{
                fs.UnMount();
            }

        }
    }
}
