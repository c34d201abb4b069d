/*
 * Data of the EventCommandEntered event: the command line entered by the user.
 */
using System;

namespace Valrolor.DriveManager.Controls
{
    public class CommandEnteredEventArgs : EventArgs
    {
        private readonly string command;

        public CommandEnteredEventArgs(string command)
        {
            this.command = command;
        }

        public string Command
        {
            get { return command; }
        }
    }
}
