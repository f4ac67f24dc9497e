/*
 * Checks and loads X.509 certificates for signing and turns validator codes and PFX load codes
 * into Portuguese messages. ValidaCertificado first runs chain validation against the Windows
 * certificate stores, with CRL and OCSP checks off. It then checks, in order, version 3 or above,
 * an end-entity certificate, both digital-signature and non-repudiation key usage, and at least
 * one CRL distribution point. The first failure writes its reason to the caller's StringBuilder
 * and returns false. CarregaCertificado obtains the certificate either from a PFX file, with codes
 * mapped by ErroLoadFromFileAuto, or from the selected row of a ListView.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SBX509;
using SBUtils;
using SBX509Ext; 

using SBCertValidator;
using SBHTTPCRL;
using SBHTTPOCSPClient;

namespace AssinaSeldeTiaCore
{
    public class CertificadoUtils
    {

        /// <summary>
        /// Returns true only when every check passes, or when the user accepts a certificate whose
        /// failure text mentions OCSP; sMsg is cleared first, so it holds only this call's result.
        /// </summary>
        public static bool ValidaCertificado(TElX509Certificate certificate, ref System.Text.StringBuilder sMsg)
        {

            // The HTTP CRL and OCSP factories are registered on every call, before the validator
            // is built.
            SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
            SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();

            sMsg.Clear();
            TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
            TElX509CertificateValidator val = new TElX509CertificateValidator();


            // Chain building uses the Windows certificate stores of the current machine and user.
            val.InitializeWinStorages();

            // Revocation lookups are switched off here, so a revoked certificate passes this step
            // unless the validator reports it by other means.
            val.CheckCRL = false;
            val.CheckOCSP = false; 
            val.ForceCompleteChainValidationForTrusted = false;

            int Reason = 0;
            val.Validate(certificate, ref Validity, ref Reason);

            // The text from retornaValidity combines a validity line and a reason line, separated
            // by a newline.
            if (Validity != TSBCertificateValidity.cvOk)
            {
                var validateString = retornaValidity(Validity, Reason);
                sMsg.Append("O certificado '");
                sMsg.Append(certificate.SubjectName.CommonName);
                sMsg.Append("' possui inconformidades. ");
                sMsg.AppendLine(validateString);

                //caso o erro seja por opção, permite que o usuario continue e use o certificado.
                if (validateString.Contains("OCSP"))
                {
                    sMsg.AppendLine("Deseja utilizá-lo assim mesmo ?");
                    // Only reason 256 yields text containing "OCSP"; for example, a failure with
                    // Reason 256 asks the user, and answering Yes returns true with the caller's
                    // builder replaced by an empty one, since sMsg is passed by ref.
                    if (MessageBox.Show(sMsg.ToString(), "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        sMsg = new System.Text.StringBuilder();
                        return true;
                    }
                }
                return false;
            }

            // Version is checked only after validation succeeded; each later check also returns at
            // its first failure, so only one reason is ever reported.
            if (certificate.Version < 3)
            {
                sMsg.Append("A versão do certificado '");
                sMsg.Append(certificate.SubjectName.CommonName);
                sMsg.Append("' é menor que Versão 3");
                return false;
            }
            bool isEndEntityCert = false;
            bool hasDigitalSignatureAndNonRepudiationKeyUsageFlags = false;
            bool hasCRLDistributionPoints = false;


            TElCertificateExtensions Extensions;

            Extensions = certificate.Extensions;


            // Both key usage flags are required; a certificate with digital signature but no
            // non-repudiation fails.
            if ((Extensions.KeyUsage.DigitalSignature && Extensions.KeyUsage.NonRepudiation))
                hasDigitalSignatureAndNonRepudiationKeyUsageFlags = true;

            // A certificate whose basic constraints mark it as a CA is rejected as not end-entity.
            if (!Extensions.BasicConstraints.CA)
                isEndEntityCert = true;

            // Only the presence of distribution points is checked; their contents are never
            // fetched here.
            if (Extensions.CRLDistributionPoints.Count > 0)
                hasCRLDistributionPoints = true;

            if (!isEndEntityCert)
            {
                sMsg.Append("Certificado '");
                sMsg.Append(certificate.SubjectName.CommonName);
                sMsg.Append("' não é de entidade final");
                return false;
            }

            if (!hasDigitalSignatureAndNonRepudiationKeyUsageFlags)
            {
                sMsg.Append("Certificado '");
                sMsg.Append(certificate.SubjectName.CommonName);
                sMsg.Append("' não possui finalidade de Assinatura Digital e/ou Não-Repúdio");
                return false;
            }

            if (!hasCRLDistributionPoints)
            {
                sMsg.Append("'");
                sMsg.Append(certificate.SubjectName.CommonName);
                sMsg.Append("' não possui pontos de distribuição da lista de certificados revogados");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds two lines: the first from validity, which stays empty for values other than the
        /// three listed, and the second from reason.
        /// </summary>
        private static string retornaValidity(TSBCertificateValidity validity, int reason)
        {
            string sMsg = "";
            if (validity == TSBCertificateValidity.cvSelfSigned)
                sMsg = "certificado é auto-assinado";
            else if (validity == TSBCertificateValidity.cvStorageError)
                sMsg = "certificado não foi validado devido a um erro de armazenamento de certificado.";
            else if (validity == TSBCertificateValidity.cvChainUnvalidated)
                sMsg = "cadeia de certificados não foi validado porque, enquanto o próprio certificado é válido , um ou mais dos Certificados de AC na cadeia tem problemas de validação .";
            sMsg += Environment.NewLine;

            // Reason is compared by exact equality, so a value other than those listed adds
            // nothing after the newline.
            if (reason == 1)
                sMsg += "certificado é auto-assinado";
            else if (reason == 2)
                sMsg += "Certificado está revogado pela Emissora";
            else if (reason == 4)
                sMsg += "Certificado ainda não é válido";
            else if (reason == 8)
                sMsg += "Certificado expirado";
            else if (reason == 16)
                sMsg += "O certificado contém uma assinatura digital inválida , pode ser corrompido";
            else if (reason == 32)
                sMsg += "Emissor (CA) do certificado não foi encontrado.";
            else if (reason == 64)
                sMsg += "Emissor do certificado (CA) foi encontrado , mas a política de uso da chave não permitem a utilização deste certificado para assinar outros certificados.";
            else if (reason == 128)
                sMsg += "Lista de Certificados Revogados para este certificado não pôde ser recuperado e / ou validado.";
            else if (reason == 256)
                sMsg += "A Resposta OCSP para este certificado não pôde ser recuperado e / ou validado.";
            else if (reason == 512)
                sMsg += "Certificado fornecido não inclui o nome especificado e / ou o endereço IP . Ou o lado remoto em TLS ou remetente no S / MIME está mal configurado , ou o certificado é mal utilizado pelo lado remoto ou o remetente , ou autenticidade das lado remoto ou o remetente é forjado .";
            else if (reason == 1024)
                sMsg += "Certificado fornecido não podem ser utilizados para a atividade escolhida ( identificação de servidor TLS ou cliente ou S / MIME mensagem do remetente .";
            else if (reason == 2048)
                sMsg += "Certificado fornecido foi encontrado na lista de certificados bloqueados";

            return sMsg;
        }
        

        /// <summary>
        /// Returns a loaded certificate or throws; for the ListView path the certificate object
        /// comes from the selected row's Tag, and only the first selected row is used.
        /// </summary>
        public static TElX509Certificate CarregaCertificado(bool IsCertificadoPFX, ListView lvCertificados, string CertificadoPfxFile, string SenhaPfxFile)
        {
            TElX509Certificate _cert = new TElX509Certificate(null);

            if (IsCertificadoPFX == true)
            {
                try
                {
                    _cert = new TElX509Certificate(null);                    
                    // A non-zero result is turned into text through ErroLoadFromFileAuto; for
                    // example, 0x1F13 gives the wrong-password message.
                    int res = _cert.LoadFromFileAuto(CertificadoPfxFile, SenhaPfxFile);
                    if (res != 0)
                        throw new Exception(ErroLoadFromFileAuto(res));
                    
                }
                catch (Exception XC)
                {
                    // Only the message is kept in the new exception; the inner exception and its
                    // stack are dropped.
                    throw new Exception(XC.Message);
                }

            }
            else
            {
                if (lvCertificados.SelectedItems.Count > 0)
                {
                    _cert = (TElX509Certificate)lvCertificados.SelectedItems[0].Tag;
                }
                else
                {
                    _cert = null;
                }
            }

            // Reached with null only when the ListView has no selection.
            if (_cert == null)
            {
                throw new Exception("Selecione um certificado !");
            }
            return _cert;
        }



        /// <summary>
        /// Maps PFX load result codes to Portuguese text; any code not listed, 0 included, returns
        /// an empty string.
        /// </summary>
        public static string ErroLoadFromFileAuto(int ret)
        {
            if (ret == 0x0319)
                return "Buffer não contém uma seqüência PFX válido ";
            else if (ret == 0x1F02)
                return "A mensagem PFX não contém qualquer certificado ";
            else if (ret == 0x1F03)
                return "Alguns parâmetros de mensagem PFX são inválidos ";
            else if (ret == 0x1F04)
                return "PFX versão mensagem é inválido ";
            else if (ret == 0x1F05)
                return "PFX mensagem contém conteúdo inválido ";
            else if (ret == 0x1F06)
                return "AuthenticatedSafe parte da mensagem PFX é inválido ";
            else if (ret == 0x1F07)
                return "MAC parte do PFX mensagem mensagem PFX é inválido ";
            else if (ret == 0x1F08)
                return "A entidade localizada na mensagem PFX tem inválido tipo de conteúdo ";
            else if (ret == 0x1F09)
                return "A entidade localizada na mensagem PFX tem formato inválido ";
            else if (ret == 0x1F0A)
                return "A chave privada contida na mensagem PFX tem formato inválido ";
            else if (ret == 0x1F0B)
                return "Saving: Carregando algoritmo inválido PBE especificado: algoritmo PBE desconhecido foi usado para criptografar a mensagem ";
            else if (ret == 0x1F0C)
                return "Erro interno. Entre em contato com EldoS apoio para obter mais detalhes. ";
            else if (ret == 0x1F0D)
                return "Params algoritmo PBE (contagem de iteração e salto) são inválidos ";
            else if (ret == 0x1F0E)
                return "O certificado contido na mensagem PFX tem formato inválido ";
            else if (ret == 0x1F0F)
                return "O certificado contida na mensagem PFX tem tipo não suportado ";
            else if (ret == 0x1F10)
                return "A chave privada contida na mensagem PFX tem formato inválido ";
            else if (ret == 0x1F11)
                return "MAC verificação falhou ";
            else if (ret == 0x1F12)
                return "Saving: nada para salvar ";
            else if (ret == 0x1F13)
                return "Senha inválida foi especificada. Certificado não pode decifrar.";
            else if (ret == 0x1F14)
                return "Buffer não tem espaço suficiente para armazenar certificado codificado ";
            else
                return "";
        }

    }
}
