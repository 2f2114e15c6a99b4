/*
 * Keeps the captured protocol frames in an observable collection that a WPF view can read,
 * together with statistics, PICS result tables, trigger state and a device event log. The
 * constructor builds the collection and then a default view that shares the class's static lock
 * with WPF. AddToResult numbers each frame in arrival order under that lock. It then captures the
 * first frame whose time window covers the armed trigger time. Reset empties everything and
 * restarts the numbering. GetInstance creates one shared object on its first call.
 */
using ProtocolCoreModule.Structure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace ProtocolCoreModule.Model
{
    public class ResultHolder : ProdigyFramework.ComponentModel.ViewModelBase
    {
        //Singleton to maintain only Instance 
        public static ResultHolder _instance = null;
        /// <summary>
        /// Static, so every instance locks on the same object; it is also handed to WPF so bindings
        /// read FrameCollection under this lock.
        /// </summary>
        private static Object lockerobj = new Object();
        /// <summary>
        /// Next Index that AddToResult assigns; only AddToResult advances it, and Reset sets it
        /// back to zero.
        /// </summary>
        int indexer = 0;

        public static DateTime LastUpdateTime;
        ObservableCollection<FrameStructure> _ResultCollection;
        ICollectionView frameView;
        
        double frequencyForPICS = 0;

        private Dictionary<string, Tuple<String, bool>> pICSMasterResultCollection = new Dictionary<string, Tuple<String, bool>>();
        private Dictionary<string, Tuple<String, bool>> pICSRCSResultCollection = new Dictionary<string, Tuple<String, bool>>();
        private Dictionary<string, Tuple<String, bool>> pICSSlaveResultCollection = new Dictionary<string, Tuple<String, bool>>();

        StatisticsRepository _statistics;
        bool readBufferEnable = false;
        byte[] readBufferData = null;
        /// <summary>
        /// Arms the trigger search in AddToResult, which clears it once a matching frame is found.
        /// </summary>
        bool triggerset = false;
        string status;
        private double _LastRecordTime;
        private FrameStructure _TriggerPacket;
        double triggerTime = 0;

        public ResultHolder()
        {
            // The collection must exist before CreateFrameView, which registers and wraps this
            // exact object.
            FrameCollection = new ObservableCollection<FrameStructure>();
            _statistics = new StatisticsRepository();
            DeviceEventLog = new List<string>();
            try
            {
                // If this throws, frameView stays null and FramecollectionView returns null.
                CreateFrameView();
            }
            catch (Exception)
            {
                // No WPF here (as under Mono): the frames are kept without a view.
            }
        }

        /// <summary>
        /// NoInlining keeps the WPF calls in their own method, so a failure to load those types
        /// happens when it is called inside the constructor's try, not when the constructor itself
        /// is compiled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateFrameView()
        {
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(FrameCollection, ResultHolder.lockerobj);
            frameView = CollectionViewSource.GetDefaultView(FrameCollection);
        }


        /// <summary>
        /// Creates the instance lazily on the first call; later calls return that same object.
        /// </summary>
        public static ResultHolder GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ResultHolder();
            }
            return _instance;
        }


        

        public ObservableCollection<FrameStructure> FrameCollection
        {
            get { return _ResultCollection; }
            set
            {
                _ResultCollection = value;
                RaisePropertyChanged("FrameCollection");
            }
        }
        /// <summary>
        /// Returns the default view built in the constructor, or null when it could not be created.
        /// </summary>
        public ICollectionView FramecollectionView
        {
            get { return frameView; }
            set
            {
            }
        }

        public Dictionary<string, Tuple<String, bool>> PICSMasterResultCollection
        {
            get { return pICSMasterResultCollection; }
            set
            {
                pICSMasterResultCollection = value;
                RaisePropertyChanged("PICSMasterResultCollection");
            }
        }
        public Dictionary<string, Tuple<String, bool>> PICSRCSResultCollection
        {
            get { return pICSRCSResultCollection; }
            set
            {
                pICSRCSResultCollection = value;
                RaisePropertyChanged("PICSRCSResultCollection");
            }
        }
        public Dictionary<string, Tuple<String, bool>> PICSSlaveResultCollection
        {
            get { return pICSSlaveResultCollection; }
            set
            {
                pICSSlaveResultCollection = value;
                RaisePropertyChanged("PICSSlaveResultCollection");
            }
        }

        public double FrequencyForPICS
        {
            get { return frequencyForPICS; }
            set
            {
                frequencyForPICS = value;
                RaisePropertyChanged("FrequencyForPICS");
            }
        }

        public StatisticsRepository Statistics
        {
            get { return _statistics; }
            set
            {
                _statistics = value;
                RaisePropertyChanged("Statistics");
            }
        }

        

        public bool ReadBufferEnable
        {
            get { return readBufferEnable; }
            set
            {
                readBufferEnable = value;
                RaisePropertyChanged("ReadBufferEnable");
            }
        }

        public byte[] ReadBufferData
        {
            get { return readBufferData; }
            set
            {
                readBufferData = value;
                RaisePropertyChanged("ReadBufferData");
            }
        }

        public bool Triggerset
        {
            get { return triggerset; }
            set
            {
                triggerset = value;
                RaisePropertyChanged("Triggerset");
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        public double LastRecordTime
        {
            get { return _LastRecordTime; }
            set
            {
                _LastRecordTime = value;
                RaisePropertyChanged("LastRecordTime");
            }
        }


        public FrameStructure TriggerPacket
        {
            get { return _TriggerPacket; }
            set
            {
                _TriggerPacket = value;
                RaisePropertyChanged("TriggerPacket");
            }
        }

        public double TriggerTime
        {
            get { return triggerTime; }
            set
            {
                triggerTime = value;
                RaisePropertyChanged("TriggerTime");
            }
        }
        /// <summary>
        /// Created empty by the constructor and emptied again by Reset.
        /// </summary>
        public List<string> DeviceEventLog;
        /// <summary>
        /// Restores the state of a fresh capture: the next frame given to AddToResult receives
        /// Index 0 and the trigger is disarmed.
        /// </summary>
        public void Reset()
        {
            FrameCollection.Clear();
            Statistics.Reset();
            Triggerset = false;
            Status = "";
            TriggerTime = 0;
            TriggerPacket = null;
            DeviceEventLog.Clear();
            Triggerset = false;
            indexer = 0;
        }

        /// <summary>
        /// Appends under the shared lock but leaves the frame's Index unchanged and does not
        /// advance the counter.
        /// </summary>
        public void AddFrame(FrameStructure frame)
        {
            lock (lockerobj)
            {
                FrameCollection.Add(frame);
            }
        }

        public void PushBuffer()
        {
        }

        public void AddToResult(FrameStructure frame)
        {
            lock (lockerobj)
            {
                // Index and insertion happen under one lock, so the numbering follows the list
                // order; after Reset, three frames get 0, 1 and 2.
                frame.Index = indexer;
                indexer++;
                FrameCollection.Add(frame);
            }
            // Inclusive window check: with TriggerTime 5.0, a frame spanning 4.8 to 5.2 matches,
            // and so does one whose StopTime is exactly 5.0. Clearing Triggerset means only the
            // first matching frame becomes TriggerPacket.
            if (TriggerTime >= frame.TimeStamp && TriggerTime <= frame.StopTime && Triggerset)
            {
                TriggerPacket = frame;
                Triggerset = false;
            }
        }
    }

}
