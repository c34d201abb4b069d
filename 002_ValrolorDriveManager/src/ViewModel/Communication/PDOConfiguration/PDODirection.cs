/*
 * PDO direction: RECEIVE is 0, the default, and TRANSMIT is 1.
 */
namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    public enum PDODirection : int
    {
        RECEIVE = 0,
        TRANSMIT = 1
    }
}
