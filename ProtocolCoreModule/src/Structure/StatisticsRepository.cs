using ProdigyFramework.ComponentModel;
using ProtocolCoreModule.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProtocolCoreModule.Structure
{
    /// <summary>
    /// Running counts of error packets and of frames per command type, with change notifications
    /// for binding.
    /// </summary>
    public class StatisticsRepository : ViewModelBase
    {
        #region fields

        int cmderrorPacket;
        int dataerrorPacket;
        int addrerrorPacket;
        Dictionary<eCMDTYPE, int> frameType;
        #endregion

        public StatisticsRepository()
        {
            // Reset runs here so that FrameType already holds a zero entry for every command type
            // before anything is counted.
            Reset();
        }

        /// <summary>
        /// Reset old values of error packet and commands
        /// </summary>
        public void Reset()
        {
            DataErrorPacket = 0;
            AddrerrorPacket = 0;
            CommandErrorPacket = 0;

            // A new dictionary is assigned rather than the old one being cleared, so the FrameType
            // setter raises a change and bindings pick up the new object.
            FrameType = new Dictionary<eCMDTYPE, int>();
            //sets the count of every command type to zero
            foreach (eCMDTYPE cmdname in Enum.GetValues(typeof(eCMDTYPE)).Cast<eCMDTYPE>())
            {
                FrameType.Add(cmdname, 0);
            }
        }

        /// <summary>
        /// Count of Command Error packets 
        /// </summary>
        public int CommandErrorPacket
        {
            get { return cmderrorPacket; }
            set
            {
                cmderrorPacket = value;
                RaisePropertyChanged("CommandErrorPacket");
            }
        }

        /// <summary>
        ///  Count of Data Error packets 
        /// </summary>
        public int DataErrorPacket
        {
            get { return dataerrorPacket; }
            set
            {
                dataerrorPacket = value;
                RaisePropertyChanged("DataErrorPacket");
            }
        }

        /// <summary>
        /// Count of Address Error packets 
        /// </summary>
        public int AddrerrorPacket
        {
            get { return addrerrorPacket; }
            set
            {
                addrerrorPacket = value;
                RaisePropertyChanged("AddrerrorPacket");
            }
        }

        /// <summary>
        ///  Get all command types along with count
        /// </summary>
        public Dictionary<eCMDTYPE, int> FrameType
        {
            // Only assigning a new dictionary raises a change. Incrementing a count inside the
            // existing dictionary notifies nothing.
            get { return frameType; }
            set
            {
                frameType = value;
                RaisePropertyChanged("FrameType");
            }
        }

    }
}
