/*
 * Bindable, serializable description of one bus node: identifiers, voltage, device and termination
 * type, address space and capabilities. Each setter stores its value and raises PropertyChanged
 * under the property's name, except NodeId, which is an auto-property with no notification.
 * Setting Volt also updates VoltLevel, and Voltage replaces out-of-range input with 1.8. The copy
 * constructor duplicates another node member by member.
 */
using System;

using DorvedexFramework.ComponentModel;

namespace ProtocolCoreModule.Structure
{
    [Serializable]
    public class NodeStructure : ViewModelBase
    {
        #region Privates
        private string _MID;
        private eVoltageLevel _VoltLevel;
        private string _Volt;
        private long _ExtPID;
        private int _RevID;
        private string _PID;
        private eDeviceType _DeviceType;
        private eTerminationType _Termination;
        private eMasterMode _MasterMode;

        private string _usId;
        private string _gsId_0;
        private string _gsId_1;
        private eReadBack _readBack;
        private eInterrupt _interrupt;
        private eAdressSpace _addresSpace;
        private eNodeType _NodeType;
        private double _voltage;
        #endregion Privates

        /// <summary>
        /// The defaults describe a master node at "1.8" with fixed ids and the Extended_Long
        /// address space; ExtPID and MasterMode keep their type defaults, and Voltage stays 0.0
        /// because its clamping setter is not called here.
        /// </summary>
        public NodeStructure()
        {
            NodeType = eNodeType.Master;

            PID = "0";
            MID = "0";
            // Going through the Volt setter also sets VoltLevel to one_8, so the two start out in
            // step.
            Volt = "1.8";
            RevID = 0;

            GsId_0 = "3";
            GsId_1 = "2";
            UsId = "5";
            ReadBack = eReadBack.Capable;
            Interrupt = eInterrupt.Supported;
            AddresSpace = eAdressSpace.Extended_Long;

            DeviceType = eDeviceType.Internal;
            Termination = eTerminationType.ON;
        }
        /// <summary>
        /// Copies through the public setters, so most assignments raise PropertyChanged, and Volt
        /// re-derives VoltLevel instead of copying it: if node.Volt is none of the three recognised
        /// strings, the copy's VoltLevel keeps its default rather than the source's. Voltage is
        /// copied through its field, which skips the 1.2 to 3.3 check, so a source value of 0.0
        /// stays 0.0.
        /// </summary>
        public NodeStructure(NodeStructure node)
        {
            NodeId = node.NodeId;
            NodeType = node.NodeType;
            Volt = node.Volt;
            PID = node.PID;
            MID = node.MID;
            ExtPID = node.ExtPID;
            RevID = node.RevID;
            DeviceType = node.DeviceType;
            Termination = node.Termination;
            GsId_0 = node.GsId_0;
            GsId_1 = node.GsId_1;
            UsId = node.UsId;
            ReadBack = node.ReadBack;
            Interrupt = node.Interrupt;
            AddresSpace = node.AddresSpace;
            MasterMode = node.MasterMode;
            _voltage = node._voltage;
        }
        #region Properties
        /// <summary>
        /// Auto-property, so changes raise no PropertyChanged, unlike the other properties.
        /// </summary>
        public byte NodeId { get; set; }

        public string MID
        {
            get
            {
                return _MID;
            }
            set
            {
                _MID = value;
                RaisePropertyChanged("MID");
            }
        }
        /// <summary>
        /// Normally set indirectly through Volt; assigning it directly does not change Volt.
        /// </summary>
        public eVoltageLevel VoltLevel
        {
            get
            {
                return _VoltLevel;
            }

            set
            {
                _VoltLevel = value;
                RaisePropertyChanged("VoltLevel");
            }
        }
        public string Volt
        {
            get
            {
                return _Volt;
            }

            set
            {
                _Volt = value;
                // Maps the three recognised strings to a level: "1.8" to one_8, "1.2" to one_2 and
                // "Variable" to low_speed. Any other string, null included, leaves VoltLevel
                // unchanged, and because the comparison is case-sensitive, "variable" does not
                // match.
                if (_Volt == "1.8")
                {
                    VoltLevel = eVoltageLevel.one_8;
                }
                else if (_Volt == "1.2")
                {
                    VoltLevel = eVoltageLevel.one_2;
                }
                else if (_Volt == "Variable")
                {
                    VoltLevel = eVoltageLevel.low_speed;
                }
                // When a level was matched, its notification has already fired, so listeners to
                // Volt see the updated VoltLevel.
                RaisePropertyChanged("Volt");
            }
        }

        public long ExtPID
        {
            get
            {
                return _ExtPID;
            }

            set
            {
                _ExtPID = value;
                RaisePropertyChanged("ExtPID");
            }
        }

        public int RevID
        {
            get
            {
                return _RevID;
            }

            set
            {
                _RevID = value;
                RaisePropertyChanged("RevID");
            }
        }

        public string PID
        {
            get
            {
                return _PID;
            }

            set
            {
                _PID = value;
                RaisePropertyChanged("PID");
            }
        }

        public eDeviceType DeviceType
        {
            get
            {
                return _DeviceType;
            }

            set
            {
                _DeviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        public eTerminationType Termination
        {
            get
            {
                return _Termination;
            }

            set
            {
                _Termination = value;
                RaisePropertyChanged("Termination");
            }
        }

        public eMasterMode MasterMode
        {
            get
            {
                return _MasterMode;
            }

            set
            {
                _MasterMode = value;
                RaisePropertyChanged("MasterMode");
            }
        }

        /// <summary>
        /// Ids are kept as strings with no parsing or range check; the constructor sets UsId to
        /// "5", GsId_0 to "3" and GsId_1 to "2".
        /// </summary>
        public string UsId
        {
            get
            {
                return _usId;
            }

            set
            {
                _usId = value;
                RaisePropertyChanged("UsId");
            }
        }

        public string GsId_0
        {
            get
            {
                return _gsId_0;
            }

            set
            {
                _gsId_0 = value;
                RaisePropertyChanged("GsId_0");
            }
        }

        public string GsId_1
        {
            get
            {
                return _gsId_1;
            }

            set
            {
                _gsId_1 = value;
                RaisePropertyChanged("GsId_1");
            }
        }

        public eReadBack ReadBack
        {
            get
            {
                return _readBack;
            }

            set
            {
                _readBack = value;
                RaisePropertyChanged("ReadBack");
            }
        }

        public eInterrupt Interrupt
        {
            get
            {
                return _interrupt;
            }

            set
            {
                _interrupt = value;
                RaisePropertyChanged("Interrupt");
            }
        }

        public eAdressSpace AddresSpace
        {
            get
            {
                return _addresSpace;
            }
            set
            {
                _addresSpace = value;
                RaisePropertyChanged("AddresSpace");
            }
        }
        public eNodeType NodeType
        {
            get
            {
                return _NodeType;
            }

            set
            {
                _NodeType = value;
                RaisePropertyChanged("NodeType");
            }
        }

        public double Voltage
        {
            get
            {
                return _voltage;
            }

            // Accepts 1.2 through 3.3 inclusive; anything else, NaN included, becomes 1.8 before
            // it is stored, so 5.0 stores 1.8 while 3.3 stores 3.3. PropertyChanged fires even
            // when the value was replaced.
            set
            {
                if (!(value >= 1.2 && value <= 3.3))
                {
                    value = 1.8;
                }
                _voltage = value;
                RaisePropertyChanged("Voltage");
            }
        }
        #endregion Properties
    }
}
