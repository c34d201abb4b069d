using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.Controls
{
    /// <summary>
    /// Defines the direction of the expand.
    /// </summary>
    public enum GridExpanderDirection
    {
        /// <summary>
        /// No expanding is executed.
        /// </summary>
        None,
        /// <summary>
        /// Expand to the next editor.
        /// </summary>
        Next,
        /// <summary>
        /// Expand to the previous editor.
        /// </summary>
        Previous
    }
}
