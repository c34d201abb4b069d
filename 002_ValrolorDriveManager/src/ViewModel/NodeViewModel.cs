/*
 * Wraps one fieldbus node for display. It takes the node's name and ID either directly or from a
 * CommunicationNode, which also supplies its Ethernet IP.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Describes the functionalities and properties for the associated CNode.  This view model is based on the 
    /// principles of <see cref="AbstractViewModel"/>
    /// </summary>
    public class NodeViewModel : AbstractViewModel
    {
        public NodeViewModel(string nodeName, byte nodeID)
            : base()
        {
            ViewModelName = nodeName;
            NodeID = nodeID;
        }

        public NodeViewModel(CommunicationNode node)
            : base()
        {
            ViewModelName = node.NodeName;
            NodeID = node.NodeID;
            IP = node.EthIp;
        }
    }
}
