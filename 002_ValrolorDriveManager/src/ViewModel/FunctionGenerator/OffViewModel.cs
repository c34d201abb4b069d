/*
 * Holds one function generator setting, an integer offset. Each assignment is passed to the object
 * dictionary under the Offset name and raises a property change.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using log4net;
using Valrolor.DriveManager;
using Valrolor.DriveManager.ViewModel;

namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{
  class OffViewModel : AbstractViewModel
  {
    #region Private Data
    private int offset;
    #endregion

    #region Constructor
    public OffViewModel(DriveAxis axis) 
      : base(axis)
    {
      ViewModelName = "";

      // This pairs the property name Offset with the key fcnofs; the setter below calls
      // UpdateObjectDictionary with the property name, not with the key.
      AddProperty("Offset", "fcnofs");
    } // end function
    #endregion

    #region Public Properties
    public FactorGroup FactorGroup
    {
      get { return Axis.FactorGroup; }
    }
    public int Offset
    {
      get { return offset; }
      set 
      {
        offset = value;
        UpdateObjectDictionary("Offset", offset);
        OnPropertyChanged("Offset");
      }
    }
    #endregion

  } // end class
} // end namespace
