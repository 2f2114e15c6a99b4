using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ProdigyFramework.Converters;
using ProtocolCoreModule.Structure;

namespace ProtocolCoreModule.Model
{
    /// <summary>
    /// Writes frames from the ResultHolder frame collection to a CSV file.
    /// </summary>
    internal class ReportGenerator
    {
        #region Protected methods

        /// <summary>
        /// Generates Report with the specified image inclusion preference. 
        /// </summary>
        /// <param name="incImage">True if the image is to be included in report else false</param>
        /// <param name="path">Location at which report is to be saved along with file name and file extension</param>
        protected internal eResponseFlag GenerateReport(string path, bool incImage = false, int startIndex = -1, int stopIndex = -1)
        {
            return GenerateCSV(path, startIndex, stopIndex);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Generates CSV file at the specified location
        /// </summary>
        /// <param name="path">Location at which report is to be saved along with file name and file extension</param>
        private eResponseFlag GenerateCSV(string path, int startIndex = -1, int stopIndex = -1)
        {
            var resultHolder = ResultHolder.GetInstance();
            var resultCollection = resultHolder.FrameCollection;
            // Check whether the driectory exists in path or not
            if (!Directory.Exists(new FileInfo(path).Directory.FullName))
            { return eResponseFlag.Directory_Not_Exist; }

            //If frame colllacetion does not contains any data then return operation failure
            if (resultCollection.Count() == 0)
            { return eResponseFlag.No_Result; }

            if (IsFileLocked(new FileInfo(path)))
            { return eResponseFlag.Task_Busy; }


            // Create start index and stop index in case of 
            // both indexes are equal to -1
            if (startIndex == -1 && stopIndex == -1)
            {
                // Both -1 selects every frame. Otherwise the range must satisfy
                // 0 <= start < stop <= count - 1. With 10 frames, (0, 9) exports all 10 and (1, 9)
                // exports 9, while (3, 3) is rejected.
                startIndex = 0;
                stopIndex = resultHolder.FrameCollection.Count() - 1;
            }
            // If both indexes have value 0, return
            else if (startIndex == 0 && stopIndex == 0)
            { return eResponseFlag.Invalid_Data; }
            // Check startIndex >= 0
            // Check stopIndex <= count - 1
            // Check stopIndex >= startIndex
            else if (startIndex < 0
                || stopIndex >= resultCollection.Count()
                || startIndex >= stopIndex)
            { return eResponseFlag.Invalid_Data; }


            // Wait blocks until the file is written. A throw inside the task rethrows here as an
            // AggregateException, so the Success below follows only a completed write. The task's
            // own result is discarded.
            Task.Factory.StartNew(() =>
            {
                // CSV FILE is selected
                var builder = new StringBuilder(); // To store CSV file
                // Column order must match the DataArray indexes below.
                var topRow = new string[] {
                    "S No",
                    "TIME STAMP",
                    "A Bit",
                    "SR Bit",
                    "SLAVE ID",
                    "MID",
                    "COMMAND",
                    "FREQUENCY",
                    "BYTECOUNT",
                    "REG ADDRESS",
                    "DATA",
                    "ERROR"
                };
                builder.AppendLine(string.Join(",", topRow));
                //CSV File is Generated
                for (var i = startIndex; i <= stopIndex; i++)
                {
                    string[] DataArray = new string[12];
                    DataArray[0] = resultCollection[i].Index.ToString();
                    DataArray[1] = (resultCollection[i].TimeStamp - ResultHolder.GetInstance().TriggerTime).ToEngineeringNotation().ToString().Replace(",", "") + "s";   // Remove "," because engineering notation seprator is "," and csv file seprator is also ","
                    DataArray[2] = resultCollection[i].HasA_bit.ToString();
                    DataArray[3] = resultCollection[i].HasSr_bit.ToString();
                    // -1 marks an absent value and prints "-". X2 pads to two hex digits, so 5
                    // prints 0x05.
                    DataArray[4] = resultCollection[i].SlaveIdBind == -1 ? "-" : "0x" + resultCollection[i].SlaveIdBind.ToString("X2");
                    DataArray[5] = resultCollection[i].MIDBind == -1 ? "-" : "0x" + resultCollection[i].MIDBind.ToString("X2");
                    DataArray[6] = resultCollection[i].Command.CmdType.ToString();
                    DataArray[7] = resultCollection[i].Frequency.FormatNumber(Units.kilo) + "Hz";
                    DataArray[8] = resultCollection[i].ByteCount == -1 ? "-" : "0x" + resultCollection[i].ByteCount.ToString("X2");
                    // X has no padding, so address 5 prints 0x5.
                    DataArray[9] = "0x" + resultCollection[i].IntAddress.ToString("X");
                    // Values are joined with spaces, so the cell adds no CSV delimiter. Null data
                    // leaves the cell empty.
                    DataArray[10] = resultCollection[i].Data == null ? "" : string.Join(" ", resultCollection[i].Data.Select(obj => string.Format("0x{0:X}", obj.Value)));
                    // Any recorded error type marks the frame as Error.
                    DataArray[11] = resultCollection[i].ErrorType.Count > 0 ? "Error" : "Pass";

                    builder.AppendLine(string.Join(",", DataArray));
                }
                File.WriteAllText(path, builder.ToString());
                // Set only after the file is written. A throw from WriteAllText skips it.
                SessionConfiguration.currentState = eCurrentState.Report_Generated;
                return eResponseFlag.Success;
            })
                .Wait();
            return eResponseFlag.Success;
        }

        /// <summary>
        /// Returns true if file is busy else false
        /// </summary>
        /// <param name="file">File whose busy status is to be checked</param>
        /// <returns></returns>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                // FileMode.OpenOrCreate opens an existing file without truncating it, or creates an
                // empty file at path if none exists. Only IOException counts as locked; other
                // exceptions propagate.
                stream = file.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                return true;
            }
            finally
            {
                // Closing releases the FileShare.None handle, which would otherwise make the later
                // WriteAllText fail.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }


        #endregion
    }
}
