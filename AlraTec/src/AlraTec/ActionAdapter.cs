/*
 * Wraps a .NET Action delegate so it can run wherever a java.lang.Runnable is expected.
 */
using System;

namespace AlraTec
{
    sealed class ActionAdapter : java.lang.Runnable
    {
        private Action action;

        public ActionAdapter( Action action )
        {
            this.action = action;
        }

        public void run()
        {
            action();
        }
    }
}
