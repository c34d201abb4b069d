namespace Valrolor.IO.CANopen
{
    /// <summary>Result codes of SDOhandler.SDOUpload/SDODownload, as 002 names them (values of SDOhandler.SDO_*).</summary>
    public enum CANreturn
    {
        confirmed = SDOhandler.SDO_CONFIRMED,
        aborted = SDOhandler.SDO_ABORTED,
        timedOut = SDOhandler.SDO_TIMEOUT,
        generalError = SDOhandler.SDO_GENERAL_ERROR,
        offline = SDOhandler.SDO_OFFLINE,
        transmitQueueFull = SDOhandler.SDO_TRANSMIT_ERROR
    }
}
