namespace Valrolor.IO
{
    public enum InterfaceType
    {
        None,
        RS232_Interface,
        RS232_FTDI_Interface,
        RS232V2_Interface,
        IXXAT_Interface,
        Remote_Interface,
        EtherCAT_Interface,
        Ftdi_Interface,
        Ethernet_Interface,
        // kinds the drive manager names that no connection of this library serves yet
        DM2020_RS485,
        DT,
        CH,
        DYNALINK
    }
}
