/*
 * Event data carrying the previous and new channel numbers; both are settable, and the
 * parameterless constructor leaves them at 0.
 */
using System;

namespace DSOGen3
{
    public class EnabledChannelChangedEventArgs : EventArgs
    {
        public EnabledChannelChangedEventArgs()
        {
        }
        public EnabledChannelChangedEventArgs(int oldChannel, int newChannel)
        {
            this.OldChannel = oldChannel;
            this.NewChannel = newChannel;
        }

        public int OldChannel { get; set; }
        public int NewChannel { get; set; }

    }
}
