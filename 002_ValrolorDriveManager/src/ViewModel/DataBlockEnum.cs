/*
 * Data block selection with DescriptionAttribute display texts; None is -1 and shows as the
 * placeholder prompt, and every other value matches the ID in its text.
 */
using System.ComponentModel;

namespace Valrolor.DriveManager.ViewModel
{

    //Enum that is used to set the Datablock on the drive          
    public enum DataBlockEnum : int
    {
        [Description("[Select Data Block]")]
        None = -1,
        [Description("ID:2 - Encoder Offset")]
        Encoder_offset = 2,
        [Description("ID:3 - Motor Identification")]
        Motor_Identification = 3,
        [Description("ID:4 - PMSM Data")]
        PMSM_data = 4,
        [Description("ID:5 - Encoder Feedback")]
        Encoder_Feedback = 5,
        [Description("ID:6 - Motor Protection")]
        Motor_Protection = 6,
        [Description("ID:7 - Motor Brake")]
        Motor_Brake = 7,
        /// <summary>
        /// Values jump from 7 to 11, so they are not contiguous and cannot index an array directly.
        /// </summary>
        [Description("ID:11 - Actuator")]
        Actuator = 11,
        [Description("ID:12 - DS2110 Data")]
        DS2110_Data = 12,
        [Description("ID:13 - MSD Data")]
        MSD_Data = 13,
        [Description("ID:14 - DS2110 Data Tab")]
        DS2110_Data_Tab = 14
    };
}
