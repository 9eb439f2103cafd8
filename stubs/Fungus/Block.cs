// Stand-in for Fungus's Block: a named list of commands run in order, started by a Fungus message.
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// A component on the Flowchart's GameObject (or a child). Its commands are components too
    /// (they run coroutines); the host adds them to CommandList in order.
    /// </summary>
    public partial class Block : MonoBehaviour
    {
        public string BlockName = "";

        // The message trigger (Fungus's MessageReceived handler): SendFungusMessage(MessageName) starts this block.
        public string MessageName = "";

        [SerializeField] private List<Command> commandList = new List<Command>();
        private bool executing;
        private bool inLoop;
        private int activeIndex = -1;
        private bool waiting;

        public List<Command> CommandList => commandList;

        public bool IsExecuting()
        {
            return executing;
        }

        /// <summary>Runs the commands from the first; returns false if the block is already running.</summary>
        public bool StartExecution()
        {
            if (executing)
            {
                Debug.LogWarning($"Block '{BlockName}' is already executing.");
                return false;
            }
            executing = true;
            activeIndex = 0;
            RunCommands();
            return true;
        }

        /// <summary>Stops the block: the running command gets OnStopExecuting and nothing more runs.</summary>
        public void Stop()
        {
            if (!executing) return;
            Command current = activeIndex >= 0 && activeIndex < commandList.Count ? commandList[activeIndex] : null;
            executing = false;
            waiting = false;
            activeIndex = -1;
            if (current != null) current.OnStopExecuting();
        }

        internal void CommandFinished(Command command)
        {
            if (!executing || !waiting || activeIndex < 0 || activeIndex >= commandList.Count
                || commandList[activeIndex] != command)
                return;
            waiting = false;
            command.OnExit();
            if (!executing) return;
            activeIndex++;
            if (!inLoop) RunCommands();
        }

        /// <summary>
        /// Enters commands one after another while they continue at once; returns when one waits,
        /// and its later Continue resumes here. Missing or disabled commands are skipped.
        /// </summary>
        private void RunCommands()
        {
            inLoop = true;
            try
            {
                while (executing && activeIndex < commandList.Count)
                {
                    Command command = commandList[activeIndex];
                    if (command == null || !command.enabled)
                    {
                        activeIndex++;
                        continue;
                    }
                    command.ParentBlock = this;
                    waiting = true;
                    command.OnEnter();
                    if (waiting) return;
                }
                if (executing)
                {
                    executing = false;
                    activeIndex = -1;
                }
            }
            finally
            {
                inLoop = false;
            }
        }
    }
}
