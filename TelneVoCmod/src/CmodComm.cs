using TelneVo.Library;
using TelneVo.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    public partial class CmodComm
    {
        /// <summary>
        /// Flash Block type memory
        /// </summary>
        /// <seealso cref="TelneVo.Cmod.CmodComm.CmodCommHWInfo" />
        private class MAXQ2000_RBX : CmodCommHWInfo
        {
            /// <summary>
            /// Gets a value indicating whether the MemoryAddressBitWidth is little endian.
            /// </summary>
            /// <value>Indicates whether the MemoryAddressBitWidth is little endian.</value>
            public override bool IsLittleEndian { get { return false; } }

            /// <summary>
            /// Gets the number of bits in a single MemoryAddressBitWidth.
            /// </summary>
            /// <value>a single MemoryAddressBitWidth.</value>
            public override int CodeWordBits { get { return 16; } }

            /// <summary>
            /// Gets the number of GPIO banks accessible by this command file.
            /// </summary>
            /// <value>GPIO banks amount.</value>
            public override uint GPIOBankCount { get { return 1; } }

            /// <summary>
            /// Each entry gives a display name whose '/'-separated parts MatchName accepts, then a
            /// bank and a pin number. Pin numbers here start at 1 in each bank. Entries 9 to 12 of
            /// bank 0 carry their SPI role as the initial alias.
            /// </summary>
            private PinInfo[] m_PinInfos = new PinInfo[]
            {
                // bank 0
                new PinInfo("P0.0/K1", 0, 1),
                new PinInfo("P0.1/K2", 0, 2),
                new PinInfo("P0.2/K3", 0, 3),
                new PinInfo("P0.3/K4", 0, 4),
                new PinInfo("P0.4/K5", 0, 5),
                new PinInfo("P0.5/K6", 0, 6),
                new PinInfo("P0.6/K7", 0, 7),
                new PinInfo("P0.7/K8", 0, 8),

                new PinInfo("P5.4/K9",  0, 9,  "SPI CS"),
                new PinInfo("P5.6/K10", 0, 10, "SPI SCLK"),
                new PinInfo("P5.7/K11", 0, 11, "SPI MISO"),
                new PinInfo("P5.5/K12", 0, 12, "SPI MOSI"),

                // bank 1
                new PinInfo("P1.0/K1PRIME", 1, 1),
                new PinInfo("P1.1/K2PRIME", 1, 2),
                new PinInfo("P1.2/K3PRIME", 1, 3),
                new PinInfo("P1.3/K4PRIME", 1, 4),
                new PinInfo("P1.4/K5PRIME", 1, 5),
                new PinInfo("P1.5/K6PRIME", 1, 6),
                new PinInfo("P1.6/K7PRIME", 1, 7),
                new PinInfo("P1.7/K8PRIME", 1, 8),
            };

            /// <summary>
            /// Gets the GPIO pins.
            /// </summary>
            /// <value>Pin infomation.</value>
            public override IEnumerable<PinInfo> PinInfos { get { return m_PinInfos; } }

            /// <summary>
            /// Gets the total number of WORD MemoryAddressBitWidth in this part.
            /// </summary>
            /// <value>number of MemoryAddressBitWidth.</value>
            public override int MemoryTotalWordLength { get { return 65536; } }

            /// <summary>
            /// Addresses and lengths are in words, and the partitions abut: Program 0x0000–0x7FFF,
            /// Utility 0x8000–0x9FFF, Reserved 0xA000–0xBFFF, Data 0xC000–0xFFFF. Together they
            /// make exactly the 65536 words of MemoryTotalWordLength. Each boundary is a multiple
            /// of the 128-word page, so no page spans two partitions. Outside engineering mode only
            /// Data passes the protection check.
            /// </summary>
            private CmodComm.MemoryParition[] m_MemoryParitions = new CmodComm.MemoryParition[]
            {
                new RWMemoryParition(0x00000, 0x08000, "Program", true),
                new RWMemoryParition(0x08000, 0x02000, "Utility", true),
                new RWMemoryParition(0x0A000, 0x02000, "Reserved", true),
                new RWMemoryParition(0x0C000, 0x04000, "Data", false),
            };

            /// <summary>
            /// Gets the memory partitions.
            /// </summary>
            /// <value>Memory partition information.</value>
            public override IEnumerable<CmodComm.MemoryParition> MemoryParitions { get { return m_MemoryParitions; } }

            /// <summary>
            /// Gets the length of the MemoryAddressBitWidth page in word.
            /// </summary>
            /// <value>MemoryAddressBitWidth page length.</value>
            public override int MemoryPageWordLength { get { return 128; } }
        }

        /// <summary>
        /// Word-addressed region of NVMEM with its access flags. Every read, write and erase is
        /// checked against the partitions it overlaps.
        /// </summary>
        public class MemoryParition
        {
            public int Address { get; private set; }
            public int Length { get; private set; }
            public string Name { get; private set; }
            public bool Protected { get; private set; }
            public bool Readable { get; private set; }
            public bool Writeable { get; private set; }

            public MemoryParition(int address, int length, string name, bool protect, bool readable, bool writeable)
            {
                Address = address;
                Length = length;
                Name = name;
                Protected = protect;
                Readable = readable;
                Writeable = writeable;
            }

            /// <summary>
            /// Overlap test of two inclusive ranges. A partition at 0x8000 of 0x2000 words covers
            /// 0x8000–0x9FFF, so a request at 0x7FF0 of 0x20 words (0x7FF0–0x800F) intersects it.
            /// WhereInMemoryPartitions rejects a length of zero or less before this is reached.
            /// </summary>
            public bool Intersect(int address, int length)
            {
                if (Address > address + length - 1)
                    return false;

                if (address > Address + Length - 1)
                    return false;

                return true;
            }
        }

        public class RWMemoryParition : MemoryParition
        {
            /// <summary>
            /// Readable and writeable; only the protect flag varies.
            /// </summary>
            public RWMemoryParition(int address, int length, string name, bool protect) : base(address, length, name, protect, true, true) { }
        }

        public class ROMemoryParition : MemoryParition
        {
            /// <summary>
            /// Readable, not writeable: reads pass, writes and erases throw.
            /// </summary>
            public ROMemoryParition(int address, int length, string name, bool protect) : base(address, length, name, protect, true, false) { }
        }

        public class WOMemoryParition : MemoryParition
        {
            /// <summary>
            /// Writeable, not readable: writes and erases pass, reads throw.
            /// </summary>
            public WOMemoryParition(int address, int length, string name, bool protect) : base(address, length, name, protect, false, true) { }
        }
    }

    public partial class CmodComm
    {
        /// <summary>
        /// Returns the partitions overlapping a word range. Without hardware info or partitions it
        /// returns an empty sequence and makes no range check. The checks below treat an empty
        /// sequence as unrestricted.
        /// </summary>
        private IEnumerable<MemoryParition> WhereInMemoryPartitions(int address, int length)
        {
            if (HWInfo == null || HWInfo.MemoryParitions.NullOrEmpty())
                return new MemoryParition[0];

            // The range must lie inside memory. 0xFF80 with 0x80 words ends at 65536 and passes;
            // 0xFF81 with 0x80 words throws.
            if (address < 0 || length <= 0 || address + length > HWInfo.MemoryTotalWordLength)
            {
                string message;

                if (length == 1)
                    message = Library.MyString.Format("Address {0} is outside of memory.", HWInfo.GetMemoryAddressHexString(address));
                else
                    message = Library.MyString.Format("Range {0} ~ {1} is outside of memory.",
                                                      HWInfo.GetMemoryAddressHexString(address),
                                                      HWInfo.GetMemoryAddressHexString(address + length - 1));

                throw Exceptions.New<System.IndexOutOfRangeException>(message);
            }

            // Where is lazy, so the filter runs again each time a caller enumerates the result.
            return HWInfo.MemoryParitions.Where(_memPart => _memPart.Intersect(address, length));
        }

        /// <summary>
        /// Engineering mode skips protection entirely. Otherwise a single protected partition among
        /// those touched rejects the whole request, even if only one word reaches into it.
        /// </summary>
        private void throwExceptionIfProtectedMem(IEnumerable<MemoryParition> memparts)
        {
            if (UserConfigs.Current.ExecParams.EngMode)
                return;

            if (memparts.NullOrEmpty())
                return;

            if (!memparts.Any(_memPart => _memPart.Protected))
                return;

            throw Exceptions.New<System.AccessViolationException>("The memory region does not allow user to access.");
        }

        private void throwExceptionIfNotReadableMem(int address, int length)
        {
            var memparts = WhereInMemoryPartitions(address, length);

            // Protection is checked before the flag test, so a protected region always reports the
            // access message rather than "not readable".
            throwExceptionIfProtectedMem(memparts);

            if (memparts.NullOrEmpty())
                return;

            // Every overlapped partition must be readable, so a span that reaches a write-only
            // partition fails as a whole.
            if (memparts.All(_memPart => _memPart.Readable))
                return;

            throw Exceptions.New<System.AccessViolationException>("Memory @ {0} not readable.", getMemAddrHexString(address, length));
        }

        private void throwExceptionIfNotWriteableMem(int address, int length)
        {
            var memparts = WhereInMemoryPartitions(address, length);

            throwExceptionIfProtectedMem(memparts);

            if (memparts.NullOrEmpty())
                return;

            // Every overlapped partition must be writeable, so a span touching one read-only
            // partition fails as a whole.
            if (memparts.All(_memPart => _memPart.Writeable))
                return;

            throw Exceptions.New<System.AccessViolationException>("Memory @ {0} not writeable.", getMemAddrHexString(address, length));
        }

        private void throwExceptionIfNotEraseableMem(int address, int length)
        {
            var memparts = WhereInMemoryPartitions(address, length);

            throwExceptionIfProtectedMem(memparts);

            if (memparts.NullOrEmpty())
                return;

            // Erase permission follows the Writeable flag; partitions have no separate erase flag.
            if (memparts.All(_memPart => _memPart.Writeable))
                return;

            throw Exceptions.New<System.AccessViolationException>("Memory @ {0} not eraseable.", getMemAddrHexString(address, length));
        }
    }

    public partial class CmodComm
    {
        /// <summary>
        /// Gets the length of the address bit.
        /// </summary>
        /// <value>NVMEM address bit length.</value>
        public int NVMEMAddressBitWidth { get { return HWInfo.MemoryAddressBitWidth; } }

        /// <summary>
        /// Gets the byte length of a single NVMEM word.
        /// </summary>
        /// <value>Number of bytes in a single NVMEM WORD.</value>
        public int NVMEMWordByteLength { get { return HWInfo.MemoryWordByteLength; } }

        /// <summary>
        /// Gets the total length of the NVMEM in word.
        /// </summary>
        /// <value>NVMEM WORD length.</value>
        public int NVMEMTotalWordLength { get { return HWInfo.MemoryTotalWordLength; } }

        /// <summary>
        /// Gets the total length of the NVMEM in byte.
        /// </summary>
        /// <value>NVMEM WORD length.</value>
        public int NVMEMTotalByteLength { get { return NVMEMTotalWordLength * NVMEMWordByteLength; } }

        /// <summary>
        /// Gets the length of the NVMEM page in word.
        /// </summary>
        /// <value>NVMEM page length.</value>
        public int NVMEMPageWordLength { get { return HWInfo.MemoryPageWordLength; } }

        /// <summary>
        /// Gets the length of the NVMEM page in byte.
        /// </summary>
        /// <value>NVMEM page length.</value>
        public int NVMEMPageByteLength { get { return NVMEMPageWordLength * NVMEMWordByteLength; } }

        private void connectNVMEMIF()
        {
            /// not implemented in C# yet, no need for now.
        }

        /// <summary>
        /// A single word prints as one address. A range prints its first and last word, e.g. 0x100
        /// with 0x80 words ends at 0x17F.
        /// </summary>
        private string getMemAddrHexString(int address, int length)
        {
            if (length == 1)
                return HWInfo.GetMemoryAddressHexString(address);

            var begHexString = HWInfo.GetMemoryAddressHexString(address);
            var endHexString = HWInfo.GetMemoryAddressHexString(address + length - 1);

            return Library.MyString.Format("{0}~{1}", begHexString, endHexString);
        }

        /// <summary>
        /// Reads the specified NVMEM @ address
        /// </summary>
        /// <param name="wordAddr">The address.</param>
        /// <returns>NVMEM minimum address; NVMEM Maximum address; NVMEM address data;</returns>
        /// <exception cref="TelneVo.IOException"></exception>
        private byte[] readNVMEM_LittleEndianHost(int wordAddr, int numOfBytes)
        {
            // A byte count of zero or less returns an empty array before any permission check or
            // hardware access.
            if (numOfBytes <= 0)
                return new byte[0];

            // Only whole words are fetched. With 2-byte words, 5 bytes need 3 words, and Take
            // below drops the surplus byte.
            var numOfWords = Library.IntegerExtension.DivRoundUp(numOfBytes, HWInfo.MemoryWordByteLength);

            // The permission check runs before the lock, so a refused request never reaches the
            // hardware.
            throwExceptionIfNotReadableMem(wordAddr, numOfWords);

            /// send out command....
            ushort[] memContents;
            lock (s_Mutex)
            {
                // The casts keep 16 bits; the range check above holds the address below 65536.
                if (!CmodCommLib.NVMEMByteDumpBigEndian((ushort)wordAddr, (ushort)numOfWords, out memContents))
                    throw Exceptions.New<System.IO.IOException>(Library.MyString.Format("Can't read data from NVMEM @ {0}.", getMemAddrHexString(wordAddr, numOfWords)));
            }

            // On a little-endian host GetBytes emits each word low byte first. Word 0x1234 becomes
            // 34 12 when IsLittleEndian is true and 12 34 when it is false.
            if (HWInfo.IsLittleEndian)
                return memContents.SelectMany(_x => BitConverter.GetBytes(_x)).Take(numOfBytes).ToArray();
            else
                return memContents.SelectMany(_x => BitConverter.GetBytes(_x).Reverse()).Take(numOfBytes).ToArray();
        }

        /// <summary>
        /// Reads the specified NVMEM @ address
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>NVMEM minimum address; NVMEM Maximum address; NVMEM address data;</returns>
        /// <exception cref="TelneVo.IOException"></exception>
        public void NVMEMRead(int wordAddr, int numOfBytes, out byte[] data)
        {
            if (!IsConnected)
                throw Exceptions.CMODNotConnException;

            // The byte order handling assumes a little-endian host; any other host gets
            // NotSupportedException.
            if (BitConverter.IsLittleEndian)
                data = readNVMEM_LittleEndianHost(wordAddr, numOfBytes);
            else
                throw Exceptions.New<System.NotSupportedException>();

            return;
        }

        /// <summary>
        /// Writes the speicified data to NVMEM.
        /// </summary>
        /// <param name="address">The starting address.</param>
        /// <param name="data">data stream.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        private void writeNVMEM_LittleEndianHost(int wordAddr, byte[] data)
        {
            // Null or empty data writes nothing.
            if (data.NullOrEmpty())
                return;

            // Data must be whole words; with 2-byte words a 3-byte array is rejected here.
            if (!Library.IntegerExtension.IsMultipleOf(data.Length, HWInfo.MemoryWordByteLength))
                throw Exceptions.New<System.ArgumentException>("Length of data is odd.");

            // After the check above this division is exact: 256 bytes give 128 words.
            var numOfWords = Library.IntegerExtension.DivRoundUp(data.Length, HWInfo.MemoryWordByteLength);

            throwExceptionIfNotWriteableMem(wordAddr, numOfWords);

            // Each byte pair is read at offset 2*i and swapped, so its first byte becomes the high
            // byte. Bytes 12 34 read as 0x3412 and swap to 0x1234.
            var memContents = Enumerable.Range(0, numOfWords)
                                        .Select(_i => Library.IntegerExtension.SwapEndian(BitConverter.ToUInt16(data, _i * 2)))
                                        .ToArray();

            lock (s_Mutex)
            {
                bool success;

                // The part's word order picks which block write command the library sends.
                if (HWInfo.IsLittleEndian)
                    success = CmodCommLib.NVMEMBlockWriteLittleEndian((ushort)wordAddr, memContents);
                else
                    success = CmodCommLib.NVMEMBlockWriteBigEndian((ushort)wordAddr, memContents);

                if (!success)
                    throw Exceptions.New<System.IO.IOException>(Library.MyString.Format("Can't write data to NVMEM @ {0}.", getMemAddrHexString(wordAddr, data.Length)));
            }
        }

        /// <summary>
        /// Writes the speicified data to NVMEM.
        /// </summary>
        /// <param name="address">The starting address.</param>
        /// <param name="data">data stream.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        public void NVMEMWrite(int wordAddr, byte[] data)
        {
            if (!IsConnected)
                throw Exceptions.CMODNotConnException;

            if (BitConverter.IsLittleEndian)
                writeNVMEM_LittleEndianHost(wordAddr, data);
            else
                throw Exceptions.New<System.NotSupportedException>();

            return;
        }

        /// <summary>
        /// Erases the NVMEM sector with specified first address of the sector.
        /// </summary>
        /// <param name="address">The sector begin address.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        public void NVMEMErase(int wordAddr)
        {
            // Permission is checked over one page starting at wordAddr, e.g. 0xC000 checks
            // 0xC000–0xC07F. The address is passed on as given, without aligning it to a page.
            if (!IsConnected)
                throw Exceptions.CMODNotConnException;

            throwExceptionIfNotWriteableMem(wordAddr, HWInfo.MemoryPageWordLength);

            lock (s_Mutex)
            {
                if (!CmodCommLib.NVMEMEraseSector((ushort)wordAddr))
                    throw Exceptions.New<System.IO.IOException>(Library.MyString.Format("Can't erase a word NVMEM @ {0}.", getMemAddrHexString(wordAddr, HWInfo.MemoryPageWordLength)));
            }
        }

        /// <summary>
        /// Erases the NVMEM sector.
        /// </summary>
        /// <param name="wordAddr">The word address.</param>
        /// <param name="numOfPages">The number of pages.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        public void NVMEMErase(int wordAddr, int numOfPages)
        {
            // Pages follow one another from wordAddr: 0xC000 with 3 pages erases 0xC000, 0xC080
            // and 0xC100. Each page is checked and erased on its own, so a throw partway leaves
            // the earlier pages erased. A count of zero or less erases nothing.
            for (uint _i = 0; _i < numOfPages; _i++)
            {
                NVMEMErase(wordAddr + (int)(_i * HWInfo.MemoryPageWordLength));
            }
        }

        /// <summary>
        /// Erase and write specified NVMEM page.
        /// </summary>
        /// <param name="address">The sector first address.</param>
        /// <param name="data">Data to write.</param>
        /// <param name="verify">if set to <c>true</c> verify the data to be programed.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        private void eraseAndWriteNVMEMPage(int page, byte[] data, bool verify = true)
        {
            // Converts the page index to a word address: page 384 with 128-word pages starts at
            // 0xC000.
            var newAddr = page * HWInfo.MemoryPageWordLength;

            // Erasing comes first, so the write lands on a freshly erased page.
            NVMEMErase(newAddr);

            NVMEMWrite(newAddr, data);

            // A mismatch on read-back throws IOException with no message, and the page stays as
            // written.
            if (verify)
            {
                byte[] oldData;
                NVMEMRead(newAddr, data.Length, out oldData);
                if (!oldData.SequenceEqual(data))
                    throw Exceptions.New<System.IO.IOException>();
            }

            return;
        }

        /// <summary>
        /// Builds the new page image: the old contents before offset, then data, then the old
        /// contents after the inserted bytes, cut to NVMEMPageByteLength. data may run past the
        /// page end; Take clips the surplus.
        /// </summary>
        private byte[] eraseAndWriteNVMEMPageBuf(int page, IEnumerable<byte> data, int offset)
        {
            var oldAddr = page * HWInfo.MemoryPageWordLength;

            byte[] oldData;

            // The current page is read first so that bytes outside the caller's range are written
            // back unchanged.
            NVMEMRead(oldAddr, NVMEMPageByteLength, out oldData);

            return oldData.Take(offset)
                          .Concat(data)
                          .Concat(oldData.Skip((offset + data.Count()).LimitMax(oldData.Length)))
                          .Take(NVMEMPageByteLength)
                          .ToArray();
        }

        /// <summary>
        /// Erase and write NVMEM with no limitation on input data length, erasing and writing will be auto aligned by page.
        /// </summary>
        /// <param name="address">The NVMEM address.</param>
        /// <param name="data">Data to write.</param>
        /// <exception cref="TelneVo.IOException"></exception>
        public void NVMEMEraseAndWrite(int wordAddr, byte[] data)
        {
            if (data.NullOrEmpty())
                return;

            /// Find boundary address of first page and last page for the erasing and programming.
            var firstPage = wordAddr.DivRoundDown(HWInfo.MemoryPageWordLength);
            // Page indices round down and are inclusive; the loop visits lastPage too.
            var lastPage = (wordAddr + data.Length.DivRoundUp(HWInfo.MemoryWordByteLength) - 1).DivRoundDown(HWInfo.MemoryPageWordLength);

            /// Calculate the buffer size to be written from the first page user required.
            var offset = 0;

            /// Walk through each page.
            for (var _p = firstPage; _p <= lastPage; _p++)
            {
                /// Consider if we need to use user's data or original sector data to be written.
                var pageAddr = _p * HWInfo.MemoryPageWordLength;
                var pageOffset = (wordAddr - pageAddr) * HWInfo.MemoryWordByteLength + offset;
                // Each page is read, merged, erased, written and verified before the next one
                // starts. An exception stops the walk with the earlier pages already rewritten.
                var writes = eraseAndWriteNVMEMPageBuf(_p, data.Skip(offset), pageOffset);

                /// Increament the buffer offset pointer.
                offset += (data.Length - offset).LimitMax(NVMEMPageByteLength - pageOffset);

                /// Erase the current page, and write array with modified data buffer.
                eraseAndWriteNVMEMPage(_p, writes);
            }
        }
    }
}
