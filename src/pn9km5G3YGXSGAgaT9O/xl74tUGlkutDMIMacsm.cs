namespace pn9km5G3YGXSGAgaT9O {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Resources;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DeployLX|Licensing® ServerSoap", Namespace="http://www.xheo.com/licensing/v3_0")]
    internal class xl74tUGlkutDMIMacsm : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getExpiryDateOperationCompleted;
        
        private System.Threading.SendOrPostCallback dispatchOperationCompleted;
        
        private LicenseService.GetExpiryDateCompletedEventHandler getExpiryDateCompletedHandler;
        
        private LicenseService.DispatchCompletedEventHandler dispatchCompletedHandler;
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public xl74tUGlkutDMIMacsm() {
            // The setting points the client at a server; the built-in address is the fallback.
            string url = NortaZa.AppSettings.GetLicenseServerUrl();
            this.Url = string.IsNullOrEmpty(url) ? StringTable.ebv4ZCnsrS(5682) : url;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddGetExpiryDateCompletedHandler(LicenseService.GetExpiryDateCompletedEventHandler value) {
            LicenseService.GetExpiryDateCompletedEventHandler h = getExpiryDateCompletedHandler;
            LicenseService.GetExpiryDateCompletedEventHandler i;
            do {
                i = h;
                LicenseService.GetExpiryDateCompletedEventHandler j = (LicenseService.GetExpiryDateCompletedEventHandler)System.Delegate.Combine(i, value);
                h = System.Threading.Interlocked.CompareExchange(ref getExpiryDateCompletedHandler, j, i);
            } while ((object)h != (object)i);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveGetExpiryDateCompletedHandler(LicenseService.GetExpiryDateCompletedEventHandler value) {
            LicenseService.GetExpiryDateCompletedEventHandler h = getExpiryDateCompletedHandler;
            LicenseService.GetExpiryDateCompletedEventHandler i;
            do {
                i = h;
                LicenseService.GetExpiryDateCompletedEventHandler j = (LicenseService.GetExpiryDateCompletedEventHandler)System.Delegate.Remove(i, value);
                h = System.Threading.Interlocked.CompareExchange(ref getExpiryDateCompletedHandler, j, i);
            } while ((object)h != (object)i);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddDispatchCompletedHandler(LicenseService.DispatchCompletedEventHandler value) {
            LicenseService.DispatchCompletedEventHandler h = dispatchCompletedHandler;
            LicenseService.DispatchCompletedEventHandler i;
            do {
                i = h;
                LicenseService.DispatchCompletedEventHandler j = (LicenseService.DispatchCompletedEventHandler)System.Delegate.Combine(i, value);
                h = System.Threading.Interlocked.CompareExchange(ref dispatchCompletedHandler, j, i);
            } while ((object)h != (object)i);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveDispatchCompletedHandler(LicenseService.DispatchCompletedEventHandler value) {
            LicenseService.DispatchCompletedEventHandler h = dispatchCompletedHandler;
            LicenseService.DispatchCompletedEventHandler i;
            do {
                i = h;
                LicenseService.DispatchCompletedEventHandler j = (LicenseService.DispatchCompletedEventHandler)System.Delegate.Remove(i, value);
                h = System.Threading.Interlocked.CompareExchange(ref dispatchCompletedHandler, j, i);
            } while ((object)h != (object)i);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.xheo.com/licensing/v3_0/GetExpiryDate", RequestNamespace="http://www.xheo.com/licensing/v3_0", ResponseNamespace="http://www.xheo.com/licensing/v3_0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetExpiryDate(string serial) {
            object[] results = this.Invoke(StringTable.ebv4ZCnsrS(5860), new object[] {
                        serial});
            return ((System.DateTime)(results[0]));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.IAsyncResult BeginGetExpiryDate(string serial, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke(StringTable.ebv4ZCnsrS(5860), new object[] {
                        serial}, callback, asyncState);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.DateTime EndGetExpiryDate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.DateTime)(results[0]));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetExpiryDateAsync(string serial) {
            this.GetExpiryDateAsync(serial, null);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetExpiryDateAsync(string serial, object userState) {
            if ((this.getExpiryDateOperationCompleted == null)) {
                this.getExpiryDateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExpiryDateOperationCompleted);
            }
            this.InvokeAsync(StringTable.ebv4ZCnsrS(5860), new object[] {
                        serial}, this.getExpiryDateOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetExpiryDateOperationCompleted(object arg) {
            if ((this.getExpiryDateCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getExpiryDateCompletedHandler(this, new LicenseService.GetExpiryDateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.xheo.com/licensing/v3_0/Dispatch", RequestNamespace="http://www.xheo.com/licensing/v3_0", ResponseNamespace="http://www.xheo.com/licensing/v3_0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Dispatch(string command, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] licenseXml, string licenseId, string limitId, string key, string clientCulture, string properties, string salt) {
            object[] results = this.Invoke(StringTable.ebv4ZCnsrS(5890), new object[] {
                        command,
                        licenseXml,
                        licenseId,
                        limitId,
                        key,
                        clientCulture,
                        properties,
                        salt});
            return ((byte[])(results[0]));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.IAsyncResult BeginDispatch(string command, byte[] licenseXml, string licenseId, string limitId, string key, string clientCulture, string properties, string salt, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke(StringTable.ebv4ZCnsrS(5890), new object[] {
                        command,
                        licenseXml,
                        licenseId,
                        limitId,
                        key,
                        clientCulture,
                        properties,
                        salt}, callback, asyncState);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] EndDispatch(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DispatchAsync(string command, byte[] licenseXml, string licenseId, string limitId, string key, string clientCulture, string properties, string salt) {
            this.DispatchAsync(command, licenseXml, licenseId, limitId, key, clientCulture, properties, salt, null);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DispatchAsync(string command, byte[] licenseXml, string licenseId, string limitId, string key, string clientCulture, string properties, string salt, object userState) {
            if ((this.dispatchOperationCompleted == null)) {
                this.dispatchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDispatchOperationCompleted);
            }
            this.InvokeAsync(StringTable.ebv4ZCnsrS(5890), new object[] {
                        command,
                        licenseXml,
                        licenseId,
                        limitId,
                        key,
                        clientCulture,
                        properties,
                        salt}, this.dispatchOperationCompleted, userState);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDispatchOperationCompleted(object arg) {
            if ((this.dispatchCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.dispatchCompletedHandler(this, new LicenseService.DispatchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CancelAsyncOperation(object userState) {
            this.CancelAsync(userState);
        }
    }
}
