/*
 * Holds the state of a tray balloon notification for binding: visibility, title, message, message
 * type and timeout. Each setter stores the value and reports the change through
 * NotifyPropertyChanged. The visibility setter also passes the new value to an optional callback,
 * so code that is not bound can react when the balloon is shown or hidden.
 */
using System;
using ProdigyFramework.ComponentModel;
using ProdigyFramework.Enums;
using System.Linq.Expressions;

namespace ProdigyCaptureTrayApplication.ViewModel
{
    public class BalloonNotificationViewModel : ViewModelBase
    {
        bool isBalloonVisible;
        string message;
        string title;
        TypeOfMessage messageType;
        int timeout;

        /// <summary>
        /// This is a public delegate field, not an event. It is checked for null before the call,
        /// so leaving it unset is allowed, and assigning it replaces any earlier handler.
        /// </summary>
        public Action<object, bool> OnBalloonVisibleChanged;
        public BalloonNotificationViewModel()
        {
            
        }

        public bool IsBalloonVisible
        {
            get
            {
                return isBalloonVisible;
            }
            set
            {
                // There is no equality check, so setting the same value again still notifies the
                // binding first and then calls the callback.
                isBalloonVisible = value;
                NotifyPropertyChanged(()=> this.IsBalloonVisible);
                if (OnBalloonVisibleChanged != null)
                {
                    OnBalloonVisibleChanged(this, value);
                }
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                NotifyPropertyChanged(()=> this.Message);
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                NotifyPropertyChanged(()=> this.Title);
            }
        }

        public TypeOfMessage MessageType
        {
            get
            {
                return messageType;
            }
            set
            {
                messageType = value;
                NotifyPropertyChanged(()=> this.MessageType);
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
                NotifyPropertyChanged(()=> this.Timeout);
            }
        }

    }
   
}
