/*
 * Holds the persisted capture settings: link, trigger and stop packets as byte arrays, each null
 * until set or loaded, plus a capturing flag. Each setter notifies by property name. The tray view
 * model reads and writes this class with XmlSerializer, so its public properties become the
 * elements of the saved file.
 */
using ProdigyFramework.ComponentModel;

namespace ProdigyCaptureTrayApplication.ViewModel
{

    public class SettingsViewModel : ViewModelBase
    {         
        byte[] linkPacket = null;
        byte[] triggerPacket = null;

        byte[] stopPacket = null;
        bool isCapturing = false;

        public bool IsCapturing
        {
            get { return isCapturing; }
            set { isCapturing = value; NotifyPropertyChanged("IsCapturing"); }
        }
        
        public byte[] StopPacket
        {
            get { return stopPacket; }
            set { stopPacket = value; NotifyPropertyChanged("StopPacket"); }
        }
                
        public byte[] TriggerPacket
        {
            get { return triggerPacket; }
            set { triggerPacket = value; NotifyPropertyChanged("TriggerPacket"); }
        }

        public byte[] LinkPacket
        {
            get { return linkPacket; }
            set { linkPacket = value; NotifyPropertyChanged("LinkPacket"); }
        }       
    }
}
