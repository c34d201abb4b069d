using System;
using System.Linq;

namespace Valrolor.DriveManager.ViewModel
{
  /// <summary>
  /// A generic class used to aid in creating enumeration display formats.
  /// </summary>
  public class EnumDisplayEntry
  {
    #region Public Properties

    /// <summary>
    /// The enum value of the object being converted to strings.
    /// </summary>
    public String EnumValue { get; set; }

    /// <summary>
    /// The display string correct for the enum value.
    /// </summary>
    public String DisplayString { get; set; }

    /// <summary>
    /// Whether or not this item should be excluded from the output list.
    /// </summary>
    public bool ExcludeFromDisplay { get; set; }

    #endregion Public Properties
  }
}
