/*
 * Where a value is stored: ROM, RAM, or customer, factory or extended settings.
 */
namespace Valrolor.Parser
{
    public enum StorageType
    {
        ROM_MEMORY,
        RAM_MEMORY,
        CUSTOMER_SETTINGS,
        FACTORY_SETTINGS,
        EXTENDED_SETTINGS
    }
}
