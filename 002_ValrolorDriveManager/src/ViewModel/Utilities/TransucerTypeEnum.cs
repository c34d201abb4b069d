using System.Text;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    public enum TransucerTypeEnum
    {
         NO_TRANSDUCER = 0,
        STEGMANN_ENCODER,
        ENDAT22,
        SINCODER_5Vcc,
        SINCODER_8Vcc,
        RESOLVER,

        //  Auxiliary states of transducer state machine
        SENSOR_DISABLED,

        
        //New Defines
        INCREMENTAL_ENCODER, //Quadrature Encoder
        HALL_SENSORS,
        ENDAT01        
    }
}
