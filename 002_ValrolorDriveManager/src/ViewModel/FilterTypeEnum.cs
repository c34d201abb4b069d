namespace Valrolor.DriveManager.ViewModel
{
    // This enumerator defines the supported filter type
    public enum FilterTypeEnum : int
    {
        Filter_Disabled = 0,
        LAG = 1,
        BQ = 2,
        POLE = 7,
        DBPOLE = 8,
        DIRCOEF = 9,
    }

    // This enumerator defines the supported filter type
    public enum FilterNotchTypeEnum : int
    {
        Filter_Disabled = 0,
        LAG = 1,
        NOTCH = 2,
        POLE = 7,
        DBPOLE = 8,
        DIRCOEF = 9
    }

}
