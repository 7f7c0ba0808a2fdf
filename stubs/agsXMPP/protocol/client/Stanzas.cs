// Replaces the agsXMPP library's client stanzas: message, presence and iq.
using System;
using agsXMPP.protocol.Base;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
    public enum MessageType { normal, chat, groupchat, headline, error }

    public enum IqType { get, set, result, error }

    public class Message : Stanza
    {
        public Message() : base("message") { }

        /// <summary>The text of the body child; setting it replaces that child.</summary>
        public string Body
        {
            get { return SelectSingleElement("body")?.Value; }
            set
            {
                var body = SelectSingleElement("body");
                if (body != null)
                    RemoveChild(body);
                if (value != null)
                    AddChild(new Element("body", value));
            }
        }

        /// <summary>normal when the type attribute is absent.</summary>
        public MessageType Type
        {
            get { return Enum.TryParse(Attribute("type"), out MessageType t) ? t : MessageType.normal; }
            set { SetAttribute("type", value.ToString()); }
        }
    }

    public class Presence : Stanza
    {
        public Presence() : base("presence") { }
    }

    public class IQ : Stanza
    {
        public IQ() : base("iq") { }

        public IQ(IqType type) : this()
        {
            Type = type;
        }

        public IqType Type
        {
            get { return Enum.TryParse(Attribute("type"), out IqType t) ? t : IqType.get; }
            set { SetAttribute("type", value.ToString()); }
        }

        /// <summary>The payload: the iq's first child element. Setting it replaces that child.</summary>
        public Element Query
        {
            get { return FirstChild; }
            set
            {
                if (FirstChild != null)
                    RemoveChild(FirstChild);
                if (value != null)
                    AddChild(value);
            }
        }
    }
}
