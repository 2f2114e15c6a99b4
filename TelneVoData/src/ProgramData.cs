/*
 * Holds the in-memory model of a target device and the text syntax used to name parts of it. One
 * ProgramData instance is created by the static constructor and exposed as Current. It owns the
 * header, the DeviceDescriptor with its slaves, and the imported UI and batch tables. Slaves keep
 * registers in an address-sorted list, and registers keep bits keyed by start index. Each
 * register's Buffer holds the user value, the overrides and the last known device value, whose XOR
 * marks dirty bits. The static Parse methods resolve text such as NAME.FIELD@SLAVE through
 * Current, and connection changes pass from slave to registers to bits.
 */
using TelneVo.Cmod;
using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace TelneVo.Data {
    public class ProgramData {
        /// <summary>
        /// The six fragments are concatenated into anchored patterns. REG takes everything up to
        /// the first dot or at-sign, BIT takes everything after the dot up to an at-sign, and SLAVE
        /// takes the non-whitespace text after the at-sign; the _O forms make a part optional. For
        /// "CTRL.EN@PMIC" the groups are CTRL, EN and PMIC, while for "A.B.C" REG is A and BIT is
        /// "B.C", because BIT may itself contain dots.
        /// </summary>
        private const string REG_MATCH = @"(?<REG>[^\.@]+)";
        private const string REG_MATCH_O = @"(?<REG>[^\.@]+)?";
        private const string BIT_MATCH = @"(\.(?<BIT>[^@]+))";
        private const string BIT_MATCH_O = @"(\.(?<BIT>[^@]+))?";
        private const string SLAVE_MATCH = @"(@(?<SLAVE>\S+))";
        private const string SLAVE_MATCH_O = @"(@(?<SLAVE>\S+))?";

        //
        // Parse
        //
        public static Bit ParseBitExpression(string expr, Slave auxSlave = null)
        {
            // Unlike the Try form, meaningless text is an ArgumentNullException here and a
            // well-formed expression that names no bit is a KeyNotFoundException, so callers can
            // tell bad input from a missing element.
            if (expr.IsNotMeaningful()) {
                throw new ArgumentNullException("expr");
            }
            if (!TryParseBitExpression(expr, out Bit bit, auxSlave)) {
                throw Exceptions.New<KeyNotFoundException>("Could not find Bit by \"{0}\".", expr);
            }
            return bit;
        }
        public static bool TryParseBitExpression(string expr, out Bit bit, Slave auxSlave = null)
        {
            // "[REG].BIT@SLAVE"
            if (expr.IsNotMeaningful()) {
                bit = null;
                return false;
            }
            Match match = expr.RegexMatch($@"^{REG_MATCH}{BIT_MATCH}{SLAVE_MATCH_O}$");
            if (!match.Success) { 
                bit = null;
                return false;
            }
            // The full expression, not just the REG group, is passed on so the register parser can
            // still see the @SLAVE part.
            TryParseRegisterExpression(expr, out Register register, auxSlave);
            if (register == null) {
                bit = null;
                return false;
            }
            // The BIT text is tried first as a bit name. Only if no bit has that name is it read
            // as a signed number and used as a position, which selects whichever bit covers it. So
            // CTRL.3@PMIC finds the field spanning position 3 unless a bit is literally named 3.
            bit = register[match.Groups["BIT"].Value];
            if (bit != null) {
                return true;
            }
            // On non-numeric text the out value is already null from the failed name lookup, so
            // false is returned with bit null.
            if (!match.Groups["BIT"].Value.TryConvertSigned(out int bitPosition)) {
                return false;
            }
            bit = register[bitPosition];
            return (bit != null);
        }
        public static Register ParseRegisterExpression(string expr, Slave auxSlave = null)
        {
            // Same error split as ParseBitExpression: ArgumentNullException for meaningless text
            // and KeyNotFoundException for a well-formed expression that names no register.
            if (expr.IsNotMeaningful()) {
                throw new ArgumentNullException("expr");
            }
            if (!TryParseRegisterExpression(expr, out Register register, auxSlave)) {
                throw Exceptions.New<KeyNotFoundException>("Could not find Register by \"{0}\".", expr);
            }
            return register;
        }
        /// <summary>
        /// Accepts REG, REG.BIT, REG@SLAVE or REG.BIT@SLAVE. Any BIT part is matched but ignored,
        /// so a bit expression resolves to the register that holds the bit.
        /// </summary>
        public static bool TryParseRegisterExpression(string expr, out Register register, Slave auxSlave = null)
        {
            // REG[.BIT][@SLAVE]
            if (expr.IsNotMeaningful()) {
                register = null;
                return false;
            }
            // REG needs at least one character, so a slave-only text such as "@PMIC" fails here
            // and is left to TryParseSlaveExpression.
            Match match = expr.RegexMatch($@"^{REG_MATCH}{BIT_MATCH_O}{SLAVE_MATCH_O}$");
            if (!match.Success) {
                register = null;
                return false;
            }
            // TryParseSlaveExpression fails both when there is no @SLAVE and when it names an
            // unknown slave, and either way auxSlave is used if given. With neither, the parse
            // fails, so a bare register name needs a context slave.
            if (!TryParseSlaveExpression(expr, out Slave slave1)) {
                if (auxSlave == null) {
                    register = null;
                    return false;
                }
                slave1 = auxSlave;
            }
            // Name first, then number: "0x20" or "32" is tried as a register address only when no
            // register carries that exact name. An address with no register yields null from the
            // slave indexer and a false return.
            register = slave1.Registers.NamedSingle(match.Groups["REG"].Value);
            if (register != null) {
                return true;
            }
            if (!match.Groups["REG"].Value.TryConvertSigned(out int regAddr)) {
                return false;
            }
            register = slave1[regAddr];
            return (register != null);
        }
        /// <summary>
        /// Bits are tried before registers because any text that matches the bit pattern also
        /// matches the register pattern. In the other order CTRL.EN would come back as register
        /// CTRL.
        /// </summary>
        public static bool TryParseRegisterBitExpression(string expr, out IRegisterOrBit devElement, Slave auxSlave = null)
        {
            // [REG[.BIT]][@SLAVE]
            // [BIT][@SLAVE]
            if (TryParseBitExpression(expr, out Bit bit, auxSlave)) {
                devElement = bit;
                return true;
            }
            if (TryParseRegisterExpression(expr, out Register register, auxSlave)) {
                devElement = register;
                return true;
            }
            devElement = null;
            return false;
        }

        /// <summary>
        /// Three forms. LEFT--RIGHT names two registers and passes both ends to Siblings; LEFT++N
        /// names a start register and passes it with the number N to Siblings. Anything else is a
        /// single register wrapped in a one-element array. The "--" test comes first, so text
        /// containing both markers takes that form, and each side is parsed with auxSlave and may
        /// name its own slave.
        /// </summary>
        public static bool TryParseRegisterRangeExpression(string expr, out Register[] registers, Slave auxSlave = null)
        {
            // A null expr reaches string.Contains first and raises NullReferenceException rather
            // than returning false.
            if (expr.Contains("--")) {
                // LEFT stops at the first hyphen, so the left end cannot be a register whose name
                // contains one. If the pattern fails, both groups are empty strings, which the
                // register pattern rejects, so the method returns false instead of throwing.
                Match match = expr.RegexMatch("^(?<LEFT>[^-]+)--(?<RIGHT>.+)$");
                string left = match.Groups["LEFT"].Value.Trim();
                string right = match.Groups["RIGHT"].Value.Trim();
                if (!TryParseRegisterExpression(left, out Register register1, auxSlave)) {
                    registers = null;
                    return false;
                }
                if (!TryParseRegisterExpression(right, out Register register2, auxSlave)) {
                    registers = null;
                    return false;
                }
                registers = ProgramDataDeviceElementExtension.Siblings<Slave, Register>(register1, register2).ToArray();
            }
            else if (expr.Contains("++")) {
                // Same split for the "++" form: LEFT ends at the first plus sign and RIGHT is the
                // rest.
                Match match = expr.RegexMatch(@"^(?<LEFT>[^\+]+)\+\+(?<RIGHT>.+)$");
                string left = match.Groups["LEFT"].Value.Trim();
                string right = match.Groups["RIGHT"].Value.Trim();
                if (!TryParseRegisterExpression(left, out Register register, auxSlave)) {
                    registers = null;
                    return false;
                }
                // RIGHT goes through ConvertSigned rather than a Try variant, so text that is not
                // a number does not become a false return here.
                registers = ProgramDataDeviceElementExtension.Siblings<Slave, Register>(register, right.ConvertSigned()).ToArray();
            }
            else {
                if (!TryParseRegisterExpression(expr, out Register register, auxSlave)) {
                    registers = null;
                    return false;
                }
                registers = new Register[] { register };
            }
            return true;
        }
        public static Register[] ParseRegisterRangeExpression(string expr, Slave auxSlave = null)
        {
            // Any failure surfaces as a bare ArgumentException with no message, unlike the
            // KeyNotFoundException thrown by the other Parse methods.
            if (!TryParseRegisterRangeExpression(expr, out Register[] registers, auxSlave)) {
                throw Exceptions.New<ArgumentException>();
            }
            return registers;
        }
        public static Slave ParseSlaveExpression(string expr)
        {
            // Only the @SLAVE form is accepted: a slave name given without the at-sign does not
            // match and ends in KeyNotFoundException.
            if (expr.IsNotMeaningful()) {
                throw new ArgumentNullException("expr");
            }
            if (!TryParseSlaveExpression(expr, out Slave slave)) {
                throw Exceptions.New<KeyNotFoundException>("Could not find Slave by \"{0}\".", expr);
            }
            return slave;
        }
        public static bool TryParseSlaveExpression(string expr, out Slave slave)
        {
            // Current is still null while the static constructor is building the instance, so
            // slave lookups during that time fail quietly.
            if (Current == null) {
                slave = null;
                return false;
            }

            if (expr.IsNotMeaningful()) {
                slave = null;
                return false;
            }
            // REG and BIT parts may come before the slave but are ignored here, so "CTRL.EN@PMIC"
            // and "@PMIC" both give slave PMIC.
            Match match = expr.RegexMatch($@"^{REG_MATCH_O}{BIT_MATCH_O}{SLAVE_MATCH}$");
            if (!match.Success) {
                slave = null;
                return false;
            }
            // The text after the at-sign is tried as a slave name first.
            string slaveName = match.Groups["SLAVE"].Value;
            slave = Current.Device.Slave(slaveName);
            if (slave != null) {
                return true;
            }
            // Prefixing 0x makes the text convert as hexadecimal, so @3C looks for the slave at
            // address 0x3C, not decimal 3C. Device.Slave(int) gives null for an unused address,
            // which becomes a false return.
            if (!("0x" + slaveName).TryConvertSigned(out int slaveAddr)) {
                return false;
            }
            slave = Current.Device.Slave(slaveAddr);
            return (slave != null);
        }
        public static bool TryParseSlaveRegisterBitExpression(string expr, out DeviceElement devElement, Slave auxSlave = null)
        {
            // [REG[.BIT]][@SLAVE]
            // [BIT][@SLAVE]
            // @SLAVE
            if (TryParseBitExpression(expr, out Bit bit, auxSlave)) {
                devElement = bit;
                return true;
            }
            if (TryParseRegisterExpression(expr, out Register register, auxSlave)) {
                devElement = register;
                return true;
            }
            if (TryParseSlaveExpression(expr, out Slave slave)) {
                devElement = slave;
                return true;
            }
            devElement = null;
            return false;
        }

        //
        // Get
        //
        public static string GetBitExpression(Bit bit)
        {
            // Produces the text ParseBitExpression reads back: register name, dot, bit name, then
            // @ and the slave name. A register name containing a dot or an at-sign would split
            // differently when parsed.
            return bit.Register.Name + "." + bit.Name + GetSlaveExpression(bit.Register.Slave);
        }
        public static string GetRegisterExpression(Register register)
        {
            return register.Name + GetSlaveExpression(register.Slave);
        }
        public static string GetSlaveExpression(Slave slave)
        {
            // The slave is always named, never addressed, so the text stays valid when probing
            // changes the slave's address.
            return "@" + slave.Name;
        }

        //
        // Static
        //
        public static ProgramData Current { get; private set; }
        /// <summary>
        /// Runs once before the type is first used, so Current is set before any outside caller
        /// sees it. No other member assigns Current.
        /// </summary>
        static ProgramData()
        {
            Current = new ProgramData();
        }

        //
        // Properties
        //
        public HeaderDictionary Header { get { return m_HeaderDictionary; } }
        public DeviceDescriptor Device { get { return m_Device; } }
        public IEnumerable<BatchCmd> BatchCmds { get { return m_BatchCmdCollection; } }
        public IRegisterOrBit DevIDReference
        {
            get {
                if (this.Header.ChipIDReference.IsNotMeaningful()) {
                    return null;
                }
                TryParseBitExpression(this.Header.ChipIDReference, out Bit bit);
                if (bit != null) {
                    return bit;
                }
                return ParseRegisterExpression(this.Header.ChipIDReference);
            }
        }
        /// <summary>
        /// Resolved like DevIDReference, but from the header's chip revision reference.
        /// </summary>
        public IRegisterOrBit DevRevReference
        {
            get {
                if (this.Header.ChipRevisionReference.IsNotMeaningful()) {
                    return null;
                }
                TryParseBitExpression(this.Header.ChipRevisionReference, out Bit bit);
                if (bit != null) {
                    return bit;
                }
                return ParseRegisterExpression(this.Header.ChipRevisionReference);
            }
        }
        /// <summary>
        /// Describes the part the loaded data was built for: the header's product name, then the
        /// hex form of the ID and revision elements' reset values. Both references resolve to
        /// Register or Bit, which implement IResetable, so the casts hold. An element without a
        /// reset value adds nothing; for example, a register with no RESETVALUE attribute leaves
        /// the product name alone.
        /// </summary>
        public string DesignedFor
        {
            get {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.Header.MaximProductName);
                if (this.DevIDReference != null) {
                    if (((IResetable)this.DevIDReference).ResetValue.HasValue) {
                        sb.AppendFormat(" ID {0}", IBitwiseOperableExtension.GetBitValueHexString(this.DevIDReference, ((IResetable)this.DevIDReference).ResetValue.Value));
                    }
                }
                if (this.DevRevReference != null) {
                    if (((IResetable)this.DevRevReference).ResetValue.HasValue) {
                        sb.AppendFormat(" REV {0}", IBitwiseOperableExtension.GetBitValueHexString(this.DevRevReference, ((IResetable)this.DevRevReference).ResetValue.Value));
                    }
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Same layout as DesignedFor, but the hex text comes from
        /// InterfaceExtension.GetBitValueHexString given only the element. ResetValue is not
        /// consulted, so the ID and REV parts are added whenever the references resolve.
        /// </summary>
        public string ConnectedTo
        {
            get {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.Header.MaximProductName);
                if (this.DevIDReference != null) {
                    sb.AppendFormat(" ID {0}", InterfaceExtension.GetBitValueHexString(this.DevIDReference));
                }
                if (this.DevRevReference != null) {
                    sb.AppendFormat(" REV {0}", InterfaceExtension.GetBitValueHexString(this.DevRevReference));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// No member assigns these fields after construction. Initialize, Deinitialize and the
        /// Import methods clear and refill them in place, so objects handed out earlier remain the
        /// live collections.
        /// </summary>
        private HeaderDictionary m_HeaderDictionary = new HeaderDictionary();
        private DeviceDescriptor m_Device = new DeviceDescriptor();
        private List<UIData> m_UIDataCollection = new List<UIData>();
        private List<ExtUIData> m_ExtUIDataCollection = new List<ExtUIData>();
        private List<BatchCmd> m_BatchCmdCollection = new List<BatchCmd>();
        private ProgramData()
        {
            // The resolver lambda is stored here and only runs later. By then the static
            // constructor has assigned Current, which ParseBitExpression needs in order to find
            // slaves.
            CmodTransfer.Initialize();
            // "[BIT.EXPR@SLAVE]" in inline functions stands for the bit's present value.
            InlineFunction.ReferenceResolver = _reference => ParseBitExpression(_reference).IntValue;
        }

        /// <summary>
        /// Slaves are dropped before the header is reloaded so none from earlier data survive; new
        /// ones arrive through Device.AddSlaves. Imported UI and batch tables are not touched here.
        /// </summary>
        public void Initialize(DataTable header)
        {
            Device.RemoveAllSlaves();            
            Header.Initialize(header);
        }
        /// <summary>
        /// Imported UI, ext-UI and batch tables stay as they were, as with Initialize.
        /// </summary>
        public void Deinitialize()
        {
            Device.RemoveAllSlaves();
            Header.Clear();
        }
        /// <summary>
        /// Replaces rather than appends. Select is lazy, so each BatchCmd is built while AddRange
        /// enumerates, and a constructor that throws leaves the list cleared or partly filled.
        /// </summary>
        public void ImportBatchCmd(IEnumerable<DataTable> dataTables)
        {
            m_BatchCmdCollection.Clear();
            m_BatchCmdCollection.AddRange(dataTables.Select(_dataTable => new BatchCmd(_dataTable)));
        }
        /// <summary>
        /// Same replace-and-rebuild pattern as ImportBatchCmd, for UI tables.
        /// </summary>
        public void ImportUIData(IEnumerable<DataTable> dataTables)
        {
            m_UIDataCollection.Clear();
            m_UIDataCollection.AddRange(dataTables.Select(_dataTable => new UIData(_dataTable)));
        }
        /// <summary>
        /// Same replace-and-rebuild pattern again, for extended UI tables.
        /// </summary>
        public void ImportExtUIData(IEnumerable<DataTable> dataTables)
        {
            m_ExtUIDataCollection.Clear();
            m_ExtUIDataCollection.AddRange(dataTables.Select(_dataTable => new ExtUIData(_dataTable)));
        }

        /// <summary>
        /// The name is wrapped as "@" + name + "$" and given to each entry's MatchNamePattern.
        /// SingleOrDefault returns null when no entry matches and throws InvalidOperationException
        /// when two or more do.
        /// </summary>
        public UIData FindUIData(string name)
        {
            return m_UIDataCollection.SingleOrDefault(_uiData => _uiData.MatchNamePattern("@" + name + "$"));
        }
        /// <summary>
        /// Turns the lazy search into a dictionary keyed by ID. Two visible matching entries with
        /// the same ID make ToDictionary throw ArgumentException, and a meaningless pattern yields
        /// an empty dictionary.
        /// </summary>
        public IEnumerable<KeyValuePair<string, ExtUIData>> SearchExtUIData(string keyPattern)
        {
            return this.searchExtUIData(keyPattern).ToDictionary(_extUIData => _extUIData.ID);
        }
        /// <summary>
        /// Iterator, so nothing runs until enumerated. Entries pass Visible first, then those with
        /// a meaningless ID are skipped so they never reach ToDictionary, and finally the table
        /// name must match keyPattern through RegexMatchSuccess.
        /// </summary>
        private IEnumerable<ExtUIData> searchExtUIData(string keyPattern)
        {
            if (keyPattern.IsMeaningful()) {
                foreach (var extUIData in m_ExtUIDataCollection.Visible()) {
                    if (extUIData.ID.IsNotMeaningful()) {
                        continue;
                    }
                    if (!extUIData.TableName.RegexMatchSuccess(keyPattern, true)) {
                        continue;
                    }
                    yield return extUIData;
                }
            }
        }

        // Callback function for IO progress
        public static bool CallbackIOProgress(IOProgressCallbackType progressCallback, int percentage)
        {
            // A null callback counts as true; otherwise the caller gets whatever the callback
            // returns for this percentage.
            return (progressCallback == null) || progressCallback(percentage);
        }
        public delegate bool IOProgressCallbackType(int percentage);

        /// <summary>
        /// Common root of Slave, Register and Bit. Online state is global, taken from
        /// CmodComm.Current, so every element reports the same connection. ID and FullID default to
        /// Name, subclasses add addresses and parent paths, and both ToString and TipText are built
        /// on FullID.
        /// </summary>
        public abstract class DeviceElement : IIdentifiable, INameable, ITipTextable, IHideable
        {
            public bool Online { get { return CmodComm.Current.IsConnected; } }
            /// <summary>
            /// DateTime.MinValue stands for no connection while offline; otherwise the time the
            /// current connection was made.
            /// </summary>
            public DateTime OnlineTimeStamp { get { if (!this.Online) { return DateTime.MinValue; } return CmodComm.Current.ConnectionTimeStamp; } }
            public string Name { get; set; }
            public virtual string FullName { get { return Name; } }
            public virtual string ID { get { return Name; } }
            public virtual string FullID { get { return ID; } }
            /// <summary>
            /// Just FullID, or FullID and LongDescription on separate lines when a long description
            /// exists.
            /// </summary>
            public string TipText
            {
                get {
                    if (this.LongDescription.IsNotMeaningful()) {
                        return this.FullID;
                    }
                    else {
                        return (this.FullID + Environment.NewLine + this.LongDescription);
                    }
                }
            }
            public abstract string Description { get; set; }
            public abstract string LongDescription { get; set; }
            public abstract bool Secret { get; }
            /// <summary>
            /// No-op here; Slave and Register override it to update probe or buffer state and to
            /// pass the call to their children.
            /// </summary>
            public virtual void HandleCmodCommConnectionStatusChanged(CmodComm cmodcomm) { }
            public override string ToString()
            {
                return this.FullID;
            }
        }
        /// <summary>
        /// The self-referencing constraint lets Siblings return the concrete type, so
        /// Register.Siblings gives registers and Bit.Siblings gives bits.
        /// </summary>
        public abstract class DeviceElement<T> : DeviceElement, IHasSiblings<T> where T : DeviceElement<T>
        {
            public abstract IEnumerable<T> Siblings { get; }
        }
        /// <summary>
        /// Adds an integer Address and a typed Parent. Identity text is built up the parent chain,
        /// so a bit's FullID joins the slave ID, the register ID and the bit ID with slashes.
        /// </summary>
        public abstract class DeviceElementAddressable<TParent, TSelf> : DeviceElement<TSelf>, IHasParent<TParent>, IComparable, IAddressable where TParent : DeviceElement<TParent>, IComparable where TSelf : DeviceElementAddressable<TParent, TSelf>
        {
            public byte[] GetAddressBytes()
            {
                // Encodes the element's current Address with the subclass's own encoding.
                return this.GetAddressBytes(this.Address);
            }
            public abstract byte[] GetAddressBytes(int address);
            protected abstract TParent Parent { get; }
            TParent IHasParent<TParent>.Parent { get { return this.Parent; } }
            public override string ID
            {
                get {
                    // Name followed by the hex address in parentheses. Bit replaces this with a
                    // bracketed bit index, and Slave drops the address when it has no valid one.
                    return MyString.New(this.Name, "(", this.GetAddressHexString(), ")");
                }
            }
            public override string FullID
            {
                get {
                    // Recurses through Parent.FullID and Parent.FullName until an element with no
                    // parent; of the types here only Slave has none.
                    if (this.Parent != null) {
                        return MyString.New(this.Parent.FullID, pathSeparator, this.ID);
                    }
                    return this.ID;
                }
            }
            public override string FullName
            {
                get {
                    if (this.Parent != null) {
                        return MyString.New(this.Parent.FullName, pathSeparator, this.Name);
                    }
                    return this.Name;
                }
            }
            /// <summary>
            /// Virtual because Slave computes it from probe results instead of storing it, and Bit
            /// reuses it as its bit shift.
            /// </summary>
            public virtual int Address { get; protected set; }
            public abstract int AddressBitWidth { get; }
            /// <summary>
            /// Separator placed between parent and child in FullID and FullName.
            /// </summary>
            protected string pathSeparator = "/";
            /// <summary>
            /// Orders first by parent, then by address within one parent. Two slaves both have a
            /// null parent, so they compare by address, while registers of different slaves compare
            /// by slave. A parent argument is compared with this element's parent. Any other object
            /// is cast to IHasParent&lt;TSelf&gt; and compared with its parent, so a register
            /// compared with a bit is compared with that bit's register; unrelated types throw
            /// InvalidCastException.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                if (obj is TSelf self) {
                    if (this.Parent == self.Parent) {
                        return this.Address.CompareTo(self.Address);
                    }
                    return this.Parent.CompareTo(self.Parent);
                }
                if (obj is TParent parent) {
                    return this.Parent.CompareTo(parent);
                }
                return this.CompareTo(((IHasParent<TSelf>)obj).Parent);
            }
        }
        /// <summary>
        /// Adds width, access rights, reset value and an integer value on top of addressing. Access
        /// rights are kept as letter text and parsed on every read of AccessTypes.
        /// </summary>
        public abstract class DeviceElementAccessable<TParent, TSelf> : DeviceElementAddressable<TParent, TSelf>, IBufferrable, IBitwiseOperable, IAccessRightCapable, IResetable where TParent : DeviceElement<TParent>, IComparable where TSelf : DeviceElementAccessable<TParent, TSelf>
        {
            /// <summary>
            /// True when the access text is missing or holds none of the letters, which is the
            /// signal for Bit to use its register's rights instead.
            /// </summary>
            protected bool IsAccessTypeNotSet { get { return this.AccessTypes == AccessType.NotSet; } }

            // - DeviceElementAccessable<Parent, Self> -
            public abstract int WordLength { get; }
            public abstract int BitPerWord { get; }
            public abstract bool Resetable { get; }
            public abstract int? ResetValue { get; }
            public abstract bool HasSignBit { get; protected set; }
            public abstract int BitShift { get; protected set; }
            public abstract int BitLength { get; protected set; }
            /// <summary>
            /// Each flag comes from a substring test, so letter order and separators do not matter.
            /// </summary>
            public virtual AccessType AccessTypes
            {
                get {
                    AccessType accType = AccessType.NotSet;
                    if (this.AccessTypeString.IsNotMeaningful()) {
                        return accType;
                    }
                    if (this.AccessTypeString.Contains("R")) {
                        accType |= AccessType.R;
                    }
                    if (this.AccessTypeString.Contains("W")) {
                        accType |= AccessType.W;
                    }
                    if (this.AccessTypeString.Contains("C")) {
                        accType |= AccessType.C;
                    }
                    if (this.AccessTypeString.Contains("RB")) {
                        accType |= AccessType.RB;
                    }
                    if (this.AccessTypeString.Contains("WB")) {
                        accType |= AccessType.WB;
                    }
                    return accType;
                }
                // Letters are written in a fixed R, W, C, WB, RB order; for example R|W|RB becomes
                // "RWRB", which reads back as the same three flags.
                set {
                    StringBuilder sb = new StringBuilder();
                    if (value.HasFlag(AccessType.R)) { sb.Append("R"); }
                    if (value.HasFlag(AccessType.W)) { sb.Append("W"); }
                    if (value.HasFlag(AccessType.C)) { sb.Append("C"); }
                    if (value.HasFlag(AccessType.WB)) { sb.Append("WB"); }
                    if (value.HasFlag(AccessType.RB)) { sb.Append("RB"); }
                    this.AccessTypeString = sb.ToString();
                }
            }
            public virtual string AccessTypeString { get; set; }
            /// <summary>
            /// Rounds up, so a 12-bit word takes two bytes.
            /// </summary>
            public int BytePerWord { get { return this.BitPerWord.DivRoundUp(8); } }
            public virtual bool Readable { get { return this.AccessTypes.HasFlag(AccessType.R); } }
            public virtual bool ReadBurstable { get { return this.AccessTypes.HasFlag(AccessType.RB); } }
            public virtual bool Writeable { get { return this.AccessTypes.HasFlag(AccessType.W); } }
            public virtual bool WriteBurstable { get { return this.AccessTypes.HasFlag(AccessType.WB); } }
            public virtual bool Clearable { get { return this.AccessTypes.HasFlag(AccessType.C); } }

            /// <summary>
            /// Address difference divided by WordLength. From 0x10 to 0x14 with two words per
            /// register gives 2; integer division truncates, and a destination below this element
            /// gives a negative count. Elements with different parents throw
            /// InvalidOperationException.
            /// </summary>
            public int DistanceTo(DeviceElementAccessable<TParent, TSelf> destination)
            {
                if (this.Parent != destination.Parent) {
                    throw Exceptions.New<InvalidOperationException>();
                }
                return (destination.Address - this.Address) / this.WordLength;
            }

            // Value
            public bool BoolValue
            {
                // Any nonzero value reads as true. Writing true stores 1, so in a multi-bit
                // element only the lowest bit is set.
                get { if (this.IntValue == 0) { return false; } else { return true; } }
                set { this.IntValue = (value)?(1):(0); }
            }
            public abstract int IntValue { get; set; }
            public abstract byte[] ByteValue { get; set; }

        }

        //
        // Class - Device
        //
        public class DeviceDescriptor
        {
            /// <summary>
            /// Fixed at 8; each slave reads it through Current for its AddressBitWidth.
            /// </summary>
            public int SlaveAddressBitWidth { get { return 8; } }

            //
            // Device descriptor
            //
            public bool IsEmpty { get { return m_Slaves.Count <= 0; } }
            /// <summary>
            /// Slave order is that of the collection, which is insertion order until SortSlaves is
            /// called.
            /// </summary>
            public IEnumerable<Slave> Slaves { get { return m_Slaves.Values; } }
            /// <summary>
            /// Sorted with the default string comparer, independent of the collection's own order.
            /// </summary>
            public IOrderedEnumerable<string> SlaveNames { get { return this.Slaves.Select(_slave => _slave.Name).OrderBy(_name => _name); } }
            /// <summary>
            /// Taken from each slave's current Address, so the values can change when probing
            /// records a different address.
            /// </summary>
            public IEnumerable<int> SlaveAddresses { get { return m_Slaves.Keys; } }
            /// <summary>
            /// Filters on each slave's current Bus, which is I2C for a slave whose bus has not been
            /// chosen.
            /// </summary>
            public IEnumerable<Slave> I2CSlaves
            {
                get {
                    return m_Slaves.Values.Where(_slave => (_slave.Bus == BusType.I2C));
                }
            }
            public IEnumerable<Slave> SPMISlaves
            {
                get {
                    return m_Slaves.Values.Where(_slave => (_slave.Bus == BusType.SPMI));
                }
            }

            /// <summary>
            /// Null when no slave has that address, through SingleOrDefault in SlaveCollection.
            /// </summary>
            public Slave Slave(int slaveAddr)
            {
                return m_Slaves[slaveAddr];
            }
            public Slave Slave(string slaveName)
            {
                return this.Slaves.NamedSingle(slaveName);
            }
            public void RemoveAllSlaves()
            {
                m_Slaves.Clear();
            }
            /// <summary>
            /// Uses Slave.CompareTo; slaves have no parent, so this orders them by current address.
            /// </summary>
            public void SortSlaves()
            {
                m_Slaves.Sort();
            }
            /// <summary>
            /// Adds the slaves one by one. A duplicate address throws ArgumentException after the
            /// earlier slaves in the sequence are already in.
            /// </summary>
            public void AddSlaves(IEnumerable<Slave> slaves)
            {
                m_Slaves.AddRange(slaves);
            }
            private SlaveCollection m_Slaves = new SlaveCollection();

            /// <summary>
            /// Name first. Otherwise the hint is converted as a signed number as written, unlike
            /// TryParseSlaveExpression, which prefixes 0x and reads it as hex.
            /// </summary>
            public Slave LookupSlave(string hint)
            {
                if (this.Slave(hint) is Slave slave) {
                    return slave;
                }
                if (!hint.TryConvertSigned(out int slaveAddress)) {
                    return null;
                }
                return this.Slave(slaveAddress);
            }
        }
        /// <summary>
        /// A list of slaves whose Address must be unique when each is added. A slave's Address is
        /// computed from its probe state, so the key used by the indexer and Keys is the live
        /// address, not necessarily the one checked at Add time.
        /// </summary>
        private class SlaveCollection
        {
            public int Count { get { return this.m_Slaves.Count; } }
            public IEnumerable<int> Keys { get { return this.m_Slaves.Select(_slave => _slave.Address); } }
            public IEnumerable<Slave> Values { get { return this.m_Slaves; } }

            /// <summary>
            /// SingleOrDefault gives null for an address no slave has.
            /// </summary>
            public Slave this[int address]
            {
                get {
                    return this.m_Slaves.SingleOrDefault(_slave => _slave.Address == address);
                }
            }

            public void Add(Slave slave)
            {
                if (this[slave.Address] != null) {
                    throw Exceptions.New<ArgumentException>("An element with the same key already exists.");
                }
                this.m_Slaves.Add(slave);
            }
            public void AddRange(IEnumerable<Slave> slaves)
            {
                slaves.ForEach(this.Add);
            }
            public void Clear()
            {
                this.m_Slaves.Clear();
            }
            public void Sort()
            {
                this.m_Slaves.Sort();
            }
            private List<Slave> m_Slaves = new List<Slave>();
        }

        /// <summary>
        /// A register at a fixed address within one slave. Its bits are keyed by start index, an
        /// attribute collection backs most of its properties, and a Buffer holds its value.
        /// IntValue reads and writes only the Buffer. ReadDev and WriteDev go through MaskedReadDev
        /// and MaskedWriteDev, which bits also call with their own masks.
        /// </summary>
        public class Register : DeviceElementAccessable<Slave, Register>, IHasChildren<Bit>, IRegister, IRegisterOrBit, IDeviceElement, ITipTextable, IBufferrable, IBitwiseOperable, IValueOverridable, INotifyValueChanged, IDeviceAccessable, IIdentifiable, INameable, IHideable, IAccessRightCapable, IResetable, IAttributable, IHasBitCollection
        {
            #region Register.Buffer
            /// <summary>
            /// A register's software view of its value: the user value the UI edits, an override
            /// mask and value that force chosen bits, and the last value known to be in the device.
            /// The user-side values live in an ObservableContainer so their notifications can be
            /// held back through the Tap. m_DevValue is a plain nullable field, with null meaning
            /// unknown. Every stored user-side value is masked to the register's BitMask.
            /// </summary>
            private class Buffer : INotifyValueChanged
            {
                public event EventHandler ValueChanged;
                /// <summary>
                /// Here dirty means a notification is pending in the container, not that the value
                /// differs from the device; Register.IsValueDirty uses the XOR for that.
                /// </summary>
                bool INotifyValueChanged.IsValueDirty { get { return m_ObservableContainer.IsPropertyChangedPended; } }

                private int? m_DevValue;
                /// <summary>
                /// The raw user value without overrides. Every write stamps WriteTimeStamp first,
                /// including the rewrite that onPropertyChanged makes when an override changes.
                /// </summary>
                private int UsrValue
                {
                    get { return (int)m_ObservableContainer.GetObservable(() => this.UsrValue); }
                    set {
                        this.WriteTimeStamp = DateTime.Now;
                        m_ObservableContainer.SetObservable(() => this.UsrValue, value & this.BitMask);
                    }
                }
                private int ByteLength { get { return (this.Register != null) ? this.Register.ByteLength() : 8; } }
                private int BitMask { get { return (this.Register != null) ? this.Register.BitMask() : 255; } }
                /// <summary>
                /// Marks the bits whose user value is forced to OvrValue, with 0 meaning no
                /// override. Because of the BitMask masking, setting -1, as IsValueOvr does,
                /// selects every bit of the register.
                /// </summary>
                public int OvrMask
                {
                    get { return (int)m_ObservableContainer.GetObservable(() => this.OvrMask); }
                    set { m_ObservableContainer.SetObservable(() => this.OvrMask, value & this.BitMask); }
                }
                public int OvrValue
                {
                    get { return (int)m_ObservableContainer.GetObservable(() => this.OvrValue); }
                    set { m_ObservableContainer.SetObservable(() => this.OvrValue, value & this.BitMask); }
                }
                public int UsrIntValue
                {
                    // Overridden bits come from OvrValue and the rest from the stored user value,
                    // through UpdateBits. The setter stores the raw value, and the getter still
                    // shows the overridden bits.
                    get { return this.UsrValue.UpdateBits(this.OvrMask, this.OvrValue); }
                    set { this.UsrValue = value; }
                }
                public byte[] UsrBytesValue
                {
                    get { return this.getRegisterBytes(this.UsrIntValue); }
                    set { this.UsrIntValue = this.getRegisterInt32(value); }
                }
                /// <summary>
                /// Null until the XOR setter records device contents, and null again after an XOR
                /// covering the full mask.
                /// </summary>
                public int? DevIntValue
                {
                    get { return this.m_DevValue; }
                    private set { this.m_DevValue = value; }
                }
                public byte[] DevBytesValue
                {
                    get { if (this.DevIntValue == null) { return null; } return this.getRegisterBytes(this.DevIntValue.Value); }
                    private set { this.DevIntValue = (value != null) ? (new int?(this.getRegisterInt32(value))):(new int?()); }
                }

                /// <summary>
                /// A set bit means that bit of the user value and the device disagree, or that the
                /// bit is under override.
                /// </summary>
                public int XOR
                {
                    get {
                        // Offline, or with no device value known, every bit counts as differing,
                        // so the whole register reads as dirty.
                        if (!this.Online) {
                            return this.BitMask;
                        }
                        if (this.DevIntValue == null) {
                            return this.BitMask;
                        }
                        // With an 8-bit mask, user 0x0F, device 0x0C and no override give 0x03;
                        // adding OvrMask 0x80 gives 0x83.
                        return (((this.UsrIntValue ^ this.DevIntValue.Value) | this.OvrMask) & this.BitMask);
                    }
                    // Callers report which bits differ, and the device value is rebuilt from the
                    // user value instead of being stored directly. Ignored while offline.
                    set {
                        if (!this.Online) {
                            return;
                        }
                        // OR-ing in OvrMask means overridden bits are always treated as differing.
                        int val = ((value|this.OvrMask)&this.BitMask);
                        // The comparison uses the getter with its rules for unknown values: while
                        // the device value is unknown the getter returns BitMask, so writing the
                        // full mask changes nothing.
                        if (val == this.XOR) {
                            return;
                        }
                        // Nothing differs, so the device is taken to hold exactly the user value.
                        if (val == 0) {
                            this.DevIntValue = new int?(this.UsrIntValue);
                        }
                        else if (val == this.BitMask) {
                            // Every bit differs, so the device value becomes unknown rather than
                            // the complement of the user value.
                            this.DevIntValue = new int?();
                        }
                        else {
                            // Flips the differing bits of the user value, the same as UsrIntValue
                            // ^ val: user 0x0F with val 0x03 records device 0x0C.
                            this.DevIntValue = new int?((this.UsrIntValue & (~val)) | ((~this.UsrIntValue) & val));
                        }
                        // DevIntValue is a plain field outside the container, so the container is
                        // told about the change directly.
                        m_ObservableContainer.NotifyPropertyChanged();
                    }
                }

                /// <summary>
                /// Online needs both an attached register and a live connection.
                /// </summary>
                public bool Online { get { return (this.Register != null) && this.Register.Online; } }
                /// <summary>
                /// True when the user value was written at or after the current connection's time
                /// stamp, meaning it was edited during this session.
                /// </summary>
                public bool IsWrittenAfterOnline { get { return this.Online && (this.WriteTimeStamp >= this.Register.OnlineTimeStamp); } }
                public DateTime WriteTimeStamp { get; private set; }

                public Register Register { get; private set; }
                public Tap ValueChangedEventTap { get { return m_ObservableContainer.PropertyChangedEventTap; } }
                private ObservableContainer m_ObservableContainer = new ObservableContainer(null, null, true, false);
                public Buffer(Register register)
                {
                    this.WriteTimeStamp = DateTime.MinValue;
                    this.Register = register;
                    // The initial user value is the register's reset value, with 0 passed to
                    // SafeCast as the fallback, so new data starts in reset state.
                    this.UsrIntValue = this.Register.ResetValue.SafeCast(0);
                    // The handler is attached after the initial value is stored, so that first
                    // assignment does not raise ValueChanged.
                    m_ObservableContainer.PropertyChanged += new PropertyChangedEventHandler(onPropertyChanged);
                }

                public void DiscardPendingValueChanged()
                {
                    m_ObservableContainer.DiscardPendingPropertyChanged();
                }
                public void NotifyValueChanged()
                {
                    m_ObservableContainer.NotifyPropertyChanged();
                }

                /// <summary>
                /// Byte conversions go through the owning slave, so word size and byte order follow
                /// the slave's settings.
                /// </summary>
                private byte[] getRegisterBytes(IEnumerable<byte> value)
                {
                    return this.Register.Slave.BitConverter.Resize(value, this.ByteLength).ToArray();
                }
                private int getRegisterInt32(IEnumerable<byte> value)
                {
                    return this.Register.Slave.DevToInt32(value);
                }
                private byte[] getRegisterBytes(int value)
                {
                    return this.Register.Slave.GetRegisterDataBytes(value);
                }
                /// <summary>
                /// Runs for each batch of property changes the container reports and raises
                /// ValueChanged at most once per batch.
                /// </summary>
                private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
                {
                    string[] names = e.PropertyNames();
                    bool changed = false;
                    // When the override mask or value changes, the forced bits are written into
                    // the stored user value itself, so they stay in it after the override is
                    // lifted.
                    if (m_ObservableContainer.CheckPropertyChanged(names, () => this.OvrMask) ||
                        m_ObservableContainer.CheckPropertyChanged(names, () => this.OvrValue)) {
                        this.UsrValue = this.UsrValue.UpdateBits(this.OvrMask, this.OvrValue);
                        changed = true;
                    }
                    // A plain user value change also counts. Other property names in the batch do
                    // not raise ValueChanged.
                    if (m_ObservableContainer.CheckPropertyChanged(names, () => this.UsrValue)) {
                        changed = true;
                    }
                    if (changed) {
                        ThreadTool.SafeInvoke(this.ValueChanged, this);
                    }
                }
            }
            #endregion

            #region Structs
            /// <summary>
            /// Attribute names stored in each register's Attrs. Several properties read and write
            /// through these keys, and Bus, FakeClear and Paging spell the same text out directly.
            /// </summary>
            public struct AttrKeys
            {
                public const string AccessType = "ACCESSTYPE";
                public const string Address = "ADDRESS";
                public const string Bit = "BIT";
                public const string Block = "BLOCK";
                public const string Function = "FUNCTION";
                public const string Interface = "INTERFACE";
                public const string Invisible = "INVISIBLE";
                public const string Location = "LOCATION";
                public const string Name = "NAME";
                public const string Resetable = "RESETABLE";
                public const string ResetType = "RESETTYPE";
                public const string ResetValue = "RESETVALUE";
                public const string Type = "TYPE";
                public const string Product = "PRODUCT";
                public const string FakeClear = "FAKECLEAR";
                public const string Paging = "PAGING";
            }
            public const string AttrListName = "ATTR";
            public const string DefaultLocation = "NULL";
            public const string DefaultBlock = "NULL";
            #endregion
            #region Register - Fields
            /// <summary>
            /// Register's public ValueChanged adds and removes handlers here through BufferChanged.
            /// The Buffer's own event is wired once in initializeBuffer, so buffer changes reach
            /// these handlers through onBufferValueChanged.
            /// </summary>
            private event EventHandler m_BufferChanged;
            private event EventHandler BufferChanged
            {
                add { m_BufferChanged += value; }
                remove { m_BufferChanged -= value; }
            }
            private Buffer m_Buffer;
            #endregion

            #region Register - Methods - Buffer
            /// <summary>
            /// Must run after Slave and Attrs are set, because the Buffer seeds itself from
            /// ResetValue and converts values through the slave.
            /// </summary>
            private void initializeBuffer()
            {
                m_Buffer = new Buffer(this);
                m_Buffer.ValueChanged += new EventHandler(this.onBufferValueChanged);
            }
            private Tap BufferChangedEventTap { get { return m_Buffer.ValueChangedEventTap; } }
            private int BufferOvrMask { get { return m_Buffer.OvrMask; } set { m_Buffer.OvrMask = value; } }
            private int BufferOvrValue { get { return m_Buffer.OvrValue; } set { m_Buffer.OvrValue = value; } }
            public int UsrBufferIntValue { get { return m_Buffer.UsrIntValue; } set { m_Buffer.UsrIntValue = value; } }
            public byte[] UsrBufferByteValue { get { return m_Buffer.UsrBytesValue; } set { m_Buffer.UsrBytesValue = value; } }
            /// <summary>
            /// Writing it records which bits differ from the device and rebuilds the stored device
            /// value; see Buffer.XOR.
            /// </summary>
            public int BufferXOR { get { return m_Buffer.XOR; } internal set { m_Buffer.XOR = value; } }
            public DateTime BufferWriteTimeStamp { get { return m_Buffer.WriteTimeStamp; } }
            public bool IsBufferWrittenAfterConnection { get { return m_Buffer.IsWrittenAfterOnline; } }
            private void suspendBufferChangedEvent() { m_Buffer.ValueChangedEventTap.Suspend(); }
            private void resumeBufferChangedEvent() { m_Buffer.ValueChangedEventTap.Resume(); }
            private void discardPendingBufferChanged() { m_Buffer.DiscardPendingValueChanged(); }
            /// <summary>
            /// Raised with the register as sender, so listeners see the register rather than its
            /// Buffer.
            /// </summary>
            private void notifyBufferChanged() { ThreadTool.SafeInvoke(m_BufferChanged, this); }
            private void onBufferValueChanged(object sender, EventArgs e) { this.notifyBufferChanged(); }
            public event EventHandler ValueChanged
            {
                add { this.BufferChanged += value; }
                remove { this.BufferChanged -= value; }
            }
            #endregion
            #region Register - Methods

            /// <summary>
            /// Bits are keyed by start index, so two bits starting at the same position make
            /// SortedList.Add throw ArgumentException. Overlapping bits with different starts are
            /// not rejected.
            /// </summary>
            public void AddBit(Bit bit)
            {
                m_Bits.Add(bit.StartBitIndex(), bit);
            }
            /// <summary>
            /// A position with no bit is ignored. The position must be a start index, not an index
            /// inside a bit.
            /// </summary>
            public void RemoveBit(int bitPosition)
            {
                if (m_Bits.ContainsKey(bitPosition)) {
                    m_Bits.Remove(bitPosition);
                }
            }
            /// <summary>
            /// Each bit is removed by its start index.
            /// </summary>
            public void RemoveBit(params Bit[] bits)
            {
                bits.ForEach(_bit => {
                    this.RemoveBit(_bit.StartBitIndex());
                });
            }

            // Lookup bit by hint, name first
            public Bit LookupBit(string hint)
            {
                // A hint such as "3" first tries a bit named 3, then the bit covering position 3;
                // a non-numeric hint with no matching name gives null.
                if (this[hint] is Bit bit) {
                    return bit;
                }
                if (!hint.TryConvertSigned(out int bitPos)) {
                    return null;
                }
                return this[bitPos];
            }
            #endregion

            #region Register - Members - IHasChildren
            /// <summary>
            /// Bits serve as the children when the register is shown as a tree node, and the child
            /// count enumerates them again on each call.
            /// </summary>
            IEnumerable<Bit> IHasChildren<Bit>.Children { get { return this.Bits; } }
            int IHasChildren.NumberOfChildren { get { return this.Bits.Count(); } }
            #endregion
            #region Register - Members
            #region Properties
            public object Tag { get; set; }
            /// <summary>
            /// A register-level INTERFACE attribute overrides the slave's current bus, and setting
            /// NOTSET removes it so the register follows the slave again. EnumTool.Parse, not
            /// TryParse, reads the attribute, so its text must name a BusType.
            /// </summary>
            public BusType Bus { get { if (this.Attrs["INTERFACE"].IsNotMeaningful()) { return this.Slave.Bus; } return EnumTool.Parse<BusType>(this.Attrs["INTERFACE"]); } set { if (value == BusType.NOTSET) { this.Attrs.RemoveKey(AttrKeys.Interface); return; } this.Attrs.SetValue(AttrKeys.Interface, value.ToString()); } }
            public IEnumerable<Bit> Bits { get { return m_Bits.Values; } }
            public IList<int> BitPositions { get { return m_Bits.Keys; } }
            /// <summary>
            /// A register whose single bit shares its name, such as register VOUT with bit
            /// VOUT_SEL, with either name as the prefix, hands its Description and LongDescription
            /// over to that bit.
            /// </summary>
            public bool HasDelegableBit
            {
                get {
                    // Only one bit & prefix pattern matched
                    return (m_Bits.Count == 1) && (
                        this.Name.InsensitivelyPrefixed(m_Bits.Values[0].Name) ||
                        m_Bits.Values[0].Name.InsensitivelyPrefixed(this.Name));
                }
            }
            public Bit DelegableBit { get { return !this.HasDelegableBit ? null : m_Bits.Values[0]; } }
            public Slave Slave { get; private set; }
            /// <summary>
            /// A missing attribute gives the literal text held in DefaultLocation, not a null
            /// reference; Block below follows the same rule with DefaultBlock.
            /// </summary>
            public string Location
            {
                get {
                    if (!this.Attrs.ContainsKey(AttrKeys.Location)) {
                        return Register.DefaultLocation;
                    }
                    return this.Attrs[AttrKeys.Location];
                }
                set {
                    this.Attrs.SetValue(AttrKeys.Location, value);
                }
            }
            public string Block
            {
                get {
                    if (!this.Attrs.ContainsKey(AttrKeys.Block)) {
                        return Register.DefaultBlock;
                    }
                    return this.Attrs[AttrKeys.Block];
                }
                set {
                    this.Attrs.SetValue(AttrKeys.Block, value);
                }
            }
            /// <summary>
            /// Stored upper-case, with null turned into an empty string first.
            /// </summary>
            public string Type { get { return this.Attrs[AttrKeys.Type]; } set { this.Attrs.SetValue(AttrKeys.Type, (value ?? "").ToUpperInvariant()); } }
            /// <summary>
            /// The register's own letters are combined with those of every bit, so one writable bit
            /// makes the whole register Writeable. Bits without access letters add nothing to the
            /// union.
            /// </summary>
            public override AccessType AccessTypes
            {
                get {
                    if (this.Bits.NullOrEmpty()) {
                        return base.AccessTypes;
                    }
                    return base.AccessTypes | this.Bits.Select(_bit => _bit.AccessTypes).Aggregate((_acc, _next) => (_acc | _next));
                }
                set { base.AccessTypes = value; }
            }
            /// <summary>
            /// Registers keep their access letters in Attrs under ACCESSTYPE, so the base parser
            /// reads the attribute text.
            /// </summary>
            public override string AccessTypeString { get { return this.Attrs[AttrKeys.AccessType]; } set { this.Attrs.SetValue(AttrKeys.AccessType, value); } }
            public string ResetType { get { return this.Attrs[AttrKeys.ResetType]; } set { this.Attrs.SetValue(AttrKeys.ResetType, value); } }
            public string FakeClear { get { return this.Attrs["FAKECLEAR"]; } set { this.Attrs.SetValue("FAKECLEAR", value); } }
            /// <summary>
            /// True whenever a PAGING attribute has meaningful text; the content itself is not
            /// interpreted.
            /// </summary>
            public bool Paging { get { return this.Attrs["PAGING"].IsMeaningful(); } }
            public string Function { get { return this.Attrs[AttrKeys.Function]; } set { this.Attrs.SetValue(AttrKeys.Function, value); } }
            /// <summary>
            /// Only visible bits count: a differing bit that is hidden, or a differing position
            /// that no bit covers, does not make the register dirty.
            /// </summary>
            public bool IsValueDirty { get { return (this.BufferXOR & this.Bits.Visible().BitMask()) != 0; } }
            public Tap ValueChangedEventTap { get { return this.BufferChangedEventTap; } }
            /// <summary>
            /// The INVISIBLE attribute read as a boolean with false as the default; bits take the
            /// same value from their register.
            /// </summary>
            public override bool Secret { get { return SyntaxTool.StringToBool(this.Attrs[AttrKeys.Invisible], false); } }
            #endregion
            #region Indexer
            /// <summary>
            /// Finds the bit whose range from StartBitIndex to EndBitIndex contains the position,
            /// so a bit at shift 4 spanning three positions answers for 4, 5 and 6. If two bits
            /// overlap at that position, SingleOrDefault throws InvalidOperationException.
            /// </summary>
            public Bit this[int bitPosition]
            {
                get {
                    return this.Bits.SingleOrDefault(_bit =>
                        bitPosition.InRange(_bit.StartBitIndex(), _bit.EndBitIndex()));
                }
            }
            public Bit this[string bitName]
            {
                get {
                    return this.Bits.NamedSingle(bitName);
                }
            }
            #endregion
            #region Constructor
            /// <summary>
            /// Address is fixed here and later serves as the key when the register is added to its
            /// slave. Attributes are copied in before the buffer is created, which needs the reset
            /// value.
            /// </summary>
            public Register(Slave slave, string name, int address, AttrCollection attrs = null)
            {
                this.Slave = slave;
                this.Name = name;
                this.Address = address;
                if (attrs != null) {
                    this.Attrs.SetValues(attrs);
                }

                this.initializeBuffer();
            }
            #endregion
            /// <summary>
            /// Sorted by start index, so Bits runs from low to high positions and BitPositions
            /// lists the start indices.
            /// </summary>
            private SortedList<int, Bit> m_Bits = new SortedList<int, Bit>();

            // Hint format
            public bool HasReadMessageFormat(BusType bus)
            {
                // NOTSET has no message-format key and is rejected.
                if (bus == BusType.NOTSET) {
                    throw Exceptions.New<ArgumentException>("bus");
                }
                string key;
                // Keys are the bus name followed by RDMSG, such as I2CRDMSG. An attribute that is
                // present but empty counts as missing.
                key = bus + "RDMSG";
                return this.Attrs.ContainsKey(key) && this.Attrs[key].IsMeaningful();
            }
            /// <summary>
            /// Uses the slave's single-transfer read format for the same bus when the register has
            /// none of its own.
            /// </summary>
            public string ReadMessageFormat(BusType bus)
            {
                if (!this.HasReadMessageFormat(bus)) {
                    return this.Slave.ReadMessageFormat(bus, false);
                }
                string key = bus + "RDMSG";
                return this.Attrs[key];
            }
            public bool HasWriteMessageFormat(BusType bus)
            {
                if (bus == BusType.NOTSET) {
                    throw Exceptions.New<ArgumentException>("bus");
                }
                string key;
                key = bus + "WRMSG";
                return this.Attrs.ContainsKey(key) && this.Attrs[key].IsMeaningful();
            }
            /// <summary>
            /// Works like ReadMessageFormat, with WRMSG keys and the slave's single-transfer write
            /// format.
            /// </summary>
            public string WriteMessageFormat(BusType bus)
            {
                if (!this.HasWriteMessageFormat(bus)) {
                    return this.Slave.WriteMessageFormat(bus, false);
                }
                string key = bus + "WRMSG";
                return this.Attrs[key];
            }
            #endregion
            #region Register - Members - IAttributable
            public AttrCollection Attrs { get { return m_Attrs; } }
            private AttrCollection m_Attrs = new AttrCollection(AttrListName, null);
            #endregion
            #region Register - Members - INotifyValueChanged
            public void DiscardPendingValueChanged() { this.discardPendingBufferChanged(); }
            public void NotifyValueChanged() { this.notifyBufferChanged(); }
            #endregion
            #region Register - Members - IDeviceAccessable
            /// <summary>
            /// Whole-register reads and writes pass a null mask to MaskedReadDev and
            /// MaskedWriteDev, while a Bit passes its shifted mask to the same methods.
            /// </summary>
            public void ReadDev()
            {
                this.MaskedReadDev(null);
            }
            public void WriteDev(int value)
            {
                this.MaskedWriteDev(value, null);
            }
            public void WriteDev()
            {
                // Writes the buffered value with overrides applied, since IntValue reads
                // UsrIntValue.
                this.WriteDev(this.IntValue);
            }
            public void ResetDev()
            {
                if (!this.Resetable) {
                    throw Exceptions.New<System.IO.IOException>("\"{0}\" is not resetable.", this.FullID);
                }
                // Resetable is true only when ResetValue is non-null, so .Value does not throw
                // once the check has passed.
                this.WriteDev(this.ResetValue.Value);
            }
            #endregion

            #region DeviceElementSlaveAccessable<Slave, Register>
            /// <summary>
            /// All registers of the same slave, in address order.
            /// </summary>
            public override IEnumerable<Register> Siblings
            {
                get { return this.Slave.Registers; }
            }
            protected override Slave Parent
            {
                get { return this.Slave; }
            }
            public override int AddressBitWidth { get { return this.Slave.RegisterAddressBitWidth; } }
            #endregion
            #region DeviceElementAccessable<Slave, Register>
            /// <summary>
            /// A register spans RegisterDataWordLength words of WordBitWidth bits each.
            /// </summary>
            public override int WordLength { get { return this.Slave.RegisterDataWordLength; } }
            public override int BitPerWord { get { return this.Slave.WordBitWidth; } }
            #endregion

            #region INameable
            public override int GetHashCode()
            {
                // Built from the slave's name rather than its address, so re-probing the slave
                // does not change a register's hash; the register's own address is part of ID.
                return MyString.New(this.Slave.Name, "/", this.ID).GetHashCode();
            }
            #endregion
            #region DeviceElementAccessable<Parent, Self>
            /// <summary>
            /// A whole register has a fixed layout: no sign bit and no shift, and none of these can
            /// be set.
            /// </summary>
            public override bool HasSignBit { get { return false; } protected set { throw Exceptions.New<InvalidOperationException>(); } }
            public override int BitShift { get { return 0; } protected set { throw Exceptions.New<InvalidOperationException>(); } }
            /// <summary>
            /// For example, two 8-bit words give 16.
            /// </summary>
            public override int BitLength { get { return (this.WordLength * this.BitPerWord); } protected set { throw Exceptions.New<InvalidOperationException>(); } }
            /// <summary>
            /// A register's value is its buffered user value with overrides applied; reading it
            /// never touches the device.
            /// </summary>
            public override int IntValue
            {
                get { return UsrBufferIntValue; }
                set { UsrBufferIntValue = value; }
            }
            public override byte[] ByteValue
            {
                get { return UsrBufferByteValue; }
                set { UsrBufferByteValue = value; }
            }
            #endregion
            #region IValueOverridable
            /// <summary>
            /// Reports an override only while online and writable. Setting true selects every bit,
            /// because the Buffer masks -1 to BitMask; setting false clears all overrides.
            /// </summary>
            public bool IsValueOvr { get { return this.Online && this.Writeable && (this.OvrMask != 0); } set { this.OvrMask = value ? (-1) : (0); } }
            public int OvrMask { get { return this.BufferOvrMask; } set { this.BufferOvrMask = value; } }
            public int OvrValue { get { return this.BufferOvrValue; } set { this.BufferOvrValue = value; } }
            #endregion

            #region - Members - IResetable
            public override bool Resetable
            {
                get {
                    // All three are needed: writable, a parsable RESETVALUE and a RESETABLE
                    // attribute that reads as true.
                    return (this.Writeable) && (this.ResetValue != null) && SyntaxTool.StringToBool(this.Attrs[AttrKeys.Resetable], false);
                }
            }
            /// <summary>
            /// Parsed on each read. Text that does not convert is removed from Attrs, so later
            /// reads take the missing-key path and Resetable turns false.
            /// </summary>
            public override int? ResetValue
            {
                get {
                    if (!this.Attrs.ContainsKey(AttrKeys.ResetValue)) {
                        return null;
                    }
                    if (!this.Attrs[AttrKeys.ResetValue].TryConvertSigned(out int resetValue)) {
                        // Remove invalid attribute
                        this.Attrs.RemoveKey(AttrKeys.ResetValue);
                        return null;
                    }
                    return resetValue;
                }
            }
            #endregion

            #region Cmod Connection Status
            /// <summary>
            /// Called down the tree from Slave; after the register's own handling, each of its bits
            /// receives the same call.
            /// </summary>
            public override void HandleCmodCommConnectionStatusChanged(CmodComm cmodcomm)
            {
                base.HandleCmodCommConnectionStatusChanged(cmodcomm);
                if (!cmodcomm.IsConnected) {
                    // Mark all bits
                    this.BufferXOR = -1;
                }
                // Notify bits
                this.Bits.HandleCmodCommConnectionStatusChanged(cmodcomm);
            }
            #endregion

            #region DeviceElement
            /// <summary>
            /// Only a register with a delegable bit has a description, taken from that bit. The
            /// setters throw NotImplementedException, so descriptions are edited on the bit.
            /// </summary>
            public override string Description { get { if (!this.HasDelegableBit) { return (null); } return this.DelegableBit.Description; } set { throw Exceptions.New<NotImplementedException>(); } }
            public override string LongDescription { get { if (!this.HasDelegableBit) { return (null); } return this.DelegableBit.LongDescription; } set { throw Exceptions.New<NotImplementedException>(); } }
            #endregion
            #region DeviceElementAddressable
            public override byte[] GetAddressBytes(int address)
            {
                // Encoding goes through the slave so that its register address width applies.
                return this.Slave.GetRegisterAddressBytes(address);
            }
            #endregion
        }
        /// <summary>
        /// A field within one register. BitShift is stored in Address and BitLength is the field's
        /// width. Its value, overrides, dirty state and events are all views onto the parent
        /// register's Buffer, so a bit keeps no value of its own.
        /// </summary>
        public class Bit : DeviceElementAccessable<Register, Bit>, IRegisterOrBit, IDeviceElement, ITipTextable, IBufferrable, IBitwiseOperable, IValueOverridable, INotifyValueChanged, IDeviceAccessable, IIdentifiable, INameable, IHideable, IAccessRightCapable, IResetable, IAttributable, IHasRegister, IHasRegisterOrBit<Register>, IBit, IValueDescriptable
        {
            #region Bit.Structs
            public struct AttrKeys
            {
                public const string RegisterAddress = "ADDRESS";
                public const string RegisterName = "REGISTER";
                public const string Bit = "BIT";
                public const string Name = "NAME";
                public const string Description = "DESCRIPTION";
                public const string AccessType = "ACCESSTYPE";
                public const string Resetable = "RESETABLE";
                public const string ResetType = "RESETTYPE";
                public const string ResetValue = "RESETVALUE";
                public const string Type = "TYPE";
                public const string SignBit = "SIGNBIT";
                public const string Tip = "TIP";
                public const string Product = "PRODUCT";
            }
            public const string AttrListName = "ATTR";
            #endregion
            #region Bit.Fields
            private event EventHandler BitValueChanged;
            /// <summary>
            /// The bit subscribes to its register lazily: the first handler hooks the register's
            /// event and removing the last one unhooks it, so an unobserved bit leaves no handler
            /// on the register. The fresh EventHandler used in remove matches the earlier one,
            /// since delegates compare by target and method.
            /// </summary>
            public event EventHandler ValueChanged
            {
                add {
                    if (this.BitValueChanged == null) {
                        this.Register.ValueChanged += new EventHandler(this.onParentRegisterValueChanged);
                    }
                    this.BitValueChanged += value;
                }
                remove {
                    this.BitValueChanged -= value;
                    if (this.BitValueChanged == null) {
                        this.Register.ValueChanged -= new EventHandler(this.onParentRegisterValueChanged);
                    }
                }
            }

            #endregion

            #region Bit.Constructor
            public Bit(Register register, int position, int length, string name = "")
            {
                this.Register = register;
                // The position is the shift, stored in Address through the BitShift override.
                this.BitShift = position;
                this.BitLength = length;
                this.Name = name;
                // NotSet produces no access letters, so IsAccessTypeNotSet holds and Readable,
                // Writeable and the other rights come from the register until letters are set.
                this.AccessTypes = AccessType.NotSet;
                this.Description = string.Empty;
            }
            #endregion

            #region Bit.Methods
            private void onParentRegisterValueChanged(object sender, EventArgs e)
            {
                ThreadTool.SafeInvoke(this.BitValueChanged, this);
            }
            #endregion
            #region Bit.Members
            #region IRegisterElement<Register>
            Register IHasRegisterOrBit<Register>.RegisterOrBit { get { return this.Register; } }
            #endregion
            #region DeviceElement<Register, Bit>
            protected override Register Parent { get { return this.Register; } }
            #endregion

            // Context
            public object Tag { get; set; }
            public Register Register { get; private set; }
            /// <summary>
            /// True for the single bit of a register that hands its description to it; see
            /// Register.HasDelegableBit.
            /// </summary>
            public bool IsDelegableBit { get { return this.Register.HasDelegableBit; } }

            // - Bit - 
            public override string ID
            {
                get {
                    // Name plus the bit index text in brackets, instead of the hex address that
                    // registers use.
                    return MyString.New(this.Name, "[", this.GetBitIndexString(), "]");
                }
            }
            /// <summary>
            /// A bit is as hidden as its register.
            /// </summary>
            public override bool Secret { get { return this.Register.Secret; } }
            public override int GetHashCode()
            {
                // Combines the slave name, the register ID and the bit ID.
                return MyString.New(this.Register.Slave.Name, "/", this.Register.ID, "/", this.ID).GetHashCode();
            }
            #region IDescriptable
            public override string Description { get { return this.Attrs[AttrKeys.Description]; } set { this.Attrs.SetValue(AttrKeys.Description, value); } }
            public override string LongDescription { get { return this.Attrs[AttrKeys.Tip]; } set { this.Attrs.SetValue(AttrKeys.Tip, value); } }
            #endregion
            #region Register - Members - IDeviceElement<Register, Bit>
            public override IEnumerable<Bit> Siblings
            {
                get { return this.Register.Bits; }
            }
            #endregion
            #region Register - Members - DeviceElementAddressable
            public override int AddressBitWidth
            {
                get {
                    // One less than the bits needed to hold the register's bit length. For a
                    // 16-bit register, 16 needs 5 bits, giving 4, which is enough for positions 0
                    // to 15.
                    return this.Register.BitLength.MinimumBitsToRepresent() - 1;
                }
            }
            public override byte[] GetAddressBytes(int address)
            {
                // Bit positions fit in one byte, and the cast keeps the low eight bits of the
                // address.
                return new byte[] {(byte)address};
            }
            #endregion
            #region - Members - DeviceElementAccessable<Register, Bit>
            /// <summary>
            /// A bit with no access letters takes each right from its register. Once any letter is
            /// set, only the bit's own letters count.
            /// </summary>
            public override bool Readable { get { return this.IsAccessTypeNotSet ? this.Register.Readable : base.Readable; } }
            public override bool ReadBurstable { get { return this.IsAccessTypeNotSet ? this.Register.ReadBurstable : base.ReadBurstable; } }
            public override bool Writeable { get { return this.IsAccessTypeNotSet ? this.Register.Writeable : base.Writeable; } }
            public override bool WriteBurstable { get { return this.IsAccessTypeNotSet ? this.Register.WriteBurstable : base.WriteBurstable; } }
            public override bool Clearable { get { return this.IsAccessTypeNotSet ? this.Register.Clearable : base.Clearable; } }
            #endregion

            #region IBit
            public override int BitLength { get; protected set; }
            /// <summary>
            /// Shift and address are the same number, so CompareTo and DistanceTo order bits by
            /// start position.
            /// </summary>
            public override int BitShift { get { return base.Address; } protected set { base.Address = value; } }
            #endregion
            #region IResetable
            /// <summary>
            /// Needs both a resetable register and a true RESETABLE attribute on the bit itself.
            /// </summary>
            public override bool Resetable { get { return this.Register.Resetable && SyntaxTool.StringToBool(this.Attrs[AttrKeys.Resetable], false); } }
            public override int? ResetValue
            {
                get {
                    int? registerResetValue = this.Register.ResetValue;
                    if (registerResetValue == null) {
                        return null;
                    }
                    // The bit's reset value is cut out of the register's reset value, so it exists
                    // only when the register has one.
                    return this.ExtractBitValue(registerResetValue.Value);
                }
            }
            #endregion
            #region - Members - DeviceElementAccessable
            public override bool HasSignBit
            {
                get { return SyntaxTool.StringToBool(this.Attrs[AttrKeys.SignBit], false); }
                protected set { this.Attrs.SetValue(AttrKeys.SignBit, SyntaxTool.BoolToString(value)); }
            }
            public override int IntValue
            {
                get { return this.ExtractBitValue(this.Register.IntValue); }
                // Writing is a read-modify-write on the register buffer: the field's bits are
                // inserted into the current register value and the other bits keep their buffered
                // values.
                set { this.Register.IntValue = this.InsertBitValue(value, this.Register.IntValue); }
            }
            /// <summary>
            /// A bit has no byte form; both accessors throw InvalidOperationException.
            /// </summary>
            public override byte[] ByteValue
            {
                get { throw Exceptions.New<InvalidOperationException>(); }
                set { throw Exceptions.New<InvalidOperationException>(); }
            }
            #endregion
            #region - Members - IValueOverridable
            /// <summary>
            /// Online is checked on the register. Setting true sets this field's bits in the
            /// register's override mask, and setting false clears only those bits.
            /// </summary>
            public bool IsValueOvr { get { return this.Register.Online && this.Writeable && (this.OvrMask != 0); } set { this.OvrMask = value ? (-1) : (0); } }
            /// <summary>
            /// The getter shifts the register's mask down by BitShift and keeps BitLength bits, so
            /// a register mask of 0x30 reads as 0x3 for a bit at shift 4 and length 2. The setter
            /// writes back only this field's bits; OvrValue below works the same way.
            /// </summary>
            public int OvrMask { get { return this.BitMask(this.DeShift(this.Register.OvrMask)); } set { this.Register.OvrMask = this.Register.OvrMask.UpdateBits(this, value); } }
            public int OvrValue { get { return this.BitMask(this.DeShift(this.Register.OvrValue)); } set { this.Register.OvrValue = this.Register.OvrValue.UpdateBits(this, value); } }
            #endregion
            #region - Members - IBufferrable
            /// <summary>
            /// Dirty when any of the field's bits is set in the register's XOR. An XOR of 0x03
            /// makes a bit at shift 0 dirty but not one at shift 4.
            /// </summary>
            public bool IsValueDirty { get { return (this.Register.BufferXOR & this.ShiftedBitMask()) != 0; } }
            public Tap ValueChangedEventTap { get { return this.Register.ValueChangedEventTap; } }
            #endregion
            #region - Members - IValueDescriptable
            public ValueDescriptor ValueDescriptor { get; set; }
            #endregion
            #region - Members - IAttributable
            public AttrCollection Attrs { get { return m_Attrs; } }
            private AttrCollection m_Attrs = new AttrCollection(AttrListName, null);
            #endregion
            #region Bit - DeviceElementAccessable
            /// <summary>
            /// A meaningless value removes the key rather than storing it, so the bit goes back to
            /// its register's rights.
            /// </summary>
            public override string AccessTypeString { get { return this.Attrs[AttrKeys.AccessType]; } set { if (value.IsNotMeaningful()) { this.Attrs.RemoveKey(AttrKeys.AccessType); } else { this.Attrs.SetValue(AttrKeys.AccessType, value); } } }
            /// <summary>
            /// Measured in one-bit words, so WordLength equals BitLength and BytePerWord is 1.
            /// </summary>
            public override int WordLength { get { return this.BitLength; } }
            public override int BitPerWord { get { return 1; } }
            #endregion

            #region - Members - INotifyValueChanged
            /// <summary>
            /// Notifications are handled by the register. Discarding here discards pending changes
            /// for every bit of that register.
            /// </summary>
            public void DiscardPendingValueChanged() { this.Register.DiscardPendingValueChanged(); }
            public void NotifyValueChanged() { this.Register.NotifyValueChanged(); }
            #endregion

            #region - Members - IDeviceAccessable
            public void ReadDev()
            {
                // Reads through the register with this field's shifted mask.
                this.Register.MaskedReadDev(this.ShiftedBitMask());
            }
            public void WriteDev(int value)
            {
                // The value is masked to the field width and moved into place. For a bit at shift
                // 4 and length 2, value 3 becomes 0x30 with mask 0x30, and the register writes
                // only under that mask.
                int ovrValue = this.Shift(this.BitMask(value));
                int ovrMask = this.ShiftedBitMask();
                this.Register.MaskedWriteDev(ovrValue, ovrMask);
            }
            public void WriteDev()
            {
                this.WriteDev(this.IntValue);
            }
            public void ResetDev()
            {
                if (!this.Resetable) {
                    throw Exceptions.New<System.IO.IOException>("\"{0}\" is not resetable.", this.FullID);
                }
                this.WriteDev(this.ResetValue.Value);
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// A device on a bus, named and holding registers, attributes, environment variables and
        /// per-bus transfer settings. Bus and address are not stored. They come from probing while
        /// a link is up and otherwise default to I2C and the first configured address.
        /// </summary>
        public class Slave : DeviceElementAddressable<Slave, Slave>, IHasChildren<Register>, IAttributable
        {
            public bool Detect(CmodComm cmodcomm)
            {
                // A bus must be chosen before probing; detect then tries that bus's configured
                // addresses and records the first that answers.
                return this.detectBus(cmodcomm) && this.detect(cmodcomm, this.Bus);
            }
            /// <summary>
            /// Only acts on SPMI. Each configured SPMI address is passed to SPMIConnectSlaves, and
            /// every success overwrites the recorded address, so the last success wins, unlike
            /// detect, which stops at the first.
            /// </summary>
            public void AddSPMISlave(CmodComm cmodcomm)
            {
                if (this.detectBus(cmodcomm)) {
                    if (this.Bus == BusType.SPMI) {
                        if (this.m_Addresses.ContainsKey(this.Bus)) {
                            // Addresses are hex text without a prefix, so "08" becomes 0x08, and
                            // Distinct keeps the same address from being connected twice.
                            foreach (int address in this.m_Addresses[BusType.SPMI].Select(_addr => (int)("0x" + _addr).ConvertUnsigned()).Distinct().ToArray()) {
                                if (cmodcomm.SPMIConnectSlaves(address)) {
                                    this.m_ProbedAddresses[BusType.SPMI] = address;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Recorded for SPI, where no address is probed. It makes IsAddressValid false, so ID
            /// shows only the name.
            /// </summary>
            private const int INVALID_ADDRESS = -1;

            /// <summary>
            /// Bus reported whenever no bus has been chosen by detectBus.
            /// </summary>
            private const BusType DEFAULT_BUS = BusType.I2C;
            private const bool DEFAULT_BURSTREADSUPPORTED = true;
            private const bool DEFAULT_BURSTWRITESUPPORTED = true;
            private const bool DEFAULT_SEQMULTIRDSUPPORTED = true;
            private const bool DEFAULT_SEQMULTIWRSUPPORTED = true;

            private const string AttrListName = "ATTR";
            private const string EnvVarsName = "ENVVARS";
            private const string AnnexePrefix = "ANNEXE";

            /// <summary>
            /// Configured addresses per bus, as hex text without 0x. The first entry is the default
            /// Address before probing.
            /// </summary>
            private Dictionary<BusType, string[]> m_Addresses = new Dictionary<BusType, string[]>();
            /// <summary>
            /// The address that answered, per bus. Having an entry for the current bus is what
            /// Probed means.
            /// </summary>
            private Dictionary<BusType, int> m_ProbedAddresses = new Dictionary<BusType, int>();

            /// <summary>
            /// Per-bus transfer capabilities. The NOTSET entry holds a value given without a bus
            /// and is the fallback; see BurstReadSupported.
            /// </summary>
            private Dictionary<BusType, bool> m_BurstRdSupported = new Dictionary<BusType, bool>();
            private Dictionary<BusType, bool> m_BurstWrSupported = new Dictionary<BusType, bool>();
            private Dictionary<BusType, bool> m_SeqMultiRdSupported = new Dictionary<BusType, bool>();
            private Dictionary<BusType, bool> m_SeqMultiWrSupported = new Dictionary<BusType, bool>();
            /// <summary>
            /// Message formats per bus, single and multi. The constructor stores an entry for every
            /// BusType, so lookups by bus find a key even when the value is empty.
            /// </summary>
            private Dictionary<BusType, string> m_RdMsgFormats = new Dictionary<BusType, string>();
            private Dictionary<BusType, string> m_WrMsgFormats = new Dictionary<BusType, string>();
            private Dictionary<BusType, string> m_MultiRdMsgFormats = new Dictionary<BusType, string>();
            private Dictionary<BusType, string> m_MultiWrMsgFormats = new Dictionary<BusType, string>();

            /// <summary>
            /// Registers keyed by address, so Registers runs in address order and each address
            /// holds one register.
            /// </summary>
            private SortedList<int, Register> m_Registers = new SortedList<int, Register>();
            private AttrCollection m_Attrs = new AttrCollection(AttrListName, null);
            private EnvVarCollection m_EnvVars = new EnvVarCollection(EnvVarsName, null);
            private UIData m_Annexe = new UIData(AnnexePrefix);

            /// <summary>
            /// Bus text from the description: empty, a BusType name, or an expression evaluated
            /// once online; see detectBus.
            /// </summary>
            private string m_Bus;
            /// <summary>
            /// Result of detectBus. NOTSET means no bus was chosen, and Bus then reports the I2C
            /// default.
            /// </summary>
            private BusType m_ProbedBus;

            public Slave(SlaveDescription slaveDesc)
            {
                // Label for debug log lines, with "(no name)" used when the description has none.
                string tag = (this.GetType().Name + " " + (slaveDesc.HasName() ? slaveDesc.Name : "(no name)"));

                // Basics
                this.Name = slaveDesc.Name;
                // A name is required because lookups, expressions, FullID and GetHashCode all
                // depend on it.
                if (this.Name.IsNotMeaningful()) {
                    throw Exceptions.New<FormatException>("NAME key is not found.");
                }
                m_Bus = slaveDesc.Bus;

                // Addresses are read for each named bus, skipping NOTSET; a bus with no addresses
                // gets no entry.
                foreach (BusType bus in Enum.GetValues(typeof(BusType))) {
                    if (bus == BusType.NOTSET) {
                        continue;
                    }
                    string[] addrArray = slaveDesc.Addrs(bus.ToString()).ToArray();
                    if (addrArray.NotEmpty()) {
                        m_Addresses[bus] = addrArray;
                        LogCenter.DebugLine(tag, bus + " Addresses = " + addrArray.JoinWithComma());
                    }
                }
                {
                    // Addresses given without a bus count as I2C and go after any I2C-specific
                    // ones, so the bus-specific address stays first and remains the default
                    // Address.
                    string[] addrArray = slaveDesc.Addrs("").ToArray();
                    if (addrArray.NotEmpty()) {
                        if (m_Addresses.ContainsKey(BusType.I2C)) {
                            m_Addresses[BusType.I2C] = m_Addresses[BusType.I2C].Concat(addrArray).ToArray();
                        }
                        else {
                            m_Addresses[BusType.I2C] = addrArray;
                        }
                        LogCenter.DebugLine(tag, BusType.I2C + " Addresses = " + m_Addresses[BusType.I2C].JoinWithComma());
                    }
                }
                // At least one address on some bus is required.
                if (m_Addresses.NullOrEmpty()) {
                    throw Exceptions.New<FormatException>("ADDR key is not found.");
                }


                // NOTSET is read with an empty bus string, which stores the bus-less setting the
                // getters fall back to. A setting that is not given leaves no entry.
                foreach (BusType bus in Enum.GetValues(typeof(BusType))) {
                    bool? supported;
                    string busString;
                    busString = (bus == BusType.NOTSET) ? ("") : (bus.ToString());
                    supported = slaveDesc.BurstReadSupported(busString);
                    if (supported != null) {
                        m_BurstRdSupported[bus] = supported.Value;
                        LogCenter.DebugLine(tag, busString + " BurstRead = " + (m_BurstRdSupported[bus] ? ("Supported") : ("NotSupported")));
                    }
                    supported = slaveDesc.BurstWriteSupported(busString);
                    if (supported != null) {
                        m_BurstWrSupported[bus] = supported.Value;
                        LogCenter.DebugLine(tag, busString + " BurstWrite = " + (m_BurstWrSupported[bus] ? ("Supported") : ("NotSupported")));
                    }
                }
                foreach (BusType bus in Enum.GetValues(typeof(BusType))) {
                    bool? supported;
                    string busString;
                    busString = (bus == BusType.NOTSET) ? ("") : (bus.ToString());
                    supported = slaveDesc.SeqMultiReadSupported(busString);
                    if (supported != null) {
                        m_SeqMultiRdSupported[bus] = supported.Value;
                        LogCenter.DebugLine(tag, busString + " SeqMultiRead = " + (m_SeqMultiRdSupported[bus] ? ("Supported") : ("NotSupported")));
                    }
                    supported = slaveDesc.SeqMultiWriteSupported(busString);
                    if (supported != null) {
                        m_SeqMultiWrSupported[bus] = supported.Value;
                        LogCenter.DebugLine(tag, busString + " SeqMultiWrite = " + (m_SeqMultiWrSupported[bus] ? ("Supported") : ("NotSupported")));
                    }
                }
                // Formats are stored for every bus, NOTSET included, even when the description
                // gives nothing, so ReadMessageFormat and WriteMessageFormat always find a key.
                foreach (BusType bus in Enum.GetValues(typeof(BusType))) {
                    string busString;
                    busString = (bus == BusType.NOTSET) ? ("") : (bus.ToString());

                    // Multi = false
                    m_RdMsgFormats[bus] = slaveDesc.ReadMessage(busString, false);
                    if (m_RdMsgFormats[bus].IsMeaningful()) {
                        LogCenter.DebugLine(tag, busString + "RdMsgFormat(Single) = " + m_RdMsgFormats[bus]);
                    }
                    m_WrMsgFormats[bus] = slaveDesc.WriteMessage(busString, false);
                    if (m_WrMsgFormats[bus].IsMeaningful()) {
                        LogCenter.DebugLine(tag, busString + "WrMsgFormat(Single) = " + m_WrMsgFormats[bus]);
                    }

                    // Multi = true
                    m_MultiRdMsgFormats[bus] = slaveDesc.ReadMessage(busString, true);
                    if (m_MultiRdMsgFormats[bus].IsMeaningful()) {
                        LogCenter.DebugLine(tag, busString + "RdMsgFormat(Multi) = " + m_MultiRdMsgFormats[bus]);
                    }
                    m_MultiWrMsgFormats[bus] = slaveDesc.WriteMessage(busString, true);
                    if (m_MultiWrMsgFormats[bus].IsMeaningful()) {
                        LogCenter.DebugLine(tag, busString + "WrMsgFormat(Multi) = " + m_MultiWrMsgFormats[bus]);
                    }
                }

                // Sizes are given in bytes and kept in bits: a WordByte of 2 gives 16-bit words,
                // and a missing value means 8.
                if (slaveDesc.WordByte.IsMeaningful()) {
                    this.WordBitWidth = (slaveDesc.WordByte.ConvertSigned()) * 8;
                }
                else {
                    this.WordBitWidth = 8;
                }
                LogCenter.DebugLine(tag, "Bits/Word = " + this.WordBitWidth);

                // Register address width uses the same byte-to-bit rule, defaulting to 8 bits.
                if (slaveDesc.RegAddrByte.IsMeaningful()) {
                    this.RegisterAddressBitWidth = (slaveDesc.RegAddrByte.ConvertSigned()) * 8;
                }
                else {
                    this.RegisterAddressBitWidth = 8;
                }
                LogCenter.DebugLine(tag, "Bits/RegisterAddress = " + this.RegisterAddressBitWidth);

                // Words per register, one when it is unset.
                if (slaveDesc.RegDataWord.IsMeaningful()) {
                    this.RegisterDataWordLength = slaveDesc.RegDataWord.ConvertSigned();
                }
                else {
                    this.RegisterDataWordLength = 1;
                }
                LogCenter.DebugLine(tag, "Words/RegisterData = " + this.RegisterDataWordLength);

                // Only LITTLE, in any letter case, selects little-endian; any other value or none
                // gives big-endian. Setting IsLittleEndian creates the BitConverter the registers
                // use for byte conversion.
                if (slaveDesc.Endian.IsMeaningful()) {
                    this.IsLittleEndian = slaveDesc.Endian.InsensitivelyEquals("LITTLE");
                }
                else {
                    this.IsLittleEndian = false;
                }
                LogCenter.DebugLine(tag, "Endian = " + (this.IsLittleEndian ? "Little (LSB first)" : "Big (MSB First)"));
            }

            /// <summary>
            /// On connect, a slave with no probed address for its current bus runs detection. On
            /// disconnect, probe results are dropped, so Bus and Address return to their configured
            /// defaults. Registers are told in both cases, after the slave's own state is updated.
            /// </summary>
            public override void HandleCmodCommConnectionStatusChanged(CmodComm cmodcomm)
            {
                base.HandleCmodCommConnectionStatusChanged(cmodcomm);
                if (cmodcomm.IsConnected) {
                    if (!this.Probed) {
                        this.Detect(cmodcomm);
                    }
                }
                else {
                    m_ProbedBus = BusType.NOTSET;
                    m_ProbedAddresses.Clear();
                }
                this.Registers.HandleCmodCommConnectionStatusChanged(cmodcomm);
            }

            /// <summary>
            /// Slave addresses are encoded as a single byte.
            /// </summary>
            public override byte[] GetAddressBytes(int address)
            {
                return new byte[] {(byte)address};
            }
            public override int GetHashCode()
            {
                // The hash uses only the name, so it stays the same when probing changes the
                // address.
                return this.Name.GetHashCode();
            }

            #region ITreeNode
            IEnumerable<Register> IHasChildren<Register>.Children { get { return this.Registers; } }
            int IHasChildren.NumberOfChildren { get { return this.Registers.Count(); } }
            #endregion
            #region Slave
            // Basic
            internal TelneVo.Library.DeviceBitConverter BitConverter { get; private set; }
            /// <summary>
            /// Without a valid address, such as after SPI detection, only the name is shown.
            /// </summary>
            public override string ID
            {
                get {
                    if (!this.IsAddressValid) {
                        return this.Name;
                    }
                    return MyString.New(this.Name, "(", this.GetAddressHexString(), ")");
                }
            }
            /// <summary>
            /// A slave with no visible registers, including one with no registers at all, counts as
            /// secret.
            /// </summary>
            public override bool Secret { get { return this.Registers.Visible().NullOrEmpty(); } }
            public override IEnumerable<Slave> Siblings
            {
                // Siblings are all slaves of the current device, found through the static Current.
                get { return ProgramData.Current.Device.Slaves; }
            }
            protected override Slave Parent
            {
                // Slaves are the roots of the tree, so their FullID is their ID.
                get { return null; }
            }
            public override string Description { get { return null; } set { throw Exceptions.New<NotImplementedException>(); } }
            public override string LongDescription { get { return null; } set { throw Exceptions.New<NotImplementedException>(); } }
            public override int AddressBitWidth { get { return ProgramData.Current.Device.SlaveAddressBitWidth; } }
            /// <summary>
            /// Depends on the current Bus, so a chosen bus that has no recorded address leaves the
            /// slave unprobed.
            /// </summary>
            public bool Probed { get { return this.m_ProbedAddresses.ContainsKey(this.Bus); } }
            public BusType Bus { get { if (this.m_ProbedBus != BusType.NOTSET) { return this.m_ProbedBus; } return DEFAULT_BUS; } }
            /// <summary>
            /// Both INVALID_ADDRESS and the no-address case in Address give -1.
            /// </summary>
            public bool IsAddressValid { get { return this.Address >= 0; } }
            public override int Address
            {
                get {
                    // Order of choice: the probed address for the current bus, then the first
                    // configured address for that bus read as hex, then -1. With I2C addresses
                    // "3D" and "3C", an unprobed slave reports 0x3D, while probing records 0x3C
                    // because the I2C path clears the low bit.
                    if (this.Probed) {
                        return this.m_ProbedAddresses[this.Bus];
                    }
                    if ((!this.m_Addresses.ContainsKey(this.Bus)) || (this.m_Addresses[this.Bus].Length < 1)) {
                        return -1;
                    }
                    return (int)((string)("0x" + this.m_Addresses[this.Bus][0])).ConvertUnsigned();
                }
                // Address is computed, never assigned, so the setter throws.
                protected set { throw Exceptions.Unreachable; }
            }
            public IEnumerable<Register> Registers { get { return this.m_Registers.Values; } }
            public IEnumerable<int> RegisterAddresses { get { return this.m_Registers.Keys; } }
            public int WordBitWidth { get; private set; }
            public int WordByteWidth { get { return this.WordBitWidth.DivRoundUp(8); } }
            /// <summary>
            /// BitConverter exists only once IsLittleEndian has been set, which the constructor
            /// always does.
            /// </summary>
            public bool IsLittleEndian { get { return this.BitConverter.IsLittleEndian; } set { this.BitConverter = DeviceBitConverter.Create(value); } }
            /// <summary>
            /// Lookup order: the current bus, then the bus-less NOTSET entry, then the default of
            /// true. The other three capability flags follow the same order.
            /// </summary>
            public bool BurstReadSupported
            {
                get {
                    BusType bus = this.Bus;
                    if (this.m_BurstRdSupported.ContainsKey(bus)) {
                        return this.m_BurstRdSupported[bus];
                    }
                    if (this.m_BurstRdSupported.ContainsKey(BusType.NOTSET)) {
                        return this.m_BurstRdSupported[BusType.NOTSET];
                    }
                    return DEFAULT_BURSTREADSUPPORTED;
                }
            }
            public bool BurstWriteSupported
            {
                get {
                    BusType bus = this.Bus;
                    if (this.m_BurstWrSupported.ContainsKey(bus)) {
                        return this.m_BurstWrSupported[bus];
                    }
                    if (this.m_BurstWrSupported.ContainsKey(BusType.NOTSET)) {
                        return this.m_BurstWrSupported[BusType.NOTSET];
                    }
                    return DEFAULT_BURSTWRITESUPPORTED;
                }
            }
            public bool SequentialMultiReadSupported
            {
                get {
                    BusType bus = this.Bus;
                    if (this.m_SeqMultiRdSupported.ContainsKey(bus)) {
                        return this.m_SeqMultiRdSupported[bus];
                    }
                    if (this.m_SeqMultiRdSupported.ContainsKey(BusType.NOTSET)) {
                        return this.m_SeqMultiRdSupported[BusType.NOTSET];
                    }
                    return DEFAULT_SEQMULTIRDSUPPORTED;
                }
            }
            public bool SequentialMultiWriteSupported
            {
                get {
                    BusType bus = this.Bus;
                    if (this.m_SeqMultiWrSupported.ContainsKey(bus)) {
                        return this.m_SeqMultiWrSupported[bus];
                    }
                    if (this.m_SeqMultiWrSupported.ContainsKey(BusType.NOTSET)) {
                        return this.m_SeqMultiWrSupported[BusType.NOTSET];
                    }
                    return DEFAULT_SEQMULTIWRSUPPORTED;
                }
            }
            /// <summary>
            /// Set from the description in the constructor; register address bytes are produced to
            /// this width.
            /// </summary>
            public int RegisterAddressBitWidth { get; set; }
            public int RegisterAddressByteWidth { get { return this.RegisterAddressBitWidth.DivRoundUp(8); } }
            /// <summary>
            /// Mask of the low RegisterAddressBitWidth bits, such as 0xFF for 8 bits.
            /// </summary>
            public int RegisterAddressMask { get { return (int)BitTool.UIntMaskOf(this.RegisterAddressBitWidth); } }
            public int RegisterDataWordLength { get; set; }
            /// <summary>
            /// Two words of 8 bits give 16 data bits, two bytes and a data mask of 0xFFFF.
            /// </summary>
            public int RegisterDataBitLength { get { return (this.RegisterDataWordLength * this.WordBitWidth); } }
            public int RegisterDataByteLength { get { return this.RegisterDataBitLength.DivRoundUp(8); } }
            public int RegisterDataMask { get { return (int)BitTool.UIntMaskOf(this.RegisterDataBitLength); } }
            public AttrCollection Attrs { get { return m_Attrs; } }
            public EnvVarCollection EnvVars { get { return m_EnvVars; } }
            public UIData Annexe { get { return m_Annexe; } }

            // Hint format
            internal string ReadMessageFormat(BusType bus, bool multi)
            {
                // NOTSET is refused even though the tables hold an entry for it; the multi flag
                // picks between the single-transfer and multi-transfer tables.
                if (bus == BusType.NOTSET) {
                    throw Exceptions.New<ArgumentException>("bus");
                }
                if (!multi) {
                    return m_RdMsgFormats[bus];
                }
                return m_MultiRdMsgFormats[bus];
            }
            internal string WriteMessageFormat(BusType bus, bool multi)
            {
                if (bus == BusType.NOTSET) {
                    throw Exceptions.New<ArgumentException>("bus");
                }
                if (!multi) {
                    return m_WrMsgFormats[bus];
                }
                return m_MultiWrMsgFormats[bus];
            }

            //
            // Translate / Interpret
            //
            public object TranslateEnvVar(string key)
            {
                // The variable's text is expanded with the other environment variables and then
                // evaluated by InlineFunction, whose ReferenceResolver ProgramData sets up to read
                // bit values.
                string funcStr = this.EnvVars[key].ToString();
                InlineFunction.Substitute(ref funcStr, this.EnvVars);
                return InlineFunction.Translate(funcStr);
            }
            public int TranslateEnvVarToInt32(string key)
            {
                // The Int32 and Double forms evaluate the same way and take the Value of the
                // converted result.
                return InlineFunction.ConvertResultToInt32(TranslateEnvVar(key)).Value;
            }
            public double TranslateEnvVarToDouble(string key)
            {
                return InlineFunction.ConvertResultToDouble(TranslateEnvVar(key)).Value;
            }

            #region Register Table
            /// <summary>
            /// Returns null for an unused address instead of letting SortedList throw
            /// KeyNotFoundException.
            /// </summary>
            public Register this[int regAddr]
            {
                get {
                    if (!this.m_Registers.ContainsKey(regAddr)) {
                        return null;
                    }
                    return m_Registers[regAddr];
                }
            }
            public Register this[string regName]
            {
                get {
                    // A meaningless name gives null without searching.
                    if (regName.IsNotMeaningful()) {
                        return null;
                    }
                    return this.Registers.NamedSingle(regName);
                }
            }
            #endregion
            #region Register
            public void AddRegister(Register register)
            {
                // Keyed by Address, so a second register at the same address makes SortedList.Add
                // throw ArgumentException.
                m_Registers.Add(register.Address, register);
            }
            public void RemoveRegister(int registerAddress)
            {
                if (m_Registers.ContainsKey(registerAddress)) {
                    m_Registers.Remove(registerAddress);
                }
            }
            public void RemoveRegister(params Register[] registers)
            {
                registers.ForEach(_register => this.RemoveRegister(_register.Address));
            }

            // Lookup register by hint, name first
            public Register LookupRegister(string hint)
            {
                // Name first, then the hint as a number: "16" finds a register named 16 before the
                // register at address 16.
                if (this[hint] is Register reg) {
                    return reg;
                }
                if (!hint.TryConvertSigned(out int regAddr)) {
                    return null;
                }
                return this[regAddr];
            }
            #endregion

            //
            // Detect
            //
            private bool detectBus(CmodComm cmodcomm)
            {
                // Fixed bus by CMOD version
                CMOD cmod = cmodcomm.ConnectedCMOD;
                // The connected adapter type can fix the bus whatever the configuration says: CMOD
                // gives no bus and fails, CMOD2 forces I2C and CMODSPMI forces SPMI.
                if (cmod == CMOD.CMOD) {
                    m_ProbedBus = BusType.NOTSET;
                    return false;
                }
                if (cmod == CMOD.CMOD2) {
                    m_ProbedBus = BusType.I2C;
                    return true;
                }
                if (cmod == CMOD.CMODSPMI) {
                    m_ProbedBus = BusType.SPMI;
                    return true;
                }

                // Use user configuration
                if (m_Bus.IsNotMeaningful()) {
                    // With no configured bus, I2C is assumed.
                    m_ProbedBus = BusType.I2C;
                    return true;
                }
                // A configured bus that names a BusType is used directly.
                if (EnumTool.TryParse<BusType>(m_Bus, out BusType bus1)) {
                    m_ProbedBus = bus1;
                    return true;
                }

                // Use environment variables
                if ((this.Online) && EnumTool.TryParse<BusType>(InlineFunction.Translate(m_Bus), out BusType bus)) {
                    // Otherwise the text is evaluated as an inline function and the result parsed
                    // as a bus name, but only while online.
                    m_ProbedBus = bus;
                    return true;
                }

                // No bus could be chosen. Bus falls back to the I2C default, and Detect returns
                // false without probing.
                m_ProbedBus = BusType.NOTSET;
                return false;
            }

            /// <summary>
            /// Tries the configured addresses of the given bus in order and records the first that
            /// answers. I2C and SPMI return whether an address was recorded, while SPI and other
            /// buses always return true.
            /// </summary>
            private bool detect(CmodComm cmodcomm, BusType bus)
            {
                switch (bus) {
                    case BusType.I2C:
                        if (this.m_Addresses.ContainsKey(BusType.I2C)) {
                            // I2C address text is read as hex with the low bit cleared, so "3D"
                            // and "3C" both become 0x3C, which Distinct probes only once.
                            foreach (int address in this.m_Addresses[BusType.I2C].Select(_addr => (int)("0x" + _addr).ConvertUnsigned() & (~1)).Distinct().ToArray()) {
                                if (cmodcomm.I2CExists(address)) {
                                    // Probing stops at the first address that answers, so the
                                    // configured order decides which address is recorded.
                                    m_ProbedAddresses[BusType.I2C] = address;
                                    return true;
                                }
                            }
                        }
                        return false;
                    case BusType.SPI:
                        // SPI is not probed; it counts as detected with INVALID_ADDRESS, so Probed
                        // becomes true while IsAddressValid is false.
                        m_ProbedAddresses[BusType.SPI] = INVALID_ADDRESS;
                        return true;
                    case BusType.SPMI:
                        if (this.m_Addresses.ContainsKey(BusType.SPMI)) {
                            // SPMI addresses keep their low bit, unlike I2C.
                            foreach (int address in this.m_Addresses[BusType.SPMI].Select(_addr => (int)("0x" + _addr).ConvertUnsigned()).Distinct().ToArray()) {
                                if (cmodcomm.SPMIExists(address)) {
                                    m_ProbedAddresses[BusType.SPMI] = address;
                                    return true;
                                }
                            }
                        }
                        return false;
                    default:
                        // Other buses succeed without recording an address, so Probed stays false
                        // and the next connection event runs detection again.
                        return true;
                }
            }
            #endregion
        }
    }
}
