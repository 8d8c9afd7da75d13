namespace MvcUpdate.RemoteClient {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemoteClient.UpdateServiceSoap")]
    public interface UpdateServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegistryServer", ReplyAction="*")]
        MvcUpdate.RemoteClient.RegistryServerResponse RegistryServer(MvcUpdate.RemoteClient.RegistryServerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegistryServer", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.RegistryServerResponse> RegistryServerAsync(MvcUpdate.RemoteClient.RegistryServerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateLastDiffPair", ReplyAction="*")]
        MvcUpdate.RemoteClient.CreateLastDiffPairResponse CreateLastDiffPair(MvcUpdate.RemoteClient.CreateLastDiffPairRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateLastDiffPair", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.CreateLastDiffPairResponse> CreateLastDiffPairAsync(MvcUpdate.RemoteClient.CreateLastDiffPairRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastUpdateDate", ReplyAction="*")]
        MvcUpdate.RemoteClient.GetLastUpdateDateResponse GetLastUpdateDate(MvcUpdate.RemoteClient.GetLastUpdateDateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastUpdateDate", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.GetLastUpdateDateResponse> GetLastUpdateDateAsync(MvcUpdate.RemoteClient.GetLastUpdateDateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DownloadSQLFile", ReplyAction="*")]
        MvcUpdate.RemoteClient.DownloadSQLFileResponse DownloadSQLFile(MvcUpdate.RemoteClient.DownloadSQLFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DownloadSQLFile", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.DownloadSQLFileResponse> DownloadSQLFileAsync(MvcUpdate.RemoteClient.DownloadSQLFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/MakePacket", ReplyAction="*")]
        MvcUpdate.RemoteClient.MakePacketResponse MakePacket(MvcUpdate.RemoteClient.MakePacketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/MakePacket", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.MakePacketResponse> MakePacketAsync(MvcUpdate.RemoteClient.MakePacketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemovePacket", ReplyAction="*")]
        void RemovePacket();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RemovePacket", ReplyAction="*")]
        System.Threading.Tasks.Task RemovePacketAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UploadPacket", ReplyAction="*")]
        MvcUpdate.RemoteClient.UploadPacketResponse UploadPacket(MvcUpdate.RemoteClient.UploadPacketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UploadPacket", ReplyAction="*")]
        System.Threading.Tasks.Task<MvcUpdate.RemoteClient.UploadPacketResponse> UploadPacketAsync(MvcUpdate.RemoteClient.UploadPacketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UnPacket", ReplyAction="*")]
        void UnPacket(bool bWithRemove);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UnPacket", ReplyAction="*")]
        System.Threading.Tasks.Task UnPacketAsync(bool bWithRemove);
    }
}
