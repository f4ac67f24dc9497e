namespace AssinaSeldeTiaCore.webreference {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    using AssinaSeldeTiaCore;
    using System.Windows.Forms;
    using AssinaSeldeTiaCore.Util;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsAssinaSeldeTiaHttpServerSoap", Namespace="http://webreference.com/AssinaSeldeTia")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LiberacaoNoRegistro[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Arquivo[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LiberacaoNoRegistro))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Arquivo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public partial class wsAssinaSeldeTiaHttpServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback VerificarVersaoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidaAssinanteDoClienteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutenticacaoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutenticacaoV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AtualizaMovdocOperationCompleted;

        /// <remarks/>
        public wsAssinaSeldeTiaHttpServer() {
            this.Url = "https://imagem.example:443/WService/wsassinaline.asmx";
        }

        /// <remarks/>
        public event VerificarVersaoCompletedEventHandler VerificarVersaoCompleted;

        /// <remarks/>
        public event ValidaAssinanteDoClienteCompletedEventHandler ValidaAssinanteDoClienteCompleted;

        /// <remarks/>
        public event AutenticacaoCompletedEventHandler AutenticacaoCompleted;

        /// <remarks/>
        public event AutenticacaoV2CompletedEventHandler AutenticacaoV2Completed;

        /// <remarks/>
        public event AtualizaMovdocCompletedEventHandler AtualizaMovdocCompleted;


       
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webreference.com/AssinaSeldeTia/VerificarVersao", RequestNamespace="http://webreference.com/AssinaSeldeTia", ResponseNamespace="http://webreference.com/AssinaSeldeTia", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webreference.com/AssinaSeldeTia/ValidaAssinanteDoCliente", RequestNamespace="http://webreference.com/AssinaSeldeTia", ResponseNamespace="http://webreference.com/AssinaSeldeTia", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webreference.com/AssinaSeldeTia/Autenticacao", RequestNamespace="http://webreference.com/AssinaSeldeTia", ResponseNamespace="http://webreference.com/AssinaSeldeTia", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webreference.com/AssinaSeldeTia/AutenticacaoV2", RequestNamespace="http://webreference.com/AssinaSeldeTia", ResponseNamespace="http://webreference.com/AssinaSeldeTia", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webreference.com/AssinaSeldeTia/AtualizaMovdoc", RequestNamespace="http://webreference.com/AssinaSeldeTia", ResponseNamespace="http://webreference.com/AssinaSeldeTia", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webreference.com/AssinaSeldeTia")]
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(Arquivo[]))]
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
        public partial class LiberacaoNoRegistro {
            
            /// <remarks/>
            public Arquivo[] lista;
            
            /// <remarks/>
            public string mensagem;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(Arquivo[]))]
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webreference.com/AssinaSeldeTia")]
        public partial class Arquivo {
            
            /// <remarks/>
            public string nome;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
            public byte[] buffer;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void VerificarVersaoCompletedEventHandler(object sender, VerificarVersaoCompletedEventArgs e);
    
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
    public delegate void AtualizaMovdocCompletedEventHandler(object sender, AtualizaMovdocCompletedEventArgs e);
}
