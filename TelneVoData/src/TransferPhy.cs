/*
 * Base for bus-specific register transfers. Subclasses supply single and burst reads and writes,
 * while this class decides when bursts apply, cuts register sets into address-ordered batches, and
 * builds each bus message's bytes from a text format. A format splits into messages of tokens: the
 * read and write builders handle $LEN and $DATA, and defMessageElementParser handles every other
 * token. With sequential multi-register support, one message covers all registers; otherwise a
 * message holding $DATA repeats once per register. The batch runners wrap any failure in a batch
 * as an IOException and report progress.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TelneVo.User;
using TelneVo.Library;
using TelneVo.Cmod;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    internal abstract class TransferPhy : ITransferPhy
    {
        // Abstract.

        public abstract BusType Bus { get; }

        public abstract int VolatileReadRegister(CmodComm cmodcomm, Register register);
        public abstract void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data);

        /// <summary>
        /// Burst overloads take either plain registers or register/mask pairs and report progress
        /// through progressCallback.
        /// </summary>
        public abstract void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        public abstract void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
        public abstract void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        public abstract void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);

        // Virtual.

        public virtual bool IsBurstReadSupported(IEnumerable<Register> registers)
        {
            // A burst read needs a non-empty set whose first register's slave allows it, and no
            // register may have its own read message format for this bus. Only the first
            // register's slave is consulted.
            if (registers.NullOrEmpty()) return false;
            if (!registers.First().Slave.BurstReadSupported) return false;
            if (registers.Any(_register => _register.HasReadMessageFormat(Bus))) return false;
            return true;
        }
        public virtual bool IsBurstWriteSupported(IEnumerable<Register> registers)
        {
            // Same test as for reads, using the slave's burst-write flag and each register's write
            // message format.
            if (registers.NullOrEmpty()) return false;
            if (!registers.First().Slave.BurstWriteSupported) return false;
            if (registers.Any(_register => _register.HasWriteMessageFormat(Bus))) return false;
            return true;
        }

        /// <summary>
        /// The default picks the register's own slave. An override changes the choice for both
        /// overloads, because the set overload forwards its first register here.
        /// </summary>
        protected virtual Slave SelectSlave(CmodComm cmodcomm, Register register)
        {
            return register.Slave;
        }
        /// <summary>
        /// Requires at least one register, since First throws on an empty set.
        /// </summary>
        protected Slave SelectSlave(CmodComm cmodcomm, IEnumerable<Register> registers)
        {
            return SelectSlave(cmodcomm, registers.First());
        }

        /// <summary>
        /// These two flags steer the read and write message builders. True means one message covers
        /// every register; false means the message holding $DATA repeats once per register.
        /// </summary>
        protected virtual bool IsSequentialMultiReadSupported(Slave slave)
        {
            return slave.SequentialMultiReadSupported;
        }
        protected virtual bool IsSequentialMultiWriteSupported(Slave slave)
        {
            return slave.SequentialMultiWriteSupported;
        }

        // /Virtual.

        // Protected.

        protected IEnumerable<T> ProcessRdMessageFormat<T>(string format, IOrderedEnumerable<Register> registers, Func<byte[], int, T> eomHandler /* txData, rxCount => T */)
        {
            // Lazy iterator: nothing is built until the result is enumerated. Each yielded value
            // is eomHandler's result for one message's transmit bytes and expected receive count.
            // The slave comes from the first register, so registers must be non-empty.
            var slave = registers.First().Slave;
            var sequentialMultiRead = IsSequentialMultiReadSupported(slave);
            var messages = splitMessageFormat(format);
            // msgIndex walks the format's messages. msgRepeat is the register a repeating message
            // is currently built for, and it resets to zero when a message is done.
            var msgIndex  = 0;
            var msgRepeat = 0;
            while (msgIndex < messages.Length)
            {
                // In sequential mode msgRepeat stays 0, so register tokens use the first register
                // of the ordered set.
                var reg = registers.ElementAt(msgRepeat);

                var msgTxData    = new List<byte>();
                var msgRxLen     = 0;
                var msgCompleted = true;
                // Appends transmit bytes. Once $DATA has set a receive length, any later token
                // that adds bytes throws a FormatException, because all transmit bytes must
                // precede the read.
                Action<IEnumerable<byte>> encode = _appends =>
                {
                    if (_appends.NullOrEmpty()) return;
                    if (msgRxLen > 0) throw Exceptions.New<FormatException>(@"Reading before writing not supported.");
                    msgTxData.AddRange(_appends);
                };

                foreach (var msgToken in messages[msgIndex])
                {
                    IEnumerable<byte> encoded;
                    if (msgToken.StartsWith(@"$"))
                    {
                        var bits = getBitsSpecifier(msgToken);
                        if (msgToken.InsensitivelyPrefixed(@"$LEN"))
                        {
                            // $LEN carries the byte count to read: the registers'
                            // SequentialMemorySize in sequential mode, otherwise one register's
                            // data width.
                            var length = sequentialMultiRead ? registers.SequentialMemorySize() :
                                                               slave.RegisterDataByteLength;
                            encoded = messageElementHandler_LEN(bits, slave, length);
                            encode(encoded);
                            continue;
                        }
                        if (msgToken.InsensitivelyPrefixed(@"$DATA"))
                        {
                            // $DATA adds no transmit bytes; it sets how many bytes to receive.
                            // Without sequential support the message stays incomplete while
                            // registers remain, so three registers give three messages, built for
                            // registers 0, 1 and 2.
                            if (sequentialMultiRead)
                            {
                                msgRxLen = registers.SequentialMemorySize();
                            }
                            else
                            {
                                msgRxLen = slave.RegisterDataByteLength;
                                if (registers.Count() > msgRepeat + 1)
                                    msgCompleted = false;
                            }
                            // A ':N' suffix may only widen the read. N must cover every expected
                            // bit, and the receive count becomes N/8 rounded up. With 2-byte
                            // registers, '$DATA:24' reads 3 bytes, while '$DATA:8' throws.
                            if (bits != null)
                            {
                                if (bits.Value < msgRxLen * 8) throw Exceptions.New<FormatException>(@"All DATA bytes cannot be read to a message.");
                                msgRxLen = (bits.Value).DivRoundUp(8);
                            }
                            continue;
                        }
                    }
                    // Any other token, including $SLAVE, $REG and plain values, becomes bytes for
                    // the current register.
                    encoded = defMessageElementParser(msgToken, slave, reg);
                    encode(encoded);
                }
                yield return eomHandler(msgTxData.ToArray(), msgRxLen);

                // A finished message moves on to the next one with the register index reset.
                // Otherwise the same message is built again for the next register.
                if (msgCompleted)
                {
                    msgRepeat = 0;
                    msgIndex++;
                }
                else
                {
                    msgRepeat++;
                }
            }
        }
        /// <summary>
        /// Write counterpart of the read builder and also lazy: each message's bytes go to
        /// eomHandler, and its result is yielded. The slave, the registers and the data bytes all
        /// come from listRegDataPairs.
        /// </summary>
        protected IEnumerable<T> ProcessWrMessageFormat<T>(string format, RegisterDataPairCollection listRegDataPairs, Func<byte[], T> eomHandler /* txData => T */)
        {
            var slave = listRegDataPairs.Slave;
            var registers = listRegDataPairs.Registers;
            var sequentialMultiWrite = IsSequentialMultiWriteSupported(slave);
            var messages = splitMessageFormat(format);
            var msgIndex  = 0;
            var msgRepeat = 0;
            while (msgIndex < messages.Length)
            {
                var reg = registers.ElementAt(msgRepeat);

                var msgCompleted = true;
                var msgTxData    = new List<byte>();
                foreach (var msgToken in messages[msgIndex])
                {
                    IEnumerable<byte> encoded;
                    if (msgToken.StartsWith(@"$"))
                    {
                        var bits = getBitsSpecifier(msgToken);
                        if (msgToken.InsensitivelyPrefixed(@"$LEN"))
                        {
                            // $LEN is the whole buffer length in sequential mode, otherwise the
                            // width of one register's column of the buffer.
                            var length = sequentialMultiWrite ? listRegDataPairs.BufferLength :
                                                                listRegDataPairs.BufferColumnByteWidth;
                            encoded = messageElementHandler_LEN(bits, slave, length);
                            msgTxData.AddRange(encoded);
                            continue;
                        }
                        if (msgToken.InsensitivelyPrefixed(@"$DATA"))
                        {
                            IEnumerable<byte> encode;
                            // Sequential mode sends the whole buffer in one message. Otherwise
                            // each message carries the current register's column and repeats until
                            // the collection's last register has been sent.
                            if (sequentialMultiWrite)
                            {
                                encode = listRegDataPairs.Buffer;
                            }
                            else
                            {
                                encode = listRegDataPairs.BufferColumn(reg);
                                if (listRegDataPairs.LastRegister != reg)
                                    msgCompleted = false;
                            }
                            // A ':N' suffix reshapes the data, but a result with fewer bytes than
                            // the data throws a FormatException, so no data byte can be dropped.
                            encoded = processBitsSpecifier(bits, slave, encode);
                            if (bits != null && encoded.Count() < encode.Count())
                                throw Exceptions.New<FormatException>(@"All DATA bytes cannot be written to a message.");
                            msgTxData.AddRange(encoded);
                            continue;
                        }
                    }
                    encoded = defMessageElementParser(msgToken, slave, reg);
                    msgTxData.AddRange(encoded);
                }
                yield return eomHandler(msgTxData.ToArray());

                if (msgCompleted)
                {
                    msgRepeat = 0;
                    msgIndex++;
                }
                else
                {
                    msgRepeat++;
                }
            }
        }

        /// <summary>
        /// Both return the configured burst size aligned by alignBurstBufferSize to the slave's
        /// word width.
        /// </summary>
        protected static int GetBurstReadBufferSize(Slave slave)
        {
            return alignBurstBufferSize(slave, UserConfigs.Current.ProgramConsts.BurstReadBufferSize);
        }
        protected static int GetBurstWriteBufferSize(Slave slave)
        {
            return alignBurstBufferSize(slave, UserConfigs.Current.ProgramConsts.BurstWriteBufferSize);
        }

        /// <summary>
        /// Sorts registers by address and cuts them into batches. Each batch goes to
        /// prepareTransfer, then to doTransfer together with the prepared items. The burst size
        /// depends on the first register's slave, so the set must be non-empty.
        /// </summary>
        protected static void BurstRegistersTransfer<T>(CmodComm cmodcomm, Func<Slave, int> getBurstSize, IEnumerable<Register> registers, Func<Register,Register,bool> forceTransfer,
            Func<IOrderedEnumerable<Register>, IEnumerable<T>> prepareTransfer,
            Action<IOrderedEnumerable<Register>, IEnumerable<T>> doTransfer,
            IOProgressCallbackType progressCallback)
        {
            try
            {
                var slave = registers.First().Slave;
                var burstSize = getBurstSize(slave);

                var countRegisters = registers.Count();
                var firstIndex = 0;

                var orderedRegisters = registers.OrderByAddress().ToArray();
                var first = orderedRegisters.First();
                for (var index = 0; index < countRegisters; index++)
                {
                    var current = orderedRegisters.ElementAt(index);
                    var next = orderedRegisters.ElementAtOrDefault(index + 1);

                    // A batch closes at the last register, when ByteDistanceTo from the batch's
                    // first register to the next reaches burstSize, or when forceTransfer asks.
                    // The last-index test comes first, so the final register's null next never
                    // reaches the other two tests. For example, with burstSize 8 and the third
                    // register at distance 8 from the first, the first two registers go out
                    // together.
                    var isDone = index == countRegisters - 1 ||
                                 first.ByteDistanceTo(next) >= burstSize ||
                                 forceTransfer(current, @next);
                    if (isDone)
                    {
                        var lengthRegisters = index - firstIndex + 1;
                        // The slice is already sorted; OrderByAddress again gives it the
                        // IOrderedEnumerable type the callbacks take.
                        var ordered = orderedRegisters.Skip(firstIndex).Take(lengthRegisters).ToArray()
                                                      .OrderByAddress();
                        try
                        {
                            // ToArray runs prepareTransfer to the end before doTransfer starts,
                            // which matters when it returns a lazy sequence such as the message
                            // builders produce.
                            var transfer = prepareTransfer(ordered).ToArray();
                            doTransfer(ordered, transfer);
                        }
                        catch
                        {
                            // Any exception from preparing or transferring is replaced by an
                            // IOException naming the batch's byte size and first register; the
                            // original exception is not passed on.
                            throw Exceptions.New<IOException>(@"CMOD returns an error when I/O {0} bytes at ""{1}"".",
                                                              ordered.SequentialMemorySize(), first.FullID);
                        }
                        // The next batch starts right after the last register of this one.
                        firstIndex = index + 1;
                        first = orderedRegisters.ElementAtOrDefault(firstIndex);

                        // Progress is the share of registers already sent, so 3 of 10 gives 30. A
                        // false return stops the remaining batches.
                        if (!CallbackIOProgress(progressCallback, firstIndex * 100 / countRegisters)) break;
                    }
                }
            }
            finally
            {
                // 100 is reported however the loop ends: completed, stopped or by exception.
                CallbackIOProgress(progressCallback, 100);
            }
        }

        /// <summary>
        /// Same batching as BurstRegistersTransfer, but with no preparation step. doTransfer
        /// receives each ordered batch alone, and failures are wrapped the same way.
        /// </summary>
        protected static void SPMIBurstRegistersTransfer(CmodComm cmodcomm, Func<Slave, int> getBurstSize, IEnumerable<Register> registers, Func<Register,Register,bool> forceTransfer,
            Action<IOrderedEnumerable<Register>> doTransfer,
            IOProgressCallbackType progressCallback)
        {
            try
            {
                var slave = registers.First().Slave;
                var burstSize = getBurstSize(slave);

                var countRegisters = registers.Count();
                var firstIndex = 0;

                var orderedRegisters = registers.OrderByAddress().ToArray();
                var first = orderedRegisters.First();
                for (var index = 0; index < countRegisters; index++)
                {
                    var current = orderedRegisters.ElementAt(index);
                    var next = orderedRegisters.ElementAtOrDefault(index + 1);

                    var isDone = index == countRegisters - 1 ||
                                 first.ByteDistanceTo(next) >= burstSize ||
                                 forceTransfer(current, @next);
                    if (isDone)
                    {
                        var lengthRegisters = index - firstIndex + 1;
                        var ordered = orderedRegisters.Skip(firstIndex).Take(lengthRegisters).ToArray()
                                                      .OrderByAddress();
                        try
                        {
                            doTransfer(ordered);
                        }
                        catch
                        {
                            throw Exceptions.New<IOException>(@"CMOD returns an error when I/O {0} bytes at ""{1}"".",
                                                              ordered.SequentialMemorySize(), first.FullID);
                        }
                        firstIndex = index + 1;
                        first = orderedRegisters.ElementAtOrDefault(firstIndex);

                        if (!CallbackIOProgress(progressCallback, firstIndex * 100 / countRegisters)) break;
                    }
                }
            }
            finally
            {
                CallbackIOProgress(progressCallback, 100);
            }
        }

        // /Protected.

        private static int alignBurstBufferSize(Slave slave, int size)
        {
            // A size that is not a whole number of words is aligned with AlignMaskable and then
            // lowered by one word. LimitMin then uses the word width as the floor.
            if (!size.IsMultipleOf(slave.WordByteWidth))
                size = size.AlignMaskable(slave.WordByteWidth) - slave.WordByteWidth;
            return size.LimitMin(slave.WordByteWidth);
        }
        /// <summary>
        /// Reads the number after ':' in a token, such as 16 from '$DATA:16'. Returns null when the
        /// token has no ':'.
        /// </summary>
        private static int? getBitsSpecifier(string element)
        {
            if (!element.Contains(@":")) return null;
            return element.EmptyRemovedSplit(':').ElementAt(1).ConvertSigned();
        }
        /// <summary>
        /// Applies a ':N' suffix to bytes. Null leaves them unchanged, N up to 8 keeps only the
        /// first byte masked to N bits, and larger multiples of 8 resize to N/8 bytes using the
        /// slave's endianness. Any other N throws ArgumentException.
        /// </summary>
        private static IEnumerable<byte> processBitsSpecifier(int? bitsSpecifier, Slave slave, IEnumerable<byte> bytes)
        {
            if (bitsSpecifier == null) return bytes;
            if (bitsSpecifier.Value <= 8)
                return new[] { bytes.First().GetMasked(bitsSpecifier.Value) };
            else if (!bitsSpecifier.Value.IsMultipleOf(8))
                throw Exceptions.New<ArgumentException>();
            else
                return bytes.Resize(bitsSpecifier.Value / 8, slave.IsLittleEndian);
        }
        /// <summary>
        /// The $SLAVE, $REG and $LEN handlers share one rule: a suffix may reshape the element but
        /// must not leave fewer bytes than it started with. For example, ':8' on a two-byte address
        /// throws a FormatException.
        /// </summary>
        private static IEnumerable<byte> messageElementHandler_SLAVE(int? bitsSpecifier, Slave slave)
        {
            var element = slave.GetAddressBytes();
            var elementParsed = processBitsSpecifier(bitsSpecifier, slave, element);
            if (bitsSpecifier != null && elementParsed.Count() < element.Count())
                throw Exceptions.New<FormatException>(@"All SLAVE bytes cannot be written to a message.");
            else
                return elementParsed;
        }
        private static IEnumerable<byte> messageElementHandler_REG(int? bitsSpecifier, Register register)
        {
            var slave   = register.Slave;
            var element = register.GetAddressBytes();
            var elementParsed = processBitsSpecifier(bitsSpecifier, slave, element);
            if (bitsSpecifier != null && elementParsed.Count() < element.Count())
                throw Exceptions.New<FormatException>(@"All REGISTER bytes cannot be written to a message.");
            else
                return elementParsed;
        }
        private static IEnumerable<byte> messageElementHandler_LEN(int? bitsSpecifier, Slave slave, int length)
        {
            // ToShortestBytes encodes the length in the slave's byte order before any suffix
            // applies.
            var element = length.ToShortestBytes(slave.IsLittleEndian);
            var elementParsed = processBitsSpecifier(bitsSpecifier, slave, element);
            if (bitsSpecifier != null && elementParsed.Count() < element.Count())
                throw Exceptions.New<FormatException>(@"All LENGTH bytes cannot be written to a message.");
            else
                return elementParsed;
        }
        /// <summary>
        /// A token without '$' is tried first as a register of the current slave, then as a slave,
        /// each giving its address bytes; otherwise it is a number cast to one byte. '$' tokens
        /// match by case-insensitive prefix, so '$SLAVE:8' and '$REG:16' work. Any other '$' token
        /// throws a FormatException.
        /// </summary>
        private static IEnumerable<byte> defMessageElementParser(string element, Slave slave, Register register)
        {
            if (!element.StartsWith(@"$"))
            {
                Register  slaveReg;   TryParseRegisterExpression(element, out slaveReg,  slave);   if (slaveReg  != null) return slaveReg.GetAddressBytes();
                Slave     otherSlave; TryParseSlaveExpression(element,    out otherSlave);           if (otherSlave != null) return otherSlave.GetAddressBytes();
                return new[] { (byte)element.ConvertSigned() };
            }
            var bits = getBitsSpecifier(element);
            if      (element.InsensitivelyPrefixed(@"$SLAVE")) return messageElementHandler_SLAVE(bits, slave);
            else if (element.InsensitivelyPrefixed(@"$REG"))   return messageElementHandler_REG(bits, register);
            else throw Exceptions.New<FormatException>(@"""{0}"" is not a legal message field.", element);
        }
        /// <summary>
        /// Splits a format into messages of tokens. It trims the outer array symbols and splits
        /// with NakedSplitByComma; a flat list then becomes one message. If any item is itself an
        /// array, every item becomes its own message, split again at its commas. A format with no
        /// tokens gives no messages.
        /// </summary>
        private static string[][] splitMessageFormat(string format)
        {
            var tokens = format.TrimArraySymbols().NakedSplitByComma((StringExtension.NakedSplitOptions)ushort.MaxValue);
            if (tokens.NullOrEmpty()) return new string[0][];
            if (tokens.Any(_token => _token.BetweenArraySymbols()))
                return tokens.Select(_token => _token.TrimArraySymbols())
                             .Select(_token => _token.NakedSplitByComma((StringExtension.NakedSplitOptions)ushort.MaxValue)).ToArray();
            else
                return new[] { tokens };
        }
    }
}
