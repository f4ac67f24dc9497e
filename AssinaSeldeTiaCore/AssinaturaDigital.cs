/*
 * Signs an XML document in place with an enveloped XMLDSig signature that carries XAdES data,
 * optionally with a time stamp from a configured server. Assinar signs the SL_TEXTO element. The
 * key comes either from a certificate that holds a private key or from the file set in KeyFile.
 * That file is tried in turn as an RSA secret key, then as a certificate through LoadCertificate,
 * then as a PGP secret key, rewinding the same stream before each attempt. KeyFile and Passphrase
 * are object state, so they must be set before Assinar when no usable certificate is passed.
 */
using System;
using System.IO;
using SBCustomCertStorage;
using SBHTTPSClient;
using SBHTTPTSPClient;
using SBPGPKeys;
using SBX509;
using SBXMLAdESIntf;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;
using SBXMLTransform;

namespace AssinaSeldeTiaCore
{
    public class AssinaturaDigital
    {
        /// <summary>
        /// Key file that Assinar opens only when no certificate with a private key is passed; while
        /// it stays empty, opening it fails and Assinar throws "Error: ...".
        /// </summary>
        private string _keyfile = "";
        /// <summary>
        /// Password used only by LoadCertificate for the PEM and PFX loaders; the RSA and PGP
        /// attempts always use an empty passphrase.
        /// </summary>
        private string _passphrase = "";
        /// <summary>
        /// Write-only setters: the values are read back only inside Assinar, so they must be set on
        /// the same instance before calling it.
        /// </summary>
        public string KeyFile { set { this._keyfile = value; } }
        public string Passphrase { set { this._passphrase = value; } }
        /// <summary>
        /// Signs FXMLDocument in place and returns true, or throws; the document is changed by the
        /// SL_FORMATO update and any generated Id even when signing later fails.
        /// </summary>
        public bool Assinar(ref TElXMLDOMDocument FXMLDocument, string RefUri, TElX509Certificate Certificate, AssinaSeldeTiaCore.DAO.ConfigInfo config)
        {
            bool retorno = true;
            TElXMLSigner assinador;
            TElXAdESSigner adesSigner = null;
            TElXMLKeyInfoRSAData RSAKey = null;
            TElXMLKeyInfoX509Data X509Key = null;
            TElXMLKeyInfoPGPData PGPKey = null;
            FileStream F;
            TElXMLDOMNode root;
            var Ref = new TElXMLReference();
            TElXMLReferenceList xmlRefList;
            TElHTTPSClient httpsclient = null;
            TElHTTPTSPClient tspclient = null;
            TElXMLDOMNode ANode = null;
            var certCollection = new TElMemoryCertStorage();

            xmlRefList = new TElXMLReferenceList();
            ((TElXMLDOMElement)FXMLDocument.FindNode("SL_FORMATO", true)).InnerXML = "XSIGN";
            ANode = FXMLDocument.FindNode("SL_TEXTO", true);
            Ref.URINode = ANode;
            var elem = (TElXMLDOMElement)ANode;
            // Picks the reference URI: an existing Id "abc" gives "#abc"; an element whose parent
            // is the document itself gives "" (the whole document); any other element first gets a
            // random numeric Id.
            if (elem.GetAttribute("Id") != "")
            {
                Ref.URI = "#" + elem.GetAttribute("Id");
            }
            else
            {
                if (elem.ParentNode is TElXMLDOMDocument)
                {
                    Ref.URI = "";
                }
                else
                {
                    // The random value is written as decimal text, e.g. 123456 becomes Id "123456"
                    // and URI "#123456"; the Id is added to the caller's document.
                    elem.SetAttribute("Id", SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(uint.MaxValue)));
                    Ref.URI = "#" + elem.GetAttribute("Id");
                }
            }
            // The enveloped-signature transform is needed because the signature is saved inside
            // this same element, so it has to be left out of its own digest.
            Ref.TransformChain.Add(new TElXMLEnvelopedSignatureTransform());
            xmlRefList.Add(Ref);
            assinador = new TElXMLSigner();

