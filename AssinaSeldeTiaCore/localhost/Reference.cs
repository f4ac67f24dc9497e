namespace AssinaSeldeTiaCore.localhost {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsAssinaSeldeTiaSoap", Namespace="http://localhost/")]
    public partial class wsAssinaSeldeTiaService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback VerificarVersaoOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerificarVersaoAssinaWebOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidaAssinanteDoClienteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutenticacaoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutenticacaoV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AutenticacaoAssinaWebOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnviardocumentoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AtualizaMovdocOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLinkLaudoPeloIdDocumentoOperationCompleted;
        
        private System.Threading.SendOrPostCallback RecebeListaArquivoJSONOperationCompleted;
        
        /// <remarks/>
        public wsAssinaSeldeTiaService() {
            this.Url = "https://imagem2.example:8183/WService/wsassinaline.asmx";
        }
        
        /// <remarks/>
        public event VerificarVersaoCompletedEventHandler VerificarVersaoCompleted;
        
        /// <remarks/>
        public event VerificarVersaoAssinaWebCompletedEventHandler VerificarVersaoAssinaWebCompleted;
        
        /// <remarks/>
        public event ValidaAssinanteDoClienteCompletedEventHandler ValidaAssinanteDoClienteCompleted;
        
        /// <remarks/>
        public event AutenticacaoCompletedEventHandler AutenticacaoCompleted;
        
        /// <remarks/>
        public event AutenticacaoV2CompletedEventHandler AutenticacaoV2Completed;
        
        /// <remarks/>
        public event AutenticacaoAssinaWebCompletedEventHandler AutenticacaoAssinaWebCompleted;
        
        /// <remarks/>
        public event EnviardocumentoCompletedEventHandler EnviardocumentoCompleted;
        
        /// <remarks/>
        public event AtualizaMovdocCompletedEventHandler AtualizaMovdocCompleted;
        
        /// <remarks/>
        public event GetLinkLaudoPeloIdDocumentoCompletedEventHandler GetLinkLaudoPeloIdDocumentoCompleted;
        
        /// <remarks/>
        public event RecebeListaArquivoJSONCompletedEventHandler RecebeListaArquivoJSONCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/VerificarVersao", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerificarVersao(out string versao, out string mensagem) {
            object[] results = this.Invoke("VerificarVersao", new object[0]);
            versao = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginVerificarVersao(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerificarVersao", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndVerificarVersao(System.IAsyncResult asyncResult, out string versao, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            versao = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void VerificarVersaoAsync() {
            this.VerificarVersaoAsync(null);
        }
        
        /// <remarks/>
        public void VerificarVersaoAsync(object userState) {
            if ((this.VerificarVersaoOperationCompleted == null)) {
                this.VerificarVersaoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerificarVersaoOperationCompleted);
            }
            this.InvokeAsync("VerificarVersao", new object[0], this.VerificarVersaoOperationCompleted, userState);
        }
        
        private void OnVerificarVersaoOperationCompleted(object arg) {
            if ((this.VerificarVersaoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerificarVersaoCompleted(this, new VerificarVersaoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/VerificarVersaoAssinaWeb", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerificarVersaoAssinaWeb(out string versao, out short necessitaUpdate, out string base64DirPath, out string mensagem) {
            object[] results = this.Invoke("VerificarVersaoAssinaWeb", new object[0]);
            versao = ((string)(results[1]));
            necessitaUpdate = ((short)(results[2]));
            base64DirPath = ((string)(results[3]));
            mensagem = ((string)(results[4]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginVerificarVersaoAssinaWeb(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerificarVersaoAssinaWeb", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndVerificarVersaoAssinaWeb(System.IAsyncResult asyncResult, out string versao, out short necessitaUpdate, out string base64DirPath, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            versao = ((string)(results[1]));
            necessitaUpdate = ((short)(results[2]));
            base64DirPath = ((string)(results[3]));
            mensagem = ((string)(results[4]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void VerificarVersaoAssinaWebAsync() {
            this.VerificarVersaoAssinaWebAsync(null);
        }
        
        /// <remarks/>
        public void VerificarVersaoAssinaWebAsync(object userState) {
            if ((this.VerificarVersaoAssinaWebOperationCompleted == null)) {
                this.VerificarVersaoAssinaWebOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerificarVersaoAssinaWebOperationCompleted);
            }
            this.InvokeAsync("VerificarVersaoAssinaWeb", new object[0], this.VerificarVersaoAssinaWebOperationCompleted, userState);
        }
        
        private void OnVerificarVersaoAssinaWebOperationCompleted(object arg) {
            if ((this.VerificarVersaoAssinaWebCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerificarVersaoAssinaWebCompleted(this, new VerificarVersaoAssinaWebCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/ValidaAssinanteDoCliente", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ValidaAssinanteDoCliente(string[] rnd, string[] hash, out string mensagem) {
            object[] results = this.Invoke("ValidaAssinanteDoCliente", new object[] {
                        rnd,
                        hash});
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginValidaAssinanteDoCliente(string[] rnd, string[] hash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidaAssinanteDoCliente", new object[] {
                        rnd,
                        hash}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndValidaAssinanteDoCliente(System.IAsyncResult asyncResult, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void ValidaAssinanteDoClienteAsync(string[] rnd, string[] hash) {
            this.ValidaAssinanteDoClienteAsync(rnd, hash, null);
        }
        
        /// <remarks/>
        public void ValidaAssinanteDoClienteAsync(string[] rnd, string[] hash, object userState) {
            if ((this.ValidaAssinanteDoClienteOperationCompleted == null)) {
                this.ValidaAssinanteDoClienteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidaAssinanteDoClienteOperationCompleted);
            }
            this.InvokeAsync("ValidaAssinanteDoCliente", new object[] {
                        rnd,
                        hash}, this.ValidaAssinanteDoClienteOperationCompleted, userState);
        }
        
        private void OnValidaAssinanteDoClienteOperationCompleted(object arg) {
            if ((this.ValidaAssinanteDoClienteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidaAssinanteDoClienteCompleted(this, new ValidaAssinanteDoClienteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/Autenticacao", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Autenticacao(string login, string senha, out string cripto, out string mensagem) {
            object[] results = this.Invoke("Autenticacao", new object[] {
                        login,
                        senha});
            cripto = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAutenticacao(string login, string senha, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Autenticacao", new object[] {
                        login,
                        senha}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndAutenticacao(System.IAsyncResult asyncResult, out string cripto, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            cripto = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AutenticacaoAsync(string login, string senha) {
            this.AutenticacaoAsync(login, senha, null);
        }
        
        /// <remarks/>
        public void AutenticacaoAsync(string login, string senha, object userState) {
            if ((this.AutenticacaoOperationCompleted == null)) {
                this.AutenticacaoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutenticacaoOperationCompleted);
            }
            this.InvokeAsync("Autenticacao", new object[] {
                        login,
                        senha}, this.AutenticacaoOperationCompleted, userState);
        }

        private void OnAutenticacaoOperationCompleted(object arg) {
            if ((this.AutenticacaoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutenticacaoCompleted(this, new AutenticacaoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/AutenticacaoV2", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AutenticacaoV2(string login, string senha, out string cripto, out string mensagem) {
            object[] results = this.Invoke("AutenticacaoV2", new object[] {
                        login,
                        senha});
            cripto = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAutenticacaoV2(string login, string senha, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AutenticacaoV2", new object[] {
                        login,
                        senha}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndAutenticacaoV2(System.IAsyncResult asyncResult, out string cripto, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            cripto = ((string)(results[1]));
            mensagem = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AutenticacaoV2Async(string login, string senha) {
            this.AutenticacaoV2Async(login, senha, null);
        }
        
        /// <remarks/>
        public void AutenticacaoV2Async(string login, string senha, object userState) {
            if ((this.AutenticacaoV2OperationCompleted == null)) {
                this.AutenticacaoV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutenticacaoV2OperationCompleted);
            }
            this.InvokeAsync("AutenticacaoV2", new object[] {
                        login,
                        senha}, this.AutenticacaoV2OperationCompleted, userState);
        }

        private void OnAutenticacaoV2OperationCompleted(object arg) {
            if ((this.AutenticacaoV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutenticacaoV2Completed(this, new AutenticacaoV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/AutenticacaoAssinaWeb", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AutenticacaoAssinaWeb(string matricula, out string mensagem, out AssinaSeldeTiaCore.localhost.Configuracao usuario) {
            object[] results = this.Invoke("AutenticacaoAssinaWeb", new object[] {
                        matricula});
            mensagem = ((string)(results[1]));
            usuario = ((AssinaSeldeTiaCore.localhost.Configuracao)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAutenticacaoAssinaWeb(string matricula, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AutenticacaoAssinaWeb", new object[] {
                        matricula}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndAutenticacaoAssinaWeb(System.IAsyncResult asyncResult, out string mensagem, out AssinaSeldeTiaCore.localhost.Configuracao usuario) {
            object[] results = this.EndInvoke(asyncResult);
            mensagem = ((string)(results[1]));
            usuario = ((AssinaSeldeTiaCore.localhost.Configuracao)(results[2]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AutenticacaoAssinaWebAsync(string matricula) {
            this.AutenticacaoAssinaWebAsync(matricula, null);
        }
        
        /// <remarks/>
        public void AutenticacaoAssinaWebAsync(string matricula, object userState) {
            if ((this.AutenticacaoAssinaWebOperationCompleted == null)) {
                this.AutenticacaoAssinaWebOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutenticacaoAssinaWebOperationCompleted);
            }
            this.InvokeAsync("AutenticacaoAssinaWeb", new object[] {
                        matricula}, this.AutenticacaoAssinaWebOperationCompleted, userState);
        }
        
        private void OnAutenticacaoAssinaWebOperationCompleted(object arg) {
            if ((this.AutenticacaoAssinaWebCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutenticacaoAssinaWebCompleted(this, new AutenticacaoAssinaWebCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/Enviardocumento", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Enviardocumento(string nmlaudo, string nmarq, byte[] buffer, bool primeiroenvio, int totalbuffers, long quantidadebytes, out string mensagem) {
            object[] results = this.Invoke("Enviardocumento", new object[] {
                        nmlaudo,
                        nmarq,
                        buffer,
                        primeiroenvio,
                        totalbuffers,
                        quantidadebytes});
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEnviardocumento(string nmlaudo, string nmarq, byte[] buffer, bool primeiroenvio, int totalbuffers, long quantidadebytes, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Enviardocumento", new object[] {
                        nmlaudo,
                        nmarq,
                        buffer,
                        primeiroenvio,
                        totalbuffers,
                        quantidadebytes}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndEnviardocumento(System.IAsyncResult asyncResult, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void EnviardocumentoAsync(string nmlaudo, string nmarq, byte[] buffer, bool primeiroenvio, int totalbuffers, long quantidadebytes) {
            this.EnviardocumentoAsync(nmlaudo, nmarq, buffer, primeiroenvio, totalbuffers, quantidadebytes, null);
        }
        
        /// <remarks/>
        public void EnviardocumentoAsync(string nmlaudo, string nmarq, byte[] buffer, bool primeiroenvio, int totalbuffers, long quantidadebytes, object userState) {
            if ((this.EnviardocumentoOperationCompleted == null)) {
                this.EnviardocumentoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnviardocumentoOperationCompleted);
            }
            this.InvokeAsync("Enviardocumento", new object[] {
                        nmlaudo,
                        nmarq,
                        buffer,
                        primeiroenvio,
                        totalbuffers,
                        quantidadebytes}, this.EnviardocumentoOperationCompleted, userState);
        }
        
        private void OnEnviardocumentoOperationCompleted(object arg) {
            if ((this.EnviardocumentoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnviardocumentoCompleted(this, new EnviardocumentoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/AtualizaMovdoc", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AtualizaMovdoc(long idsline, long iddocumento, string usuario, string dispositivo, out string mensagem) {
            object[] results = this.Invoke("AtualizaMovdoc", new object[] {
                        idsline,
                        iddocumento,
                        usuario,
                        dispositivo});
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAtualizaMovdoc(long idsline, long iddocumento, string usuario, string dispositivo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AtualizaMovdoc", new object[] {
                        idsline,
                        iddocumento,
                        usuario,
                        dispositivo}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndAtualizaMovdoc(System.IAsyncResult asyncResult, out string mensagem) {
            object[] results = this.EndInvoke(asyncResult);
            mensagem = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AtualizaMovdocAsync(long idsline, long iddocumento, string usuario, string dispositivo) {
            this.AtualizaMovdocAsync(idsline, iddocumento, usuario, dispositivo, null);
        }
        
        /// <remarks/>
        public void AtualizaMovdocAsync(long idsline, long iddocumento, string usuario, string dispositivo, object userState) {
            if ((this.AtualizaMovdocOperationCompleted == null)) {
                this.AtualizaMovdocOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAtualizaMovdocOperationCompleted);
            }
            this.InvokeAsync("AtualizaMovdoc", new object[] {
                        idsline,
                        iddocumento,
                        usuario,
                        dispositivo}, this.AtualizaMovdocOperationCompleted, userState);
        }
        
        private void OnAtualizaMovdocOperationCompleted(object arg) {
            if ((this.AtualizaMovdocCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AtualizaMovdocCompleted(this, new AtualizaMovdocCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/GetLinkLaudoPeloIdDocumento", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLinkLaudoPeloIdDocumento(long idsline, string cripto) {
            object[] results = this.Invoke("GetLinkLaudoPeloIdDocumento", new object[] {
                        idsline,
                        cripto});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLinkLaudoPeloIdDocumento(long idsline, string cripto, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLinkLaudoPeloIdDocumento", new object[] {
                        idsline,
                        cripto}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetLinkLaudoPeloIdDocumento(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetLinkLaudoPeloIdDocumentoAsync(long idsline, string cripto) {
            this.GetLinkLaudoPeloIdDocumentoAsync(idsline, cripto, null);
        }
        
        /// <remarks/>
        public void GetLinkLaudoPeloIdDocumentoAsync(long idsline, string cripto, object userState) {
            if ((this.GetLinkLaudoPeloIdDocumentoOperationCompleted == null)) {
                this.GetLinkLaudoPeloIdDocumentoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLinkLaudoPeloIdDocumentoOperationCompleted);
            }
            this.InvokeAsync("GetLinkLaudoPeloIdDocumento", new object[] {
                        idsline,
                        cripto}, this.GetLinkLaudoPeloIdDocumentoOperationCompleted, userState);
        }
        
        private void OnGetLinkLaudoPeloIdDocumentoOperationCompleted(object arg) {
            if ((this.GetLinkLaudoPeloIdDocumentoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLinkLaudoPeloIdDocumentoCompleted(this, new GetLinkLaudoPeloIdDocumentoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/RecebeListaArquivoJSON", RequestNamespace="http://localhost/", ResponseNamespace="http://localhost/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RecebeListaArquivoJSON(string sUsr) {
            object[] results = this.Invoke("RecebeListaArquivoJSON", new object[] {
                        sUsr});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRecebeListaArquivoJSON(string sUsr, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecebeListaArquivoJSON", new object[] {
                        sUsr}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndRecebeListaArquivoJSON(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void RecebeListaArquivoJSONAsync(string sUsr) {
            this.RecebeListaArquivoJSONAsync(sUsr, null);
        }
        
        /// <remarks/>
        public void RecebeListaArquivoJSONAsync(string sUsr, object userState) {
            if ((this.RecebeListaArquivoJSONOperationCompleted == null)) {
                this.RecebeListaArquivoJSONOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRecebeListaArquivoJSONOperationCompleted);
            }
            this.InvokeAsync("RecebeListaArquivoJSON", new object[] {
                        sUsr}, this.RecebeListaArquivoJSONOperationCompleted, userState);
        }
        
        private void OnRecebeListaArquivoJSONOperationCompleted(object arg) {
            if ((this.RecebeListaArquivoJSONCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RecebeListaArquivoJSONCompleted(this, new RecebeListaArquivoJSONCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://localhost/")]
    public partial class Configuracao {
        
        /// <remarks/>
        public int ID;
        
        /// <remarks/>
        public int ID_PERFIL;
        
        /// <remarks/>
        public string CN;
        
        /// <remarks/>
        public string HASH;
        
        /// <remarks/>
        public string xml;
        
        /// <remarks/>
        public string mensagem;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void VerificarVersaoCompletedEventHandler(object sender, VerificarVersaoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void VerificarVersaoAssinaWebCompletedEventHandler(object sender, VerificarVersaoAssinaWebCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void ValidaAssinanteDoClienteCompletedEventHandler(object sender, ValidaAssinanteDoClienteCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void AutenticacaoCompletedEventHandler(object sender, AutenticacaoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void AutenticacaoV2CompletedEventHandler(object sender, AutenticacaoV2CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void AutenticacaoAssinaWebCompletedEventHandler(object sender, AutenticacaoAssinaWebCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void EnviardocumentoCompletedEventHandler(object sender, EnviardocumentoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void AtualizaMovdocCompletedEventHandler(object sender, AtualizaMovdocCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetLinkLaudoPeloIdDocumentoCompletedEventHandler(object sender, GetLinkLaudoPeloIdDocumentoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void RecebeListaArquivoJSONCompletedEventHandler(object sender, RecebeListaArquivoJSONCompletedEventArgs e);
}
