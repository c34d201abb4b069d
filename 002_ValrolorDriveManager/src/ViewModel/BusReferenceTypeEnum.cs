namespace Valrolor.DriveManager.ViewModel
{
    // How the DC bus voltage reference is chosen; the value is the byte written to BusReferenceAuto
    // (1 is automatic, with a margin; anything else is a fixed reference).
    public enum BusReferenceTypeEnum : int
    {
        FIXED = 0,
        AUTO = 1
    }
}
