// Stand-in for SecureBlackbox.XML (SBXMLCore, SBXMLTransform): the XML DOM over System.Xml and the transforms, written from its callers in this repository.
using System.Collections.Generic;
using System.Xml;

namespace SBXMLCore
{
    public class TElXMLDOMNode : SBUtils.TSBComponentBase
    {
        internal XmlNode No { get; set; }

        internal static TElXMLDOMNode Envolve(XmlNode no)
        {
            switch (no)
            {
                case null: return null;
                case XmlDocument d: return new TElXMLDOMDocument(d);
                case XmlElement e: return new TElXMLDOMElement { No = e };
                default: return new TElXMLDOMNode { No = no };
            }
        }

        public TElXMLDOMNode ParentNode => Envolve(No.ParentNode);

        public TElXMLDOMNode FindNode(string name, bool recursive)
        {
            var nos = recursive ? ((No as XmlDocument)?.DocumentElement ?? No)?.SelectNodes("descendant-or-self::*") : No.ChildNodes;
            foreach (XmlNode n in nos)
                if (n is XmlElement && (n.Name == name || n.LocalName == name)) return Envolve(n);
            return null;
        }
    }

    public class TElXMLDOMElement : TElXMLDOMNode
    {
        XmlElement Elemento => (XmlElement)No;
        public string InnerXML { get => Elemento.InnerXml; set => Elemento.InnerXml = value; }
        public string GetAttribute(string name) => Elemento.GetAttribute(name);
        public void SetAttribute(string name, string value) => Elemento.SetAttribute(name, value);
    }

    public class TElXMLDOMDocument : TElXMLDOMNode
    {
        XmlDocument Documento => (XmlDocument)No;

        public TElXMLDOMDocument() : this(new XmlDocument { PreserveWhitespace = true }) { }
        internal TElXMLDOMDocument(XmlDocument documento) => No = documento;

        public TElXMLDOMElement DocumentElement => (TElXMLDOMElement)Envolve(Documento.DocumentElement);

        public void LoadFromFile(string path) => Documento.Load(path);
        public void SaveToFile(string path) => Documento.Save(path);
    }
}

namespace SBXMLTransform
{
    /// <summary>
    /// The transform classes have no behaviour in this stub. The signer only checks an entry's type
    /// and keeps the enveloped-signature transform, while SecureBlackbox applies each transform in
    /// the chain.
    /// </summary>
    public class TElXMLTransform { }

    public class TElXMLEnvelopedSignatureTransform : TElXMLTransform { }

    public class TElXMLTransformChain : List<TElXMLTransform> { }
}