            try
            {
                assinador.SignatureType = 4;
                assinador.CanonicalizationMethod = 1;
                assinador.SignatureMethodType = 0;
                assinador.SignatureMethod = 2;
                assinador.MACMethod = 1;
                assinador.References = xmlRefList;
                assinador.KeyName = "";
                assinador.IncludeKey = true;
                // A certificate that reports a private key is used directly and the key file is
                // never opened.
                if (Certificate != null && Certificate.PrivateKeyExists)
                {
                    X509Key = new TElXMLKeyInfoX509Data(false);
                    X509Key.Certificate = Certificate;
                    X509Key.IncludeKeyValue = false;
                    X509Key.IncludeDataParams = 8;
                    assinador.KeyData = X509Key;
                }
                else
                {
                    // Fallback: the key file is probed in a fixed order, and every holder object
                    // is created up front so the checks below can read its state.
                    RSAKey = new TElXMLKeyInfoRSAData(true);
                    RSAKey.RSAKeyMaterial.Passphrase = "";
                    X509Key = new TElXMLKeyInfoX509Data(true);
                    PGPKey = new TElXMLKeyInfoPGPData(true);
                    X509Key.IncludeKeyValue = false;
                    X509Key.IncludeDataParams = 8;
                    try
                    {
                        F = new FileStream(this._keyfile, FileMode.Open, FileAccess.Read);
                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Error: " + exc.Message);
                    }

                    // A load failure is swallowed on purpose; SecretKey then stays false, which is
                    // what triggers the certificate attempt.
                    try
                    {
                        RSAKey.RSAKeyMaterial.LoadSecret(F, 0);
                    }
                    catch
                    {
                        // ignored
                    }

                    if (!RSAKey.RSAKeyMaterial.SecretKey)
                    {
                        // The failed RSA read advanced the stream, so it is rewound before the
                        // certificate format is detected.
                        F.Position = 0L;
                        LoadCertificate(F, _passphrase, X509Key);
                    }

                    // PGP is tried only when neither an RSA public key nor a certificate came out
                    // of the file; a failed PGP load leaves SecretKey null as the "not found"
                    // marker.
                    if (!RSAKey.RSAKeyMaterial.PublicKey && X509Key.Certificate == null)
                    {
                        F.Position = 0L;
                        PGPKey.SecretKey = new TElPGPSecretKey();
                        PGPKey.SecretKey.Passphrase = "";
                        try
                        {
                            ((TElPGPSecretKey)PGPKey.SecretKey).LoadFromStream(F);
                        }
                        catch
                        {
                            PGPKey.SecretKey = null;
                        }
                    }

                    // The key material is already in memory at this point, so closing the file
                    // here does not affect signing.
                    F.Close();
                    // Priority is RSA secret key, then certificate, then PGP key; for example, a
                    // PFX file fails the RSA read and ends up as X509Key.
                    if (RSAKey.RSAKeyMaterial.SecretKey)
                    {
                        assinador.KeyData = RSAKey;
                    }
                    else if (X509Key.Certificate != null)
                    {
                        assinador.KeyData = X509Key;
                    }
                    else if (PGPKey.SecretKey != null)
                    {
                        assinador.KeyData = PGPKey;
                    }
                    else
                    {
                        throw new Exception("Chave não carregada.");
                    }
                }
                if (retorno)
                {
                    // XAdES properties are attached through the signer's processor, so they are
                    // produced during the signature steps below.
                    adesSigner = new TElXAdESSigner();
                    assinador.XAdESProcessor = adesSigner;
                    adesSigner.XAdESVersion = 3;
                    adesSigner.PolicyId.SigPolicyId.IdentifierQualifier = 1;

                    // With time stamping on, the stamp request is sent over HTTP(S) to the
                    // configured URL with a SHA-256 digest; IgnoreTimestampFailure set to false
                    // lets a failed stamp fail the signing.
                    if (config.UsaCarimboTempo)
                    {
                        tspclient = new TElHTTPTSPClient();
                        httpsclient = new TElHTTPSClient();
                        tspclient.HTTPClient = httpsclient;
                        tspclient.URL = config.CarimboTempoUrl;
                        tspclient.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                        adesSigner.TSPClient = tspclient;
                        adesSigner.IgnoreTimestampFailure = false;
                    }
                    // Only the certificate path adds a signing certificate; with an RSA or PGP key
                    // the collection stays empty.
                    if (X509Key.Certificate != null)
                        certCollection.Add(X509Key.Certificate, false);
                    adesSigner.SigningCertificates = certCollection;


                    adesSigner.SigningTime = DateTime.UtcNow;
                    // Order matters: XAdES data is generated first, then the reference digests,
                    // then the signature value; Prefix is cleared after GenerateSignature and
                    // before Save, so elements are written without a namespace prefix.
                    adesSigner.Generate();
                }
                assinador.UpdateReferencesDigest();
                assinador.GenerateSignature();
                assinador.Signature.SignaturePrefix = "";
                // The signature is saved under SL_TEXTO itself; a document node is swapped for its
                // root element.
                root = ANode;
                if (root is TElXMLDOMDocument)
                {
                    root = ((TElXMLDOMDocument)root).DocumentElement;
                }
                try
                {
                    assinador.Save(ref root);
                }
                catch (Exception ex)
                {
                    // The save failure is rethrown with the inner message and stack trace folded
                    // into the text, because the inner exception itself is not kept.
                    throw new Exception(string.Format("Falha ao gravar dados assinados. ({0},{1})", ex.Message, ex.StackTrace));
                }

                return true;
            }
            finally
            {
                // Runs on success and on every throw above, releasing the signer, the XAdES
                // processor, the TSP client and the key holders.
                assinador.Dispose();
                adesSigner?.Dispose();
                tspclient?.Dispose();
                X509Key?.Dispose();
                PGPKey?.Dispose();
            }
        }
        /// <summary>
        /// Fills X509KeyData.Certificate from the stream, or leaves it null when the format is
        /// unknown or loading throws, which Assinar reads as "no certificate".
        /// </summary>
        private void LoadCertificate(FileStream F, string Password, TElXMLKeyInfoX509Data X509KeyData)
        {
            X509KeyData.Certificate = new TElX509Certificate();
            try
            {
                // Detection reads from the stream, so it is rewound before the chosen loader
                // starts.
                int FormatDetected = TElX509Certificate.DetectCertFileFormat(F);
                F.Position = 0L;
                switch (FormatDetected)
                {
                    case 1:
                        {
                            X509KeyData.Certificate.LoadFromStream(F, 0);
                            break;
                        }

                    case 2:
                        {
                            X509KeyData.Certificate.LoadFromStreamPEM(F, Password, 0);
                            break;
                        }

                    case 3:
                        {
                            X509KeyData.Certificate.LoadFromStreamPFX(F, Password, 0);
                            break;
                        }

                    // A format code other than 1, 2 or 3 drops the empty certificate object, so
                    // the caller goes on to try PGP.
                    default:
                        {
                            X509KeyData.Certificate.Dispose();
                            X509KeyData.Certificate = null;
                            break;
                        }
                }
            }
            catch
            {
                // Wrong passwords and corrupt data land here as well and end the same way as an
                // unknown format.
                X509KeyData.Certificate.Dispose();
                X509KeyData.Certificate = null;
            }
        }
    }
}
