/*
 * Wraps one integer progress value for event handlers, fixed at construction, and derives the
 * completed and not-started flags from it.
 */
using System;

namespace MPO_Editor.Services.Effects.EffectsProvider
{
    public class ProgressUpdatedArgs : EventArgs
    {
        private int _progress;

        public ProgressUpdatedArgs(int value)
        {
            Progress = value;
        }

        public int Progress
        {
            get { return _progress; }
            private set { _progress = value; }
        }

        /// <summary>
        /// True for 100 or above and false for 50, so a midway value makes both flags false.
        /// </summary>
        public bool TaskHasCompleted
        {
            get { return Progress > 99; }
        }

        public bool TaskHasNotStartedYet
        {
            get { return Progress < 1; }
        }
    }
}
