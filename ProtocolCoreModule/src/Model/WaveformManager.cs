/*
 * Decodes captured trace data, made of 4-byte words, into timestamped DiscreteWaveForm samples.
 * The data comes from raw live buffers (ReadRawData), from numbered files written during a live
 * capture (ReadEachFilefromService), or from a folder of files read one per call (ReadEachFile).
 * Marker words carry an 18-bit high time part, data words carry a 12-bit low time part and a
 * 15-bit channel value, and trigger words update the shared ResultHolder. Each read records the
 * byte range and time span of its samples as TraceFileInfo entries in a static list, which
 * ReadFile later uses to re-decode a time window. Separate methods walk WfmEdgeBuffer for
 * per-channel level changes.
 */
using ProdigyCaptureTrayApplication;
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ProtocolCoreModule.Model
{
    /// <summary>
    /// The decode state fields below (marker value, wrap count, last timestamp) persist between
    /// read calls. A capture is therefore decoded as one continuous timeline only when its buffers
    /// pass through one instance in capture order.
    /// </summary>
    public class WaveformManager
    {
        /// <summary>
        /// Listeners receive a preview array that is separate from the internal sample list.
        /// </summary>
        public delegate void OnQueueSendEventHandler(DiscreteWaveForm[] edgeBuffer);

        /// <summary>
        /// Index of decoded ranges, one TraceFileInfo per recorded block, buffer or file, kept in
        /// the order recorded. It is static, so every instance shares it, and ExecuteReset replaces
        /// it with a new list. ReadFile scans it front to back by time.
        /// </summary>
        private static List<TraceFileInfo> _TraceDictionary = new List<TraceFileInfo>();

        /// <summary>
        /// Raised from a Task with a preview of at most 100 samples (ReadEachFile) or 300 samples
        /// (live paths), once each time NotifyUpdatedWaveform is set.
        /// </summary>
        public static event OnQueueSendEventHandler OnQueueUpdated;

        /// <summary>
        /// The edge queries below read channel states from this list; code in this class only
        /// clears it.
        /// </summary>
        public List<DiscreteWaveForm> WfmEdgeBuffer;

        /// <summary>
        /// Shared singleton that receives the trigger flag and time, the status text and the last
        /// record time.
        /// </summary>
        private ResultHolder result;

        /// <summary>
        /// Holds the samples decoded by the latest read call. Each read method assigns a new list,
        /// so an array already handed to a listener is unaffected. ReadFile uses its own local list
        /// of the same name.
        /// </summary>
        public List<DiscreteWaveForm> waveformBuffer;

        public ConcurrentQueue<int> CapturedFiles;

        /// <summary>
        /// Becomes true at the first marker word and stays true until ExecuteReset. Data words seen
        /// before it are skipped, because no high time part is known yet.
        /// </summary>
        private bool capture;

        /// <summary>
        /// Full high time part: 262144 × wrap count + 18-bit marker value. For example, a wrap
        /// count of 2 and a marker value of 5 give 524293.
        /// </summary>
        private ulong msbTimeStamp;

        private byte[] byteDelimiter = Encoding.ASCII.GetBytes("$PRODIGY#");

        public int filecounter;

        public bool stopCapture;

        private double curTimeStamp;

        /// <summary>
        /// Starts as NaN, so the first sample's backward check (curTimeStamp &lt; NaN) is false and
        /// no correction is applied to it.
        /// </summary>
        private double PrevTimeStamp = double.NaN;

        public FileInfo[] files;

        /// <summary>
        /// Static gate for the preview. ExecuteReset sets it, and the read methods clear it once a
        /// preview is sent, so one preview goes out per reset.
        /// </summary>
        public static bool NotifyUpdatedWaveform = false;

        public bool TriggerSet;

        /// <summary>
        /// Raw bytes for the current output file. WriteToFile saves them, and ReadFile decodes them
        /// instead of a file when an entry's file index is not on disk.
        /// </summary>
        public List<byte> DatabytesList = new List<byte>();

        /// <summary>
        /// Number of the next sPMIdataN.dat that WriteToFile creates. It starts at 1, and
        /// SavePlotoffsets uses fileIncrement - 1 as the entry's fileNumber.
        /// </summary>
        private int fileIncrement = 1;

        public static bool isfirstDump = false;

        /// <summary>
        /// Number of entries saved since the last WriteToFile, or since the current file began in
        /// ReadEachFile. The save methods multiply it by 32768 to turn an offset inside a block
        /// into an offset inside the file.
        /// </summary>
        public int offsetCounter;

        /// <summary>
        /// isStartoffset marks that the current range's first data word has been seen.
        /// WfmstartOffset and Wfmstopoffset hold the byte positions of the first and last data
        /// words, and startTime and stopTime hold their timestamps.
        /// </summary>
        private bool isStartoffset;

        private int WfmstartOffset;

        private int Wfmstopoffset;

        private double startTime;

        private double stopTime;

        /// <summary>
        /// Marker value and wrap count in force at the first sample of the current range. They are
        /// stored in entries so ReadFile can rebuild the time base without decoding earlier data.
        /// </summary>
        public int startMsb;

        /// <summary>
        /// curMSB is the latest 18-bit marker value, prevMSB the one before it, and oCounter the
        /// number of times the marker value has dropped (wrapped). ReadEachFile also reloads
        /// prevMSB and oCounter from each block header.
        /// </summary>
        private int curMSB;

        public int prevMSB;

        private int oCounter;

        public int startMSBCounter;

        public int maxDataBuffer = 10 * 1024 * 1024;

        /// <summary>
        /// Ensures that only the first trigger word after a reset is recorded.
        /// </summary>
        private bool TriggerAlreadyfound;

        /// <summary>
        /// Raised by the live read methods on the calling thread, in the middle of the scan.
        /// </summary>
        public static event OnTriggerOccurSendEventHandler OnTriggerOccur;

        /// <summary>
        /// The clk and data offset and mask fields are filled by SetChannelOffsetValue.
        /// </summary>
        private int clkByteOffset;

        private byte clkMask;

        private int dataByteOffset;

        private byte dataMask;

        public double m_MinimumClockWidth;

        public delegate void OnTriggerOccurSendEventHandler();

        /// <summary>
        /// Leaves the static NotifyUpdatedWaveform and _TraceDictionary as they are. No preview is
        /// sent until ExecuteReset sets the flag.
        /// </summary>
        public WaveformManager()
        {
            TriggerAlreadyfound = false;
            result = ResultHolder.GetInstance();
            filecounter = 0;
            msbTimeStamp = 0uL;
            curTimeStamp = 0.0;
            PrevTimeStamp = double.NaN;
            capture = false;
            WfmEdgeBuffer = new List<DiscreteWaveForm>();
            waveformBuffer = new List<DiscreteWaveForm>();
            CapturedFiles = new ConcurrentQueue<int>();
        }

        /// <summary>
        /// Returns decoding to the start of a new capture. New list and queue objects replace the
        /// old ones, so code holding the old references keeps the old contents.
        /// </summary>
        public void ExecuteReset()
        {
            startMsb = 0;
            filecounter = 0;
            capture = false;
            msbTimeStamp = 0uL;
            curTimeStamp = 0.0;
            PrevTimeStamp = double.NaN;
            if (WfmEdgeBuffer != null)
            {
                WfmEdgeBuffer.Clear();
            }
            // Replacing the static list drops the index for every instance, so ReadFile returns
            // false until new entries are saved.
            _TraceDictionary = new List<TraceFileInfo>();
            // Allows one preview from the next read that decodes more than three samples.
            NotifyUpdatedWaveform = true;
            TriggerAlreadyfound = false;
            isfirstDump = false;
            TriggerAlreadyfound = false;
            CapturedFiles = new ConcurrentQueue<int>();
            waveformBuffer = new List<DiscreteWaveForm>();
            curMSB = 0;
            prevMSB = 0;
            oCounter = 0;
            isStartoffset = false;
            WfmstartOffset = 0;
            Wfmstopoffset = 0;
            DatabytesList = new List<byte>();
            fileIncrement = 1;
            offsetCounter = 0;
        }

        /// <summary>
        /// Re-decodes the samples between two times from the saved entries and files. It takes the
        /// entry holding startTimeStamp, or entry 0 if none does, and the first later entry holding
        /// stopTimeStamp, or the last entry if none does. It decodes every byte range in between,
        /// then keeps the samples inside the window. Returns false if the folder is missing, the
        /// index is empty, nothing decodes, or any exception occurs. returnBuffer is set only when
        /// it returns true.
        /// </summary>
        public bool ReadFile(double startTimeStamp, double stopTimeStamp, bool Panleft, ref DiscreteWaveForm[] returnBuffer, ref bool isSameDump)
        {
            try
            {
                bool isFileFound = false;
                ulong curTimeblock = 0uL;
                double TimeStamp = 0.0;
                double prevTimeStamp = 0.0;
                List<DiscreteWaveForm> waveformBuffer = new List<DiscreteWaveForm>();
                if (!Directory.Exists(SessionConfiguration.TraceFilePath))
                {
                    return false;
                }
                if (_TraceDictionary.Count == 0)
                {
                    return false;
                }
                int startfileIndex = 0;
                int stopfileIndex = 0;
                int stopIndex = _TraceDictionary.Count - 1;
                if (_TraceDictionary.Count > 0)
                {
                    // stopfileIndex receives the index of the first entry whose [TimeStamp,
                    // StopTime] holds startTimeStamp. If no entry does, it stays 0 and decoding
                    // starts at the first entry.
                    for (int i = 0; i < _TraceDictionary.Count; i++)
                    {
                        if (startTimeStamp >= _TraceDictionary[i].TimeStamp && startTimeStamp <= _TraceDictionary[i].StopTime)
                        {
                            stopfileIndex = i;
                            break;
                        }
                    }
                    startfileIndex = stopfileIndex;
                    // From there, finds the first entry whose span holds stopTimeStamp. If none
                    // does, stopIndex stays at the last entry, and the samples are filtered by
                    // time below.
                    for (; startfileIndex < _TraceDictionary.Count; startfileIndex++)
                    {
                        if (stopfileIndex == -1)
                        {
                            break;
                        }
                        if (stopTimeStamp >= _TraceDictionary[startfileIndex].TimeStamp && stopTimeStamp <= _TraceDictionary[startfileIndex].StopTime)
                        {
                            stopIndex = startfileIndex;
                            break;
                        }
                    }
                }
                // Collects the entries from the start entry through the stop entry inclusive. For
                // example, a start of 2 and a stop of 4 fetch entries 2, 3 and 4.
                List<TraceFileInfo> bufferTofetch = new List<TraceFileInfo>();
                if (stopfileIndex != -1 && stopIndex != -1)
                {
                    for (int j = stopfileIndex; j <= stopIndex; j++)
                    {
                        bufferTofetch.Add(_TraceDictionary[j]);
                    }
                }
                isSameDump = false;
                waveformBuffer.Clear();
                if (bufferTofetch.Count > 0 && SessionConfiguration.TraceFilePath != null && Directory.Exists(SessionConfiguration.TraceFilePath))
                {
                    DirectoryInfo directory = new DirectoryInfo(SessionConfiguration.TraceFilePath);
                    // Files are ordered by last write time. An entry's fileNumber indexes this
                    // order, not the N in sPMIdataN.dat.
                    files = (from p in directory.GetFiles("*.dat")
                             orderby p.LastWriteTime
                             select p).ToArray();
                    // Set before any marker is read, so data words decode from the first word of
                    // each range using the entry's saved time base.
                    isFileFound = true;
                    int prevMsb2 = 0;
                    int curMsb2 = 0;
                    int GMSBCounter = 0;
                    for (int k = 0; k < bufferTofetch.Count; k++)
                    {
                        byte[] tbuffer = null;
                        // When the entry's file index is past the files on disk, or the file no
                        // longer exists, the in-memory DatabytesList is decoded instead.
                        if (files.Count() > 0 && bufferTofetch[k].fileNumber < files.Count() && File.Exists(Path.Combine(SessionConfiguration.TraceFilePath, files[bufferTofetch[k].fileNumber].ToString())))
                        {
                            tbuffer = File.ReadAllBytes(Path.Combine(SessionConfiguration.TraceFilePath, files[bufferTofetch[k].fileNumber].ToString()));
                        }
                        else
                        {
                            tbuffer = DatabytesList.ToArray();
                        }
                        // An empty buffer stops the whole loop, so no later entries are read
                        // either.
                        if (tbuffer.Count() == 0)
                        {
                            break;
                        }
                        // Rebuilds the high time part from the entry as StartMsb + 262144 ×
                        // MSBCounter. For example, StartMsb 10 and MSBCounter 1 give 262154.
                        curTimeblock = (ulong)bufferTofetch[k].StartMsb;
                        GMSBCounter = bufferTofetch[k].MSBCounter;
                        prevMsb2 = bufferTofetch[k].StartMsb;
                        ulong blockOffset = (ulong)(262144L * GMSBCounter);
                        curTimeblock += blockOffset;
                        for (int i = bufferTofetch[k].startoffset; i <= bufferTofetch[k].stopoffset; i += 4)
                        {
                            // Each 32768-byte block begins with a 64-byte header. Adding 60 here
                            // and 4 in the loop step moves i from the block start to its byte 64.
                            if (i % 32768 == 0)
                            {
                                i += 60;
                                continue;
                            }
                            // 0xFF words are skipped rather than ending the scan, because another
                            // block can follow the padding.
                            if (tbuffer[i] == 255)
                            {
                                continue;
                            }
                            // Marker word: the first byte is 0x80 and the top six bits of the
                            // second byte are zero. The 18 bits from b1 & 3, b2 and b3 form the
                            // high time part; for example, bytes 80 01 00 02 give 65538. A value
                            // lower than the previous one means it wrapped past 262143, so the
                            // wrap count rises.
                            if ((tbuffer[i] & 0xFF) == 128 && (tbuffer[i + 1] & 0xFC) == 0)
                            {
                                isFileFound = true;
                                curMsb2 = (tbuffer[i + 1] & 3);
                                curMsb2 = (curMsb2 << 8) | tbuffer[i + 2];
                                curMsb2 = (curMsb2 << 8) | tbuffer[i + 3];
                                if (curMsb2 < prevMsb2)
                                {
                                    GMSBCounter++;
                                }
                                prevMsb2 = curMsb2;
                                curTimeblock = (ulong)(262144L * GMSBCounter + curMsb2);
                            }
                            else if ((tbuffer[i] & 0x80) == 0 && isFileFound)
                            {
                                // Data word (first byte's bit 7 clear). The channel value is the
                                // 15 bits from b2 & 0x7F and b3. The low 12 time bits are b0 &
                                // 0x1F followed by the top 7 bits of b1. Ticks (high << 12 | low)
                                // times 2.5 ns give seconds: a high part of 1 with bytes 01 02
                                // gives 4096 + 129 = 4225 ticks, or 10.5625 µs.
                                DiscreteWaveForm dataRecord = default(DiscreteWaveForm);
                                int channelValue = tbuffer[i + 2] & 0x7F;
                                channelValue = (channelValue << 8) | tbuffer[i + 3];
                                TimeStamp = (double)(((curTimeblock << 12) | (uint)((tbuffer[i] & 0x1F) << 7) | (uint)((tbuffer[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                                // A time lower than the previous sample means the low bits wrapped
                                // without a new marker. The high part is rebuilt from the last
                                // marker value plus one, and the time is recomputed.
                                if (TimeStamp < prevTimeStamp)
                                {
                                    curMsb2++;
                                    prevMsb2 = curMsb2;
                                    curTimeblock = (ulong)(262144L * GMSBCounter + curMsb2);
                                    TimeStamp = (double)(((curTimeblock << 12) | (uint)((tbuffer[i] & 0x1F) << 7) | (uint)((tbuffer[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                                }
                                prevTimeStamp = TimeStamp;
                                dataRecord.TimeStamp = TimeStamp;
                                dataRecord.ChannelValue = (short)channelValue;
                                waveformBuffer.Add(dataRecord);
                            }
                        }
                    }
                }
                if (waveformBuffer.Count > 0)
                {
                    // Keeps samples inside [start, stop] inclusive. If some sample equals
                    // stopTimeStamp exactly, up to five samples after the first such sample are
                    // appended.
                    List<DiscreteWaveForm> RtnList = waveformBuffer.Where((DiscreteWaveForm x) => x.TimeStamp >= startTimeStamp && x.TimeStamp <= stopTimeStamp).ToList();
                    int index2 = waveformBuffer.FindIndex((DiscreteWaveForm x) => x.TimeStamp == stopTimeStamp);
                    if (index2 != -1)
                    {
                        for (int m = index2 + 1; m <= index2 + 5; m++)
                        {
                            if (waveformBuffer.Count > m)
                            {
                                RtnList.Add(waveformBuffer[m]);
                            }
                        }
                    }
                    // When samples were decoded but none fall in the window, the result is still
                    // true, with an empty array.
                    returnBuffer = new DiscreteWaveForm[RtnList.Count];
                    RtnList.CopyTo(returnBuffer);
                    waveformBuffer.Clear();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception from file access or buffer indexing turns into false, leaving
                // returnBuffer unchanged.
                return false;
            }
        }

        /// <summary>
        /// Records the range last decoded by ReadRawData as an entry for ReadFile. For every entry
        /// except the first in the list, offsets are shifted by 32768 × offsetCounter; for example,
        /// offsetCounter 2 and a start of 64 give 65600. Call this before the WriteToFile that
        /// saves these bytes, because that call raises fileIncrement and resets offsetCounter.
        /// </summary>
        public void SavePlotoffsets()
        {
            _TraceDictionary.Add(new TraceFileInfo
            {
                startoffset = ((_TraceDictionary.Count > 0) ? (32768 * offsetCounter + WfmstartOffset) : WfmstartOffset),
                stopoffset = ((_TraceDictionary.Count > 0) ? (32768 * offsetCounter + Wfmstopoffset) : Wfmstopoffset),
                TimeStamp = startTime,
                StopTime = stopTime,
                MsbTimeStamp = msbTimeStamp,
                fileNumber = fileIncrement - 1,
                StartMsb = startMsb,
                MSBCounter = startMSBCounter
            });
            offsetCounter++;
        }

        /// <summary>
        /// Builds the same entry as SavePlotoffsets, for ReadEachFile's block-by-block reading.
        /// fileNumber is filecounter, the index in files of the file being read, or filecounter - 1
        /// when isFileEnded says the counter has already moved past it.
        /// </summary>
        public void SavePlotoffsetsOffline(bool isFileEnded)
        {
            _TraceDictionary.Add(new TraceFileInfo
            {
                startoffset = ((_TraceDictionary.Count > 0) ? (32768 * offsetCounter + WfmstartOffset) : WfmstartOffset),
                stopoffset = ((_TraceDictionary.Count > 0) ? (32768 * offsetCounter + Wfmstopoffset) : Wfmstopoffset),
                TimeStamp = startTime,
                StopTime = stopTime,
                MsbTimeStamp = msbTimeStamp,
                fileNumber = (isFileEnded ? (filecounter - 1) : filecounter),
                StartMsb = startMsb,
                MSBCounter = startMSBCounter
            });
            offsetCounter++;
        }

        /// <summary>
        /// Writes all of DatabytesList to sPMIdata{fileIncrement}.dat in TraceFilePath, replacing
        /// any file of that name. It then moves to the next number and restarts offsetCounter for
        /// the next file's entries. The counters change before the file is opened, so they have
        /// already advanced if the write throws.
        /// </summary>
        public void WriteToFile()
        {
            byte[] writeByte = new byte[DatabytesList.Count];
            Buffer.BlockCopy(DatabytesList.ToArray(), 0, writeByte, 0, writeByte.Length);
            string dataPath = Path.Combine(SessionConfiguration.TraceFilePath, $"{"sPMIdata"}{fileIncrement}.{"dat"}");
            fileIncrement++;
            offsetCounter = 0;
            using (FileStream stream = File.Open(dataPath, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(writeByte);
                }
            }
        }

        /// <summary>
        /// Decodes the next file of the trace folder, in last-write order, on each call, and
        /// returns true when one was read. It returns false in live mode, when StopDecode is set,
        /// once every file has been read, when the folder is missing, or on any exception. The file
        /// is cut into 32768-byte blocks whose headers reload the wrap count and marker value.
        /// </summary>
        public bool ReadEachFile()
        {
            try
            {
                if (!Directory.Exists(SessionConfiguration.TraceFilePath))
                {
                    return false;
                }
                DirectoryInfo directory = new DirectoryInfo(SessionConfiguration.TraceFilePath);
                // The folder is listed afresh on every call, and filecounter marks how many files
                // of that order have been read.
                files = (from p in directory.GetFiles("*.dat")
                         orderby p.LastWriteTime
                         select p).ToArray();
                if (SessionConfiguration.SourceType == eSourceType.Live || SessionConfiguration.StopDecode || filecounter >= Enumerable.Count(files))
                {
                    return false;
                }
                if (filecounter < Enumerable.Count(files))
                {
                    // Seeds the range start from the time base left by the previous call. Each
                    // block header overwrites it.
                    startMsb = prevMSB;
                    isStartoffset = false;
                    waveformBuffer = new List<DiscreteWaveForm>();
                    byte[] SessionBuffer = File.ReadAllBytes(Path.Combine(SessionConfiguration.TraceFilePath, files[filecounter]?.ToString()));
                    _ = filecounter;
                    startMSBCounter = oCounter;
                    offsetCounter = 0;
                    int count = 0;
                    while (count < SessionBuffer.Length)
                    {
                        // A file whose length is not a multiple of 32768 makes the final BlockCopy
                        // throw, which ends the call with false.
                        byte[] SessionBuffereach = new byte[32768];
                        Buffer.BlockCopy(SessionBuffer, count, SessionBuffereach, 0, 32768);
                        count += 32768;
                        // Header bytes 0-1 hold the wrap count and bytes 2-4 the marker value,
                        // both little-endian. For example, bytes 02 00 then 05 00 00 give a count
                        // of 2 and a value of 5.
                        oCounter = ((SessionBuffereach[1] << 8) | SessionBuffereach[0]);
                        prevMSB = ((SessionBuffereach[4] << 16) | (SessionBuffereach[3] << 8) | SessionBuffereach[2]);
                        // Saves an entry for the previous block's range before this block's start
                        // is reset. The list is not cleared between blocks, so once any sample
                        // exists, every later block start saves an entry.
                        if (waveformBuffer.Count > 0)
                        {
                            SavePlotoffsetsOffline(isFileEnded: false);
                        }
                        isStartoffset = false;
                        startMsb = prevMSB;
                        startMSBCounter = oCounter;
                        // Only blocks whose header byte 42 is zero are decoded; other blocks add
                        // no samples.
                        if (SessionBuffereach[42] == 0)
                        {
                            // Sample words start after the 64-byte header, and a 0xFF word ends
                            // the block.
                            for (int i = 64; i < SessionBuffereach.Length; i += 4)
                            {
                                if (SessionBuffereach[i] == 255)
                                {
                                    break;
                                }
                                // Same marker decoding as in ReadFile. Here the result goes into
                                // the shared msbTimeStamp, so it carries into the next block and
                                // the next call.
                                if ((SessionBuffereach[i] & 0xFF) == 128 && (SessionBuffereach[i + 1] & 0xFC) == 0)
                                {
                                    capture = true;
                                    curMSB = (SessionBuffereach[i + 1] & 3);
                                    curMSB = (curMSB << 8) | SessionBuffereach[i + 2];
                                    curMSB = (curMSB << 8) | SessionBuffereach[i + 3];
                                    if (curMSB < prevMSB)
                                    {
                                        oCounter++;
                                    }
                                    prevMSB = curMSB;
                                    msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                                }
                                else if ((SessionBuffereach[i] & 0x80) == 0)
                                {
                                    // Data words before the first marker of the capture are
                                    // dropped.
                                    if (!capture)
                                    {
                                        continue;
                                    }
                                    DiscreteWaveForm dataRecord = default(DiscreteWaveForm);
                                    int channelValue = SessionBuffereach[i + 2] & 0x7F;
                                    channelValue = (channelValue << 8) | SessionBuffereach[i + 3];
                                    curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((SessionBuffereach[i] & 0x1F) << 7) | (uint)((SessionBuffereach[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                                    // Backward time means the low bits wrapped, so the marker
                                    // value is advanced by one, as in ReadFile.
                                    if (curTimeStamp < PrevTimeStamp)
                                    {
                                        curMSB++;
                                        prevMSB = curMSB;
                                        msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                                        curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((SessionBuffereach[i] & 0x1F) << 7) | (uint)((SessionBuffereach[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                                    }
                                    PrevTimeStamp = curTimeStamp;
                                    dataRecord.TimeStamp = curTimeStamp;
                                    dataRecord.ChannelValue = (short)channelValue;
                                    waveformBuffer.Add(dataRecord);
                                    // The first sample of each block sets the range start, and
                                    // every sample moves the range end. After the block, the range
                                    // spans its first to last data word.
                                    if (!isStartoffset)
                                    {
                                        isStartoffset = true;
                                        startMSBCounter = oCounter;
                                        startMsb = prevMSB;
                                        WfmstartOffset = i;
                                        startTime = curTimeStamp;
                                    }
                                    Wfmstopoffset = i;
                                    stopTime = curTimeStamp;
                                }
                                else if ((SessionBuffereach[i] & 0xC0) == 192 && SessionBuffereach[i] != byte.MaxValue && !TriggerAlreadyfound && SessionConfiguration.triggerType != 0)
                                {
                                    // Trigger word: top two bits set but not 0xFF. It is taken
                                    // only once per reset and only when a trigger type is
                                    // configured. Its time is that of the last decoded sample, or
                                    // 0 if there is none yet.
                                    result.Triggerset = true;
                                    result.TriggerTime = curTimeStamp;
                                    TriggerAlreadyfound = true;
                                }
                            }
                        }
                    }
                    // Advances before the preview, so if the preview step throws, the next call
                    // still moves on to the next file.
                    filecounter++;
                    // A missing trigger time (0.0) is taken from the first sample with a nonzero
                    // time. First throws if every time is zero, and the catch then returns false.
                    if (waveformBuffer.Count > 3 && NotifyUpdatedWaveform)
                    {
                        if (result.TriggerTime == 0.0)
                        {
                            result.TriggerTime = waveformBuffer.Where((DiscreteWaveForm x) => x.TimeStamp != 0.0).First().TimeStamp;
                        }
                        // The preview of at most 100 samples is raised on a task that is waited
                        // for, so listeners have run before this method returns.
                        Task.Factory.StartNew(delegate
                        {
                            if (OnQueueUpdated != null)
                            {
                                if (waveformBuffer.Count < 100)
                                {
                                    OnQueueUpdated(waveformBuffer.ToArray());
                                }
                                else
                                {
                                    OnQueueUpdated(waveformBuffer.Take(100).ToArray());
                                }
                            }
                            NotifyUpdatedWaveform = false;
                        }).Wait();
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes one live buffer: it skips the 64-byte header and reads 4-byte words until the
        /// first 0xFF word. The samples are left in waveformBuffer and the range in the offset and
        /// time fields, ready for SavePlotoffsets. Setting the source to Live makes ReadEachFile
        /// return false afterwards. It returns true unless an exception escapes, since none is
        /// caught here.
        /// </summary>
        public bool ReadRawData(byte[] _bytes)
        {
            // If the buffer holds no data words, the range start keeps the time base left by the
            // previous buffer.
            startMsb = prevMSB;
            waveformBuffer = new List<DiscreteWaveForm>();
            SessionConfiguration.SourceType = eSourceType.Live;
            startMSBCounter = oCounter;
            isStartoffset = false;
            // No later 32768-byte block headers are stepped over, so the buffer is read as a
            // single block.
            for (int i = 64; i < _bytes.Length; i += 4)
            {
                if (_bytes[i] == 255)
                {
                    break;
                }
                if ((_bytes[i] & 0xFF) == 128 && (_bytes[i + 1] & 0xFC) == 0)
                {
                    capture = true;
                    curMSB = (_bytes[i + 1] & 3);
                    curMSB = (curMSB << 8) | _bytes[i + 2];
                    curMSB = (curMSB << 8) | _bytes[i + 3];
                    if (curMSB < prevMSB)
                    {
                        oCounter++;
                    }
                    prevMSB = curMSB;
                    msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                }
                else if ((_bytes[i] & 0x80) == 0)
                {
                    if (!capture)
                    {
                        continue;
                    }
                    DiscreteWaveForm dataRecord = default(DiscreteWaveForm);
                    int channelValue = _bytes[i + 2] & 0x7F;
                    channelValue = (channelValue << 8) | _bytes[i + 3];
                    curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((_bytes[i] & 0x1F) << 7) | (uint)((_bytes[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                    if (curTimeStamp < PrevTimeStamp)
                    {
                        curMSB++;
                        prevMSB = curMSB;
                        msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                        curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((_bytes[i] & 0x1F) << 7) | (uint)((_bytes[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                    }
                    PrevTimeStamp = curTimeStamp;
                    dataRecord.TimeStamp = curTimeStamp;
                    dataRecord.ChannelValue = (short)channelValue;
                    waveformBuffer.Add(dataRecord);
                    if (!isStartoffset)
                    {
                        isStartoffset = true;
                        startMSBCounter = oCounter;
                        startMsb = prevMSB;
                        WfmstartOffset = i;
                        startTime = curTimeStamp;
                    }
                    Wfmstopoffset = i;
                    stopTime = curTimeStamp;
                }
                else if ((((_bytes[i] & 0xC0) == 192) & (_bytes[i] != byte.MaxValue) & !TriggerAlreadyfound) && SessionConfiguration.triggerType != 0)
                {
                    // Unlike ReadEachFile, this also sets a status text and raises OnTriggerOccur
                    // before scanning continues.
                    result.Triggerset = true;
                    result.TriggerTime = curTimeStamp;
                    result.Status = "Trigger found.";
                    TriggerAlreadyfound = true;
                    if (OnTriggerOccur != null)
                    {
                        OnTriggerOccur();
                    }
                }
            }
            if (waveformBuffer.Count > 3 && NotifyUpdatedWaveform)
            {
                // The flag is cleared before the task starts, and the task is not waited for, so
                // listeners can receive the preview after this method returns. tempArray is a new
                // array, so later changes to waveformBuffer do not reach it.
                NotifyUpdatedWaveform = false;
                DiscreteWaveForm[] tempArray;
                tempArray = ((waveformBuffer.Count >= 300) ? waveformBuffer.Take(300).ToArray() : waveformBuffer.ToArray());
                Task.Factory.StartNew(delegate
                {
                    if (OnQueueUpdated != null)
                    {
                        OnQueueUpdated(tempArray);
                    }
                });
            }
            if (waveformBuffer.Count > 0)
            {
                // The trigger time falls back to the first nonzero sample time. First throws if
                // every sample time is zero.
                if (result.TriggerTime == 0.0)
                {
                    result.TriggerTime = waveformBuffer.Where((DiscreteWaveForm x) => x.TimeStamp != 0.0).First().TimeStamp;
                }
                result.Status = "Received:" + waveformBuffer.Count().ToString();
            }
            return true;
        }

        /// <summary>
        /// Decodes the whole file sPMIdata{filereceived}.dat written during a live capture. If
        /// samples result, it adds one entry spanning the file's first to last data word. The time
        /// base carries over from the previous file, so files must be passed in capture order.
        /// </summary>
        public bool ReadEachFilefromService(int filereceived)
        {
            SessionConfiguration.SourceType = eSourceType.Live;
            int curfile = filereceived;
            startMsb = prevMSB;
            waveformBuffer = new List<DiscreteWaveForm>();
            isStartoffset = false;
            // If the file is not there yet, waits 200 ms once. If it is still missing,
            // ReadAllBytes throws FileNotFoundException, which reaches the caller.
            if (!File.Exists(Path.Combine(SessionConfiguration.TraceFilePath, "sPMIdata" + filereceived.ToString() + ".dat")))
            {
                System.Threading.Thread.Sleep(200);
            }
            startMSBCounter = oCounter;
            byte[] SessionBuffer = File.ReadAllBytes(Path.Combine(SessionConfiguration.TraceFilePath, "sPMIdata" + filereceived.ToString() + ".dat"));
            // Unlike ReadRawData, the file holds many 32768-byte blocks. Each block's 64-byte
            // header is stepped over, and 0xFF padding is skipped rather than ending the scan.
            for (int i = 0; i < SessionBuffer.Length - 4; i += 4)
            {
                if (i % 32768 == 0)
                {
                    i += 60;
                    continue;
                }
                if (SessionBuffer[i] == 255)
                {
                    continue;
                }
                if ((SessionBuffer[i] & 0xFF) == 128 && (SessionBuffer[i + 1] & 0xFC) == 0)
                {
                    capture = true;
                    curMSB = (SessionBuffer[i + 1] & 3);
                    curMSB = (curMSB << 8) | SessionBuffer[i + 2];
                    curMSB = (curMSB << 8) | SessionBuffer[i + 3];
                    if (curMSB < prevMSB)
                    {
                        oCounter++;
                    }
                    prevMSB = curMSB;
                    msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                }
                else if ((SessionBuffer[i] & 0x80) == 0)
                {
                    if (!capture)
                    {
                        continue;
                    }
                    DiscreteWaveForm dataRecord = default(DiscreteWaveForm);
                    int channelValue = SessionBuffer[i + 2] & 0x7F;
                    channelValue = (channelValue << 8) | SessionBuffer[i + 3];
                    curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((SessionBuffer[i] & 0x1F) << 7) | (uint)((SessionBuffer[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                    if (curTimeStamp < PrevTimeStamp)
                    {
                        curMSB++;
                        prevMSB = curMSB;
                        msbTimeStamp = (ulong)(262144L * oCounter + curMSB);
                        curTimeStamp = (double)(((msbTimeStamp << 12) | (uint)((SessionBuffer[i] & 0x1F) << 7) | (uint)((SessionBuffer[i + 1] & 0xFE) >> 1)) * 1E-09 * 2.5);
                    }
                    PrevTimeStamp = curTimeStamp;
                    dataRecord.TimeStamp = curTimeStamp;
                    dataRecord.ChannelValue = (short)channelValue;
                    waveformBuffer.Add(dataRecord);
                    // Only byte offsets are kept here. The entry's times come from the first and
                    // last samples below, so startTime and stopTime are left unchanged.
                    if (!isStartoffset)
                    {
                        isStartoffset = true;
                        startMSBCounter = oCounter;
                        startMsb = prevMSB;
                        WfmstartOffset = i;
                    }
                    Wfmstopoffset = i;
                }
                else if ((SessionBuffer[i] & 0xC0) == 192 && SessionBuffer[i] != byte.MaxValue && !TriggerAlreadyfound && SessionConfiguration.triggerType != 0)
                {
                    result.Triggerset = true;
                    result.TriggerTime = curTimeStamp;
                    result.Status = "Trigger found.";
                    TriggerAlreadyfound = true;
                    if (OnTriggerOccur != null)
                    {
                        OnTriggerOccur();
                    }
                }
            }
            // Builds a preview of at most 300 samples for an unwaited task. The flag stays set
            // until the listeners inside the task have returned.
            if (waveformBuffer.Count > 3 && NotifyUpdatedWaveform)
            {
                if (result.TriggerTime == 0.0)
                {
                    result.TriggerTime = waveformBuffer.Where((DiscreteWaveForm x) => x.TimeStamp != 0.0).First().TimeStamp;
                }
                DiscreteWaveForm[] tempArray;
                if (waveformBuffer.Count >= 300)
                {
                    tempArray = waveformBuffer.Take(300).ToArray();
                }
                else
                {
                    tempArray = waveformBuffer.ToArray();
                }
                Task.Factory.StartNew(delegate
                {
                    if (OnQueueUpdated != null)
                    {
                        OnQueueUpdated(tempArray);
                    }
                    NotifyUpdatedWaveform = false;
                });
            }
            if (waveformBuffer.Count > 0)
            {
                // The status and the last record time reflect only this file's samples.
                result.Status = "Received:" + waveformBuffer.Count().ToString();
                result.LastRecordTime = waveformBuffer.Last().TimeStamp;
                // Offsets come straight from the file scan, so they are already file offsets.
                // fileNumber is filereceived - 1 (sPMIdata3.dat gives 2), an index into ReadFile's
                // last-write order. A first sample at time zero is passed over for the entry's
                // start time.
                _TraceDictionary.Add(new TraceFileInfo
                {
                    startoffset = WfmstartOffset,
                    stopoffset = Wfmstopoffset,
                    TimeStamp = ((waveformBuffer[0].TimeStamp == 0.0) ? waveformBuffer[1].TimeStamp : waveformBuffer[0].TimeStamp),
                    StopTime = waveformBuffer.Last().TimeStamp,
                    MsbTimeStamp = msbTimeStamp,
                    fileNumber = curfile - 1,
                    StartMsb = startMsb,
                    MSBCounter = startMSBCounter
                });
            }
            return true;
        }

        /// <summary>
        /// Resolves where the configured clock and data channels sit in a word, storing a byte
        /// offset and a bit mask for each in the clk and data fields.
        /// </summary>
        private void SetChannelOffsetValue()
        {
            GetChannelOffsetValue(SessionConfiguration.Clk_ChannelIndex, ref clkByteOffset, ref clkMask);
            GetChannelOffsetValue(SessionConfiguration.Data_ChannelIndex, ref dataByteOffset, ref dataMask);
        }

        /// <summary>
        /// Maps a channel number to the word byte and single-bit mask that hold it. Channels 0-7
        /// are bits 0-7 of byte 3, channels 8-15 are bits 0-7 of byte 2, and channel 16 is bit 0 of
        /// byte 1; for example, channel 10 gives byte 2, mask 4. Any other number leaves byteOffset
        /// and mask as they were.
        /// </summary>
        private void GetChannelOffsetValue(int channel, ref int byteOffset, ref byte mask)
        {
            switch (channel)
            {
                case 0:
                    byteOffset = 3;
                    mask = 1;
                    break;
                case 1:
                    byteOffset = 3;
                    mask = 2;
                    break;
                case 2:
                    byteOffset = 3;
                    mask = 4;
                    break;
                case 3:
                    byteOffset = 3;
                    mask = 8;
                    break;
                case 4:
                    byteOffset = 3;
                    mask = 16;
                    break;
                case 5:
                    byteOffset = 3;
                    mask = 32;
                    break;
                case 6:
                    byteOffset = 3;
                    mask = 64;
                    break;
                case 7:
                    byteOffset = 3;
                    mask = 128;
                    break;
                case 8:
                    byteOffset = 2;
                    mask = 1;
                    break;
                case 9:
                    byteOffset = 2;
                    mask = 2;
                    break;
                case 10:
                    byteOffset = 2;
                    mask = 4;
                    break;
                case 11:
                    byteOffset = 2;
                    mask = 8;
                    break;
                case 12:
                    byteOffset = 2;
                    mask = 16;
                    break;
                case 13:
                    byteOffset = 2;
                    mask = 32;
                    break;
                case 14:
                    byteOffset = 2;
                    mask = 64;
                    break;
                case 15:
                    byteOffset = 2;
                    mask = 128;
                    break;
                case 16:
                    byteOffset = 1;
                    mask = 1;
                    break;
            }
        }

        /// <summary>
        /// Returns the channel's state at that index, or -1 when the index is at or past the end. A
        /// negative index makes the list indexer throw.
        /// </summary>
        public int GetValueByIndex(int edgeIndex, int channelIndex)
        {
            int rtnValue = -1;
            if (edgeIndex < WfmEdgeBuffer.Count)
            {
                rtnValue = WfmEdgeBuffer[edgeIndex].GetChannelState(channelIndex);
            }
            return rtnValue;
        }

        /// <summary>
        /// Classifies by the level at the index, not by a change. A nonzero state reports
        /// RISING_EDGE and zero reports FALLING_EDGE. An index out of range, or any other
        /// exception, leaves NO_EDGE.
        /// </summary>
        public eEdgeType GetEdgeType(int edgeIndex, int channelIndex)
        {
            eEdgeType rtnValue = eEdgeType.NO_EDGE;
            try
            {
                rtnValue = ((WfmEdgeBuffer[edgeIndex].GetChannelState(channelIndex) != 0) ? eEdgeType.RISING_EDGE : eEdgeType.FALLING_EDGE);
            }
            catch (Exception ex)
            {
            }
            return rtnValue;
        }

        /// <summary>
        /// Returns the first later index whose state differs from the state at edgeIndex, which is
        /// the first sample after a level change. For example, states 0,0,1,1 from index 0 give 2.
        /// Returns -1 for an input of -1, when no change follows, or on an exception.
        /// </summary>
        public int GetNextEdge(int edgeIndex, int ChannelIndex)
        {
            int rtnIndex = -1;
            if (edgeIndex == -1)
            {
                return -1;
            }
            try
            {
                int curState = WfmEdgeBuffer[edgeIndex].GetChannelState(ChannelIndex);
                for (int i = edgeIndex + 1; i < WfmEdgeBuffer.Count; i++)
                {
                    if (WfmEdgeBuffer[i].GetChannelState(ChannelIndex) != curState)
                    {
                        rtnIndex = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return rtnIndex;
        }

        /// <summary>
        /// Scans back for the nearest earlier index whose state differs. That is the last sample of
        /// the previous level, not the first sample of the current one: states 0,0,1,1 from index 3
        /// give 1. Returns -1 when nothing is found or on an exception.
        /// </summary>
        public int GetPreviousEdge(int edgeIndex, int ChannelIndex)
        {
            int rtnIndex = -1;
            try
            {
                int curState = WfmEdgeBuffer[edgeIndex].GetChannelState(ChannelIndex);
                for (int i = edgeIndex - 1; i >= 0; i--)
                {
                    if (WfmEdgeBuffer[i].GetChannelState(ChannelIndex) != curState)
                    {
                        rtnIndex = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return rtnIndex;
        }

        /// <summary>
        /// Applies GetPreviousEdge count times, each step starting from the last result. It returns
        /// the final index, or -1 as soon as a step finds nothing. With a count of 0 or less, the
        /// loop does not run and the result is 0.
        /// </summary>
        public int GetPreviousEdgeByCount(int edgeIndex, int ChannelIndex, int count)
        {
            int rtnIndex = 0;
            try
            {
                for (int i = 0; i < count && rtnIndex != -1; i++)
                {
                    edgeIndex = GetPreviousEdge(edgeIndex, ChannelIndex);
                    if (edgeIndex != -1)
                    {
                        rtnIndex = edgeIndex;
                        continue;
                    }
                    rtnIndex = -1;
                    break;
                }
            }
            catch (Exception ex)
            {
                rtnIndex = -1;
            }
            return rtnIndex;
        }

        /// <summary>
        /// Applies GetNextEdge count times, each step starting from the last result. For example,
        /// states 0,1,0,1 from index 0 with a count of 2 give 1, then 2. Returns -1 when a step
        /// finds nothing, or when the count is 0 or less.
        /// </summary>
        public int GetNextEdgeByCount(int edgeIndex, int ChannelIndex, int count)
        {
            int rtnIndex = -1;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    edgeIndex = GetNextEdge(edgeIndex, ChannelIndex);
                    if (edgeIndex != -1)
                    {
                        rtnIndex = edgeIndex;
                        continue;
                    }
                    rtnIndex = -1;
                    break;
                }
            }
            catch (Exception ex)
            {
            }
            return rtnIndex;
        }

        /// <summary>
        /// Finds the next index holding state 1 that follows a 0. If the state at edgeIndex is
        /// already 1, it first moves to the next 0 through GetNextFallingEdgeIndex, so a high level
        /// already in progress is not returned. For example, states 1,1,0,0,1 give 4, from index 0
        /// and from index 2 alike.
        /// </summary>
        public int GetNextRisingEdgeIndex(int edgeIndex, int ChannelIndex)
        {
            int rtnValue = -1;
            try
            {
                if (WfmEdgeBuffer[edgeIndex].GetChannelState(ChannelIndex) == 1)
                {
                    edgeIndex = GetNextFallingEdgeIndex(edgeIndex, ChannelIndex);
                    if (edgeIndex == -1)
                    {
                        return -1;
                    }
                }
                for (int i = edgeIndex; i < WfmEdgeBuffer.Count; i++)
                {
                    if (WfmEdgeBuffer[i].GetChannelState(ChannelIndex) == 1)
                    {
                        rtnValue = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return rtnValue;
        }

        /// <summary>
        /// Mirror of GetNextRisingEdgeIndex: on a 0 it first moves to the next 1. That call starts
        /// on a 0 and so does not call back here, which keeps the recursion one level deep. For
        /// example, states 0,1,1,0 from index 0 give 3.
        /// </summary>
        public int GetNextFallingEdgeIndex(int edgeIndex, int ChannelIndex)
        {
            int rtnValue = -1;
            try
            {
                if (WfmEdgeBuffer[edgeIndex].GetChannelState(ChannelIndex) == 0)
                {
                    edgeIndex = GetNextRisingEdgeIndex(edgeIndex, ChannelIndex);
                    if (edgeIndex == -1)
                    {
                        return -1;
                    }
                }
                for (int i = edgeIndex; i < WfmEdgeBuffer.Count; i++)
                {
                    if (WfmEdgeBuffer[i].GetChannelState(ChannelIndex) == 0)
                    {
                        rtnValue = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return rtnValue;
        }
    }
}
