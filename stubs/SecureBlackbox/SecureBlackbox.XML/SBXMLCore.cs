// Stand-in for SecureBlackbox.XML (SBXMLCore, SBXMLTransform): the XML DOM and transforms, written from its callers in this repository.
using System;
using System.Collections.Generic;

namespace SBXMLCore
{
    public class TElXMLDOMNode : SBUtils.TSBComponentBase
    {
        public TElXMLDOMNode ParentNode => throw new NotImplementedException();
    }

    public class TElXMLDOMElement : TElXMLDOMNode
    {
        public string InnerXML { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string GetAttribute(string name) => throw new NotImplementedException();
        public void SetAttribute(string name, string value) => throw new NotImplementedException();
    }

    public class TElXMLDOMDocument : TElXMLDOMNode
    {
        public TElXMLDOMElement DocumentElement => throw new NotImplementedException();
        public TElXMLDOMNode FindNode(string name, bool recursive) => throw new NotImplementedException();
    }
}

namespace SBXMLTransform
{
    public class TElXMLTransform { }

    public class TElXMLEnvelopedSignatureTransform : TElXMLTransform { }

    public class TElXMLTransformChain : List<TElXMLTransform> { }
}
