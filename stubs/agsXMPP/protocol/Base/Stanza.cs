// Replaces the agsXMPP library's common part of message, presence and iq.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.Base
{
    /// <summary>Base of message, presence and iq: the attributes they share.</summary>
    public abstract class Stanza : Element
    {
        internal const string ClientNamespace = "jabber:client";

        protected Stanza(string tag) : base(tag, null, ClientNamespace) { }

        public string Id
        {
            get { return Attribute("id"); }
            set { SetAttribute("id", value); }
        }

        public Jid From
        {
            get { return Attribute("from") == null ? null : new Jid(Attribute("from")); }
            set { SetAttribute("from", value?.ToString()); }
        }

        public Jid To
        {
            get { return Attribute("to") == null ? null : new Jid(Attribute("to")); }
            set { SetAttribute("to", value?.ToString()); }
        }
    }
}
