/*
 * Pairs a description, and optionally loading text and a resource key, with an asynchronous
 * action; every value is fixed at construction.
 */
using System;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class SyncAction
    {
        /// <summary>
        /// Leaves LoadingText and ResouceKey null, and the longer overloads fill them in.
        /// </summary>
        public SyncAction(string description, Func<Task> action)
        {
            Description = description;
            Action = action;
        }

        public SyncAction(string description, string loadingText, Func<Task> action)
        {
            Description = description;
            LoadingText = loadingText;
            Action = action;
        }

        public SyncAction(string description, string loadingText, string resourceKey, Func<Task> action)
        {
            Description = description;
            LoadingText = loadingText;
            ResouceKey = resourceKey;
            Action = action;
        }

        public string Description { get; }
        public string LoadingText { get; }
        public string ResouceKey { get; }
        /// <summary>
        /// Holds a function that returns a Task, so the work starts only when a caller invokes it.
        /// </summary>
        public Func<Task> Action { get; }
    }
}
