/*
 * Turns captured edge records of a clock channel (index 11) and a data channel (index 10) into
 * protocol frames, and stores the frames and error counts in the shared ResultHolder instance.
 * AddData queues each chunk. DecodeData runs one background task that appends chunks to
 * WfmManager.WfmEdgeBuffer and calls DecodeMessage once two clock edges are buffered.
 * DecodeMessage finds each start pattern with FindSSC and FindArb, reads the 13-bit command with
 * ReadBits, and decodes the rest by command type, often through ProcessAddrDataFrame. After each
 * frame it trims consumed edges, so a frame split across chunks is finished once the next chunk
 * arrives. In offline PICS mode each pass ends by raising one of three static events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProtocolCoreModule.Structure;

namespace ProtocolCoreModule.Model
{

    /// <summary>
    /// Keeps state between chunks: the edge buffer inside WfmManager, the last edge of the previous
    /// chunk, the decode flags and the one-shot firstTime flag. The methods below all read and trim
    /// the same buffer by index, so an index held across a RemoveRange or ClearProcessedEdges call
    /// no longer points at the same edge.
    /// </summary>
    public class ProtocolDecoder
    {
        #region Public member section

        /// <summary>
        /// Owns WfmEdgeBuffer and the edge-search helpers (GetNextEdge, GetNextFallingEdgeIndex,
        /// GetNextEdgeByCount and others) that every index lookup here goes through. Those helpers
        /// return -1 when no matching edge exists, and the decoder tests for that value everywhere.
        /// Initialize replaces it with a new instance.
        /// </summary>
        public WaveformManager WfmManager;

        #endregion Public member section

        /// <summary>
        /// Holds the timestamp and channel value of the final edge of the latest non-empty chunk.
        /// DecodeData puts it back as the first entry whenever the buffer has been emptied, so the
        /// next chunk is read against the line state that ended the previous one.
        /// </summary>
        private DiscreteWaveForm _lastPacket;
        /// <summary>
        /// Public flag that is false only while DecodeData's task is inside DecodeMessage, and true
        /// at all other times.
        /// </summary>
        public bool bTest = true;
        /// <summary>
        /// Channel position of the clock line, passed to GetChannelState and to every edge search
        /// that follows the clock.
        /// </summary>
        private int SPMI_ClockIndex = 11;
        /// <summary>
        /// Channel position of the data line. ReadBits samples this channel at each falling clock
        /// edge to build a value.
        /// </summary>
        private int SPMI_DataIndex = 10;
        /// <summary>
        /// Chunks go in from AddData and are taken out by the decode task in arrival order.
        /// ExecuteReset swaps in a new empty queue instead of draining the old one.
        /// </summary>
        private ConcurrentQueue<DiscreteWaveForm[]> qCEdgeBuffer;
        private Boolean preProcessorThreadRunning = false;
        private Task preProcessorThread;
        /// <summary>
        /// Set true when a task is started and cleared by ExecuteReset or by the task's finally
        /// block. The task's loop tests it before each dequeue.
        /// </summary>
        private Boolean decodeStart = false;
        /// <summary>
        /// AddData's check-and-start and the task's finally block both run under this lock. Because
        /// of that, a chunk queued while a task is ending either triggers a new task in AddData or
        /// is caught by the finally block's IsEmpty test.
        /// </summary>
        private readonly object decodeLock = new object();
        /// <summary>
        /// Comes from ResultHolder.GetInstance. Each decoded frame is added here, along with the
        /// per-type and error counters in Statistics. A reset here clears that same instance.
        /// </summary>
        private ResultHolder resultHolder;
        public delegate void OnDecodingComplete();
        /// <summary>
        /// Raised at the end of every DecodeMessage pass, but only when PICS mode is on with an
        /// offline source and a master script is selected. The three events are static, so handlers
        /// attached through any instance receive them.
        /// </summary>
        public static event OnDecodingComplete CheckMasterResultsForPICS;
        public static event OnDecodingComplete CheckSlaveResultsForPICS;
        public static event OnDecodingComplete CheckRCSResultsForPICS;
        private Boolean waitForNextDump = true;
        private Boolean hasAck = true;
        /// <summary>
        /// True from the moment DecodeData is called until its task's finally block. AddData reads
        /// it under decodeLock to decide whether to start a task.
        /// </summary>
        public Boolean IsDecodeInProgress = false;
        /// <summary>
        /// Lets FindArb start from buffer index 2, instead of the next rising clock edge, once
        /// after each reset. This happens only on the first search that begins at clock index 0.
        /// ExecuteReset sets it back to false.
        /// </summary>
        private bool firstTime;
        public ProtocolDecoder()
        {
            // The constructor does the same work as a later call to Initialize, so a new decoder
            // starts with an empty buffer and an empty queue.
            Initialize();
        }

        /// <summary>
        /// The chunk is queued first, and a decode task starts only if none is running; a running
        /// task picks it up from the queue, or starts the next task as it ends. An empty array is
        /// queued too and marks the end of data for DecodeData.
        /// </summary>
        public void AddData(DiscreteWaveForm[] dwList)
        {
            // The enqueue happens before the lock on purpose. A task whose finally block takes the
            // lock afterwards then sees a non-empty queue and starts the next task itself.
            qCEdgeBuffer.Enqueue(dwList);

            lock (decodeLock)
            {
                // Suppose a task is still marked in progress. The chunk just queued is either
                // dequeued by that task's loop or picked up by its finally block, so it is not
                // left behind.
                if (!IsDecodeInProgress)
                {
                    DecodeData();
                }
            }

        }

        /// <summary>
        /// Builds a new WaveformManager before calling ExecuteReset, so the reset clears the new
        /// manager's buffer. Results held by the ResultHolder instance are cleared as part of this.
        /// </summary>
        public void Initialize()
        {
            WfmManager = new WaveformManager();
            resultHolder = ResultHolder.GetInstance();
            resultHolder.Reset();
            ExecuteReset();
        }

        /// <summary>
        /// Setting decodeStart to false makes a running task leave its loop before the next dequeue.
        /// The fresh queue means chunks added before the reset are never decoded.
        /// </summary>
        public void ExecuteReset()
        {
            // Clears results and statistics before the buffers are dropped, so counts from before
            // the reset do not mix with later decoding.
            resultHolder.Reset();
            WfmManager.ExecuteReset();
            // Lets the next FindArb call that starts at clock index 0 use index 2 again.
            firstTime = false;
            qCEdgeBuffer = new ConcurrentQueue<DiscreteWaveForm[]>();
            decodeStart = false;
            // Resets the remembered boundary edge to timestamp 0 and value 0. The first chunk
            // after a reset is then preceded by an all-low state entry.
            _lastPacket = new DiscreteWaveForm(0, 0);
            preProcessorThreadRunning = false;
        }
        /// <summary>
        /// Runs one background task that drains the queue chunk by chunk. IsDecodeInProgress stays
        /// true while it runs and returns to false in the finally block, which starts the next task
        /// for a chunk queued meanwhile; otherwise the next AddData starts one. A chunk that throws
        /// drops the buffered edges, and decoding moves on.
        /// </summary>
        public void DecodeData()
        {
            // Both flags are set on the calling thread before the task is scheduled. When AddData
            // holds decodeLock and calls this method, any AddData call that follows sees
            // IsDecodeInProgress as true.
            decodeStart = true;
            IsDecodeInProgress = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    DiscreteWaveForm[] dwList = null;
                    // An empty chunk sets this to true, and it stays true for the rest of this
                    // task's loop. While it is true, DecodeMessage accepts short final frames
                    // instead of waiting for more edges.
                    bool pushSegBuffer = false;
                    // decodeStart is tested first, so after ExecuteReset cleared it no chunk of
                    // the fresh queue is taken by this task.
                    while (decodeStart && qCEdgeBuffer.TryDequeue(out dwList))
                    {
                        // An empty chunk arriving while the buffer holds one entry or none has
                        // nothing left to flush, so it is skipped.
                        if (dwList.Length == 0 && WfmManager.WfmEdgeBuffer.Count <= 1)
                        {
                            continue;
                        }
                        // Only a non-empty chunk can reach this step with an empty buffer, because
                        // an empty chunk at count 0 was skipped above.
                        if (WfmManager.WfmEdgeBuffer.Count == 0)
                        {
                            WfmManager.WfmEdgeBuffer.Add(_lastPacket);
                        }

                        if (dwList.Length != 0)
                        {
                            // The last edge is captured before AddRange. It is only needed again
                            // once the buffer has been trimmed to empty.
                            _lastPacket = new DiscreteWaveForm(dwList.Last().TimeStamp, dwList.Last().ChannelValue);
                            WfmManager.WfmEdgeBuffer.AddRange(dwList);
                        }
                        else
                            pushSegBuffer = true;

                        try
                        {
                            // A single entry cannot contain a clock transition, so decoding is
                            // tried only when two or more edges are buffered.
                            if (WfmManager.WfmEdgeBuffer.Count > 1)
                            {
                                // Searches for the first clock edge after index 0, then for a
                                // second one after it. DecodeMessage runs only when both exist.
                                // With fewer than two clock edges the chunk just stays buffered.
                                int StartClkEdgeIdx = WfmManager.GetNextEdge(0, SPMI_ClockIndex);

                                if (StartClkEdgeIdx != -1)
                                {
                                    int StopClkEdgeIdx = WfmManager.GetNextEdge(StartClkEdgeIdx, SPMI_ClockIndex);
                                    if (StopClkEdgeIdx != -1)
                                    {
                                        DiscreteWaveForm stopClkEdge = WfmManager.WfmEdgeBuffer[StopClkEdgeIdx];
                                        DiscreteWaveForm startClkEdge = WfmManager.WfmEdgeBuffer[StartClkEdgeIdx];

                                        bTest = false;
                                        // DecodeMessage may remove decoded edges from the front of
                                        // the buffer. The edges it leaves in place are joined to
                                        // the next chunk on the following pass of this loop.
                                        DecodeMessage(pushSegBuffer);
                                        bTest = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The same edges would fail again on every chunk, so they go.
                            WfmManager.WfmEdgeBuffer.Clear();
                        }
                    }
                }
                catch { }
                finally
                {
                    lock (decodeLock)
                    {
                        // Clears both flags before the queue is checked again, under the same lock
                        // AddData uses. DecodeData then sets them back to true if another task is
                        // needed.
                        decodeStart = false;
                        IsDecodeInProgress = false;
                        if (!qCEdgeBuffer.IsEmpty)
                        {
                            DecodeData();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Decodes as many complete frames as the buffer holds, starting from index 0. On each pass
        /// of the loop it finds a start pattern, bounds the frame by the next start pattern (or by
        /// the buffer end), reads the 13-bit command and decodes the rest by command type. A
        /// finished frame goes to resultHolder and the loop moves on. A failed or unfinished frame
        /// trims the buffer so that frame is retried when more edges arrive. pushBuffer makes the
        /// final frame count as complete even when it is short.
        /// </summary>
        private void DecodeMessage(bool pushBuffer)
        {
            // DataEdgeIdx and StartClkEdgeIdx are the search positions handed to FindSSC.
            // StartDataEdge and ClkEdgeIdx remember where the current frame began.
            int DataEdgeIdx = 0;
            int StartClkEdgeIdx = 0;
            int StartDataEdge = 0;
            int ClkEdgeIdx = 0;
            // True when another start pattern follows this frame, or when pushBuffer is set. The
            // packet loops use it to accept a frame whose packets stopped short.
            Boolean breakAfterbpark = false;
            // Records whether any break path has already trimmed the buffer. ClearProcessedEdges
            // runs after the loop only when no trim has happened.
            bool removedEdges = false;
            // Receives the index from FindArb where a recognised arbitration sequence begins. On a
            // failure it is used as the trim point.
            int stopArbitration = 0;
            do
            {
                // Every pass after the first one begins its search where the previous frame's
                // start pattern was found.
                StartClkEdgeIdx = ClkEdgeIdx;
                DataEdgeIdx = StartDataEdge;
                // A new frame object is made on every pass. FindArb can replace it with null
                // through the ref parameter.
                FrameStructure OSPMIFrame = new FrameStructure();
                if (FindSSC(ref DataEdgeIdx, ref StartClkEdgeIdx, ref OSPMIFrame, true, ref stopArbitration))
                {
                    // ClkArbIdx is how far the buffer is trimmed if this frame cannot be finished.
                    // Suppose an arbitration sequence was found at index 40. Trimming then keeps
                    // index 40 onward, so the whole frame, arbitration included, is decoded again
                    // later. Otherwise the trim stops at the end of the previous frame.
                    int ClkArbIdx = 0;
                    if (OSPMIFrame != null && OSPMIFrame.HasArbitration)
                    {
                        ClkArbIdx = stopArbitration;
                    }
                    else
                        ClkArbIdx = ClkEdgeIdx;

                    StartDataEdge = DataEdgeIdx;
                    ClkEdgeIdx = StartClkEdgeIdx;

                    // Moves the data search point two entries past the pattern just found. The
                    // second FindSSC call then looks for the following frame's start, not this
                    // one.
                    DataEdgeIdx = DataEdgeIdx + 2;

                    // A start pattern with no rising clock edge after it cannot be read yet. The
                    // edges before it are dropped and decoding waits for the next chunk.
                    if (StartClkEdgeIdx == -1)
                    {
                        WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkArbIdx);
                        removedEdges = true;
                        break;
                    }
                    int StopClkEdgeIdx = -1;
                    // Runs without the arbitration check, so only the two search indices change
                    // and OSPMIFrame stays untouched. If nothing is found, StartClkEdgeIdx keeps
                    // its old value.
                    breakAfterbpark = FindSSC(ref DataEdgeIdx, ref StartClkEdgeIdx, ref OSPMIFrame, false, ref stopArbitration);
                    if (breakAfterbpark)
                    {
                        // When a following frame exists, a failure now trims only up to this
                        // frame's first rising clock edge, not up to its arbitration index.
                        ClkArbIdx = ClkEdgeIdx;
                        if (StartClkEdgeIdx != -1)
                            StopClkEdgeIdx = WfmManager.GetPreviousEdge(StartClkEdgeIdx, SPMI_ClockIndex);
                        // This was added because if there in two dump and second one doesn't have complete data the previous code was not able to caputre that data
                        else
                        {
                            StopClkEdgeIdx = WfmManager.WfmEdgeBuffer.Count - 1;
                        }
                    }
                    else
                    {
                        // With no next start pattern found, reads may run to the end of the
                        // buffer.
                        StopClkEdgeIdx = WfmManager.WfmEdgeBuffer.Count - 1;
                        waitForNextDump = false;
                    }

                    // The end-of-data marker treats the frame as closed, so packet loops that stop
                    // short still keep what they read.
                    if (pushBuffer)
                    {
                        breakAfterbpark = true;
                    }
                    int ReadCount = 0;
                    bool BPC = false;

                    if (ClkEdgeIdx == -1)
                    {
                        WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkArbIdx);
                        removedEdges = true;
                        break;
                    }
                    // A null frame means FindArb found no rising clock edge. The loop ends without
                    // trimming, and ClearProcessedEdges then keeps the edges from the previous
                    // clock edge onward.
                    if (OSPMIFrame == null)
                        break;
                    // A timestamp of 0 means nothing set it earlier. The time is taken from the
                    // entry just before the clock edge that precedes the frame's first rising
                    // clock edge.
                    if (OSPMIFrame.TimeStamp == 0)
                    {
                        OSPMIFrame.TimeStamp = WfmManager.WfmEdgeBuffer[WfmManager.GetPreviousEdge(ClkEdgeIdx, SPMI_ClockIndex) - 1].TimeStamp;
                    }
                    // Bits are sampled on falling clock edges, so reading starts at the first
                    // falling edge after the start pattern.
                    ClkEdgeIdx = WfmManager.GetNextFallingEdgeIndex(ClkEdgeIdx, SPMI_ClockIndex);
                    int tempClkEdgeIdx = ClkEdgeIdx;

                    // Reads the command word most significant bit first: bits 12 to 9 are a 4-bit
                    // id, bits 8 to 1 are the command byte and bit 0 is parity. For example, id 3
                    // with byte 0x2A and parity 0 gives (3 << 9) | (0x2A << 1) | 0 = 0x654.
                    int SSCValue = ReadBits(13, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                    // -1 comes back only when reading began at index -1. ClkEdgeIdx equal to -1
                    // means the falling-edge search ran out after the last bit. Either way the
                    // frame is cut off, so the buffer is trimmed and decoding waits.
                    if (SSCValue == -1 || ClkEdgeIdx == -1)
                    {
                        WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkArbIdx);
                        removedEdges = true;
                        break;
                    }

                    // Fewer than 13 bits means the read hit StopClkEdgeIdx or the buffer end. The
                    // else branch trims to ClkArbIdx and stops, so the frame is retried later.
                    if (ReadCount == 13)
                    {
                        OSPMIFrame.SlaveId = Convert.ToByte((SSCValue >> 9) & 0xF);
                        // ClkEdgeIdx now sits on the falling edge after the thirteenth bit, so the
                        // span covers 13 clock periods. For example, a span of 2.6 divided by 13
                        // gives a period of 0.2 and a Frequency of 5, in the inverse of
                        // TimeStamp's unit.
                        double Freq = 1 / ((WfmManager.WfmEdgeBuffer[ClkEdgeIdx].TimeStamp - WfmManager.WfmEdgeBuffer[tempClkEdgeIdx].TimeStamp) / ReadCount);
                        OSPMIFrame.Frequency = Freq;
                        // The command byte is mapped to a command type by ProtocolInfoRepository.
                        // The bits 12 to 9 field is then stored as MIDBind for the two master
                        // commands and DDB_MA_R, and as SlaveIdBind for every other type. The
                        // unused one of the pair is set to -1.
                        eCMDTYPE cmdType = ProtocolInfoRepository.GetCmdType(Convert.ToByte((SSCValue >> 1) & 0XFF));

                        if (cmdType == eCMDTYPE.MASTER_WRITE || cmdType == eCMDTYPE.MASTER_READ || cmdType == eCMDTYPE.DDB_MA_R)
                        {
                            OSPMIFrame.MIDBind = Convert.ToByte((SSCValue >> 9) & 0xF);
                            OSPMIFrame.SlaveIdBind = -1;
                        }
                        else
                        {
                            OSPMIFrame.SlaveIdBind = Convert.ToByte((SSCValue >> 9) & 0xF);
                            OSPMIFrame.MIDBind = -1;
                        }

                        // A command word of all zeros becomes NO_RESPONSE. It is also exempt from
                        // the parity check below, because zero has no set bits and would always
                        // fail it.
                        if (SSCValue == 0)
                        {
                            cmdType = eCMDTYPE.NO_RESPONSE;
                        }

                        BPC = CommandBPC(cmdType);

                        // CheckOddParity counts set bits across all 13 bits. A valid word has an
                        // odd count: 0x654 has five set bits and passes.
                        if (!CheckOddParity(SSCValue) && (SSCValue != 0))
                        {
                            OSPMIFrame.ErrorType.Add(eErrorType.Cp);
                            resultHolder.Statistics.CommandErrorPacket++;
                        }
                        OSPMIFrame.Command = new PacketStructure
                        {
                            Value = Convert.ToByte((SSCValue >> 1) & 0xFF),
                            HasBP = BPC,
                            Parity = Convert.ToByte(SSCValue & 0X1),
                            CmdType = cmdType
                        };

                        // Error is set by the case branches when a packet is cut short or a
                        // required edge is missing. After the switch, an error drops the frame and
                        // trims the buffer.
                        bool Error = false;
                        switch (cmdType)
                        {
                            case eCMDTYPE.EXT_REG_READ:
                                {
                                    // The low 4 bits of the command byte give ByteCount, and one
                                    // more than that is the number of data packets. A low nibble
                                    // of 3 means ByteCount 3 and four data packets, read after one
                                    // address packet.
                                    OSPMIFrame.ByteCount = OSPMIFrame.Command.Value & 0xF;
                                    int AddrCount = 1;
                                    int DataCount = OSPMIFrame.ByteCount + 1;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.EXT_REG_READ_LONG:
                                {
                                    // The long form keeps only the low 3 bits and reads two
                                    // address packets. Low bits of 7 mean ByteCount 7 and eight
                                    // data packets.
                                    OSPMIFrame.ByteCount = OSPMIFrame.Command.Value & 0x7;
                                    int AddrCount = 2;
                                    int DataCount = OSPMIFrame.ByteCount + 1;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.EXT_REG_WRITE:
                                {
                                    OSPMIFrame.ByteCount = OSPMIFrame.Command.Value & 0xF;
                                    int AddrCount = 1;
                                    int DataCount = OSPMIFrame.ByteCount + 1;
                                    // Marking the frame as a write makes ProcessAddrDataFrame read
                                    // the 2-bit acknowledge field after the data in version two.
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.EXT_REG_WRITE_LONG:
                                {
                                    OSPMIFrame.ByteCount = OSPMIFrame.Command.Value & 0x7;
                                    int AddrCount = 2;
                                    int DataCount = OSPMIFrame.ByteCount + 1;
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.REG_READ:
                                {
                                    //SSC Command packet is recorded dring Find SSC for optimisation, no need to read again
                                    int RegAddr = OSPMIFrame.Command.Value & 0x1F;
                                    // ByteCount -1 marks a type whose size is fixed and not given
                                    // by the command. Register read and write here carry a 5-bit
                                    // register address in the command byte.
                                    OSPMIFrame.ByteCount = -1;
                                    OSPMIFrame.IntAddress = RegAddr;

                                    // Reads the single bit between the command and the data. If
                                    // that bit is missing, ReadCount stays at 0 or the edge index
                                    // becomes -1, and the frame is dropped.
                                    ReadBits(1, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                    if (!(ReadCount == 1 && ClkEdgeIdx != -1)) //BP Timeout
                                    {
                                        Error = true;
                                        break;
                                    }

                                    List<PacketStructure> rd_packets = new List<PacketStructure>();
                                    //Get s1 and s0.
                                    int IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9);
                                    if (IdxTraverser == -1)
                                    {
                                        Error = true;
                                        break;
                                    }
                                    for (int x = 0; IdxTraverser < StopClkEdgeIdx && ClkEdgeIdx < StopClkEdgeIdx && IdxTraverser > -1 && x < 1; x++, IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9))
                                    {
                                        int packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                        if (packet == -1)
                                        {
                                            Error = true;
                                            break;
                                        }

                                        if (ReadCount == 9)
                                        {
                                            BPC = false;
                                            if (!CheckOddParity(packet))
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                resultHolder.Statistics.DataErrorPacket++;
                                            }
                                            rd_packets.Add(new PacketStructure
                                            {
                                                Value = Convert.ToByte((packet >> 1) & 0xFF),
                                                HasBP = true,
                                                Parity = Convert.ToByte(packet & 0X1)
                                            });
                                        }
                                        else
                                        {
                                            Error = true;
                                            break;
                                        }
                                    }
                                    // Exactly one data packet is required unless a following frame
                                    // or the end marker closes this one early. In that case any
                                    // packet read is still kept.
                                    if (rd_packets.Count != 1 && !breakAfterbpark) // breakafterBpark check added for the situation when last frame does not have complete data
                                    {
                                        Error = true;
                                    }
                                    else if (rd_packets.Count > 0)
                                        OSPMIFrame.Data = rd_packets.ToArray();
                                }
                                break;
                            case eCMDTYPE.REG_WRITE:
                                {
                                    int RegAddr = OSPMIFrame.Command.Value & 0x1F;
                                    OSPMIFrame.ByteCount = -1;
                                    OSPMIFrame.IntAddress = RegAddr;
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    List<PacketStructure> wd_packets = new List<PacketStructure>();
                                    //Get s1, s0 and p
                                    int IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 11);
                                    if (IdxTraverser == -1)
                                    {
                                        Error = true;
                                        break;
                                    }
                                    for (int x = 0; IdxTraverser < StopClkEdgeIdx && ClkEdgeIdx < StopClkEdgeIdx && IdxTraverser > -1 && x < 1; x++, IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 11))
                                    {
                                        int Packet;
                                        // Version two writes carry 11 bits: a data byte in bits 10
                                        // to 3, parity in bit 2 and an acknowledge flag in bit 0.
                                        // Older versions carry 9 bits: the byte in bits 8 to 1 and
                                        // parity in bit 0.
                                        if (SPMIHostInterface.Version == eVersion.two)
                                        {
                                            Packet = ReadBits(11, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                            if (Packet == -1)
                                            {
                                                Error = true;
                                                break;
                                            }

                                            if (ReadCount == 11)
                                            {

                                                BPC = true;
                                                // Shifting out the two low bits leaves the 9-bit
                                                // byte-plus-parity word, so the parity rule matches
                                                // the older 9-bit form. For example, a byte of 0x55
                                                // with parity 1 is 0xAB, which has five set bits.
                                                if (!CheckOddParity(Packet >> 2))
                                                {
                                                    OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                    resultHolder.Statistics.DataErrorPacket++;
                                                }
                                                wd_packets.Add(new PacketStructure
                                                {
                                                    Value = Convert.ToByte((Packet >> 3) & 0xFF),
                                                    HasBP = true,
                                                    Parity = Convert.ToByte((Packet >> 2) & 0x1),
                                                    AckNackType = (eAcknowledgeType)(Packet & 0x1)
                                                });
                                                // Stops after the first packet. This matches the
                                                // loop's one-pass limit and skips the trailing
                                                // GetNextEdgeByCount call.
                                                if (wd_packets.Count == 1)
                                                    break;
                                            }
                                            else
                                            {
                                                Error = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            Packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                            if (Packet == -1)
                                            {
                                                Error = true;
                                                break;
                                            }

                                            if (ReadCount == 9)
                                            {
                                                BPC = true;
                                                if (!CheckOddParity(Packet))
                                                {
                                                    OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                    resultHolder.Statistics.DataErrorPacket++;
                                                }
                                                wd_packets.Add(new PacketStructure
                                                {
                                                    Value = Convert.ToByte((Packet >> 1) & 0xFF),
                                                    HasBP = true,
                                                    Parity = Convert.ToByte(Packet & 0x1)
                                                });
                                                if (wd_packets.Count == 1)
                                                    break;
                                            }
                                            else
                                            {
                                                Error = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (wd_packets.Count != 1 && !breakAfterbpark) // breakafterBpark check added for the situation when last frame does not have complete data
                                    {
                                        Error = true;
                                    }
                                    else if (wd_packets.Count > 0)
                                    {
                                        if (wd_packets.Last().AckNackType == eAcknowledgeType.NACK && SPMIHostInterface.Version == eVersion.two)
                                        {
                                            OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                            resultHolder.Statistics.DataErrorPacket++;
                                        }
                                        OSPMIFrame.Data = wd_packets.ToArray();
                                    }
                                }
                                break;
                            case eCMDTYPE.REG_ZERO_WRITE:
                                {
                                    //SSC packet and Bus Park read in Find SSC statge, no need to read it again
                                    int RegAddr = OSPMIFrame.Command.Value & 0x7F;
                                    OSPMIFrame.HostDevice = eHostDevice.Master;
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    List<PacketStructure> rzw_packets = new List<PacketStructure>();
                                    rzw_packets.Add(new PacketStructure
                                    {
                                        Value = Convert.ToByte(RegAddr),
                                        HasBP = true,
                                        Parity = 0x2
                                    });
                                    OSPMIFrame.Data = rzw_packets.ToArray();
                                    OSPMIFrame.ByteCount = -1;
                                    int IdxTraveler = 0;
                                    if (SPMIHostInterface.Version == eVersion.two)
                                    {
                                        // Remembers the position before the 2-bit read. If the
                                        // read used up the last falling edge, ClkEdgeIdx is then
                                        // moved to the next clock edge after that point, so the
                                        // check after the switch does not drop a frame that was
                                        // read in full.
                                        IdxTraveler = ClkEdgeIdx;
                                        int Packet = ReadBits(2, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                        if (ReadCount == 2)
                                        {
                                            OSPMIFrame.Command.AckNackType = (eAcknowledgeType)(Packet & 0x1);
                                            if (OSPMIFrame.Command.AckNackType == eAcknowledgeType.NACK)
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                                resultHolder.Statistics.CommandErrorPacket++;
                                            }
                                            if (ClkEdgeIdx == -1)
                                                ClkEdgeIdx = WfmManager.GetNextEdge(IdxTraveler, SPMI_ClockIndex);
                                        }
                                        else
                                        {
                                            Error = true;
                                        }
                                    }


                                }
                                break;
                            case eCMDTYPE.RESET:
                                {
                                    // RESET, SLEEP, SHUTDOWN and WAKEUP are command-only frames.
                                    // In version two each reads a 2-bit field whose bit 0 is the
                                    // command's acknowledge value, and a NACK is counted as a
                                    // command error.
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    OSPMIFrame.Command.HasBP = true;
                                    if (SPMIHostInterface.Version == eVersion.two)
                                    {
                                        int Packet = ReadBits(2, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                        if (ReadCount == 2)
                                        {
                                            OSPMIFrame.Command.AckNackType = (eAcknowledgeType)(Packet & 0x1);
                                            if (OSPMIFrame.Command.AckNackType == eAcknowledgeType.NACK)
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                                resultHolder.Statistics.CommandErrorPacket++;
                                            }
                                        }

                                        else
                                        {
                                            Error = true;
                                        }
                                    }

                                }
                                break;
                            case eCMDTYPE.SLEEP:
                                {
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    OSPMIFrame.Command.HasBP = true;
                                    if (SPMIHostInterface.Version == eVersion.two)
                                    {
                                        int Packet = ReadBits(2, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                        if (ReadCount == 2)
                                        {
                                            OSPMIFrame.Command.AckNackType = (eAcknowledgeType)(Packet & 0x1);
                                            if (OSPMIFrame.Command.AckNackType == eAcknowledgeType.NACK)
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                                resultHolder.Statistics.CommandErrorPacket++;
                                            }

                                        }

                                        else
                                        {
                                            Error = true;
                                        }
                                    }
                                }
                                break;
                            case eCMDTYPE.SHUTDOWN:
                                {
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    OSPMIFrame.Command.HasBP = true;
                                    if (SPMIHostInterface.Version == eVersion.two)
                                    {
                                        int Packet = ReadBits(2, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                        if (ReadCount == 2)
                                        {

                                            OSPMIFrame.Command.AckNackType = (eAcknowledgeType)(Packet & 0x1);
                                            if (OSPMIFrame.Command.AckNackType == eAcknowledgeType.NACK)
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                                resultHolder.Statistics.CommandErrorPacket++;
                                            }

                                        }
                                        else
                                        {
                                            Error = true;
                                        }
                                    }
                                }
                                break;
                            case eCMDTYPE.WAKEUP:
                                {
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    OSPMIFrame.Command.HasBP = true;
                                    if (SPMIHostInterface.Version == eVersion.two)
                                    {
                                        int Packet = ReadBits(2, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                        if (ReadCount == 2)
                                        {
                                            OSPMIFrame.Command.AckNackType = (eAcknowledgeType)(Packet & 0x1);
                                            if (OSPMIFrame.Command.AckNackType == eAcknowledgeType.NACK)
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Nack);
                                                resultHolder.Statistics.CommandErrorPacket++;
                                            }

                                        }
                                        else
                                        {
                                            Error = true;
                                        }
                                    }
                                }
                                break;
                            case eCMDTYPE.AUTHENTICATE:
                                {
                                    // A frame that is already at its stop bound adds no data and
                                    // raises no error. It is recorded as a command-only frame.
                                    if (ClkEdgeIdx < StopClkEdgeIdx)
                                    {
                                        List<PacketStructure> r_packets = new List<PacketStructure>();
                                        //Get s1 and s0.
                                        int IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9);
                                        if (IdxTraverser == -1)
                                        {
                                            Error = true;
                                            break;
                                        }
                                        OSPMIFrame.TrasnsferType = eTransferType.AUTHENTICATE;
                                        // Reads up to eight 9-bit packets. Between packets a
                                        // single bit is read and thrown away, but not after the
                                        // eighth.
                                        for (int x = 0; IdxTraverser < StopClkEdgeIdx && ClkEdgeIdx < StopClkEdgeIdx && IdxTraverser > -1 && x < 8; x++, IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9))
                                        {
                                            int Packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                            if (Packet == -1)
                                            {
                                                Error = true;
                                                break;
                                            }

                                            if (ReadCount == 9)
                                            {

                                                if (!CheckOddParity(Packet))
                                                {
                                                    OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                    resultHolder.Statistics.DataErrorPacket++;
                                                }
                                                r_packets.Add(new PacketStructure
                                                {
                                                    Value = Convert.ToByte((Packet >> 1) & 0xFF),
                                                    HasBP = true,
                                                    Parity = Convert.ToByte(Packet & 0X1)
                                                });

                                            }
                                            else
                                            {
                                                Error = true;
                                                break;
                                            }
                                            if (x < 7)
                                            {
                                                // Get eod
                                                ReadBits(1, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                            }

                                        }
                                        // A full frame needs all eight packets. A short frame
                                        // closed by a following frame or by the end marker keeps
                                        // the packets read so far, and its last packet is marked
                                        // HasBP.
                                        if (r_packets.Count != 8 && !breakAfterbpark) // breakafterBpark check added for the situation when last frame does not have complete data
                                        {
                                            Error = true;
                                        }

                                        else if (r_packets.Count > 0)
                                        {
                                            r_packets.Last().HasBP = true;
                                            OSPMIFrame.Data = r_packets.ToArray();
                                        }

                                    }

                                }
                                break;
                            case eCMDTYPE.MASTER_READ:
                                {
                                    OSPMIFrame.ByteCount = -1;
                                    OSPMIFrame.TrasnsferType = eTransferType.Read;
                                    int AddrCount = 1;
                                    int DataCount = 1;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.MASTER_WRITE:
                                {
                                    OSPMIFrame.ByteCount = -1;
                                    OSPMIFrame.TrasnsferType = eTransferType.Write;
                                    int AddrCount = 1;
                                    int DataCount = 1;
                                    ProcessAddrDataFrame(OSPMIFrame, cmdType, ref ClkEdgeIdx, ref StartDataEdge, StopClkEdgeIdx, AddrCount, DataCount, out Error, breakAfterbpark);
                                }
                                break;
                            case eCMDTYPE.TRFR_BUS_OWNERSHIP:
                                {
                                    OSPMIFrame.HasOwnershipTranfer = true;
                                    OSPMIFrame.ByteCount = -1;
                                    int packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                    // Takes the highest set bit of the byte among 0x80, 0x40 and
                                    // 0x20, which gives MPL_TBO 2, 1 or 0. The two bits just below
                                    // that bit become MID_TBO. For example, 0xA8 has 0x80 set, so
                                    // MPL_TBO is 2 and MID_TBO is (0xA8 & 0x60) >> 5 = 1. With
                                    // none of the three bits set, MPL_TBO is 3.
                                    if ((((packet >> 1) & 0XFF) & 0x80) == 0x80)
                                    {
                                        OSPMIFrame.MPL_TBO = 2;
                                        OSPMIFrame.MID_TBO = (((packet >> 1) & 0XFF) & 0x60) >> 5;
                                    }
                                    else if ((((packet >> 1) & 0XFF) & 0x40) == 0x40)
                                    {
                                        OSPMIFrame.MPL_TBO = 1;
                                        OSPMIFrame.MID_TBO = (((packet >> 1) & 0XFF) & 0x30) >> 4;
                                    }
                                    else if ((((packet >> 1) & 0XFF) & 0x20) == 0x20)
                                    {
                                        OSPMIFrame.MPL_TBO = 0;
                                        OSPMIFrame.MID_TBO = (((packet >> 1) & 0XFF) & 0x18) >> 3;
                                    }
                                    else
                                        OSPMIFrame.MPL_TBO = 3;

                                }
                                break;
                            case eCMDTYPE.DDB_MA_R:
                                {
                                    OSPMIFrame.TrasnsferType = eTransferType.Read;
                                    // Reads and discards one bit after the command, then reads up
                                    // to ten 9-bit packets. Only the last packet kept is marked
                                    // HasBP.
                                    ReadBits(1, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                    List<PacketStructure> rd_packets = new List<PacketStructure>();
                                    //Get s1 and s0.
                                    int IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9);
                                    if (IdxTraverser == -1)
                                    {
                                        Error = true;
                                        break;
                                    }
                                    for (int x = 0; IdxTraverser < StopClkEdgeIdx && ClkEdgeIdx < StopClkEdgeIdx && IdxTraverser > -1 && x < 10; x++, IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9))
                                    {
                                        int packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                        if (packet == -1)
                                        {
                                            Error = true;
                                            break;
                                        }

                                        if (ReadCount == 9)
                                        {

                                            if (!CheckOddParity(packet))
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                resultHolder.Statistics.DataErrorPacket++;
                                            }
                                            rd_packets.Add(new PacketStructure
                                            {
                                                Value = Convert.ToByte((packet >> 1) & 0xFF),
                                                HasBP = false,
                                                Parity = Convert.ToByte(packet & 0X1)
                                            });
                                        }
                                        else
                                        {
                                            Error = true;
                                            break;
                                        }
                                    }
                                    if (rd_packets.Count != 10 && !breakAfterbpark) // breakafterBpark check added for the situation when last frame does not have complete data
                                    {
                                        Error = true;
                                    }

                                    else if (rd_packets.Count > 0)
                                    {
                                        rd_packets.Last().HasBP = true;
                                        OSPMIFrame.Data = rd_packets.ToArray();
                                    }
                                }
                                break;
                            case eCMDTYPE.DDB_SL_R:
                                {
                                    OSPMIFrame.TrasnsferType = eTransferType.RegisterRead;
                                    ReadBits(1, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                    List<PacketStructure> rd_packets = new List<PacketStructure>();
                                    //Get s1 and s0.
                                    int IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9);
                                    for (int x = 0; IdxTraverser < StopClkEdgeIdx && ClkEdgeIdx < StopClkEdgeIdx && IdxTraverser > -1 && x < 10; x++, IdxTraverser = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 9))
                                    {
                                        int packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);

                                        if (packet == -1)
                                        {
                                            Error = true;
                                            break;
                                        }

                                        if (ReadCount == 9)
                                        {

                                            if (!CheckOddParity(packet))
                                            {
                                                OSPMIFrame.ErrorType.Add(eErrorType.Dp);
                                                resultHolder.Statistics.DataErrorPacket++;
                                            }
                                            rd_packets.Add(new PacketStructure
                                            {
                                                Value = Convert.ToByte((packet >> 1) & 0xFF),
                                                HasBP = false,
                                                Parity = Convert.ToByte(packet & 0X1)
                                            });
                                        }
                                        else
                                        {
                                            Error = true;
                                            break;
                                        }
                                    }
                                    if (rd_packets.Count != 10 && !breakAfterbpark) // breakafterBpark check added for the situation when last frame does not have complete data
                                    {
                                        Error = true;
                                    }

                                    else if (rd_packets.Count > 0)
                                    {
                                        rd_packets.Last().HasBP = true;
                                        OSPMIFrame.Data = rd_packets.ToArray();
                                    }
                                }
                                break;
                            case eCMDTYPE.NO_RESPONSE:
                                {
                                    //This is for the 0x00 (NO Response scenario )
                                    int packet = ReadBits(9, ref ClkEdgeIdx, ref ReadCount, StopClkEdgeIdx);
                                    if (ReadCount == 9)
                                    {
                                        List<PacketStructure> rd_packets = new List<PacketStructure>();
                                        rd_packets.Add(new PacketStructure
                                        {
                                            Value = Convert.ToByte((packet >> 1) & 0xFF),
                                            HasBP = false,
                                            Parity = Convert.ToByte(0)
                                        });
                                        OSPMIFrame.Data = rd_packets.ToArray();
                                    }
                                    else
                                    {
                                        Error = true;
                                        break;
                                    }
                                }
                                break;
                        }
                        // A failed frame, or a read that ran out of falling edges, trims the
                        // buffer to ClkArbIdx and ends the pass. Any edges after that point wait
                        // for the next chunk.
                        if ((ClkEdgeIdx == -1 && ClkArbIdx != -1) || Error)
                        {
                            WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkArbIdx);
                            removedEdges = true;
                            break;
                        }
                        // The stop time is taken from the clock edge just before the frame's final
                        // read position.
                        OSPMIFrame.StopTime = WfmManager.WfmEdgeBuffer[WfmManager.GetPreviousEdge(ClkEdgeIdx, SPMI_ClockIndex)].TimeStamp;
                        resultHolder.AddToResult(OSPMIFrame);
                        // Indexes the FrameType counter by command type, then goes back to the
                        // loop test to look for the next frame from this frame's start.
                        resultHolder.Statistics.FrameType[cmdType]++;
                        continue;
                    }
                    else
                    {
                        WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkArbIdx);
                        removedEdges = true;
                        break;
                    }
                }
                // Reached only when FindSSC finds no further start pattern. Edges up to the start
                // of the last decoded frame are dropped, and the rest stay for the next pass.
                if (ClkEdgeIdx == -1)
                    break;
                WfmManager.WfmEdgeBuffer.RemoveRange(0, ClkEdgeIdx);
                removedEdges = true;
                break;
            } while (DataEdgeIdx > -1 && DataEdgeIdx < WfmManager.WfmEdgeBuffer.Count);


            // Runs only when the loop ended without trimming, such as after a successful frame
            // that left the search index outside the buffer. The buffer is cut back to the clock
            // edge before ClkEdgeIdx.
            if (!removedEdges && ClkEdgeIdx != -1)
            {
                // Incase of any unprocessed edges save the edge until new set data is receieved.
                ClearProcessedEdges(WfmManager.GetPreviousEdge(ClkEdgeIdx, SPMI_ClockIndex));
            }
            try
            {
                //Checked only while reading a file
                if (SPMIHostInterface.IsPICSMode && SessionConfiguration.SourceType == eSourceType.Offline)
                {
                    if (SPMIHostInterface.IsMasterScript)
                    {
                        CheckMasterResultsForPICS();
                    }
                    else if (SPMIHostInterface.IsSlaveScript)
                    {
                        CheckSlaveResultsForPICS();
                    }
                    else if (SPMIHostInterface.IsRCSScript)
                    {
                        CheckRCSResultsForPICS();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Reads addrCount 9-bit address packets. For reads it then reads one more bit, and after
        /// that up to dataCount 9-bit data packets, all bounded by stopClkEdge and all advancing
        /// startClkEdge. An address or data count that comes up short sets hasError and returns,
        /// unless nextFrameFound allows a partial frame. A partial frame keeps what was read and is
        /// marked with a Mis error.
        /// </summary>
        private void ProcessAddrDataFrame(FrameStructure sPMIFrame, eCMDTYPE cmdType, ref int startClkEdge, ref int dataEdgeIndex, int stopClkEdge, int addrCount, int dataCount, out bool hasError, bool nextFrameFound)
        {
            int ReadCount = 0;
            bool BPC = false;
            hasError = false;
            List<PacketStructure> addr_packets = new List<PacketStructure>();
            //Get all the addresses	
            int i;
            // Address packets are read in order, and each one must give exactly 9 bits. A parity
            // failure is only counted, it does not stop decoding.
            for (i = 0; i < addrCount && startClkEdge < stopClkEdge; i++)
            {
                int Packet = ReadBits(9, ref startClkEdge, ref ReadCount, stopClkEdge);

                if (Packet == -1)
                {
                    hasError = true;
                    break;
                }

                if (ReadCount == 9)
                {
                    BPC = false;
                    if (!CheckOddParity(Packet))
                    {
                        sPMIFrame.ErrorType.Add(eErrorType.Ap);
                        resultHolder.Statistics.AddrerrorPacket++;
                    }
                    // A single address is marked HasBP for MASTER_READ and EXT_REG_READ. With two
                    // addresses, only the last one is marked, and only for EXT_REG_READ_LONG.
                    if (addrCount == 1)
                    {
                        BPC = AddressBPC(cmdType);
                    }
                    else if (addrCount - i == 1)
                    {
                        BPC = ManyAddressBPC(cmdType);
                    }
                    addr_packets.Add(new PacketStructure
                    {
                        Value = Convert.ToByte((Packet >> 1) & 0xFF),
                        HasBP = BPC,
                        Parity = Convert.ToByte(Packet & 0X1)
                    });
                }
                else
                {
                    hasError = true;
                    break;
                }
            }

            if (addr_packets.Count != addrCount && !nextFrameFound) // breakafterBpark check added for the situation when last frame does not have complete data
            {

                hasError = true;
                return;
            }
            else if (addr_packets.Count > 0)
            {
                sPMIFrame.Address = addr_packets.ToArray();
                // Two addresses are joined high byte first. For example, 0x12 followed by 0x34
                // gives IntAddress 0x1234.
                sPMIFrame.IntAddress = addr_packets[0].Value;
                if (addr_packets.Count > 1)
                    sPMIFrame.IntAddress = (sPMIFrame.IntAddress << 8) | addr_packets[1].Value;
                }

            // Read types have one extra bit between the address and the data. If that bit cannot
            // be read, or no falling edge follows it, the frame is dropped.
            if (cmdType == eCMDTYPE.EXT_REG_READ || cmdType == eCMDTYPE.EXT_REG_READ_LONG || cmdType == eCMDTYPE.REG_READ || cmdType == eCMDTYPE.MASTER_READ)
            {
                //SSC Command packet is recorded dring Find SSC for optimisation, no need to read again
                if (ReadBits(1, ref startClkEdge, ref ReadCount, stopClkEdge) == -1 || (startClkEdge) == -1) //BP Timeout
                {
                    hasError = true;
                    return;
                }
            }

            //Get all the data 
            List<PacketStructure> data_packets = new List<PacketStructure>();

            // Checks that 9 more clock edges exist before the first data packet. The same check is
            // repeated before each later one in the loop step.
            int IdxTraverser = WfmManager.GetNextEdgeByCount(startClkEdge, SPMI_ClockIndex, 9); // data parity check 
            if (IdxTraverser == -1)
            {
                hasError = true;
                return;
            }
            int datachk = 0;
            int dataCounter = 0;
            for (; IdxTraverser < stopClkEdge && startClkEdge < stopClkEdge && IdxTraverser > -1 && dataCounter < dataCount; IdxTraverser = WfmManager.GetNextEdgeByCount(startClkEdge, SPMI_ClockIndex, 9))
            {
                int Packet = ReadBits(9, ref startClkEdge, ref ReadCount, stopClkEdge);

                if (Packet == -1)
                {
                    hasError = true;
                    break;
                }

                if (ReadCount == 9)
                {
                    BPC = false;
                    if (!CheckOddParity(Packet))
                    {
                        sPMIFrame.ErrorType.Add(eErrorType.Dp);
                        resultHolder.Statistics.DataErrorPacket++;
                    }

                    PacketStructure packet = new PacketStructure
                    {
                        Value = Convert.ToByte((Packet >> 1) & 0xFF),
                        HasBP = BPC,
                        Parity = Convert.ToByte(Packet & 0X1)
                    };
                    data_packets.Add(packet);
                    datachk = datachk + 1;
                }
                else
                {
                    hasError = true;
                    break;
                }
                dataCounter++;
            }


            if (data_packets.Count != dataCount && !nextFrameFound) // breakafterBpark check added for the situation when last frame does not have complete data
            {

                hasError = true;
                return;
            }
            else if (data_packets.Count == datachk)
            {
                // Marks the last data packet read as HasBP. Every earlier data packet keeps HasBP
                // false.
                if (data_packets.Count > 0)
                    data_packets.Last().HasBP = true;
                    }


            if (data_packets.Count > 0)
            {
                // For version-two writes, the 2-bit field after the data holds the last packet's
                // acknowledge value in bit 0. A NACK is counted as a data error.
                if (sPMIFrame.TrasnsferType == eTransferType.Write && SPMIHostInterface.Version == eVersion.two)
                {
                    int Packet = ReadBits(2, ref startClkEdge, ref ReadCount, stopClkEdge);
                    data_packets.Last().AckNackType = (eAcknowledgeType)(Packet & 0x1);
                    if(data_packets.Last().AckNackType == eAcknowledgeType.NACK)
                        {
                        sPMIFrame.ErrorType.Add(eErrorType.Nack);
                        resultHolder.Statistics.DataErrorPacket++;
                        }
                    }

                // A count below dataCount can get this far only when nextFrameFound let a partial
                // frame through the earlier check. It is then marked Mis and counted once.
                if (dataCount != 0 &&  data_packets.Count != dataCount)
                    {
                    sPMIFrame.ErrorType.Add(eErrorType.Mis);
                    resultHolder.Statistics.DataErrorPacket++;
                    }
                sPMIFrame.Data = data_packets.ToArray();
                }
                }

        /// <summary>
        /// Builds a value most significant bit first from the data channel. It samples at
        /// ClkEdgeIdx, then moves to the next falling clock edge. For example, data states 1, 0, 1
        /// give 5 with readCount 3. It stops at BitsToRead, at the buffer end or at stopIndex, and
        /// readCount reports how many bits were taken. If the edge search returns -1 before the
        /// last bit, the next pass returns -1. If it returns -1 after the last bit, the value is
        /// returned and ClkEdgeIdx is left at -1.
        /// </summary>
        private int ReadBits(int BitsToRead, ref int ClkEdgeIdx, ref int readCount, int stopIndex)
        {
            int value = 0;
            readCount = 0;

            while (readCount < BitsToRead && ClkEdgeIdx < WfmManager.WfmEdgeBuffer.Count && ClkEdgeIdx < stopIndex)
            {
                try
                {
                    if (ClkEdgeIdx == -1)
                        return -1;
                    value = (value << 1) | WfmManager.WfmEdgeBuffer[ClkEdgeIdx].GetChannelState(SPMI_DataIndex);
                }
                catch (Exception)
                {
                    // An exception while sampling returns the bits gathered so far, with readCount
                    // one short of those that were read.
                    return value;
                }

                readCount++;
                ClkEdgeIdx = WfmManager.GetNextFallingEdgeIndex(ClkEdgeIdx, SPMI_ClockIndex);
            }
            return value;
        }

        private bool FindSSCforRCS(int dataIdx, int stopIdx)
        {
            bool isFound = false;
            int idx = WfmManager.GetNextRisingEdgeIndex(dataIdx, SPMI_DataIndex);
            while (idx + 1 < stopIdx & idx > -1)
            {
                if (WfmManager.WfmEdgeBuffer[idx].GetChannelState(SPMI_ClockIndex) == 0)
                {
                    if (WfmManager.WfmEdgeBuffer[idx + 1].GetChannelState(SPMI_ClockIndex) == 0)
                    {
                        if (WfmManager.WfmEdgeBuffer[idx + 1].GetChannelState(SPMI_DataIndex) == 0)
                        {

                            isFound = true;
                            break;
                        }
                    }
                }
                idx = WfmManager.GetNextRisingEdgeIndex(idx, SPMI_DataIndex);
            }
            return isFound;
        }

        /// <summary>
        /// Looks for a start pattern: a rising data edge at idx where the clock is low at idx and
        /// at idx + 1, and the data is low again at idx + 1. On a match, DataEdgeIdx becomes idx +
        /// 1 and ClkEdgeIdx becomes the next rising clock edge, or -1 if there is none. The search
        /// begins at the smaller of the two incoming indices, and any exception ends it.
        /// </summary>
        private bool FindSSC(ref int DataEdgeIdx, ref int ClkEdgeIdx, ref FrameStructure SPMIFrame, bool checkArbitration, ref int ArbIndex)
        {
            // Get the starting index for data
            bool IECRV = false;
            int tempDataEdgeIdx = DataEdgeIdx;
            int tempClkEdgeIdx = ClkEdgeIdx;
            int startIdx = DataEdgeIdx < ClkEdgeIdx ? DataEdgeIdx : ClkEdgeIdx;
            int idx = WfmManager.GetNextRisingEdgeIndex(startIdx, SPMI_DataIndex);
            try
            {
                while (idx + 1 < WfmManager.WfmEdgeBuffer.Count & idx > -1)
                {
                    if (WfmManager.WfmEdgeBuffer[idx].GetChannelState(SPMI_ClockIndex) == 0)
                    {
                        if (WfmManager.WfmEdgeBuffer[idx + 1].GetChannelState(SPMI_ClockIndex) == 0)
                        {
                            if (WfmManager.WfmEdgeBuffer[idx + 1].GetChannelState(SPMI_DataIndex) == 0)
                            {

                                IECRV = true;
                                DataEdgeIdx = idx + 1;
                                ClkEdgeIdx = WfmManager.GetNextRisingEdgeIndex(idx, SPMI_ClockIndex);
                                if (!checkArbitration)
                                    break;

                                // FindArb gets the original search indices and uses the new data
                                // index as its bound, so it only looks at edges between the
                                // previous position and this start pattern.
                                FindArb(tempDataEdgeIdx, tempClkEdgeIdx, ref SPMIFrame, DataEdgeIdx, ref ArbIndex);
                                break;
                            }
                        }
                    }
                    idx = WfmManager.GetNextRisingEdgeIndex(idx, SPMI_DataIndex);

                }
            }
            catch (Exception)
            {
            }

            return IECRV;
        }

        /// <summary>
        /// Looks for an arbitration sequence at the first rising clock edge after the given clock
        /// index. It records fields on the frame when the gap before that edge, scaled by 1e9 and
        /// rounded, is at least 40 and the data is high there. Once HasArbitration is set, the
        /// result is true, even if a later index lookup throws and the exception is swallowed.
        /// </summary>
        private bool FindArb(int DataEdgeIdx, int ClkEdgeIdx, ref FrameStructure SPMIFrame, int StopIdx, ref int ArbIndex)
        {
            //  Find Arbitration
            bool IECRV = false;
            try
            {
                // After each reset, the first search from clock index 0 uses index 2 directly, not
                // the next rising clock edge.
                if (ClkEdgeIdx == 0 && !firstTime)
                {
                    ClkEdgeIdx = 2;
                    firstTime = true;
                }
                else
                    ClkEdgeIdx = WfmManager.GetNextRisingEdgeIndex(ClkEdgeIdx, SPMI_ClockIndex);
                if (ClkEdgeIdx == -1)
                {
                    // Setting the frame to null through the ref parameter is how DecodeMessage
                    // learns that no rising clock edge exists.
                    SPMIFrame = null;
                    return false;
                }
                DataEdgeIdx = ClkEdgeIdx - 1;
                int ArbPeriod = 0;

                if (DataEdgeIdx < StopIdx && ClkEdgeIdx < StopIdx)
                {
                    ArbPeriod = Convert.ToInt32((WfmManager.WfmEdgeBuffer[ClkEdgeIdx].TimeStamp - WfmManager.WfmEdgeBuffer[DataEdgeIdx].TimeStamp) * 1000000000);
                    SPMIFrame.BusTimeoutPeriod = ArbPeriod;
                    if (ArbPeriod >= 40)
                    {
                        if (WfmManager.WfmEdgeBuffer[ClkEdgeIdx].GetChannelState(SPMI_DataIndex) == 1)
                        {
                            int readCount = 0;
                            int tempClkEdgeIdx = WfmManager.GetNextFallingEdgeIndex(ClkEdgeIdx, SPMI_ClockIndex);
                            // If exactly 13 bits can be read and they form 0x1000, the clock
                            // position moves to the edge before where reading stopped, and the gap
                            // is measured again there.
                            int packet = ReadBits(13, ref tempClkEdgeIdx, ref readCount, StopIdx);
                            if (packet == 0x1000 && readCount == 13)
                            {
                                tempClkEdgeIdx = WfmManager.GetPreviousEdge(tempClkEdgeIdx, SPMI_ClockIndex);
                                ClkEdgeIdx = tempClkEdgeIdx;
                                DataEdgeIdx = tempClkEdgeIdx - 1;
                                ArbPeriod = Convert.ToInt32((WfmManager.WfmEdgeBuffer[ClkEdgeIdx].TimeStamp - WfmManager.WfmEdgeBuffer[DataEdgeIdx].TimeStamp) * 1000000000);
                                SPMIFrame.BusTimeoutPeriod = ArbPeriod;
                            }
                            if (ArbPeriod >= 40)
                            {
                                if (WfmManager.WfmEdgeBuffer[ClkEdgeIdx].GetChannelState(SPMI_DataIndex) == 1)
                                {
                                    //  Added seperating the timestamp stuff from the frame because if the file is loaded at a pint 
                                    //  where the dump is shown and frame is already decoded. The dump display looks crazy because 
                                    //  it wiats for frame 
                                    SPMIFrame.ArbitrationTimeStamp = WfmManager.WfmEdgeBuffer[DataEdgeIdx + 1].TimeStamp;
                                    SPMIFrame.HasArbitration = true;
                                    ArbIndex = DataEdgeIdx;
                                    IECRV = true;
                                    // The gap is measured again, from the entry before the clock
                                    // edge to the next rising clock edge, this time scaled by 1e6.
                                    // At least 450 selects the IsMethod3 layout, where the C bit
                                    // is 7 clock edges on. Anything lower selects IsMethod1orRCS,
                                    // where it is 5 edges on.
                                    ArbPeriod = Convert.ToInt32((WfmManager.WfmEdgeBuffer[WfmManager.GetNextRisingEdgeIndex(ClkEdgeIdx, SPMI_ClockIndex)].TimeStamp - WfmManager.WfmEdgeBuffer[DataEdgeIdx].TimeStamp) * 1000000);
                                    int ArbBPark;
                                    if (ArbPeriod >= 450)
                                    {
                                        SPMIFrame.IsMethod3 = true;
                                        tempClkEdgeIdx = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 7);
                                        if (WfmManager.WfmEdgeBuffer[tempClkEdgeIdx].GetChannelState(SPMI_DataIndex) == 1)
                                        {
                                            SPMIFrame.HasC_bit = true;
                                            int mid_msb = Convert.ToInt16(WfmManager.WfmEdgeBuffer[WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 2)].GetChannelState(SPMI_DataIndex));
                                            int mid_lsb = Convert.ToInt16(WfmManager.WfmEdgeBuffer[WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 4)].GetChannelState(SPMI_DataIndex));
                                            // MID is built from the data bits 2 and 4 clock edges
                                            // after the C bit. For example, 1 then 0 gives 2. A
                                            // set C bit puts the next field 8 edges on, and a
                                            // clear one puts it 2 edges on.
                                            SPMIFrame.MID = (mid_msb << 1) + (mid_lsb);
                                            ArbBPark = WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 8);
                                        }
                                        else
                                        {
                                            ArbBPark = WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 2);
                                        }
                                    }
                                    else
                                    {
                                        SPMIFrame.IsMethod1orRCS = true;
                                        tempClkEdgeIdx = WfmManager.GetNextEdgeByCount(ClkEdgeIdx, SPMI_ClockIndex, 5);
                                        if (WfmManager.WfmEdgeBuffer[tempClkEdgeIdx].GetChannelState(SPMI_DataIndex) == 1)
                                        {
                                            SPMIFrame.HasC_bit = true;
                                            int mid_msb = Convert.ToInt16(WfmManager.WfmEdgeBuffer[WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 2)].GetChannelState(SPMI_DataIndex));
                                            int mid_lsb = Convert.ToInt16(WfmManager.WfmEdgeBuffer[WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 4)].GetChannelState(SPMI_DataIndex));
                                            SPMIFrame.MID = (mid_msb << 1) + (mid_lsb);
                                            ArbBPark = WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 8);
                                        }
                                        else
                                        {
                                            ArbBPark = WfmManager.GetNextEdgeByCount(tempClkEdgeIdx, SPMI_ClockIndex, 2);
                                        }
                                    }


                                    // A high data bit at that field sets the A bit. SlaveIdRCS is
                                    // then read from 4 bits spaced 4 clock edges apart, but only
                                    // when all four edges exist. For example, bits 1, 0, 1, 1 give
                                    // 11.
                                    if (WfmManager.WfmEdgeBuffer[ArbBPark].GetChannelState(SPMI_DataIndex) == 1)
                                    {
                                        SPMIFrame.HasA_bit = true;
                                        // RCS code 
                                        SPMIFrame.HasMPLPrimary = false;
                                        SPMIFrame.HasMPLBitsPrimary = false;
                                        int m_msb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 4);
                                        int m_2sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 8);
                                        int m_3sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 12);
                                        int m_lsb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 16);
                                        if (m_lsb != -1 && m_3sb != -1 && m_2sb != -1 && m_msb != -1)
                                        {
                                            SPMIFrame.SlaveIdRCS = WfmManager.WfmEdgeBuffer[m_msb].GetChannelState(SPMI_DataIndex) * 8 +
                                                               WfmManager.WfmEdgeBuffer[m_2sb].GetChannelState(SPMI_DataIndex) * 4 +
                                                               WfmManager.WfmEdgeBuffer[m_3sb].GetChannelState(SPMI_DataIndex) * 2 +
                                                               WfmManager.WfmEdgeBuffer[m_lsb].GetChannelState(SPMI_DataIndex) * 1;
                                        }
                                    }
                                    else
                                    {
                                        SPMIFrame.HasMPLPrimary = true;
                                        int mpl_msb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 2);
                                        int mpl_2sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 4);
                                        int mpl_3sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 6);
                                        int mpl_lsb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 8);

                                        // The primary MPL field is four bits 2 edges apart. The
                                        // first set bit decides MPL, from 0 for the first position
                                        // to 3 for the last, and marks an ownership transfer.
                                        if (WfmManager.WfmEdgeBuffer[mpl_msb].GetChannelState(SPMI_DataIndex) == 1 ||
                                            WfmManager.WfmEdgeBuffer[mpl_2sb].GetChannelState(SPMI_DataIndex) == 1 ||
                                            WfmManager.WfmEdgeBuffer[mpl_3sb].GetChannelState(SPMI_DataIndex) == 1 ||
                                            WfmManager.WfmEdgeBuffer[mpl_lsb].GetChannelState(SPMI_DataIndex) == 1)
                                        {
                                            if (WfmManager.WfmEdgeBuffer[mpl_msb].GetChannelState(SPMI_DataIndex) == 1)
                                            {
                                                SPMIFrame.MPL = 0;
                                                SPMIFrame.HasOwnershipTranfer = true;
                                            }
                                            else if (WfmManager.WfmEdgeBuffer[mpl_2sb].GetChannelState(SPMI_DataIndex) == 1)
                                            {
                                                SPMIFrame.MPL = 1;
                                                SPMIFrame.HasOwnershipTranfer = true;
                                            }
                                            else if (WfmManager.WfmEdgeBuffer[mpl_3sb].GetChannelState(SPMI_DataIndex) == 1)
                                            {
                                                SPMIFrame.MPL = 2;
                                                SPMIFrame.HasOwnershipTranfer = true;
                                            }
                                            else if (WfmManager.WfmEdgeBuffer[mpl_lsb].GetChannelState(SPMI_DataIndex) == 1)
                                            {
                                                SPMIFrame.MPL = 3;
                                                SPMIFrame.HasOwnershipTranfer = true;
                                            }
                                        }
                                        if (!SPMIFrame.HasMPLBitsPrimary) //We need to check the second Mpl bits , as in RCS we have both primary and Secondary MPlL
                                        {
                                            // The secondary field begins 10 clock edges after the
                                            // primary one and uses the same layout: a high first
                                            // bit means an Sr bit with a 4-bit SlaveIdRCS.
                                            // Otherwise the first set MPL bit there replaces the
                                            // primary MPL value.
                                            ArbBPark = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 10);
                                            if (WfmManager.WfmEdgeBuffer[ArbBPark].GetChannelState(SPMI_DataIndex) == 1)
                                            {
                                                SPMIFrame.HasSr_bit = true;
                                                // RCS code 
                                                SPMIFrame.HasMPLSecondary = false;
                                                SPMIFrame.HasMPLBitsSecondary = false;
                                                int m_msb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 4);
                                                int m_2sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 8);
                                                int m_3sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 12);
                                                int m_lsb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 16);
                                                if (m_lsb != -1 && m_3sb != -1 && m_2sb != -1 && m_msb != -1)
                                                {
                                                    SPMIFrame.SlaveIdRCS = WfmManager.WfmEdgeBuffer[m_msb].GetChannelState(SPMI_DataIndex) * 8 +
                                                                           WfmManager.WfmEdgeBuffer[m_2sb].GetChannelState(SPMI_DataIndex) * 4 +
                                                                           WfmManager.WfmEdgeBuffer[m_3sb].GetChannelState(SPMI_DataIndex) * 2 +
                                                                           WfmManager.WfmEdgeBuffer[m_lsb].GetChannelState(SPMI_DataIndex) * 1;
                                                }
                                            }
                                            else
                                            {
                                                //  Get Secondary MPL ...
                                                SPMIFrame.HasMPLSecondary = true;
                                                mpl_msb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 2);
                                                mpl_2sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 4);
                                                mpl_3sb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 6);
                                                mpl_lsb = WfmManager.GetNextEdgeByCount(ArbBPark, SPMI_ClockIndex, 8);

                                                //  Verify the value and then assign the first non zero value to the port number
                                                if (WfmManager.WfmEdgeBuffer[mpl_msb].GetChannelState(SPMI_DataIndex) == 1 ||
                                                    WfmManager.WfmEdgeBuffer[mpl_2sb].GetChannelState(SPMI_DataIndex) == 1 ||
                                                    WfmManager.WfmEdgeBuffer[mpl_3sb].GetChannelState(SPMI_DataIndex) == 1 ||
                                                    WfmManager.WfmEdgeBuffer[mpl_lsb].GetChannelState(SPMI_DataIndex) == 1)
                                                {
                                                    if (WfmManager.WfmEdgeBuffer[mpl_msb].GetChannelState(SPMI_DataIndex) == 1)
                                                    {
                                                        SPMIFrame.MPL = 0;
                                                        SPMIFrame.HasOwnershipTranfer = true;
                                                    }
                                                    else if (WfmManager.WfmEdgeBuffer[mpl_2sb].GetChannelState(SPMI_DataIndex) == 1)
                                                    {
                                                        SPMIFrame.MPL = 1;
                                                        SPMIFrame.HasOwnershipTranfer = true;
                                                    }
                                                    else if (WfmManager.WfmEdgeBuffer[mpl_3sb].GetChannelState(SPMI_DataIndex) == 1)
                                                    {
                                                        SPMIFrame.MPL = 2;
                                                        SPMIFrame.HasOwnershipTranfer = true;

                                                    }
                                                    else if (WfmManager.WfmEdgeBuffer[mpl_lsb].GetChannelState(SPMI_DataIndex) == 1)
                                                    {
                                                        SPMIFrame.MPL = 3;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return IECRV;
        }

        private bool CheckBusPark(ref int ClkEdgeIdx, ref int DataEdgeIdx)
        {
            // bpark: clk = high , data = high
            //	reset  : clk = high , data = low
            bool success = false;
            if (ClkEdgeIdx != -1 && (ClkEdgeIdx + 1 < WfmManager.WfmEdgeBuffer.Count))
            {
                if (WfmManager.WfmEdgeBuffer[ClkEdgeIdx].GetChannelState(SPMI_ClockIndex) == 1)
                {
                    if (WfmManager.WfmEdgeBuffer[ClkEdgeIdx].GetChannelState(SPMI_DataIndex) == 1)
                    {
                        if (WfmManager.WfmEdgeBuffer[ClkEdgeIdx + 1].GetChannelState(SPMI_DataIndex) == 0)
                        {
                            success = true;
                            ClkEdgeIdx = WfmManager.GetNextEdge(ClkEdgeIdx, SPMI_ClockIndex);
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Gives the HasBP flag stored on the command packet. It is true for register-zero write,
        /// register read, bus ownership transfer and both DDB types, and false for every other
        /// type.
        /// </summary>
        private bool CommandBPC(eCMDTYPE cmd)
        {
            bool res = false;
            switch (cmd)
            {
                case eCMDTYPE.REG_ZERO_WRITE:
                case eCMDTYPE.REG_READ:
                case eCMDTYPE.TRFR_BUS_OWNERSHIP:
                case eCMDTYPE.DDB_MA_R:
                case eCMDTYPE.DDB_SL_R:
                    res = true;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Used when a frame has exactly one address packet. It returns true only for MASTER_READ
        /// and EXT_REG_READ.
        /// </summary>
        private bool AddressBPC(eCMDTYPE cmd)
        {
            bool res = false;
            switch (cmd)
            {
                case eCMDTYPE.MASTER_READ:
                case eCMDTYPE.EXT_REG_READ:
                    res = true;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Used for the last of several address packets. It returns true only for
        /// EXT_REG_READ_LONG.
        /// </summary>
        private bool ManyAddressBPC(eCMDTYPE cmd)
        {
            bool res = false;
            switch (cmd)
            {
                case eCMDTYPE.EXT_REG_READ_LONG:
                    res = true;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Counts set bits by clearing the lowest one on each step, and returns true when the count
        /// is odd. For example, 0b1011 gives 3 and returns true, while 0 returns false.
        /// </summary>
        public bool CheckOddParity(int data)
        {
            int count = 0;
            for (; data != 0; data = data & (data - 1))
                count++;

            if ((count & 0x01) != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Keeps the buffer entries from newStart to the end and drops the rest. For example,
        /// newStart 5 in a buffer of 12 leaves 7 entries. A newStart of 0 or -1 empties the buffer.
        /// When StopDecode is set, this also sets IsDecodeActive to false.
        /// </summary>
        private void ClearProcessedEdges(int newStart)
        {
            if (SessionConfiguration.StopDecode)
            {
                SessionConfiguration.IsDecodeActive = false;
            }
            List<DiscreteWaveForm> newWfmEdgeBuffer = new List<DiscreteWaveForm>();
            if (newStart > 0)
            {
                for (int i = newStart; i < WfmManager.WfmEdgeBuffer.Count; i++)
                {
                    newWfmEdgeBuffer.Add(WfmManager.WfmEdgeBuffer[i]);
                }
            }
            // The kept entries are copied into a new list first, then the existing buffer is
            // cleared and refilled. This keeps the WfmEdgeBuffer list object itself the same
            // rather than replacing it.
            WfmManager.WfmEdgeBuffer.Clear();
            WfmManager.WfmEdgeBuffer.AddRange(newWfmEdgeBuffer);
        }
    }
}
