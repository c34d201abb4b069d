/*
 * Defines a view model that adds no properties or commands to AbstractViewModel and calls its
 * parameterless constructor.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
  internal class EmptyViewModel : AbstractViewModel
  {
    public EmptyViewModel()
    {
    }
  }
}
