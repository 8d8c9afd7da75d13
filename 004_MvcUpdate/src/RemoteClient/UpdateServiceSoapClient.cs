namespace MvcUpdate.RemoteClient {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UploadPacketResponseBody {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UpdateServiceSoapClient : System.ServiceModel.ClientBase<MvcUpdate.RemoteClient.UpdateServiceSoap>, MvcUpdate.RemoteClient.UpdateServiceSoap {
        
        public UpdateServiceSoapClient() {
        }
        
        public UpdateServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UpdateServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdateServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdateServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.RegistryServerResponse MvcUpdate.RemoteClient.UpdateServiceSoap.RegistryServer(MvcUpdate.RemoteClient.RegistryServerRequest request) {
            return base.Channel.RegistryServer(request);
        }
        
        public bool RegistryServer(string strServer) {
            MvcUpdate.RemoteClient.RegistryServerRequest inValue = new MvcUpdate.RemoteClient.RegistryServerRequest();
            inValue.Body = new MvcUpdate.RemoteClient.RegistryServerRequestBody();
            inValue.Body.strServer = strServer;
            MvcUpdate.RemoteClient.RegistryServerResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).RegistryServer(inValue);
            return retVal.Body.RegistryServerResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.RegistryServerResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.RegistryServerAsync(MvcUpdate.RemoteClient.RegistryServerRequest request) {
            return base.Channel.RegistryServerAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.RegistryServerResponse> RegistryServerAsync(string strServer) {
            MvcUpdate.RemoteClient.RegistryServerRequest inValue = new MvcUpdate.RemoteClient.RegistryServerRequest();
            inValue.Body = new MvcUpdate.RemoteClient.RegistryServerRequestBody();
            inValue.Body.strServer = strServer;
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).RegistryServerAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.CreateLastDiffPairResponse MvcUpdate.RemoteClient.UpdateServiceSoap.CreateLastDiffPair(MvcUpdate.RemoteClient.CreateLastDiffPairRequest request) {
            return base.Channel.CreateLastDiffPair(request);
        }
        
        public int CreateLastDiffPair(System.DateTime dtClientMaxDate, out string strDiffZipFileName) {
            MvcUpdate.RemoteClient.CreateLastDiffPairRequest inValue = new MvcUpdate.RemoteClient.CreateLastDiffPairRequest();
            inValue.Body = new MvcUpdate.RemoteClient.CreateLastDiffPairRequestBody();
            inValue.Body.dtClientMaxDate = dtClientMaxDate;
            MvcUpdate.RemoteClient.CreateLastDiffPairResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).CreateLastDiffPair(inValue);
            strDiffZipFileName = retVal.Body.strDiffZipFileName;
            return retVal.Body.CreateLastDiffPairResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.CreateLastDiffPairResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.CreateLastDiffPairAsync(MvcUpdate.RemoteClient.CreateLastDiffPairRequest request) {
            return base.Channel.CreateLastDiffPairAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.CreateLastDiffPairResponse> CreateLastDiffPairAsync(System.DateTime dtClientMaxDate) {
            MvcUpdate.RemoteClient.CreateLastDiffPairRequest inValue = new MvcUpdate.RemoteClient.CreateLastDiffPairRequest();
            inValue.Body = new MvcUpdate.RemoteClient.CreateLastDiffPairRequestBody();
            inValue.Body.dtClientMaxDate = dtClientMaxDate;
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).CreateLastDiffPairAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.GetLastUpdateDateResponse MvcUpdate.RemoteClient.UpdateServiceSoap.GetLastUpdateDate(MvcUpdate.RemoteClient.GetLastUpdateDateRequest request) {
            return base.Channel.GetLastUpdateDate(request);
        }
        
        public bool GetLastUpdateDate(out System.DateTime dtUpdate, out string strFileName) {
            MvcUpdate.RemoteClient.GetLastUpdateDateRequest inValue = new MvcUpdate.RemoteClient.GetLastUpdateDateRequest();
            inValue.Body = new MvcUpdate.RemoteClient.GetLastUpdateDateRequestBody();
            MvcUpdate.RemoteClient.GetLastUpdateDateResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).GetLastUpdateDate(inValue);
            dtUpdate = retVal.Body.dtUpdate;
            strFileName = retVal.Body.strFileName;
            return retVal.Body.GetLastUpdateDateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.GetLastUpdateDateResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.GetLastUpdateDateAsync(MvcUpdate.RemoteClient.GetLastUpdateDateRequest request) {
            return base.Channel.GetLastUpdateDateAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.GetLastUpdateDateResponse> GetLastUpdateDateAsync() {
            MvcUpdate.RemoteClient.GetLastUpdateDateRequest inValue = new MvcUpdate.RemoteClient.GetLastUpdateDateRequest();
            inValue.Body = new MvcUpdate.RemoteClient.GetLastUpdateDateRequestBody();
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).GetLastUpdateDateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.DownloadSQLFileResponse MvcUpdate.RemoteClient.UpdateServiceSoap.DownloadSQLFile(MvcUpdate.RemoteClient.DownloadSQLFileRequest request) {
            return base.Channel.DownloadSQLFile(request);
        }
        
        public string DownloadSQLFile() {
            MvcUpdate.RemoteClient.DownloadSQLFileRequest inValue = new MvcUpdate.RemoteClient.DownloadSQLFileRequest();
            inValue.Body = new MvcUpdate.RemoteClient.DownloadSQLFileRequestBody();
            MvcUpdate.RemoteClient.DownloadSQLFileResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).DownloadSQLFile(inValue);
            return retVal.Body.strData;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.DownloadSQLFileResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.DownloadSQLFileAsync(MvcUpdate.RemoteClient.DownloadSQLFileRequest request) {
            return base.Channel.DownloadSQLFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.DownloadSQLFileResponse> DownloadSQLFileAsync() {
            MvcUpdate.RemoteClient.DownloadSQLFileRequest inValue = new MvcUpdate.RemoteClient.DownloadSQLFileRequest();
            inValue.Body = new MvcUpdate.RemoteClient.DownloadSQLFileRequestBody();
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).DownloadSQLFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.MakePacketResponse MvcUpdate.RemoteClient.UpdateServiceSoap.MakePacket(MvcUpdate.RemoteClient.MakePacketRequest request) {
            return base.Channel.MakePacket(request);
        }
        
        public int MakePacket(out string strZipFile) {
            MvcUpdate.RemoteClient.MakePacketRequest inValue = new MvcUpdate.RemoteClient.MakePacketRequest();
            inValue.Body = new MvcUpdate.RemoteClient.MakePacketRequestBody();
            MvcUpdate.RemoteClient.MakePacketResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).MakePacket(inValue);
            strZipFile = retVal.Body.strZipFile;
            return retVal.Body.MakePacketResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.MakePacketResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.MakePacketAsync(MvcUpdate.RemoteClient.MakePacketRequest request) {
            return base.Channel.MakePacketAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.MakePacketResponse> MakePacketAsync() {
            MvcUpdate.RemoteClient.MakePacketRequest inValue = new MvcUpdate.RemoteClient.MakePacketRequest();
            inValue.Body = new MvcUpdate.RemoteClient.MakePacketRequestBody();
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).MakePacketAsync(inValue);
        }
        
        public void RemovePacket() {
            base.Channel.RemovePacket();
        }
        
        public System.Threading.Tasks.Task RemovePacketAsync() {
            return base.Channel.RemovePacketAsync();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MvcUpdate.RemoteClient.UploadPacketResponse MvcUpdate.RemoteClient.UpdateServiceSoap.UploadPacket(MvcUpdate.RemoteClient.UploadPacketRequest request) {
            return base.Channel.UploadPacket(request);
        }
        
        public void UploadPacket(byte[] data, bool bAppend) {
            MvcUpdate.RemoteClient.UploadPacketRequest inValue = new MvcUpdate.RemoteClient.UploadPacketRequest();
            inValue.Body = new MvcUpdate.RemoteClient.UploadPacketRequestBody();
            inValue.Body.data = data;
            inValue.Body.bAppend = bAppend;
            MvcUpdate.RemoteClient.UploadPacketResponse retVal = ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).UploadPacket(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.UploadPacketResponse> MvcUpdate.RemoteClient.UpdateServiceSoap.UploadPacketAsync(MvcUpdate.RemoteClient.UploadPacketRequest request) {
            return base.Channel.UploadPacketAsync(request);
        }
        
        public System.Threading.Tasks.Task<MvcUpdate.RemoteClient.UploadPacketResponse> UploadPacketAsync(byte[] data, bool bAppend) {
            MvcUpdate.RemoteClient.UploadPacketRequest inValue = new MvcUpdate.RemoteClient.UploadPacketRequest();
            inValue.Body = new MvcUpdate.RemoteClient.UploadPacketRequestBody();
            inValue.Body.data = data;
            inValue.Body.bAppend = bAppend;
            return ((MvcUpdate.RemoteClient.UpdateServiceSoap)(this)).UploadPacketAsync(inValue);
        }
        
        public void UnPacket(bool bWithRemove) {
            base.Channel.UnPacket(bWithRemove);
        }
        
        public System.Threading.Tasks.Task UnPacketAsync(bool bWithRemove) {
            return base.Channel.UnPacketAsync(bWithRemove);
        }
    }
}
