// Replaces the agsXMPP library's client connection: XMPP over plain TCP (RFC 6120/6121 client side):
// stream, SASL PLAIN, resource bind, session, initial presence, roster request, keep-alive,
// sending stanzas and a reader thread that raises the events. StartTLS and legacy SSL are not
// offered: UseSSL and UseStartTLS are recorded only, so the server must allow plain
// authentication on an unencrypted stream.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
    public delegate void ObjectHandler(object sender);
    public delegate void XmppConnectionStateHandler(object sender, XmppConnectionState state);
    public delegate void ErrorHandler(object sender, Exception ex);
    public delegate void XmppElementHandler(object sender, Element e);
    public delegate void MessageHandler(object sender, Message msg);
    public delegate void IqHandler(object sender, IQ iq);
    public delegate void PresenceHandler(object sender, Presence pres);

    public enum XmppConnectionState
    {
        Disconnected, Connecting, Connected, Authenticating, Authenticated, Binding, StartingSession, SessionStarted
    }

    public class XmppClientConnection
    {
        private const string StreamsNs = "http://etherx.jabber.org/streams";
        private const string SaslNs = "urn:ietf:params:xml:ns:xmpp-sasl";
        private const string BindNs = "urn:ietf:params:xml:ns:xmpp-bind";
        private const string SessionNs = "urn:ietf:params:xml:ns:xmpp-session";

        private readonly object _writeLock = new object();
        private TcpClient _client;
        private Stream _stream;
        private Timer _keepAliveTimer;
        private volatile bool _closing;
        private bool _authenticated;
        private bool _sessionOffered;
        private string _province;

        public string Username { get; set; }
        public string Password { get; set; }
        public string Resource { get; set; }
        /// <summary>The XMPP domain.</summary>
        public string Server { get; set; }
        /// <summary>The host the socket connects to; Server when empty.</summary>
        public string ConnectServer { get; set; }
        public int Port { get; set; } = 5222;
        public int Priority { get; set; }
        public bool UseSSL { get; set; }
        public bool UseStartTLS { get; set; }
        public bool AutoPresence { get; set; } = true;
        public bool AutoRoster { get; set; } = true;
        /// <summary>
        /// This stub only records AutoAgents and sends no agents request after login, unlike
        /// agsXMPP, which asks the server for its agents when this is true.
        /// </summary>
        public bool AutoAgents { get; set; }
        public bool KeepAlive { get; set; } = true;
        /// <summary>Seconds between two keep-alive spaces.</summary>
        public int KeepAliveInterval { get; set; } = 120;
        /// <summary>No SRV lookup is made in any case: the socket goes to ConnectServer (or Server) and Port.</summary>
        public bool AutoResolveConnectServer { get; set; }

        public XmppConnectionState XmppConnectionState { get; private set; }

        public event ObjectHandler OnLogin;
        public event ObjectHandler OnClose;
        public event MessageHandler OnMessage;
        public event IqHandler OnIq;
        public event PresenceHandler OnPresence;
        public event XmppElementHandler OnAuthError;
        public event XmppElementHandler OnStreamError;
        public event ErrorHandler OnError;
        public event ErrorHandler OnSocketError;
        public event XmppConnectionStateHandler OnXmppConnectionStateChanged;

        /// <summary>Records the province named in the login reply; nothing in the connection depends on it.</summary>
        public void SetProvinceConfig(string province)
        {
            _province = province;
        }

        /// <summary>Connects and logs in on a background thread; the result comes as OnLogin or an error event.</summary>
        public void Open()
        {
            _closing = false;
            _authenticated = false;
            _sessionOffered = false;
            SetState(XmppConnectionState.Connecting);
            new Thread(Run) { IsBackground = true, Name = "xmpp reader" }.Start();
        }

        /// <summary>Ends the stream and the socket; OnClose follows from the reader thread.</summary>
        public void Close()
        {
            if (_stream == null)
                return;
            _closing = true;
            try { Write("</stream:stream>"); } catch (Exception) { }
            _client?.Close();
        }

        public void Send(Element e)
        {
            Write(e.ToString());
        }

        private void Write(string xml)
        {
            Stream stream = _stream;
            if (stream == null)
                throw new InvalidOperationException("not connected");
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            lock (_writeLock)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }

        private void SetState(XmppConnectionState state)
        {
            XmppConnectionState = state;
            OnXmppConnectionStateChanged?.Invoke(this, state);
        }

        private void OpenStream()
        {
            Write("<?xml version='1.0'?><stream:stream to='" + Escape(Server) + "' xmlns='jabber:client' xmlns:stream='" + StreamsNs + "' version='1.0'>");
        }

        private void Run()
        {
            try
            {
                _client = new TcpClient();
                _client.Connect(string.IsNullOrEmpty(ConnectServer) ? Server : ConnectServer, Port);
                _stream = _client.GetStream();
            }
            catch (Exception ex)
            {
                _client?.Close();
                _client = null;
                SetState(XmppConnectionState.Disconnected);
                OnSocketError?.Invoke(this, ex);
                return;
            }

            try
            {
                SetState(XmppConnectionState.Connected);
                OpenStream();
                var settings = new XmlReaderSettings { IgnoreWhitespace = true, CloseInput = false, DtdProcessing = DtdProcessing.Prohibit };
                bool open = true;
                while (open)
                {
                    // A new reader for every stream: the first one and the one after authentication.
                    XmlReader reader = XmlReader.Create(_stream, settings);
                    reader.MoveToContent();
                    bool restart = false;
                    while (!restart && reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == 0)
                            break;
                        if (reader.NodeType != XmlNodeType.Element || reader.Depth != 1)
                            continue;
                        XElement x;
                        // The subtree reader stops at the stanza's end, so nothing past it is awaited.
                        using (XmlReader sub = reader.ReadSubtree())
                            x = XElement.Load(sub);
                        restart = Handle(x);
                    }
                    open = restart;
                }
            }
            catch (Exception ex)
            {
                if (!_closing)
                {
                    if (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                        OnSocketError?.Invoke(this, ex);
                    else
                        OnError?.Invoke(this, ex);
                }
            }

            _keepAliveTimer?.Dispose();
            _keepAliveTimer = null;
            _stream = null;
            _client?.Close();
            _client = null;
            SetState(XmppConnectionState.Disconnected);
            OnClose?.Invoke(this);
        }

        /// <summary>Acts on one top-level element; true when the stream restarts (after authentication).</summary>
        private bool Handle(XElement x)
        {
            string ns = x.Name.NamespaceName, name = x.Name.LocalName;
            if (ns == StreamsNs && name == "features")
            {
                if (!_authenticated)
                {
                    XElement mechanisms = x.Element(XName.Get("mechanisms", SaslNs));
                    bool plain = mechanisms != null && mechanisms.Elements().Any(m => m.Value == "PLAIN");
                    // This stub logs in only with SASL PLAIN and throws when the server does not
                    // offer it, unlike agsXMPP, which can also use other mechanisms such as
                    // DIGEST-MD5.
                    if (!plain)
                        throw new InvalidOperationException("the server offers no SASL PLAIN authentication on this stream");
                    SetState(XmppConnectionState.Authenticating);
                    string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password));
                    Write("<auth xmlns='" + SaslNs + "' mechanism='PLAIN'>" + token + "</auth>");
                }
                else
                {
                    _sessionOffered = x.Element(XName.Get("session", SessionNs)) != null;
                    SetState(XmppConnectionState.Binding);
                    var iq = new IQ(IqType.set) { Id = "bind_1" };
                    iq.Query = new Element("bind", null, BindNs);
                    if (!string.IsNullOrEmpty(Resource))
                        iq.Query.AddChild(new Element("resource", Resource));
                    Send(iq);
                }
                return false;
            }
            if (ns == SaslNs && name == "success")
            {
                _authenticated = true;
                SetState(XmppConnectionState.Authenticated);
                OpenStream();
                return true;
            }
            if (ns == SaslNs && name == "failure")
            {
                OnAuthError?.Invoke(this, Element.FromXElement(x));
                Close();
                return false;
            }
            if (ns == StreamsNs && name == "error")
            {
                OnStreamError?.Invoke(this, Element.FromXElement(x));
                return false;
            }

            Element e = Element.FromXElement(x);
            if (e is IQ iqIn && iqIn.Id == "bind_1" && _authenticated && XmppConnectionState == XmppConnectionState.Binding)
            {
                if (iqIn.Type != IqType.result)
                    throw new InvalidOperationException("resource bind failed: " + iqIn);
                if (_sessionOffered)
                {
                    SetState(XmppConnectionState.StartingSession);
                    var session = new IQ(IqType.set) { Id = "session_1" };
                    session.Query = new Element("session", null, SessionNs);
                    Send(session);
                }
                else
                    LoggedIn();
            }
            else if (e is IQ sessionIq && sessionIq.Id == "session_1" && XmppConnectionState == XmppConnectionState.StartingSession)
            {
                if (sessionIq.Type != IqType.result)
                    throw new InvalidOperationException("session start failed: " + sessionIq);
                LoggedIn();
            }
            else if (e is Message message)
                OnMessage?.Invoke(this, message);
            else if (e is Presence presence)
                OnPresence?.Invoke(this, presence);
            else if (e is IQ iq)
                OnIq?.Invoke(this, iq);
            return false;
        }

        private void LoggedIn()
        {
            SetState(XmppConnectionState.SessionStarted);
            if (AutoRoster)
            {
                var roster = new IQ(IqType.get) { Id = "roster_1" };
                roster.Query = new Element("query", null, "jabber:iq:roster");
                Send(roster);
            }
            if (AutoPresence)
            {
                var presence = new Presence();
                presence.AddChild(new Element("priority", Priority.ToString()));
                Send(presence);
            }
            if (KeepAlive && KeepAliveInterval > 0)
                _keepAliveTimer = new Timer(_ => { try { Write(" "); } catch (Exception) { } }, null, KeepAliveInterval * 1000, KeepAliveInterval * 1000);
            OnLogin?.Invoke(this);
        }

        private static string Escape(string s)
        {
            return System.Security.SecurityElement.Escape(s ?? "");
        }
    }
}
