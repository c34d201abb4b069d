/*
 * Adds nothing to AbstractViewModel; all of its behaviour comes from that base class.
 */
namespace Valrolor.DriveManager.ViewModel
{
    internal class EmptyViewModel : AbstractViewModel
    {
    }
}
