/*
 * Shared base for SPMI commands: callers set the ExeArg inputs, call Execute, then read UserOutput
 * and RdBuf. Subclasses supply the abstract descriptors formatted by Text and ExecutedString, and
 * override Execute after the base connection check; reads reach a private buffer through
 * CopyRxData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TelneVo.Library;
using TelneVo.Setup;

namespace TelneVo.Extensions.CMODAdvUI {
    abstract partial class SPMIGeneralCommand {
        /// <summary>
        /// Holds the last read result; null until CopyRxData runs or after ResetOutput.
        /// </summary>
        private byte[] m_RdBuf;

        protected SPMIGeneralCommand() {
            ResetOutput();
            ResetInput();
        }

        public string Text {
            get {
                StringBuilder sb = new StringBuilder();
                // Name
                sb.Append(Name);
                // Arg
                sb.Append(Args.EncloseWithParenthesises());
                // Output
                if (Output.IsMeaningful()) {
                    sb.Append(" -> ").Append(Output);
                }
                // Return
                return sb.ToString();
            }
        }

        public override string ToString() { return Text; }

        /// <summary>
        /// Rebuilds the call from current inputs: Args "addr,cmd" yields two tokens, each replaced
        /// by SubstituteArg, then comma-joined and parenthesised.
        /// </summary>
        public string ExecutedString {
            get {
                IEnumerable<string> args = Args.SplitByComma().Select(SubstituteArg);
                return Name + args.JoinWithComma().EncloseWithParenthesises();
            }
        }

        private string SubstituteArg(string arg) {
            switch (arg) {
                case "addr":
                    return SyntaxTool.HexStringPrefixed0x(Address, 4);
                case "cmd":
                    return SyntaxTool.ByteArrayToString(Command);
                case "data7":
                case "data8":
                    // An empty or unreadable Tx data field leaves no byte to show.
                    return TxData.NullOrEmpty() ? "" : SyntaxTool.HexStringPrefixed0x(TxData[0]);
                case "data8...":
                    return SyntaxTool.ByteArrayToString(TxData);
                default:
                    // Any token not listed throws, so every Args pattern must use only these
                    // names.
                    throw Exceptions.New<ArgumentException>();
            }
        }

        /// <summary>
        /// Subclasses call this first; it clears the read buffer and output so a failed run shows
        /// no stale result.
        /// </summary>
        public virtual bool Execute() {
            ResetOutput();
            if (!AppData.IsCmodConnected) {
                UserOutput = "Failure: Command module not connected";
                return false;
            }
            return true;
        }

        #region Rx

        /// <summary>
        /// Never returns null: an unset buffer reads as an empty array.
        /// </summary>
        public byte[] RdBuf {
            get {
                return m_RdBuf ?? new byte[] { };
            }
        }

        /// <summary>
        /// Null data gives an empty buffer; a positive length resizes the data, e.g. 4 for
        /// authenticate; zero or less copies all bytes. UserOutput always shows the stored buffer.
        /// </summary>
        protected void CopyRxData(IEnumerable<byte> rxdata, int length) {
            if (rxdata == null) {
                m_RdBuf = new byte[] { };
            }
            else if (length > 0) {
                m_RdBuf = rxdata.Resize(length);
            }
            else {
                m_RdBuf = rxdata.ToArray();
            }
            UserOutput = SyntaxTool.ByteArrayToString(m_RdBuf);
        }

        protected uint RxLenExpected {
            get {
                return (uint)ExeArgRdLen;
            }
        }

        #endregion // Rx

        #region Input/Output

        public bool ExeArgLittleEndian { get; set; }
        public int ExeArgCmdByteLen { get; set; }
        public int ExeArgAddress { get; set; }
        public byte[] ExeArgCmdBuf { get; set; }
        public byte[] ExeArgWrBuf { get; set; }
        public int ExeArgRdLen { get; set; }

        /// <summary>
        /// Truncates to the low byte; the reset default of -1 becomes 255.
        /// </summary>
        protected byte Address { get { return (byte)ExeArgAddress; } }
        protected byte[] Command { get { return ExeArgCmdBuf.Resize(ExeArgCmdByteLen, ExeArgLittleEndian); } }
        protected byte[] TxData { get { return ExeArgWrBuf; } }
        protected byte TxLen { get { return (byte)TxData.Length; } }

        public string UserInput { get; set; }
        public string UserOutput { get; protected set; }

        /// <summary>
        /// Called only from the constructor, so inputs persist between Execute calls until a caller
        /// changes them.
        /// </summary>
        private void ResetInput() {
            ExeArgLittleEndian = false;
            ExeArgAddress = -1;
            ExeArgCmdBuf = new byte[] { 0xFF };
            ExeArgWrBuf = null;
            ExeArgRdLen = 0;
            UserInput = "";
        }

        private void ResetOutput() {
            m_RdBuf = null;
            UserOutput = "";
        }

        #endregion // Input/Output
    }
}
