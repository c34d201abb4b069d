/*
 * Edits one of several drive look-up tables, chosen by LookUpType, together with the gain
 * scheduling bits that go with the position and velocity tables. RefreshContent and ReloadViewSync
 * rebuild the table as LookUpEntry rows indexed from 0, derive FilteredLookupTable from its first
 * valid rows, and set per-type row counts, unit labels and type flags. Any list change marks the
 * table as needing a sort. Only a sorted, error-free table can be downloaded, row by row, to the
 * axis. Optional object dictionary entries are registered, and written, only when the axis has
 * them.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Properties;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System.Windows;

namespace Valrolor.DriveManager.ViewModel
{
   internal class LookupViewModel : AbstractViewModel
   {
      #region CONSTRUCTOR
      /// <summary>
      /// Sets the row counts by type: 8 for gantry, theta and FW, 16 for wind, and 10 for the gain
      /// scheduling, electromagnet and pressure tables. A type not listed leaves both counts at 0.
      /// The table stays empty here; rows are built by RefreshContent or ReloadViewSync.
      /// </summary>
      public LookupViewModel(DriveAxis axis, LookUpType type)
         : base(axis)
      {
         lookupTable = new LookUpEntryList();
         this.type = type;
         switch (type)
         {
            case LookUpType.LU_GANTRY:
            case LookUpType.LU_THETA:
            case LookUpType.LU_FW:
               maxEntries = 8;
               numberOfEntries = 8;
               break;
            case LookUpType.LU_WIND:
               maxEntries = 16;
               numberOfEntries = 16;
               break;
            case LookUpType.GS_POSITION:
            case LookUpType.GS_VELOCITY:
               maxEntries = 10;
               numberOfEntries = 10;
               break;
            case LookUpType.LU_ELECTROMAGNET:
               maxEntries = 10;
               numberOfEntries = 10;
               break;
            case LookUpType.GS_PRESSURE:
            case LookUpType.GS_PRESSURE_2:
               maxEntries = 10;
               numberOfEntries = 10;
               break;
         }

         // Turns off AllowNew so the list takes no new rows. The refresh methods set it again only
         // when the rebuilt table is full.
         lookupTable.AllowNew = false;

         // create gain scheduling properties buffer objects
         if (axis.OD.findObject("gainSchedulingActivation") != null)
         {
            // The presence flags recorded here guard the gain scheduling setters, so an axis
            // without these objects never receives their writes. The enable object is looked up
            // only when the activation object exists; otherwise both flags are false.
            isGsActivationParameterPresent = true;
            AddProperty("GainSchedulingActivationOnlyInDeceleration", "gainSchedulingActivation");
            if (axis.OD.findObject("gainSchedulingEnable") != null)
            {
               AddProperty("GainSchedulingEnable", "gainSchedulingEnable");
               IsGsEnableParameterPresent = true;
            }
            else
            {
               IsGsEnableParameterPresent = false;
            }
         }
         else
         {
            IsGsActivationParameterPresent = false;
            IsGsEnableParameterPresent = false;
         }

         // create theta offset properties buffer objects
         if (axis.OD.findObject("useThetaOffsetForIPark") != null)
         {
            // Registered only when the axis has the object.
            AddProperty("UseThetaOffsetForCommutation", "useThetaOffsetForIPark");
         }

         // create velocity correction factor properties buffer objects
         if (type == LookUpType.LU_FW)
         {
            // Only FW tables read the bus voltage here, once, putting its value into the text
            // returned by CorrectionFormula. Other types keep the default text.
            if (axis.OD.findObject("velLUTcorrectionFactor") != null)
            {
               AddProperty("VelCorrectionFactor", "velLUTcorrectionFactor");

               float voltage = (float)dataService.ReadUpdated("dCBusVoltage");
               correctionFormula = "Velocity Input = Measured velocity + (Vbus - " + voltage.ToString() + ") * input correction";
            }
         }
      }
      #endregion

      #region PROPERTIES
      /// <summary>
      /// True only for LU_FW. Unlike the flags further down, it is computed from type instead of
      /// stored.
      /// </summary>
      public bool IsFWLUT
      {
         get { return type == LookUpType.LU_FW; }
      }
      public string UnitsLabel
      {
         get { return unitsLabel; }
         set
         {
            unitsLabel = value;
            OnPropertyChanged("UnitsLabel");
         }
      }
      public string UnitsLabel_1
      {
         get { return unitsLabel_1; }
         set
         {
            unitsLabel_1 = value;
            OnPropertyChanged("UnitsLabel_1");
         }
      }
      public string OutputUnitsLabel
      {
         get { return outputUnitsLabel; }
         set
         {
            outputUnitsLabel = value;
            OnPropertyChanged("OutputUnitsLabel");
         }
      }
      public string TitleLabel
      {
         get { return titleLabel; }
         set
         {
            titleLabel = value;
            OnPropertyChanged("TitleLabel");
         }
      }
      public string ErrorMessage
      {
         get { return errorMessage; }
         set
         {
            errorMessage = value;
            OnPropertyChanged("ErrorMessage");
         }
      }

      /// <summary>
      /// Row count used when the table is rebuilt. The refresh methods reset it to the type's fixed
      /// count, and DownloadExecuted sets it to the number of rows written.
      /// </summary>
      public ushort NumberOfEntries
      {
         get
         {
            return numberOfEntries;
         }
         set
         {
            numberOfEntries = value;
            OnPropertyChanged("NumberOfEntries");
         }
      }

      /// <summary>
      /// The full editable list. SortExecuted replaces it through this setter, while the refresh
      /// methods assign the field directly with no change notification.
      /// </summary>
      public LookUpEntryList LookupTable
      {
         get
         {
            return lookupTable;
         }
         set
         {
            lookupTable = value;
            OnPropertyChanged("LookupTable");
         }
      }
      /// <summary>
      /// Rows 0 to ValidNumberOfEntries - 1 of LookupTable, rebuilt by UpdateFilteredItems. It
      /// holds the same entry objects, not copies.
      /// </summary>
      public LookUpEntryList FilteredLookupTable
      {
         get
         {
            return filteredLookupTable;
         }
         set
         {
            filteredLookupTable = value;
            OnPropertyChanged("FilteredLookupTable");
         }
      }

      // Gain Scheduling Properties
      public byte GainSchedulingActivationOnlyInDeceleration
      {
         get
         {
            return gainSchedulingActivationOnlyInDeceleration;
         }
         set
         {
            // Writes to the object dictionary only when the value changes, writing is enabled and
            // the activation object exists. The field and notification update in every case. Bit 0
            // belongs to the position table and bit 1 to the velocity table.
            if ((gainSchedulingActivationOnlyInDeceleration != value) && writeEnabled && isGsActivationParameterPresent)
            {
               UpdateObjectDictionary("GainSchedulingActivationOnlyInDeceleration", value);
            }

            gainSchedulingActivationOnlyInDeceleration = value;
            OnPropertyChanged("GainSchedulingActivationOnlyInDeceleration");
         }
      }
      public ushort GainSchedulingEnable
      {
         get
         {
            return gainSchedulingEnable;
         }
         set
         {
            // Same guard as above, tied to the enable object. Bit 0 is the position table, bit 1
            // the velocity table.
            if ((gainSchedulingEnable != value) && writeEnabled && IsGsEnableParameterPresent)
            {
               UpdateObjectDictionary("GainSchedulingEnable", value);
            }
            gainSchedulingEnable = value;
            OnPropertyChanged("GainSchedulingEnable");
         }
      }

      #region Gain Scheduling Property bool:
      /// <summary>
      /// Position bit of the activation value: true ORs in 1, and false keeps only bit 1, so 3
      /// becomes 3 &amp; 2 = 2. The change goes through the activation setter, so it reaches the
      /// drive only under that setter's guard. Repeating the current value only re-announces the
      /// flag.
      /// </summary>
      public bool IsPositionGSActiveOnlyInDeceleration_Flag
      {
         get
         {
            return isPositionGSActiveOnlyInDeceleration_Flag;
         }
         set
         {
            if (isPositionGSActiveOnlyInDeceleration_Flag != value)
            {
               isPositionGSActiveOnlyInDeceleration_Flag = value;
               if (value)
               {
                  GainSchedulingActivationOnlyInDeceleration |= 1;
               }
               else
               {
                  GainSchedulingActivationOnlyInDeceleration &= 2;
               }
            }
            OnPropertyChanged("IsPositionGSActiveOnlyInDeceleration_Flag");
         }
      }

      /// <summary>
      /// Same scheme on bit 0 of GainSchedulingEnable. Clearing with &amp;= 2 also drops any bits
      /// above bit 1, so 7 becomes 2.
      /// </summary>
      public bool IsPositionGainSchedulingEnabled_Flag
      {
         get
         {
            return isPositionGainSchedulingEnabled_Flag;
         }
         set
         {
            if (isPositionGainSchedulingEnabled_Flag != value)
            {
               isPositionGainSchedulingEnabled_Flag = value;
               if (value)
               {
                  GainSchedulingEnable |= 1;
               }
               else
               {
                  GainSchedulingEnable &= 2;
               }
            }
            OnPropertyChanged("IsPositionGainSchedulingEnabled_Flag");
         }
      }
      /// <summary>
      /// Velocity bit of the activation value: true ORs in 2, and false keeps only bit 0, so 3
      /// becomes 1.
      /// </summary>
      public bool IsVelocityGSActiveOnlyInDeceleration_Flag
      {
         get
         {
            return isVelocityGSActiveOnlyInDeceleration_Flag;
         }
         set
         {
            if (isVelocityGSActiveOnlyInDeceleration_Flag != value)
            {
               isVelocityGSActiveOnlyInDeceleration_Flag = value;
               if (value)
               {
                  GainSchedulingActivationOnlyInDeceleration |= 2;
               }
               else
               {
                  GainSchedulingActivationOnlyInDeceleration &= 1;
               }
            }
            OnPropertyChanged("IsVelocityGSActiveOnlyInDeceleration_Flag");
         }
      }
      /// <summary>
      /// Velocity bit of GainSchedulingEnable. Clearing keeps only bit 0, so 3 becomes 1.
      /// </summary>
      public bool IsVelocityGainSchedulingEnabled_Flag
      {
         get
         {
            return isVelocityGainSchedulingEnabled_Flag;
         }
         set
         {
            if (isVelocityGainSchedulingEnabled_Flag != value)
            {
               isVelocityGainSchedulingEnabled_Flag = value;
               if (value)
               {
                  GainSchedulingEnable |= 2;
               }
               else
               {
                  GainSchedulingEnable &= 1;
               }
            }
            OnPropertyChanged("IsVelocityGainSchedulingEnabled_Flag");
         }
      }

      /// <summary>
      /// Routes to the position or velocity flag by table type. Other types read false, and their
      /// writes change no bit.
      /// </summary>
      public bool IsGSEnabledOnlyInDeceleration_Flag
      {
         get
         {
            if (type == LookUpType.GS_POSITION)
            {
               return isPositionGSActiveOnlyInDeceleration_Flag;
            }
            else if (type == LookUpType.GS_VELOCITY)
            {
               return IsVelocityGSActiveOnlyInDeceleration_Flag;
            }

            return false;
         }
         set
         {
            isGSEnabledOnlyInDeceleration_Flag = value;

            if (type == LookUpType.GS_POSITION)
            {
               IsPositionGSActiveOnlyInDeceleration_Flag = value;
            }
            else if (type == LookUpType.GS_VELOCITY)
            {
               IsVelocityGSActiveOnlyInDeceleration_Flag = value;
            }

            OnPropertyChanged("IsGSEnabledOnlyInDeceleration_Flag");
         }
      }
      /// <summary>
      /// Same routing for the enable flag. GainSchedulingEnableDisplay and the refresh methods
      /// switch gain scheduling through here.
      /// </summary>
      public bool IsGainSchedulingEnabled_Flag
      {
         get
         {
            if (type == LookUpType.GS_POSITION)
            {
               return isPositionGainSchedulingEnabled_Flag;
            }
            else if (type == LookUpType.GS_VELOCITY)
            {
               return IsVelocityGainSchedulingEnabled_Flag;
            }
            return false;
         }
         set
         {
            isGainSchedulingEnabled_Flag = value;
            if (type == LookUpType.GS_POSITION)
            {
               IsPositionGainSchedulingEnabled_Flag = value;
            }
            else if (type == LookUpType.GS_VELOCITY)
            {
               IsVelocityGainSchedulingEnabled_Flag = value;
            }

            OnPropertyChanged("IsGainSchedulingEnabled_Flag");
         }
      }
      #endregion
      #region GainSchedulingEnableDisplay
      /// <summary>
      /// Maps the display choice onto IsGainSchedulingEnabled_Flag: DISABLED clears the current
      /// type's bit and ENABLED sets it. Notification is raised only on a real change. The refresh
      /// methods set the field directly, so reading values from the drive does not feed back
      /// through this mapping.
      /// </summary>
      public GainSchedulingEnableEnum GainSchedulingEnableDisplay
      {
         get
         {
            return gainSchedulingEnableDisplay;
         }
         set
         {
            if (gainSchedulingEnableDisplay != value)
            {
               gainSchedulingEnableDisplay = value;
               if (gainSchedulingEnableDisplay == GainSchedulingEnableEnum.DISABLED)
               {
                  IsGainSchedulingEnabled_Flag = false;
               }
               else if (gainSchedulingEnableDisplay == GainSchedulingEnableEnum.ENABLED)
               {
                  IsGainSchedulingEnabled_Flag = true;
               }

               OnPropertyChanged("GainSchedulingEnableDisplay");
            }
         }
      }
      #endregion
      /// <summary>
      /// Starts a new list each time and copies rows in order, up to validNumberOfEntries or the
      /// table length, whichever is smaller. It stops at the first null row and keeps the rows
      /// before it. For example, with 10 rows and validNumberOfEntries 16, all 10 are copied. It
      /// reads the field, not the clamped property.
      /// </summary>
      private void UpdateFilteredItems()
      {
         FilteredLookupTable = new LookUpEntryList();
         for (byte entryIndex = 0; entryIndex < validNumberOfEntries && entryIndex < lookupTable.Count; entryIndex++)
         {
            if (lookupTable.Count == 0)
            {
               return;
            }
            if (lookupTable == null)
            {
               return;
            }
            if (lookupTable[entryIndex] == null)
            {
               return;
            }
            FilteredLookupTable.Add(lookupTable[entryIndex]);
         }
      }
      /// <summary>
      /// Reads clamp to maxEntries: the field starts at 16, so an 8-row table reads 8. Writes are
      /// accepted only up to numberOfEntries, and larger values are dropped without notice. An
      /// accepted value sorts the table and rebuilds the filtered list. For example, 6 on a 10-row
      /// table pads rows 6 to 9 and filters rows 0 to 5.
      /// </summary>
      public ushort ValidNumberOfEntries
      {
         get
         {
            if (validNumberOfEntries > maxEntries)
            {
               return maxEntries;
            }
            else
            {
               return validNumberOfEntries;
            }
         }
         set
         {
            if (value <= numberOfEntries)
            {
               validNumberOfEntries = value;
               OnPropertyChanged("ValidNumberOfEntries");
               SortUpdateAndSelectFilteredItems();
            }
         }
      }
      /// <summary>
      /// Set in the constructor from the axis object dictionary and read by the activation setter
      /// guard and the refresh methods.
      /// </summary>
      public bool IsGsActivationParameterPresent
      {
         get
         {
            return isGsActivationParameterPresent;
         }
         set
         {
            isGsActivationParameterPresent = value;
            OnPropertyChanged("IsGsActivationParameterPresent");
         }
      }
      public bool IsGsEnableParameterPresent
      {
         get
         {
            return isGsEnableParameterPresent;
         }
         set
         {
            isGsEnableParameterPresent = value;
            OnPropertyChanged("IsGsEnableParameterPresent");
         }
      }
      #endregion

      #region FIELDS
      /// <summary>
      /// Label defaults. The refresh methods reset OutputUnitsLabel and TitleLabel to these texts
      /// before applying the type's own labels.
      /// </summary>
      private string unitsLabel = "Input";
      private string unitsLabel_1 = "Input";
      private string outputUnitsLabel = "Output";
      private string titleLabel = "Look-up Table";
      /// <summary>
      /// Empty means the table is usable; any other text disables both the download and sort
      /// commands.
      /// </summary>
      private string errorMessage = string.Empty;
      /// <summary>
      /// Set by any list change and cleared after a sort and after each rebuild. While set,
      /// download is disabled and sort is enabled.
      /// </summary>
      private bool sortNeeded;
      /// <summary>
      /// Starts at 16 so the whole table counts as valid until a smaller value is set. Reads are
      /// clamped to maxEntries.
      /// </summary>
      private ushort validNumberOfEntries = 16;
      private LookUpType type;
      private ushort maxEntries;
      private ushort numberOfEntries;
      private LookUpEntryList lookupTable;
      private LookUpEntryList filteredLookupTable;
      // Gain Scheduling related fields
      private byte gainSchedulingActivationOnlyInDeceleration;
      private ushort gainSchedulingEnable;
      private bool isPositionGSActiveOnlyInDeceleration_Flag;
      private bool isPositionGainSchedulingEnabled_Flag;
      private bool isVelocityGSActiveOnlyInDeceleration_Flag;
      private bool isVelocityGainSchedulingEnabled_Flag;
      private bool isGSEnabledOnlyInDeceleration_Flag;
      private bool isGainSchedulingEnabled_Flag;
      private GainSchedulingEnableEnum gainSchedulingEnableDisplay;
      private bool isGsActivationParameterPresent;
      private bool isGsEnableParameterPresent;

      private byte useThetaOffsetForCommutation;

      /// <summary>
      /// Default text. The FW paths of the constructor and ReloadViewSync replace it with one built
      /// from the bus voltage read from the drive.
      /// </summary>
      private string correctionFormula = "Velocity Input = Measured velocity + (Vbus - 565) * input correction";
      private float velCorrectionFactor;
      private bool isGainSchedulingLUT;
      private bool isThetaLUT;
      private bool isGantryLUT;
      private bool isWindLUT;
      private bool isGSPressureLUT;
      private bool isGSVelocityLUT;
      #endregion

      #region COMMAND


      #region DOWNLOAD
      private DelegateCommand downloadCommand;
      /// <summary>
      /// Created on first read. Enabled only with no error message and no pending sort, so unsorted
      /// rows never reach the drive.
      /// </summary>
      public ICommand DownloadCommand
      {
         get
         {
            if (downloadCommand == null)
            {
               downloadCommand = new DelegateCommand(DownloadExecuted, DownloadCanExecute);
            }
            return downloadCommand;
         }
      }
      private bool DownloadCanExecute()
      {
         return (ErrorMessage.Equals(string.Empty) && !sortNeeded);
      }
      /// <summary>
      /// Writes every row of LookupTable, not just the filtered ones, giving each its position as
      /// the index. A 10-row table writes indices 0 to 9 and then sets NumberOfEntries to 10.
      /// </summary>
      private void DownloadExecuted()
      {
         byte count = 0;
         foreach (LookUpEntry entry in lookupTable)
         {
            entry.DownloadEntry(Axis, count++, type);
         }
         NumberOfEntries = count;
      }
      #endregion

      #region SORT
      private DelegateCommand sortCommand;
      /// <summary>
      /// Runs the sort and refilter together. Enabled only while a sort is pending and there is no
      /// error.
      /// </summary>
      public ICommand SortCommand
      {
         get
         {
            if (sortCommand == null)
            {
               sortCommand = new DelegateCommand(SortUpdateAndSelectFilteredItems, SortCanExecute);
            }
            return sortCommand;
         }
      }
      private bool SortCanExecute()
      {
         return (errorMessage.Equals(string.Empty) && sortNeeded);
      }
      /// <summary>
      /// Builds a new list from the first validNumberOfEntries rows, returning without change if
      /// one is null. Among equal inputs, later rows take the first row's output, and the list is
      /// sorted by ascending input. Rows from validNumberOfEntries up to the old count become new
      /// entries copying the last valid row. Example: with 3 valid rows of 8, (5,10), (2,20),
      /// (5,30) becomes (2,20), (5,10), (5,10), and rows 3 to 7 are new (5,10) entries.
      /// </summary>
      protected virtual void SortExecuted()
      {
         // first sort objects
         LookUpEntryList sortedTable = new LookUpEntryList();
         for (ushort count = 0; count < validNumberOfEntries && count < lookupTable.Count; ++count)
         {
            if (lookupTable[count] == null)
            {
               return;
            }
            sortedTable.Add(lookupTable[count]);
         }

         // replace swapped entries
         for (int count = 0; count < sortedTable.Count; count++)
         {
            for (int count_Comparer = count + 1; count_Comparer < sortedTable.Count; count_Comparer++)
            {
               if (sortedTable[count].LookupIn == sortedTable[count_Comparer].LookupIn)
               {
                  sortedTable[count_Comparer].LookupOut = sortedTable[count].LookupOut;
               }
            }
         }

         sortedTable.SortByInput(ListSortDirection.Ascending);

         // add missing entries
         for (ushort count = validNumberOfEntries; count < lookupTable.Count; count++)
         {
            LookUpEntry lookup = new LookUpEntry(Axis, (byte)count, type);
            // With no valid rows, the padding entries keep whatever values a new LookUpEntry
            // starts with.
            if (validNumberOfEntries > 0)
            {
               // The last valid row is read after sorting, so padding repeats the largest input.
               lookup.LookupIn = sortedTable[validNumberOfEntries - 1].LookupIn;
               lookup.LookupOut = sortedTable[validNumberOfEntries - 1].LookupOut;
            }
            sortedTable.Add(lookup);
         }

         // A full table stops accepting new rows, matching the refresh methods.
         if (sortedTable.Count >= maxEntries)
         {
            sortedTable.AllowNew = false;
         }

         // refresh list
         sortedTable.ListChanged += new ListChangedEventHandler(lookupTable_ListChanged);
         // The handler is attached before the list is published, so a later edit of the sorted
         // list marks it as needing a sort again. Assigning through the property notifies bindings
         // of the new list.
         LookupTable = sortedTable;

         // Clearing this enables Download and disables Sort.
         sortNeeded = false;
      }

      /// <summary>
      /// Sorts first so the filtered list takes its rows from the sorted table.
      /// </summary>
      private void SortUpdateAndSelectFilteredItems()
      {
         SortExecuted();
         UpdateFilteredItems();
      }
      #endregion

      #endregion
      /// <summary>
      /// Read-only and never announced, so bindings get the text that is current when they read it.
      /// </summary>
      public string CorrectionFormula
      {
         get
         {
            return correctionFormula;
         }
      }
      /// <summary>
      /// Writes every assignment to the object dictionary, with no presence or change check.
      /// </summary>
      public byte UseThetaOffsetForCommutation
      {
         get
         {
            return useThetaOffsetForCommutation;
         }
         set
         {
            useThetaOffsetForCommutation = value;
            UpdateObjectDictionary("UseThetaOffsetForCommutation", value);
            OnPropertyChanged("UseThetaOffsetForCommutation");
         }
      }
      /// <summary>
      /// Writes every assignment. Its mapping is registered in the constructor only for FW tables
      /// whose axis has the correction factor object.
      /// </summary>
      public float VelCorrectionFactor
      {
         get
         {
            return velCorrectionFactor;
         }
         set
         {
            velCorrectionFactor = value;
            UpdateObjectDictionary("VelCorrectionFactor", value);
            OnPropertyChanged("VelCorrectionFactor");
         }
      }

      /// <summary>
      /// Type flags set by the refresh methods. IsGSPressureLUT, IsGSVelocityLUT and IsThetaLUT are
      /// assigned there through their fields, so those assignments raise no PropertyChanged.
      /// </summary>
      public bool IsGainSchedulingLUT
      {
         get
         {
            return isGainSchedulingLUT;
         }
         set
         {
            isGainSchedulingLUT = value;
            OnPropertyChanged("IsGainSchedulingLUT");
         }
      }
      public bool IsThetaLUT
      {
         get
         {
            return isThetaLUT;
         }
         set
         {
            isThetaLUT = value;
            OnPropertyChanged("IsThetaLUT");
         }
      }
      public bool IsGantryLUT
      {
         get
         {
            return isGantryLUT;
         }
         set
         {
            isGantryLUT = value;
            OnPropertyChanged("IsGantryLUT");
         }
      }


      public bool IsWindLUT
      {
         get
         {
            return isWindLUT;
         }
         set
         {
            isWindLUT = value;
            OnPropertyChanged("IsWindLUT");
         }
      }
      public bool IsGSPressureLUT
      {
         get
         {
            return isGSPressureLUT;
         }
         set
         {
            isGSPressureLUT = value;
            OnPropertyChanged("IsGSPressureLUT");
         }
      }

      public bool IsGSVelocityLUT
      {
         get
         {
            return isGSVelocityLUT;
         }
         set
         {
            isGSVelocityLUT = value;
            OnPropertyChanged("IsGSVelocityLUT");
         }
      }

      #region CALLBACK LOOKUP_TABLE
      /// <summary>
      /// Runs on every change of the list it is attached to. An empty list sets an error, which
      /// disables both commands and leaves sortNeeded as it was. Otherwise a sort becomes pending
      /// and the error is cleared.
      /// </summary>
      private void lookupTable_ListChanged(object sender, ListChangedEventArgs e)
      {
         //first check if list become empty
         if (LookupTable.Count == 0)
         {
            ErrorMessage = "Almeno un elemento necessario";
            return;
         }

         sortNeeded = true;

         ErrorMessage = string.Empty;
      }
      #endregion


      /// <summary>
      /// Rebuilds the table from scratch: NumberOfEntries rows indexed from 0, each refreshed, then
      /// the filtered list. The counts used are those left by the constructor or the last download,
      /// because the type switch resets maxEntries and numberOfEntries only afterwards. The handler
      /// is attached and sortNeeded cleared only at the end, so building the list does not mark it
      /// as needing a sort.
      /// </summary>
      public override void RefreshContent()
      {
         base.RefreshContent();

         lookupTable = new LookUpEntryList();
         // Byte indices counting up from 0, the same indices DownloadExecuted passes when writing
         // rows back.
         for (byte lookupIndex = 0; lookupIndex < NumberOfEntries; ++lookupIndex)
         {
            lookupTable.Add(new LookUpEntry(Axis, lookupIndex, type));
         }
         // AllowNew is turned off only when the row count equals maxEntries.
         if (lookupTable.Count == maxEntries)
         {
            lookupTable.AllowNew = false;
         }

         foreach (LookUpEntry entry in lookupTable)
         {
            entry.RefreshContent();
         }

         UpdateFilteredItems();

         // Default labels, which the theta and FW branches replace.
         OutputUnitsLabel = "Output";
         TitleLabel = "Look-up Table";

         switch (type)
         {
            case LookUpType.LU_GANTRY:
               maxEntries = 8;
               numberOfEntries = 8;
               UnitsLabel = "Input";
               IsGainSchedulingLUT = false;
               IsGantryLUT = true;
               IsWindLUT = false;       
               isGSPressureLUT = false;
               isGSVelocityLUT = false;
               isThetaLUT = false;

               break;
            case LookUpType.LU_WIND:
               maxEntries = 16;
               numberOfEntries = 16;
               UnitsLabel = "Input";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = true;
               isGSPressureLUT = false;
               isGSVelocityLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.LU_ELECTROMAGNET:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[Hz]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.GS_POSITION:
               // Without the activation object the flag is forced on, and the forced bit changes
               // only the local byte, since its setter writes only when the object exists. With
               // the object, bit 0 decides, so 3 reads true. When the bit already matches, the
               // value stays equal and nothing is written.
               if (!isGsActivationParameterPresent)
               {
                  IsGSEnabledOnlyInDeceleration_Flag = true;
               }
               else
               {
                  IsGSEnabledOnlyInDeceleration_Flag = (GainSchedulingActivationOnlyInDeceleration & 1) == 1;   // LSB bit is One for Position
               }

               if (!isGsEnableParameterPresent)
               {
                  IsGainSchedulingEnabled_Flag = true;
               }
               else
               {
                  // Forced on without the enable object. With it, a value of 1 or 3 enables the
                  // position table.
                  IsGainSchedulingEnabled_Flag = (GainSchedulingEnable & 1) == 1; // LSB bit is One for Position
               }
               // The display is set through its field, which skips the display setter's mapping
               // back onto the enable flag as well as its notification.
               if (!IsGainSchedulingEnabled_Flag)
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.DISABLED;
               }
               else
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.ENABLED;
               }
               maxEntries = 10;
               numberOfEntries = 10;
               IsGainSchedulingLUT = true;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = false;
               isThetaLUT = false;

               // The label follows the axis velocity unit. For position-per-second units it is
               // built from the position unit, and a unit with no case leaves UnitsLabel as it
               // was.
               switch (dataService.Axis.FactorGroup.VelocityUnits_itf)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = "[incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_itf)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = "[incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = "[cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = "[mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = "[um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = "[°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           // Only the it-IT culture gets the Italian form of the inches label.
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = "[pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = "[inches/s]";
                           }
                           break;
                        case PositionUnitsEnum.Volt:
                           UnitsLabel = "[volt/s]";
                           break;
                        case PositionUnitsEnum.bar:
                           UnitsLabel = "[bar/s]";
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = "[rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = "[rpm]";
                     break;
               }
               break;
            // Same scheme as GS_POSITION, but on bit 1 of both bytes, so 2 or 3 reads true. Labels
            // come from the _trdVel unit pair instead of _itf.
            case LookUpType.GS_VELOCITY:
               if (!isGsActivationParameterPresent)
               {
                  IsGSEnabledOnlyInDeceleration_Flag = true;
               }
               else
               {
                  IsGSEnabledOnlyInDeceleration_Flag = (GainSchedulingActivationOnlyInDeceleration & 2) == 2;   // second bit is for Velocity
               }

               if (!isGsEnableParameterPresent)
               {
                  IsGainSchedulingEnabled_Flag = true;
               }
               else
               {
                  IsGainSchedulingEnabled_Flag = (GainSchedulingEnable & 2) == 2; // second bit is for Velocity
               }

               if (!IsGainSchedulingEnabled_Flag)
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.DISABLED;
               }
               else
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.ENABLED;
               }
               maxEntries = 10;
               numberOfEntries = 10;
               IsGainSchedulingLUT = true;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = false;
               isThetaLUT = false;
               // This position switch has no Volt or bar case, so those units leave UnitsLabel as
               // it was.
               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = "[incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = "[incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = "[cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = "[mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = "[um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = "[°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = "[pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = "[inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = "[rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = "[rpm]";
                     break;
               }
               break;
            // The pressure tables use fixed input labels and do not touch the gain scheduling
            // bytes.
            case LookUpType.GS_PRESSURE:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[bar]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = true;
               isGSVelocityLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.GS_PRESSURE_2:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[rpm]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = true;
               isThetaLUT = false;
               break;
            // The title and input label carry the localized velocity word, and it-IT gets the
            // Italian form. Example: with it-IT the title reads "Look-up Table: Velocità - Theta
            // Offset".
            case LookUpType.LU_THETA:
               maxEntries = 8;
               numberOfEntries = 8;
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = true;
               isThetaLUT = true;

               string temp = "Velocity";
               if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
               {
                  temp = "Velocità";
               }
               TitleLabel = "Look-up Table: " + temp + " - Theta Offset";
               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = temp + " [incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = temp + " [incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = temp + " [cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = temp + " [mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = temp + " [um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = temp + " [°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = temp + " [pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = temp + " [inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = temp + " [rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = temp + " [rpm]";
                     break;
               }
               OutputUnitsLabel = "Offset [electrical °]";
               break;
            // Labels as for LU_THETA but with an Id output. Unlike ReloadViewSync, this path
            // leaves the correction formula unchanged.
            case LookUpType.LU_FW:
               maxEntries = 8;
               numberOfEntries = 8;
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = true;
               isThetaLUT = false;

               string temp2 = "Velocity";
               if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
               {
                  temp2 = "Velocità";
               }
               TitleLabel = "Look-up Table: " + temp2 + " - ID";

               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = temp2 + " [incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = temp2 + " [incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = temp2 + " [cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = temp2 + " [mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = temp2 + " [um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = temp2 + " [°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = temp2 + " [pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = temp2 + " [inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = temp2 + " [rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = temp2 + " [rpm]";
                     break;
               }
               OutputUnitsLabel = "Id [Apk]";
               break;
         }

         lookupTable.ListChanged += new ListChangedEventHandler(lookupTable_ListChanged);
         sortNeeded = false;
      }

      /// <summary>
      /// Same rebuild as RefreshContent, except each entry is reloaded with ReloadViewSync. The
      /// type switch leaves IsGSPressureLUT and IsGSVelocityLUT unchanged for the gantry, wind,
      /// electromagnet, gain scheduling and pressure types. For FW it also rereads the bus voltage
      /// into the correction formula.
      /// </summary>
      public override void ReloadViewSync()
      {
         base.ReloadViewSync();

         lookupTable = new LookUpEntryList();
         for (byte lookupIndex = 0; lookupIndex < NumberOfEntries; ++lookupIndex)
         {
            lookupTable.Add(new LookUpEntry(Axis, lookupIndex, type));
         }
         if (lookupTable.Count == maxEntries)
         {
            lookupTable.AllowNew = false;
         }

         foreach (LookUpEntry entry in lookupTable)
         {
            entry.ReloadViewSync();
         }

         UpdateFilteredItems();

         OutputUnitsLabel = "Output";
         TitleLabel = "Look-up Table";

         switch (type)
         {
            case LookUpType.LU_GANTRY:
               maxEntries = 8;
               numberOfEntries = 8;
               UnitsLabel = "Input";
               IsGainSchedulingLUT = false;
               IsGantryLUT = true;
               IsWindLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.LU_WIND:
               maxEntries = 16;
               numberOfEntries = 16;
               UnitsLabel = "Input";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = true;
               isThetaLUT = false;
               break;
            case LookUpType.LU_ELECTROMAGNET:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[Hz]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.GS_POSITION:
               // Gain scheduling flags are derived exactly as in RefreshContent, from the
               // activation and enable values as last set.
               if (!isGsActivationParameterPresent)
               {
                  IsGSEnabledOnlyInDeceleration_Flag = true;
               }
               else
               {
                  IsGSEnabledOnlyInDeceleration_Flag = (GainSchedulingActivationOnlyInDeceleration & 1) == 1;   // LSB bit is One for Position
               }

               if (!isGsEnableParameterPresent)
               {
                  IsGainSchedulingEnabled_Flag = true;
               }
               else
               {
                  IsGainSchedulingEnabled_Flag = (GainSchedulingEnable & 1) == 1; // LSB bit is One for Position
               }

               if (!IsGainSchedulingEnabled_Flag)
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.DISABLED;
               }
               else
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.ENABLED;
               }
               maxEntries = 10;
               numberOfEntries = 10;
               IsGainSchedulingLUT = true;
               IsGantryLUT = false;
               IsWindLUT = false;
               isThetaLUT = false;
               switch (dataService.Axis.FactorGroup.VelocityUnits_itf)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = "[incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_itf)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = "[incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = "[cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = "[mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = "[um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = "[°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = "[pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = "[inches/s]";
                           }
                           break;
                        case PositionUnitsEnum.Volt:
                           UnitsLabel = "[volt/s]";
                           break;
                        case PositionUnitsEnum.bar:
                           UnitsLabel = "[bar/s]";
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = "[rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = "[rpm]";
                     break;
               }
               break;
            case LookUpType.GS_VELOCITY:
               if (!isGsActivationParameterPresent)
               {
                  IsGSEnabledOnlyInDeceleration_Flag = true;
               }
               else
               {
                  IsGSEnabledOnlyInDeceleration_Flag = (GainSchedulingActivationOnlyInDeceleration & 2) == 2;   // second bit is for Velocity
               }

               if (!isGsEnableParameterPresent)
               {
                  IsGainSchedulingEnabled_Flag = true;
               }
               else
               {
                  IsGainSchedulingEnabled_Flag = (GainSchedulingEnable & 2) == 2; // second bit is for Velocity
               }

               if (!IsGainSchedulingEnabled_Flag)
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.DISABLED;
               }
               else
               {
                  gainSchedulingEnableDisplay = GainSchedulingEnableEnum.ENABLED;
               }
               maxEntries = 10;
               numberOfEntries = 10;
               IsGainSchedulingLUT = true;
               IsGantryLUT = false;
               IsWindLUT = false;
               isThetaLUT = false;
               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = "[incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = "[incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = "[cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = "[mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = "[um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = "[°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = "[pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = "[inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = "[rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = "[rpm]";
                     break;
               }
               break;
            case LookUpType.GS_PRESSURE:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[bar]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.GS_PRESSURE_2:
               maxEntries = 10;
               numberOfEntries = 10;
               UnitsLabel = "[rpm]";
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isThetaLUT = false;
               break;
            case LookUpType.LU_THETA:
               maxEntries = 8;
               numberOfEntries = 8;
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = true;
               isThetaLUT = true;

               string temp = "Velocity";
               if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
               {
                  temp = "Velocità";
               }
               TitleLabel = "Look-up Table: " + temp + " - Theta Offset";
               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = temp + " [incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = temp + " [incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = temp + " [cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = temp + " [mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = temp + " [um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = temp + " [°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = temp + " [pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = temp + " [inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = temp + " [rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = temp + " [rpm]";
                     break;
               }
               OutputUnitsLabel = "Offset [electrical °]";
               break;
            case LookUpType.LU_FW:
               maxEntries = 8;
               numberOfEntries = 8;
               IsGainSchedulingLUT = false;
               IsGantryLUT = false;
               IsWindLUT = false;
               isGSPressureLUT = false;
               isGSVelocityLUT = true;
               isThetaLUT = false;

               string temp2 = "Velocity";
               if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
               {
                  temp2 = "Velocità";
               }
               TitleLabel = "Look-up Table: " + temp2 + " - ID";

               switch (dataService.Axis.FactorGroup.VelocityUnits_trdVel)
               {
                  case VelocityUnitsEnum.incs_s:
                     UnitsLabel = temp2 + " [incs/s]";
                     break;
                  case VelocityUnitsEnum.pos_s:
                     switch (dataService.Axis.FactorGroup.PositionUnits_trdVel)
                     {
                        case PositionUnitsEnum.incs:
                           UnitsLabel = temp2 + " [incs/s]";
                           break;
                        case PositionUnitsEnum.cm:
                           UnitsLabel = temp2 + " [cm/s]";
                           break;
                        case PositionUnitsEnum.mm:
                           UnitsLabel = temp2 + " [mm/s]";
                           break;
                        case PositionUnitsEnum.um:
                           UnitsLabel = temp2 + " [um/s]";
                           break;
                        case PositionUnitsEnum.grad:
                           UnitsLabel = temp2 + " [°/s]";
                           break;
                        case PositionUnitsEnum.inches:
                           if (Settings.Default.ApplicationCulture.ToString() == "it-IT")
                           {
                              UnitsLabel = temp2 + " [pollici/s]";
                           }
                           else
                           {
                              UnitsLabel = temp2 + " [inches/s]";
                           }
                           break;
                     }
                     break;
                  case VelocityUnitsEnum.rad_s:
                     UnitsLabel = temp2 + " [rad/s]";
                     break;
                  case VelocityUnitsEnum.rpm:
                     UnitsLabel = temp2 + " [rpm]";
                     break;
               }
               OutputUnitsLabel = "Id [Apk]";
               // Reads the bus voltage again on each reload. The new formula is not announced, so
               // bindings see it only when they next read CorrectionFormula.
               float voltage = (float)dataService.ReadUpdated("dCBusVoltage");
               correctionFormula = "Velocity Input = Measured velocity + (Vbus - " + voltage.ToString() + ") * input correction";
               break;
         }

         lookupTable.ListChanged += new ListChangedEventHandler(lookupTable_ListChanged);
         sortNeeded = false;
      }
   }
}
