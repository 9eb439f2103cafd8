// Stand-in for Fungus's Flowchart: holds the Blocks and starts those whose message it is sent.
using UnityEngine;

namespace Fungus
{
    public partial class Flowchart : MonoBehaviour
    {
        /// <summary>Starts every block of this flowchart whose MessageName is the message.</summary>
        public void SendFungusMessage(string messageName)
        {
            foreach (var block in GetComponentsInChildren<Block>(true))
            {
                if (block.MessageName == messageName) block.StartExecution();
            }
        }

        /// <summary>Sends the message to every Flowchart in the scene.</summary>
        public static void BroadcastFungusMessage(string messageName)
        {
            foreach (var flowchart in FindObjectsOfType<Flowchart>())
            {
                flowchart.SendFungusMessage(messageName);
            }
        }
    }
}
