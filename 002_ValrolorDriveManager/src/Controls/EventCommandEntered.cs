/*
 * Handler signature for events that carry a CommandEnteredEventArgs.
 */
namespace Valrolor.DriveManager.Controls
{
    public delegate void EventCommandEntered(object sender, CommandEnteredEventArgs e);
}
