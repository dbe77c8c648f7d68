/*
 * Event data that carries a string array in Args.
 */
using System;

namespace PhotoSync
{
    public class ArgumentsReceivedEventArgs : EventArgs
    {
        public string[] Args { get; set; }
    }
}
