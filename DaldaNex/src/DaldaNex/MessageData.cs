/*
 * Represents one chat message for display, carrying sender, recipient, content, type, direction
 * and delivery status. Only StatusDescribe, Status and SenderTime raise PropertyChanged, so
 * changes to any other property after binding do not reach the view. Assigning Status also
 * recomputes StatusDescribe through GetStatusDescribe, which keeps the displayed text tied to the
 * status value. ConvertToMessageRecord hands the object to Helper.MessageHelper to produce a
 * MessageRecord.
 */
using System.Windows;
using System.ComponentModel;

using System.Data.SQLite;



namespace DaldaNex
{
    /// <summary>
    /// 聊天记录
    /// </summary>
    public class MessageData:INotifyPropertyChanged
    {
        /// <summary>
        /// Drives the delivery text shown with a message, through GetStatusDescribe.
        /// </summary>
        public enum SendStatus
        {
            Unknown,
            HasSended,
            HasReceived,
            UnSuccessed,
            HasRead
        }

        public enum SendDirection
        {
            Unknown,
            Outing,
            Incoming
        }

        /// <summary>
        /// Values are positional, from NormalText at 0 to Shake at 21, so inserting a member shifts
        /// every later value; Unknown alone is pinned at 255.
        /// </summary>
        public enum ClientMessageType
        {
            NormalText,
            LinkText,
            Picture,
            VoicePicture,
            Location,
            P2PVoice,
            CompanyInfo,
            FlashPicture,
            SendFile,
            DynamicPicture,
            ChatroomNotify,
            FocuseNotify,
            StatusNotify,
            SystemNotify,
            Music,
            PublicAccountNotify,//公众账户通知
            AppNotify,
            Voice,
            PubPicAndText,
            ConfInvite,
            Video,
            Shake,
            Unknown = 255
        }

       

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// String fields start as string.Empty rather than null, so a new message shows empty
        /// values. ToAccount and QuestionId are auto-properties and start as null.
        /// </summary>
        private string _deviceType = string.Empty;
        private ClientMessageType _messageType = ClientMessageType.Unknown;
        private string _messageContent = string.Empty;
        private string _statusDescribe = string.Empty;

        private SendStatus _sendStatus = SendStatus.Unknown;
        private SendDirection _direction = SendDirection.Unknown;
        private string _sendAccount = string.Empty;

        private string _memberAccount = string.Empty;
        private string _senderName = string.Empty;
        private string _senderTime = string.Empty;
        private string _id = string.Empty;
        private string _enterCode = string.Empty;

        public bool IsChatroom { get; set; }//动态群人聊用到了

        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                _deviceType = value;
            }
        }

        public ClientMessageType MessageType
        {
            get { return _messageType; }
            set { _messageType = value; }
        }

        public string MessageContent
        {
            get { return _messageContent; }
            set { _messageContent = value; }
        }

        public string StatusDescribe
        {
            get { return _statusDescribe; }
            set
            {
                _statusDescribe = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StatusDescribe")); //支持 UI Update
                }
            }
        }

        public SendStatus Status
        {
            get { return _sendStatus; }
            set
            {
                _sendStatus = value;
                // StatusDescribe is reassigned before the Status event fires, so subscribers
                // receive StatusDescribe and then Status. Example: setting UnSuccessed stores the
                // status, sets StatusDescribe to the not-yet-delivered text and raises both
                // events.
                this.StatusDescribe = GetStatusDescribe(Status);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Status")); //支持 UI Update
                }
            }
        }

        public SendDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public string SendAccount
        {
            get { return _sendAccount; }
            set { _sendAccount = value; }
        }

        public string ToAccount { get; set; }

        public string MemberAccount
        {
            get { return _memberAccount; }
            set { _memberAccount = value; }
        }

        public string SenderName
        {
            get { return _senderName; }
            set { _senderName = value; }
        }

        public string SenderTime
        {
            get { return _senderTime; }
            set 
            {
                _senderTime = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SenderTime")); //支持 UI Update
                }
            }
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string EnterCode
        {
            get { return _enterCode; }
            set { _enterCode = value; }
        }

        /// <summary>
        /// Defaults to 1 for every new message; it is a plain int with no notification and is not
        /// tied to SendStatus.HasRead in this class.
        /// </summary>
        private int hasRead = 1;
        public int HasRead
        {
            set { hasRead = value; }
            get { return this.hasRead; }
        }


        //工作评价 ID 和 状态
        public string QuestionId { get; set; }
        public int QuestionState { get; set; }        // 0 未评 1 已评

        /// <summary>
        /// Returns the message itself, so a binding can reach the whole object through a property
        /// path.
        /// </summary>
        public MessageData Data
        {
            get { return this; }
        }
        //////////////////  事件处理函数  ///////////////

        private string GetStatusDescribe(SendStatus status)
        {
            // Starts empty, so any status without a case returns an empty string. Unknown and
            // HasRead fall through this way, while sent, delivered and not-yet-delivered each get
            // their own text.
            string result = string.Empty;
            switch (status)
            {
                case SendStatus.HasSended:
                    result = "已发送";
                    break;
                case SendStatus.HasReceived:
                    result = "送达";
                    break;

                case SendStatus.UnSuccessed:
                    result = "尚未送达";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Constructor of MessageData
        /// </summary>
        public MessageData()
        { }

        /// <summary>
        /// 消息文字
        /// </summary>
        public string msgtext
        {
            // Read-only alias for MessageContent, with no notification of its own.
            get { return MessageContent; }
        }

        public MessageRecord ConvertToMessageRecord()
        {
            // Conversion is delegated to Helper.MessageHelper, passing this message as the source.
            return Helper.MessageHelper.ConvertToMessageRecord(this);
        }
    }
}
