using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using System.Reflection;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    /// <summary>
    /// SPMI protocol implementation.
    /// </summary>
    public partial class CmodComm
    {
        /// <summary>
        /// Handles message lists that the fast paths in SPMITransfer do not. A one-byte write sets
        /// the register address that later reads of the list start at (register 0 before any);
        /// longer writes are sent as they are, and a read message receives its bytes in Buf. A
        /// message the library refuses stops the sequence with false; an exception is logged and
        /// returned as false. Unlike i2c_xfer, nothing closes the sequence.
        /// </summary>
        private bool spmi_xfer(IEnumerable<SPMIMsg> msgs)
        {
            // Implementation of SPMI over-writes this low level io.
            try
            {
                byte[] regAddr = new byte[] { 0 };

                for (int i = 0; i < msgs.Count(); ++i)
                {
                    var msg = msgs.ElementAt(i);
                    int addr;
                    byte[] wBuf = null, rBuf = null;

                    // SPMI slave addresses carry no R/W bit, so Addr8 goes out unchanged.
                    addr = msg.Addr8;

                    if (msg.Rd)
                    {
                        wBuf = regAddr;
                        rBuf = new byte[msg.RdLen];

                        if (!CmodCommLib.SPMIExtendedRegisterRead((byte)addr, wBuf, msg.RdLen, out rBuf))
                            return false;

                        msg.Buf = rBuf;
                    }
                    else if (msg.Buf.Length == 1) // register address only
                    {
                        regAddr = msg.Buf;
                    }
                    else // write
                    {
                        wBuf = msg.Buf;
                        rBuf = new byte[0];

                        if (!CmodCommLib.SPMIExtendedRegisterWrite((byte)addr, wBuf))
                            return false;
                    }

                }

                return true;
            }
            catch (Exception e)
            {
                LogCenter.ErrorLine(MethodBase.GetCurrentMethod().Name, "exception grabbed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Low level SPMI implementation.
        /// </summary>
        /// <param name="msgs">Informations of transaction</param>
        /// <returns></returns>
        public bool SPMITransfer(IEnumerable<SPMIMsg> msgs)
        {
            // Mirrors I2CTransfer: one lock for the whole list, a single-message path and a
            // same-address write-read path.
            lock (s_Mutex)
            {
                LogCenter.VerboseLine(MethodBase.GetCurrentMethod().Name, msgs);

                // A null or empty list succeeds without bus access.
                if (msgs.NullOrEmpty())
                    return true;

                // SPMI_RDWR_MSG_BUFSIZE
                if (msgs.Count() == 1)
                {
                    var msg = msgs.Single();

                    if (msg.Rd)
                    {
                        // A read with no register address given starts at register 0.
                        var wBuf = new byte[] { 0 };
                        var rBuf = new byte[msg.RdLen];

                        // Addr8 is cast to byte and otherwise passed unchanged, so bits above 7
                        // are dropped and bit 0 is kept: 0x1A5 becomes 0xA5.
                        if (!CmodCommLib.SPMIExtendedRegisterRead((byte)msg.Addr8, wBuf, msg.RdLen, out rBuf))
                        {
                            return false;
                        }

                        if (msg.Rd)
                            msg.Buf = rBuf;

                        return true;
                    }
                    else // write
                    {
                        var wBuf = msgs.Single().Buf;

                        if (!CmodCommLib.SPMIExtendedRegisterWrite((byte)msg.Addr8, wBuf))
                            return false;

                        return true;
                    }
                }
                else if (msgs.Count() == 2)
                {
                    var msg_wr = msgs.ElementAt(0);
                    var msg_rd = msgs.ElementAt(1);

                    // Non-stop write-read operation,
                    if (msg_wr.Wr && msg_rd.Rd && msg_wr.Addr8 == msg_rd.Addr8)
                    {
                        byte[] rBuf;

                        // The write payload serves as the register address of a single extended
                        // read.
                        if (!CmodCommLib.SPMIExtendedRegisterRead((byte)msg_wr.Addr8, msg_wr.Buf, msg_rd.RdLen, out rBuf))
                            return false;

                        // Buf keeps the first RdLen bytes of a longer result and throws
                        // ArgumentException on a shorter one.
                        msg_rd.Buf = rBuf;

                        return true;
                    }
                }

                return spmi_xfer(msgs);
            }
        }

        /// <summary>
        /// Extended Register Write allows the host to write a variable number of bytes
        /// (up to 16 bytes) to 256 target register addresses
        /// </summary>
        /// <param name="slave">Slave Address sends to the bus.</param>
        /// <param name="addr">The command to be executed in the addr portion.</param>
        /// <param name="data">The data to be written at the start of master side Tx</param>
        /// <returns></returns>
        public bool SPMIExtendedRegisterWrite(ushort slave, byte[] addr, byte[] data)
        {
            // Every command below returns false without a library instead of throwing, and none of
            // them checks IsConnected.
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                // Frame: address bytes, then data. addr {0x10} with data {0xAA, 0xBB} sends 10 AA
                // BB.
                byte[] wr = addr.Concat(data).ToArray();

                return CmodCommLib.SPMIExtendedRegisterWrite(slave, wr);
            }
        }

        /// <summary>
        /// Reset command is intended for system state recovery in the event the system
        /// becomes unstable. This command puts the slave device registers and FSMs in
        /// the reset state.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIReset(ushort slave)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                return CmodCommLib.SPMIReset(slave);
            }
        }

        /// <summary>
        /// Sleep command is used to put a slave device in the ‘SLEEP’ state to conserve
        /// power during system usage when no transactions are executed by the host. In
        /// ‘SLEEP’ state the slave device suspends execution of commands.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMISleep(ushort slave)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                return CmodCommLib.SPMISleep(slave);
            }
        }

        /// <summary>
        /// PM ‘Shutdown’ command is used to put the slave device in ‘SHUTDOWN’ state
        /// in order to maximize power conservation.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIShutdown(ushort slave)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                return CmodCommLib.SPMIShutdown(slave);
            }
        }

        /// <summary>
        /// PM ‘Wakeup’ command is used to wakeup the slave device from its low-power
        /// state. The command can be used to wakeup the slave from either ‘SLEEP’ and
        /// ‘SHUTDOWN’ power modes.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIWakeup(ushort slave)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                return CmodCommLib.SPMIWakeup(slave);
            }
        }

        /// <summary>
        /// Authenticate allows the master to provide a unique authentication code to
        /// each slave so that communication occurs only between the intended devices and
        /// never with an external device. If the slave devices are properly authenticated,
        /// a slave devices may be configured with the
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <param name="data">Authenticate command can be set relevant data to be sent.</param>
        /// <param name="rxdata">32-bit Authenticate command may return any relevant data returned from slave device.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIAuthenticate(ushort slave, byte[] data, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    // On this failure path the out buffer is null. SPMIExtendedRegisterReadLong is
                    // the exception and returns an empty array.
                    rxdata = null;
                    return false;
                }

                rxdata = new byte[0];
                return CmodCommLib.SPMIAuthenticate(slave, data, out rxdata);
            }
        }

        /// <summary>
        /// Master Read allows the host to read access the target device master comm set
        /// of registers.
        /// </summary>
        /// <param name="master">This is the target device address.</param>
        /// <param name="addr">Set DESTINATION master registers for read operation into the register address</param>
        /// <param name="rxdata">Register data sent by the MASTER from its comm set</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIMasterRead(ushort master, byte[] addr, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = null;
                    return false;
                }

                rxdata = new byte[0];
                return CmodCommLib.SPMIMasterRead(master, addr, out rxdata);
            }
        }

        /// <summary>
        /// Master Write allows the host to write access the target device master comm
        /// set of registers.
        /// </summary>
        /// <param name="master">This is the target device address.</param>
        /// <param name="addr">Set DESTINATION master registers for write operation into the register address</param>
        /// <param name="data">Data to write register data in MASTER comm set</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIMasterWrite(ushort master, byte[] addr, byte[] data)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                // Same framing: register address bytes, then data.
                byte[] wr = addr.Concat(data).ToArray();

                return CmodCommLib.SPMIMasterWrite(master, wr);
            }
        }

        /// <summary>
        /// Block Master Read is used to read back the Device Descriptor information set
        /// through Extended Register Write Long from the SPMI controller.
        /// </summary>
        /// <param name="master">This is the target device address.</param>
        /// <param name="rxdata">Returns the device descriptor information from the SPMI master.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIDeviceDescriptorBlockMasterRead(ushort master, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = null;
                    return false;
                }

                rxdata = new byte[0];
                return CmodCommLib.SPMIDeviceDescriptorBlockMasterRead(master, out rxdata);

            }
        }

        /// <summary>
        /// Block Slave Read allows the host to read back the information associated with
        /// the device descriptor number of bytes and the peripheral device descriptor
        /// number of bytes.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <param name="rxdata">Returns the device descriptor information from the SPMI slave.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIDeviceDescriptorBlockSlaveRead(ushort slave, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = null;
                    return false;
                }

                rxdata = new byte[0];
                return CmodCommLib.SPMIDeviceDescriptorBlockSlaveRead(slave, out rxdata);

            }
        }

        /// <summary>
        /// Extended Register Read command allows the host to read a variable number of
        /// bytes (up to 16 bytes) from 256 target register addresses.
        /// </summary>
        /// <param name="slave">This is the target device address.</param>
        /// <param name="addr">The command to be executed in the addr portion.</param>
        /// <param name="rxdata">Returns the register value from the SPMI slave.</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIExtendedRegisterRead(ushort slave, byte[] addr, int rLen, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = null;
                    return false;
                }

                return CmodCommLib.SPMIExtendedRegisterRead(slave, addr, rLen, out rxdata);
            }
        }

        /// <summary>
        /// Extended Register Write Long allows the host to write a variable number of
        /// bytes (from 6 to 63 bytes) to 65,536 master or slave selectable register addresses.
        /// </summary>
        /// <param name="slave">Slave address on SPMI bus to communicate with</param>
        /// <param name="addr">The command to be executed in the addr portion.</param>
        /// <param name="data">Single or set of bytes to write</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIExtendedRegisterWriteLong(ushort slave, byte[] addr, byte[] data)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                // Same framing as SPMIExtendedRegisterWrite; only the library command differs.
                byte[] wr = addr.Concat(data).ToArray();

                return CmodCommLib.SPMIExtendedRegisterWriteLong(slave, wr);
            }
        }

        /// <summary>
        /// Extended Register Read Long allows the host to read a variable number of bytes
        /// (from 5 to 64 bytes) from 65,536 master or slave selectable register addresses.
        /// </summary>
        /// <param name="slave">Slave address on SPMI bus to communicate with</param>
        /// <param name="addr">Lower 8-bit address to read from in the slave device</param>
        /// <param name="rxdata">Data to be read from the register address of the SPMI</param>
        /// <returns>
        /// Return false if an error happens, return true
        /// otherwise.
        /// </returns>
        public bool SPMIExtendedRegisterReadLong(ushort slave, byte[] addr, int rLen, out byte[] rxdata)
        {
            // Preset so that the out value is an empty array, never null, on the early return.
            rxdata = new byte[0];

            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = new byte[0];
                    return false;
                }

                return CmodCommLib.SPMIExtendedRegisterReadLong(slave, addr, rLen, out rxdata);
            }
        }

        /// <summary>
        /// Register Write allows the host to write a single byte to one of the 256 target
        /// register addresses.
        /// </summary>
        /// <param name="slave">Slave address on SPMI bus to communicate with</param>
        /// <param name="addr">Lower 8-bit address to write to in the slave device</param>
        /// <param name="data">Data to be written to the register address of the SPMI</param>
        /// <returns>return true if no problem happens, return false otherwise.</returns>
        public bool SPMIRegisterWrite(ushort slave, byte[] addr, byte[] data)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                // Address bytes and data go out as one buffer.
                byte[] wr = addr.Concat(data).ToArray();

                return CmodCommLib.SPMIRegisterWrite(slave, wr);
            }
        }

        /// <summary>
        /// Register Read allows the host to read a single byte from one of 256 target
        /// register addresses.
        /// </summary>
        /// <param name="slave">Slave address on SPMI bus to communicate with</param>
        /// <param name="addr">Lower 8-bit address to write to in the slave device</param>
        /// <param name="rxdata">Read data from the register address of the SPMI.</param>
        /// <returns>return true if no problem happens, return false otherwise.</returns>
        public bool SPMIRegisterRead(ushort slave, byte[] addr, out byte[] rxdata)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                {
                    rxdata = null;
                    return false;
                }

                rxdata = new byte[1];
                return CmodCommLib.SPMIRegisterRead(slave, addr, out rxdata);
            }
        }

        /// <summary>
        /// Register Zero Write allows the host to write a single byte to register zero
        /// in a dynamically assigned target SPMI device.
        /// </summary>
        /// <param name="slave">Slave address on SPMI bus to communicate with.</param>
        /// <param name="data">Data to be written to the selected address register of the SPMI one byte.</param>
        /// <returns>return true if no problem happens, return false otherwise.</returns>
        public bool SPMIRegister0Write(ushort slave, byte[] data)
        {
            lock (s_Mutex)
            {
                if (CmodCommLib == null)
                    return false;

                // data goes to register zero as given; no length check is made here.
                return CmodCommLib.SPMIRegister0Write(slave, data);
            }
        }
    }
}
