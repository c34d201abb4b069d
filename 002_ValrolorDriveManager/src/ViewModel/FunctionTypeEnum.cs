/*
 * Function generator waveform and mode selectors; FUNCTION_ND is -1, below FUNCTION_OFF, so a
 * default value reads as FUNCTION_OFF rather than ND.
 */
using System;

namespace Valrolor.DriveManager.ViewModel
{
    #region Enum

    public enum FunctionTypeEnum : int
    {
        FUNCTION_ND = -1,
        FUNCTION_OFF = 0,
        FUNCTION_SQUARE = 0x01,
        FUNCTION_TRIANGLE = 0x02,
        FUNCTION_SAW = 0x03,
        FUNCTION_TRAPEZOID = 0x04,
        FUNCTION_SINUS= 0x05,
        FUNCTION_PROFILE = 0x06,
        FUNCTION_JOG = 7,
        FUNCTION_GENERATOR = 8
    };

    

    #endregion
}
