/*
 * Filter counter levels whose values fall as the names rise, from VERY_LOW at 50 to VERY_HIGH at
 * 1.
 */
namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public enum ResolverFilterCounterEnum
    {
        VERY_LOW = 50,
        LOW = 25,
        MEDIUM = 10,
        HIGH = 5,
        VERY_HIGH = 1
    }
}
