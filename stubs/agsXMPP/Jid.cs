// Replaces the agsXMPP library's Jid: an XMPP address "user@server/resource".
namespace agsXMPP
{
    public class Jid
    {
        public Jid(string jid)
        {
            jid = jid ?? "";
            int slash = jid.IndexOf('/');
            string bare = slash >= 0 ? jid.Substring(0, slash) : jid;
            if (slash >= 0)
                Resource = jid.Substring(slash + 1);
            int at = bare.IndexOf('@');
            if (at >= 0)
            {
                User = bare.Substring(0, at);
                Server = bare.Substring(at + 1);
            }
            else
                Server = bare;
        }

        public string User { get; }
        public string Server { get; }
        public string Resource { get; }

        /// <summary>user@server without the resource.</summary>
        public string Bare => User == null ? Server : User + "@" + Server;

        public override string ToString() => Resource == null ? Bare : Bare + "/" + Resource;
    }
}
