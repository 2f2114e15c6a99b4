/*
 * Event data carrying the one register an event concerns, settable only at construction.
 */
using System;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    public class RegisterEventArgs : EventArgs
    {
        public Register Register { get; private set; }

        public RegisterEventArgs(Register register)
        {
            Register = register;
        }
    }
}
