/*
 * Two kinds of logic block: communication and application.
 */
namespace Valrolor.Parser
{
    public enum LogicBlock
    {
        COMMUNICATION,
        APPLICATION
    }
}
