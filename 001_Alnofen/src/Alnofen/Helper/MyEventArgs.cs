using System;

namespace Alnofen.Helper
{
    /// <summary>
    /// Fills in the argument part of an event by incorposing an argument in a form of an object
    /// </summary>
    public class MyEventArgs : EventArgs
    {
        /// <summary>
        /// Argument is set only here. Handlers must cast it back to the type the sender used.
        /// </summary>
        public MyEventArgs(object arg)
        {
            Argument = arg;
        }

        public object Argument { get; private set; }
    }
}
