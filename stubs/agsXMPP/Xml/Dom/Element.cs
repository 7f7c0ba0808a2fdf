// Replaces the agsXMPP library's Element: a small XML element tree that serialises itself and
// is built from the stanzas the connection reads.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace agsXMPP.Xml.Dom
{
    public class Element
    {
        private readonly List<KeyValuePair<string, string>> _attributes = new List<KeyValuePair<string, string>>();
        private readonly List<Element> _children = new List<Element>();
        private string _text;

        public Element(string tag) : this(tag, null, null) { }

        public Element(string tag, string text) : this(tag, text, null) { }

        /// <summary>ns null or empty: the element takes its parent's namespace when serialised.</summary>
        public Element(string tag, string text, string ns)
        {
            TagName = tag;
            _text = string.IsNullOrEmpty(text) ? null : text;
            Namespace = string.IsNullOrEmpty(ns) ? null : ns;
        }

        public string TagName { get; }
        public string Namespace { get; }

        /// <summary>The text of the element and of its children, in order.</summary>
        public string Value
        {
            get
            {
                var sb = new StringBuilder(_text);
                foreach (var c in _children)
                    sb.Append(c.Value);
                return sb.ToString();
            }
            set { _text = value; }
        }

        public void SetAttribute(string name, string value)
        {
            RemoveAttribute(name);
            if (value != null)
                _attributes.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>null when the attribute is absent.</summary>
        public string Attribute(string name)
        {
            foreach (var a in _attributes)
                if (a.Key == name)
                    return a.Value;
            return null;
        }

        private void RemoveAttribute(string name)
        {
            _attributes.RemoveAll(a => a.Key == name);
        }

        public void AddChild(Element e)
        {
            _children.Add(e);
        }

        protected void RemoveChild(Element e)
        {
            _children.Remove(e);
        }

        protected Element FirstChild => _children.FirstOrDefault();

        /// <summary>The first child element with this tag (any namespace), or null.</summary>
        public Element SelectSingleElement(string tag)
        {
            return _children.FirstOrDefault(c => c.TagName == tag);
        }

        /// <summary>The first child element with this tag in this namespace, or null.</summary>
        public Element SelectSingleElement(string tag, string ns)
        {
            return _children.FirstOrDefault(c => c.TagName == tag && c.Namespace == ns);
        }

        /// <summary>The XML of the element.</summary>
        public override string ToString()
        {
            return ToXElement(XNamespace.None).ToString(SaveOptions.DisableFormatting);
        }

        private XElement ToXElement(XNamespace parentNs)
        {
            XNamespace ns = Namespace != null ? XNamespace.Get(Namespace) : parentNs;
            var x = new XElement(ns + TagName);
            foreach (var a in _attributes)
                x.SetAttributeValue(a.Key, a.Value);
            if (_text != null)
                x.Add(_text);
            foreach (var c in _children)
                x.Add(c.ToXElement(ns));
            return x;
        }

        /// <summary>Builds the tree of a received element; message, presence and iq become their stanza types.</summary>
        internal static Element FromXElement(XElement x)
        {
            string ns = x.Name.NamespaceName;
            Element e;
            if (x.Name.LocalName == "message" && ns == protocol.Base.Stanza.ClientNamespace)
                e = new protocol.client.Message();
            else if (x.Name.LocalName == "presence" && ns == protocol.Base.Stanza.ClientNamespace)
                e = new protocol.client.Presence();
            else if (x.Name.LocalName == "iq" && ns == protocol.Base.Stanza.ClientNamespace)
                e = new protocol.client.IQ();
            else
                e = new Element(x.Name.LocalName, null, ns);
            foreach (var a in x.Attributes())
                if (!a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None)
                    e._attributes.Add(new KeyValuePair<string, string>(a.Name.LocalName, a.Value));
            foreach (var node in x.Nodes())
            {
                if (node is XText t)
                    e._text += t.Value;
                else if (node is XElement c)
                    e._children.Add(FromXElement(c));
            }
            return e;
        }
    }
}
