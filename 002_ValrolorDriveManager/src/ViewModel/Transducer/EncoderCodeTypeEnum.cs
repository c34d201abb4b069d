/*
 * Four encoder code types with implicit values 0 to 3, so member order sets each value.
 */
namespace Valrolor.DriveManager.ViewModel.Transducer
{
    /// <summary>
    /// COD_DYNAPAR,COD_CDD50,COD_LPA,COD_ERN1326
    /// </summary>
    public enum EncoderCodeTypeEnum
    {
        DYNAPAR,
        CDD50,
        LPA,
        ERN1326
    }
}
