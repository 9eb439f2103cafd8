// Stand-in for Fungus's Command and CommandInfoAttribute: one step of a Block, a component that calls Continue when done.
using System;
using UnityEngine;

namespace Fungus
{
    [AttributeUsage(AttributeTargets.Class)]
    public partial class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText)
        {
            Category = category;
            CommandName = commandName;
            HelpText = helpText;
        }

        public string Category { get; }
        public string CommandName { get; }
        public string HelpText { get; }
    }

    /// <summary>
    /// The Block calls OnEnter when the command's turn comes; the command calls Continue (at once
    /// or later, e.g. from a coroutine) and the Block then calls OnExit and moves on.
    /// </summary>
    public abstract partial class Command : MonoBehaviour
    {
        public Block ParentBlock { get; internal set; }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        /// <summary>Called when the Block is stopped while this command runs.</summary>
        public virtual void OnStopExecuting()
        {
        }

        public virtual void OnReset()
        {
        }

        public virtual string GetSummary()
        {
            return "";
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }

        public virtual bool HasReference(Variable variable)
        {
            return false;
        }

        /// <summary>Ends this command and runs the next one in the Block.</summary>
        public virtual void Continue()
        {
            if (ParentBlock != null) ParentBlock.CommandFinished(this);
        }
    }
}
