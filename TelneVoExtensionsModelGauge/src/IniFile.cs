/*
 * Reads a device model from an INI-style text file and writes it to the device through HAL, or
 * reads the device back to check it against the file. The constructor parses every line into named
 * register/value pairs and, optionally, a table of hex words sized to the model register table.
 * WriteAndVerify runs a ProgressBoxWorker synchronously. Its handler holds a one-time flag from
 * the value-changed event tap, and a write-enable flag, while one of two write sequences runs; in
 * verify-only mode it runs the read-back check instead. The write sequences share the static
 * progress counter and remove each keyword they write from the pair list, so their final loop
 * writes only the pairs that are left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static TelneVo.Extensions.ModelGauge.ModelData;

using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge
{
    internal class IniFile
    {
        public string FilePath { get; private set; }
        /// <summary>
        /// Title and Device stay null unless the file has a TITLE or DEVICE key. The key match
        /// ignores case, but the value is kept as written after trimming.
        /// </summary>
        public string Title { get; private set; }
        public string Device { get; private set; }
        
        /// <summary>
        /// Holds the pairs in file order, one per key other than TITLE or DEVICE, and keeps
        /// duplicates. The write routines remove each pair they write by keyword, so this list
        /// shrinks during a write.
        /// </summary>
        private List<RegisterValuePair<int>> m_IniRegisterValuePairs = new List<RegisterValuePair<int>>();
        /// <summary>
        /// Holds the raw table words from lines starting with 0x. After construction it is either
        /// empty or exactly NumOfRegisters words long.
        /// </summary>
        private List<int> m_ModelData = new List<int>();

        /// <summary>
        /// Parses the whole file at once. A failure on any line stops construction with a
        /// FormatException that names the line number and the raw text.
        /// </summary>
        public IniFile(string filePath)
        {
            FilePath = filePath;
            int lineN = 0;
            
            foreach (string rawLine in File.ReadAllLines(FilePath))
            {
                lineN++;
                try
                {
                    // Everything after the first '#' or ';' is a comment, so a value cannot
                    // contain either character; for example, 'VEmpty = 0x1234 ; note' leaves
                    // 'VEmpty = 0x1234'.
                    string line = rawLine.Split(new char[] { '#', ';' })[0].Trim();
                    if (line.Length == 0)
                        continue;

                    // Only a line with exactly one '=' is a key/value pair. 'a=b=c' gives three
                    // tokens and falls to the table-word branch, where it is rejected because it
                    // does not start with 0x.
                    string[] tokens = line.Split(new char[] { '=' });
                    if (tokens.Length == 2)
                    {
                        string name = tokens[0].Trim();
                        string valueString = tokens[1].Trim();

                        if (name.InsensitivelyEquals("TITLE"))
                                Title = valueString;

                        else if (name.InsensitivelyEquals("DEVICE"))
                            Device = valueString;

                        else if (name.StartsWith("n"))
                        {
                            // A key beginning with a lowercase 'n' is resolved as an NV register
                            // alias, and every other key as a normal register alias. This test is
                            // case-sensitive, unlike the TITLE and DEVICE checks.
                            Register register = TranslateNVRegisterAlias(name, null, true);
                            // The register's sign bit picks the parser. A signed register accepts
                            // negative text, while an unsigned value is parsed and then cast to
                            // int.
                            if (register.HasSignBit)
                                m_IniRegisterValuePairs.Add(new RegisterValuePair<int>(register, valueString.ConvertSigned()));
                            else
                                m_IniRegisterValuePairs.Add(new RegisterValuePair<int>(register, (int)valueString.ConvertUnsigned()));
                        }
                        else
                        {
                            Register register = TranslateRegisterAlias(name, null, true);
                            if (register.HasSignBit)
                                m_IniRegisterValuePairs.Add(new RegisterValuePair<int>(register, valueString.ConvertSigned()));
                            else
                                m_IniRegisterValuePairs.Add(new RegisterValuePair<int>(register, (int)valueString.ConvertUnsigned()));
                        }
                    }
                    else
                    {
                        // A line without a single '=' must be a hex word starting with 0x in any
                        // case, and it is appended to the table in file order.
                        if (line.InsensitivelyPrefixed("0x"))
                        {
                            try { m_ModelData.Add((int)line.ConvertUnsigned()); }
                            catch { throw Exceptions.New<FormatException>("Invalid INI entry is found."); }
                        }
                        else
                            throw Exceptions.New<FormatException>("INI line format is invalid.", lineN, rawLine);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps every error from this line, including the inner FormatExceptions, so
                    // the message always carries the line number and the raw text.
                    throw Exceptions.New<FormatException>("At line {0} - \"{1}\".\r\n{2}", lineN, rawLine, ex.Message);
                }
            }

            // A table of exactly NumOfRegisters words is kept as it is, and an empty table means
            // the file is a short INI.
            if ((m_ModelData.Count != 0) && (m_ModelData.Count != NumOfRegisters))
            {
                // A larger table must be a whole number of rows NumOfColumns wide. Fewer than
                // NumOfRegisters words, or a partial last row, is rejected.
                if ((m_ModelData.Count < NumOfRegisters)
                    || (m_ModelData.Count.IsMultipleOf(NumOfColumns) == false))
                    throw Exceptions.New<Exception>("Invalid table size - {0} word(s).", m_ModelData.Count);

                // Drops the first row and keeps the next NumOfRegisters words. With NumOfRegisters
                // + NumOfColumns words, the leading row goes and all the rest stay; any rows
                // beyond that are discarded.
                m_ModelData = m_ModelData.Skip(ModelData.NumOfColumns).Take(ModelData.NumOfRegisters).ToList();
            }
        }

        #region Write INI Data

        /// <summary>
        /// Runs the load or the verify on a progress worker and blocks until it finishes. The
        /// worker's error is rethrown here, so HAL is notified only when no error occurred, on both
        /// the load and the verify-only path.
        /// </summary>
        public void WriteAndVerify(System.Windows.Forms.Form form, bool verifyOnly)
        {
            ProgressBoxWorker worker = new ProgressBoxWorker(form);
            worker.Caption = (verifyOnly ? "Verify" : "Load") +" Model";
            worker.Message = (verifyOnly ? "Verifying":"Loading") + " custom model from " + (Path.GetFileName(FilePath).EncloseDoubleQutoes());
            worker.ProgressDetails = "";
            worker.Cancellable = false;
            // The handlers get the file back through UserData and cast it, instead of using this.
            worker.UserData = this;
            worker.SetProgressBarBlockStyle(0, 100, 1);

            if (verifyOnly)
                worker.DoWork += onVerifyOnlyWorkerDo;
            else
                worker.DoWork += onWriteAndVerifyWorkerDo;
            worker.RunWorkerSync();

            if (worker.Error != null)
                throw worker.Error;

            HAL.NotifyModelDataLoaded();
        }

        public void VerifyFile()
        {
        }

        /// <summary>
        /// Worker handler for a load. The completion message is set only if writeAndVerify returns
        /// without throwing.
        /// </summary>
        private void onWriteAndVerifyWorkerDo(object sender, EventArgs e)
        {
            ProgressBoxWorker worker = (ProgressBoxWorker)sender;
            IniFile iniFile = (IniFile)worker.UserData;

            writeAndVerify(worker, iniFile, false);
            worker.CompleteProgress("All done successfully");
        }

        /// <summary>
        /// Worker handler for verify-only, which runs the same path with verifyOnly set to true.
        /// </summary>
        private void onVerifyOnlyWorkerDo(object sender, EventArgs e)
        {
            ProgressBoxWorker worker = (ProgressBoxWorker)sender;
            IniFile iniFile = (IniFile)worker.UserData;

            writeAndVerify(worker, iniFile, true);
            worker.CompleteProgress("All done successfully");
        }

        /// <summary>
        /// Holds the one-time flag from the value-changed event tap for the whole sequence,
        /// including the 1 s delay after writing. The write-enable flag is released before that
        /// delay.
        /// </summary>
        private static void writeAndVerify(ProgressBoxWorker worker, IniFile iniFile, bool verifyOnly)
        {
            using (HAL.ModelGaugeRegisters.ValueChangedEventTap().GetOneTimeFlag(null))
            {
                HAL.ModelGaugeRegisters.SetValueOvr(false);
                using (HAL.GetWriteEnableOneTimeFlag())
                    writeAndVerifyWhileWriteable(worker, iniFile, verifyOnly);
                Delay.Milliseconds(1000);
            }
        }

        /// <summary>
        /// Verify-only returns straight after the read-back check. A load waits for DNR to clear,
        /// writes one of the two sequences, then clears POR and BAT_DIS_OC.
        /// </summary>
        private static void writeAndVerifyWhileWriteable(ProgressBoxWorker worker, IniFile iniFile, bool verifyOnly)
        {
            if (verifyOnly)
            {
                verifyIni(worker, iniFile);
                return;
            }

            worker.UpdateProgress(0, "Start Load ...");
            Delay.Milliseconds(5);

            #region DNR bit checking
            // Polls DNR up to 27 times with 100 ms between reads, so the timeout is about 2.6 s;
            // wait 26 is the first value above 25.
            for (int wait = 0; ; wait++)
            {
                if (HAL.IsBitDeasserted("DNR_BIT", true))
                    break;

                if (wait > 25)
                    throw Exceptions.New<Exception>("Time out to wait for DNR bit clear.");
                Delay.Milliseconds(100);
            }
            #endregion

            #region POR and BAT_dis_OC bit
            Bit por = HAL.ResolveBit("POR_BIT");
            por.ReadDev();
            Bit batDisOc = HAL.ResolveBit("BAT_DIS_OC_BIT");
            batDisOc.ReadDev();
            #endregion

            #region Write INI
            // An empty table selects the short sequence, which writes named registers only.
            // Otherwise the full sequence runs, which also writes the model table.
            if (iniFile.m_ModelData.Any() == false)
            {
                // Maps the shared step counter to the bar at 4 percent per step from 14; for
                // example, step 5 shows 34. The value is not capped, so a file with many remaining
                // registers can pass 90 before the POR step.
                writeIniRegisters_shortINI(iniFile, (_progress, _message) =>
                    worker.UpdateProgress(14 + (4 * _progress), _message));
            }
            else
            {
                // Full-sequence steps are worth 3 percent each from 12; for example, step 20 shows
                // 72.
                writeIniRegisters_fullINI(iniFile, (_progress, _message) =>
                    worker.UpdateProgress(12 + (3 * _progress), _message));
            }
            #endregion
            
            #region Clear POR & BAT_dis_OC bit
            worker.UpdateProgress(90, "Clearing POR & BAT_dis_OC flag");
            // POR and BAT_DIS_OC are cleared only after all registers are written, so they stay
            // set if any earlier step throws.
            HAL.DeassertBit("POR_BIT", true);
            HAL.DeassertBit("BAT_DIS_OC_BIT", true);
            #endregion

            worker.UpdateProgress(100, "INI registers written");
        }

        /// <summary>
        /// Step counter shared by the write routines. Each call of writeRegister_INIValue or
        /// writeModelGaugeRegister, and each loop pass, adds one. Being static, it is shared across
        /// instances and is reset to 0 only at the end of a routine that completes.
        /// </summary>
        private static int progress = 0;

        /// <summary>
        /// Short sequence: with the HibCfg register zeroed, writes the named keywords in a fixed
        /// order, waits for the model refresh bit to clear, writes the remaining pairs, then
        /// restores HibCfg.
        /// </summary>
        private static void writeIniRegisters_shortINI(IniFile iniFile, Action<int, string> updateProgress)
        {
            // (1) Write HibCfg register = 0x0
            Register hibCfgRegister = HAL.ResolveBit("HIB_EN_BIT").Register;
            // HibCfg is read from the device first so that its value can be restored at the end.
            hibCfgRegister.ReadDev();
            int initHibCfg = hibCfgRegister.IntValue;
            hibCfgRegister.WriteDev(0);

            // (2) Write DesignCap
            writeRegister_INIValue(iniFile, "DesignCap", updateProgress);

            // (3) Write IchgTerm
            writeRegister_INIValue(iniFile, "IChgTerm", updateProgress);

            // (4) Write VEmpty
            writeRegister_INIValue(iniFile, "VEmpty", updateProgress);

            // (5) Clear RepCap
            writeModelGaugeRegister(iniFile, "RepCap", 0, updateProgress);

            // (6) Write LearnCFG
            writeRegister_INIValue(iniFile, "LearnCfg", updateProgress, true);

            // (7) Write FullSOCThr
            writeRegister_INIValue(iniFile, "FullSOCThr", updateProgress, true);

            // (8) Write ModelCFG
            writeRegister_INIValue(iniFile, "ModelCfg", updateProgress);

            // (9) Poll Refresh flag until cleared
            for (int wait = 0; ; wait++)
            {
                // Polls up to 27 times at 10 ms intervals, about 260 ms, before timing out.
                if (HAL.IsBitDeasserted("MDL_REFRESH_BIT", true))
                    break;

                if (wait > 25)
                    throw Exceptions.New<Exception>("Time out to wait for Model Refresh bit clear.");
                Delay.Milliseconds(10);
            }

            // (10) Write normal RCOMP0
            writeRegister_INIValue(iniFile, "nRComp0", updateProgress);

            // (11) Write normal TempCo
            writeRegister_INIValue(iniFile, "nTempCo", updateProgress);

            // (12) Write QRtable00, 10, 20, 30
            writeRegister_INIValue(iniFile, "QRTable00", updateProgress);
            // writeRegister_INIValue skips any keyword the file lacks, so these four writes happen
            // only for tables the file names.
            writeRegister_INIValue(iniFile, "QRTable10", updateProgress);
            writeRegister_INIValue(iniFile, "QRTable20", updateProgress, true);
            writeRegister_INIValue(iniFile, "QRTable30", updateProgress, true);

            // (14) Write remaining INI registers
            for (int i = 0; i < iniFile.m_IniRegisterValuePairs.Count; i++)
            {
                // Writes every pair not already consumed above, in file order. The cached value is
                // set and IniRegisterWritten is raised before the device write.
                Register register = iniFile.m_IniRegisterValuePairs[i].Register;
                int value = iniFile.m_IniRegisterValuePairs[i].Value;

                updateProgress(progress++, "Setting "+register.Name+" ...");
                register.IntValue = value;
                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(register));
                register.WriteDev();
            }

            // Restores the HibCfg value read at the start. This step is not reached if anything
            // earlier throws.
            hibCfgRegister.WriteDev(initHibCfg); // Restore
            progress = 0;
        }

        /// <summary>
        /// Full sequence, with HibCfg zeroed throughout: writes and reads back the model table,
        /// writes the named registers around the dPAcc and LoadModel handshakes, then writes
        /// Config2 and the remaining pairs.
        /// </summary>
        private static void writeIniRegisters_fullINI(IniFile iniFile, Action<int, string> updateProgress)
        {
            Register hibCfgRegister = HAL.ResolveBit("HIB_EN_BIT").Register;
            hibCfgRegister.ReadDev();
            int initHibCfg = hibCfgRegister.IntValue;
            hibCfgRegister.WriteDev(0);

            // (5) Clear RepCap
            writeModelGaugeRegister(iniFile, "RepCap", 0, updateProgress);

            // (11) Write model data
            updateProgress(progress++, "Writing model data ...");
            // Waits 200 ms after writing the table before reading it back.
            ModelData.WriteRegisters(iniFile.m_ModelData);
            Delay.Milliseconds(200);
            updateProgress(progress++, "Verifying model data ...");
            ModelData.ReadRegisters();
            int modelIndex = 0;
            // Compares the table in RegisterTable row order against the words in file order. The
            // first mismatch throws, which aborts the rest of the sequence.
            foreach (Register[] row in ModelData.RegisterTable)
            {
                foreach (Register item in row)
                {
                    if (item.IntValue != iniFile.m_ModelData[modelIndex++])
                    {
                        throw Exceptions.New<Exception>("IC table does not match.");
                    }
                }
            }

            // (12) Write DesignCap and FullCAPREP
            writeRegister_INIValue(iniFile, "DesignCap", updateProgress);
            writeRegister_INIValue(iniFile, "FullCapRep", updateProgress);

            // (13) Wait for dpacc bit set
            updateProgress(progress++, "Waiting for dPAcc bit set ...");
            // Asserts dPAcc and rechecks it after 2 ms, up to 5 attempts (wait 0 to 4), about 10
            // ms in total before the timeout.
            for (int wait = 0; ; wait++)
            {
                HAL.AssertBit("DPACC_BIT", true);
                Delay.Milliseconds(2);
                if (HAL.IsBitAsserted("DPACC_BIT", true))
                    break;

                if (wait > 3)
                    throw Exceptions.New<Exception>("Time out to wait for Model Refresh bit clear.");
            }

            // (14) Clear FullCAPNOM qualification flag
            Register nvCfgRegister = HAL.ModelGaugeNVRegisters[0x9];
            // Uses the cached value of NV register 0x9, not a fresh read. Masking with 0xFFFD
            // clears bit 1 and also any bits above 15; for example, 0x0003 becomes 0x0001.
            nvCfgRegister.WriteDev(nvCfgRegister.IntValue & 0xFFFD); // Clear the flag

            // (15) Write FullCAPNOM
            writeRegister_INIValue(iniFile, "FullCapNom", updateProgress);

            // (16) Write IchgTerm
            writeRegister_INIValue(iniFile, "IChgTerm", updateProgress);

            // (17) Write VEmpty
            writeRegister_INIValue(iniFile, "VEmpty", updateProgress);

            // (18) Write normal RCOMP0
            writeRegister_INIValue(iniFile, "nRComp0", updateProgress);

            // (19) Write normal TempCo
            writeRegister_INIValue(iniFile, "nTempCo", updateProgress);

            // (20) Write QRtable00, 10, 20, 30
            writeRegister_INIValue(iniFile, "QRTable00", updateProgress);
            writeRegister_INIValue(iniFile, "QRTable10", updateProgress);
            writeRegister_INIValue(iniFile, "QRTable20", updateProgress, true);
            writeRegister_INIValue(iniFile, "QRTable30", updateProgress, true);

            // (21) Write ModelCFG
            writeRegister_INIValue(iniFile, "ModelCfg", updateProgress);

            // (22) Write LearnCFG
            writeRegister_INIValue(iniFile, "LearnCfg", updateProgress, true);

            // (23) Write nRelaxCFG
            writeRegister_INIValue(iniFile, "nRelaxCFG", updateProgress, true);

            // (24) Write Config
            writeRegister_INIValue(iniFile, "Config", updateProgress, true);

            // (25) Write FullSOCThr
            writeRegister_INIValue(iniFile, "FullSOCThr", updateProgress, true);

            // Write MiscCfg
            writeRegister_INIValue(iniFile, "MiscCfg", updateProgress, true);

            // (26) Wait for LoadModel bit clear
            updateProgress(progress++, "Waiting for LoadModel bit clear ...");
            // Sets LoadModel on the device, then polls up to 27 times at 1 s intervals, about 26
            // s, until the device clears it.
            HAL.AssertBit("LDMDL_BIT", true);
            for (int wait = 0; ; wait++)
            {
                if (HAL.IsBitDeasserted("LDMDL_BIT", true))
                    break;

                if (wait > 25)
                    throw Exceptions.New<Exception>("Time out to wait for LoadModel bit clear.");
                Delay.Milliseconds(1000);
            }

            // (27) Write Config2
            writeRegister_INIValue(iniFile, "Config2", updateProgress, true);

            // Config2 above is written only after LoadModel clears. This loop then writes every
            // pair not consumed earlier, in file order.
            for (int i = 0; i < iniFile.m_IniRegisterValuePairs.Count; i++)
            {
                Register register = iniFile.m_IniRegisterValuePairs[i].Register;
                int value = iniFile.m_IniRegisterValuePairs[i].Value;

                updateProgress(progress++, "Setting "+register.Name+" ...");
                register.IntValue = value;
                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(register));
                register.WriteDev();
            }

            hibCfgRegister.WriteDev(initHibCfg); // Restore
            progress = 0;
        }

        /// <summary>
        /// Reads the model table and the file's registers back from the device and compares them
        /// with the file, writing nothing.
        /// </summary>
        private static void verifyIni(ProgressBoxWorker worker, IniFile iniFile)
        {
            worker.UpdateProgress(10, "Verifying model data ...");
            if (iniFile.m_ModelData.Any())
            {
                ModelData.ReadRegisters();
                // Flattens the table row by row and requires the same count and order as the
                // file's words, so a shorter or longer list also fails.
                if (!ModelData.RegisterTable.SelectMany(_row => _row).Select(_register => _register.IntValue).SequenceEqual(iniFile.m_ModelData))
                    throw Exceptions.New<Exception>("IC table does not match.");
            }

            worker.UpdateProgress(50, "Verifying INI registers ...");
            // Only pairs still in the list are checked. Keywords consumed by an earlier load
            // through this same object are no longer present.
            foreach (var pair in iniFile.m_IniRegisterValuePairs)
            {
                pair.Register.ReadDev();
                // The file value is masked with the register's BitMask() before comparing. For
                // example, if the mask is 0xFFFF, a file value of -1 is compared as 0xFFFF.
                if (pair.Register.IntValue != (pair.Value & pair.Register.BitMask()))
                    throw Exceptions.New<Exception>("{0} does not match.", pair.Register.Name);
            }
        }

        // Shortcut way. Register value is overriden.
        // Use for keyword that could be uniquely identified.
        private static void writeRegister_INIValue(IniFile iniFile, string keyword, Action<int, string> updateProgress, bool optinal = false)
        {
            // The step counter advances even when the file lacks the keyword; in that case nothing
            // is written.
            updateProgress(progress++, "Setting "+keyword+" ...");
            // Matching is by exact, case-sensitive register name. Only the first pair with that
            // name is used and removed, so a duplicate key is written again by the final loop.
            if (iniFile.m_IniRegisterValuePairs.Registers().Names().ToList().Contains(keyword))
            {
                RegisterValuePair<int> pair = iniFile.m_IniRegisterValuePairs.Where(x => x.Register.Name.Equals(keyword)).First();
                Register register = pair.Register;
                int value = pair.Value;

                register.IntValue = value;
                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(register));
                register.WriteDev();
                // Removing the pair stops the final loop of each sequence from writing it a second
                // time. The removal lasts for the life of this object.
                iniFile.m_IniRegisterValuePairs.Remove(pair);
            }
        }

        private static void writeModelGaugeRegister(IniFile iniFile, string keyword, int value, Action<int, string> updateProgress)
        {
            updateProgress(progress++, "Setting "+keyword+" ...");
            // Looks the register up by exact name among HAL.ModelGaugeRegisters, and First throws
            // if none matches. The value comes from the caller, not from the file.
            Register register = HAL.ModelGaugeRegisters.ToList().Where(x => x.Name.Equals(keyword)).First();
            register.IntValue = value;
            ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(register));
            register.WriteDev();
        }
        #endregion
        
        #region Write data

        /// <summary>
        /// Raised through ThreadTool.SafeInvoke with this object as the sender, just after a
        /// register's cached value is set and before it is written to the device.
        /// </summary>
        public event EventHandler<RegisterEventArgs> IniRegisterWritten;

        /// <summary>
        /// Writes all pairs, then sets LoadModel and waits for it, then clears POR. Progress for
        /// the pairs spans 0 to 80; for example, pair 5 of 10 shows 40. With writingDev false, only
        /// cached values and events change.
        /// </summary>
        private static void writeIniRegisters(IniFile iniFile, Action<int, string> updateProgress, bool writingDev)
        {
            Bit bPOR = HAL.ResolveBit("POR_BIT");
            Bit bLDMDL = HAL.ResolveBit("LDMDL_BIT");

            for (int i = 0; i < iniFile.m_IniRegisterValuePairs.Count; i++)
            {
                Register register = iniFile.m_IniRegisterValuePairs[i].Register;
                int value = iniFile.m_IniRegisterValuePairs[i].Value;
                
                updateProgress((80 * i) / iniFile.m_IniRegisterValuePairs.Count, "Setting "+register.Name+" ...");
                register.IntValue = value;
                // Registers holding POR or LDMDL still take the file value in cache, but they are
                // written in the steps below, after all other registers.
                if ((bPOR != null) && (bPOR.Register == register))
                    continue; // Skip POR. Done at end.
                if ((bLDMDL != null) && (bLDMDL.Register == register))
                    continue; // Skip LDMDL. Done at end.

                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(register));
                if (writingDev)
                    register.WriteDev();
            }

            updateProgress(80, "Waiting for LoadModel bit clear ...");
            if (bLDMDL != null)
            {
                HAL.AssertBit("LDMDL_BIT", false);
                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(bLDMDL.Register));
                if (writingDev)
                {
                    // Sets 0x20 in the cached register before writing it. The poll then allows 27
                    // reads at 200 ms intervals, about 5.2 s.
                    bLDMDL.Register.IntValue |= 0x20; // Set bit 5.
                    bLDMDL.Register.WriteDev();
                    for (int wait = 0; ; wait++)
                    {
                        if (HAL.IsBitDeasserted("LDMDL_BIT", true))
                            break;

                        if (wait > 25)
                            throw Exceptions.New<Exception>("Time out to wait for LoadModel bit clear.");
                        Delay.Milliseconds(200);
                    }
                }
            }

            updateProgress(90, "Clearing POR flag");
            if (bPOR != null)
            {
                // POR is cleared in cache and reported before any device write, and it is written
                // only when writingDev is true.
                HAL.DeassertBit("POR_BIT", false);
                ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(bPOR.Register));
                if (writingDev)
                    bPOR.Register.WriteDev();
            }

            updateProgress(100, "INI registers written");
        }

        // Rewriting for registers not initialized by ini. And ini specifying different value.
        private static void rewriteIniRegisters(IniFile iniFile, Action<int, string> updateProgress, bool writingDev) // rewriting:Basically, registers are writen when a change is detected by INFO_Changed callback. However, if a ini file is marked as shown above, including the register written should be re-written by INFO_Changed callback. In order to avoid this "recurse write", writingDev should be false.
        {
            // For each register in Rewritings that the file also sets, reapplies the file value,
            // and Single throws if the file names that register twice. Progress is 100 * i /
            // Rewritings.Length; for example, with 4 registers, index 2 shows 50.
            for (int i = 0; i < Rewritings.Length; i++)
            {
                Register rewriting = Rewritings[i];
                updateProgress((100 * i) / Rewritings.Length, "Resetting "+rewriting.Name+" ...");
                if (iniFile.m_IniRegisterValuePairs.Registers().Contains(rewriting))
                {
                    int value = iniFile.m_IniRegisterValuePairs.Single(_pair => _pair.Register == rewriting).Value;
                    rewriting.IntValue = value;
                    ThreadTool.SafeInvoke(iniFile.IniRegisterWritten, iniFile, new RegisterEventArgs(rewriting));
                    if (writingDev)
                        rewriting.WriteDev();
                }
            }
        }
        #endregion
    }
}
