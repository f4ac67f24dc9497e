// Stand-in for SecureBlackbox.XML (SBXMLSec, SBXMLSig, SBXMLAdESIntf, SBPGPKeys): XML-DSig signer, key infos, XAdES properties and PGP keys, written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;
using SBXMLCore;

namespace SBXMLSec
{
    public class TElRSAKeyMaterial : SBCrypto.TElKeyMaterial
    {
        public void LoadSecret(Stream stream, int count) => throw new NotImplementedException();
    }

    public class TElXMLKeyInfoData : SBUtils.TSBComponentBase { }

    public class TElXMLKeyInfoRSAData : TElXMLKeyInfoData
    {
        public TElXMLKeyInfoRSAData(bool ownKey) { }
        public TElRSAKeyMaterial RSAKeyMaterial { get; } = new TElRSAKeyMaterial();
    }

    public class TElXMLKeyInfoX509Data : TElXMLKeyInfoData
    {
        public TElXMLKeyInfoX509Data(bool ownCertificate) { }
        public SBX509.TElX509Certificate Certificate { get; set; }
        public bool IncludeKeyValue { get; set; }
        public int IncludeDataParams { get; set; }
    }

    public class TElXMLKeyInfoPGPData : TElXMLKeyInfoData
    {
        public TElXMLKeyInfoPGPData(bool ownKey) { }
        public SBPGPKeys.TElPGPCustomSecretKey SecretKey { get; set; }
    }

    public class TElXMLReference
    {
        public TElXMLDOMNode URINode { get; set; }
        public string URI { get; set; } = "";
        public SBXMLTransform.TElXMLTransformChain TransformChain { get; } = new SBXMLTransform.TElXMLTransformChain();
    }

    public class TElXMLReferenceList : List<TElXMLReference> { }
}

namespace SBXMLSig
{
    public class TElXMLSignature
    {
        public string SignaturePrefix { get; set; } = "ds";
    }

    public class TElXMLSigner : SBUtils.TSBComponentBase
    {
        public int SignatureType { get; set; }
        public int CanonicalizationMethod { get; set; }
        public int SignatureMethodType { get; set; }
        public int SignatureMethod { get; set; }
        public int MACMethod { get; set; }
        public SBXMLSec.TElXMLReferenceList References { get; set; }
        public string KeyName { get; set; } = "";
        public bool IncludeKey { get; set; }
        public SBXMLSec.TElXMLKeyInfoData KeyData { get; set; }
        public SBXMLAdESIntf.TElXAdESSigner XAdESProcessor { get; set; }
        public TElXMLSignature Signature { get; } = new TElXMLSignature();
        public void UpdateReferencesDigest() => throw new NotImplementedException();
        public void GenerateSignature() => throw new NotImplementedException();
        public void Save(ref TElXMLDOMNode node) => throw new NotImplementedException();
    }
}

namespace SBXMLAdESIntf
{
    public class TElXAdESSigPolicyId
    {
        public int IdentifierQualifier { get; set; }
    }

    public class TElXAdESPolicyId
    {
        public TElXAdESSigPolicyId SigPolicyId { get; } = new TElXAdESSigPolicyId();
    }

    public class TElXAdESSigner : SBUtils.TSBComponentBase
    {
        public int XAdESVersion { get; set; }
        public TElXAdESPolicyId PolicyId { get; } = new TElXAdESPolicyId();
        public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
        public bool IgnoreTimestampFailure { get; set; } = true;
        public SBCustomCertStorage.TElCustomCertStorage SigningCertificates { get; set; }
        public DateTime SigningTime { get; set; }
        public void Generate() => throw new NotImplementedException();
    }
}

namespace SBPGPKeys
{
    public class TElPGPCustomSecretKey : SBUtils.TSBComponentBase
    {
        public string Passphrase { get; set; } = "";
    }

    public class TElPGPSecretKey : TElPGPCustomSecretKey
    {
        public void LoadFromStream(Stream stream) => throw new NotImplementedException();
    }
}
