using System;
using System.ComponentModel;

namespace DaldaNex
{
    public class RedBagRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets every string property except Type and QuestionId to empty, and State to -1
        /// (unprocessed), so those two stay null; no event fires yet because nothing can have
        /// subscribed.
        /// </summary>
        public RedBagRecord()
        {
            this.Account = "";
            this.reciveTime = "";
            this.State = -1;
            this.QuestionCname = "";
            this.YwQuestionName = "";
            this.StateDesc = "";
        }

        /// <summary>
        /// Only the RedAmout, reciveTime and State setters raise this, so views bound to other
        /// properties won't refresh when they change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public string Type { get; set; }
        /// <summary>
        /// 接收红包的帐户
        /// </summary>
        public string Account { get; set; }
        private string _redAmount = string.Empty;
        /// <summary>
        /// 红包金额
        /// </summary>
        public string RedAmout { 
            get {
                return _redAmount;
            }
            set{
                _redAmount = value;
                if (PropertyChanged != null)
                {
                    // The name passed must match the property exactly, including the "RedAmout"
                    // spelling, or listeners bound to it won't update.
                    PropertyChanged(this, new PropertyChangedEventArgs("RedAmout"));
                }
            } 
        }
        /// <summary>
        /// Public field: writing it directly skips the change notification in reciveTime.
        /// </summary>
        public string _reciveTime;
        public string reciveTime
        {
            get
            {
                return _reciveTime;
            }
            set
            {
                _reciveTime = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("reciveTime"));
                }
            }
        }
        /// <summary>
        /// 领取哪一个答案的奖励
        /// </summary>
        public string QuestionId { get; set; }
        /// <summary>
        /// Public field: writing it directly skips the notification raised by State.
        /// </summary>
        public int _state;
		/// <summary>
		/// 是否处理（提现或充值）过，-1：表示未处理；1式表示处理过
		/// </summary>
		public int State {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("State"));
                }
            }
        }
        public string QuestionCname { get; set; }
        /// <summary>
        /// Set independently of State and raises no notification, so it can lag behind State.
        /// </summary>
        public string StateDesc { get; set; }
        private string _questionname = "";
        public string YwQuestionName
        {
            get
            {
                return _questionname;
            }
            set
            {
                _questionname = value;
            }
        }
        /// <summary>
        /// Returns this same instance, so a binding path can reach the whole record through a
        /// property.
        /// </summary>
        public RedBagRecord YwRedBag
        {
            get
            {
                return this;
            }

        }

    }
}
