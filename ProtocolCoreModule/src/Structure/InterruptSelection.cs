/*
 * View-model row pairing a display name with a selection flag; both setters only store the value
 * and raise no change notification.
 */
using DorvedexFramework.ComponentModel;

namespace ProtocolCoreModule.Structure
{
    public class InterruptSelection : ViewModelBase
    {
        private bool isSelected;
        private string name;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
            }
        }
        public string Name
        {
            get
            { return name; }
            set
            {
                name = value;
            }
        }
    }
}
