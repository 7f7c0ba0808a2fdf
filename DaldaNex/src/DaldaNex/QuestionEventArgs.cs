/*
 * Event data carrying an event type, description, operation type and message-center record.
 */
using System;

namespace DaldaNex
{
    public class QuestionEventArgs : EventArgs
    {
        public string Description { get; set; }

        public EventType Type;

        public string OperateType { get; set; }

        public MessageCenterRecord MessageRecord { get; set; }
    }
}
