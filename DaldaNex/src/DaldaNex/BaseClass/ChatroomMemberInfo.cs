/*
 * Holds one chatroom member's identity, nickname and role for binding. Of its properties only
 * IsReMoving raises PropertyChanged, so later changes to ID, UserJID, Nick or UserRole don't
 * refresh a bound view.
 */
using System.ComponentModel;

namespace DaldaNex.BaseClass
{
    public class ChatroomMemberInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Strings start empty rather than null, and ID stays 0.
        /// </summary>
        public ChatroomMemberInfo()
        {
            Nick = "";
            UserJID = "";
            UserRole = "";
            IsReMoving = false;
        }

        public int ID
        {
            get;
            set;
        }
        public string UserJID { get; set; }
        public string Nick { get; set; }
        public string UserRole { get; set; }
        /// <summary>
        /// Returns the item itself, so a binding path can pass the whole member along.
        /// </summary>
        public ChatroomMemberInfo Member
        {
            get
            {
                return this;
            }
        }
        private bool _isReMoving;
        /// <summary>
        /// The setter notifies, so a bound view can follow removal progress.
        /// </summary>
        public bool IsReMoving
        {
            get
            {
                return _isReMoving;
            }
            set
            {
                _isReMoving = value;
                OnPropertyChanged("IsReMoving");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // can't cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
