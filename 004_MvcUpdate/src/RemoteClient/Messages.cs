namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegistryServerRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegistryServer", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.RegistryServerRequestBody Body;
        
        public RegistryServerRequest() {
        }
        
        public RegistryServerRequest(MvcUpdate.RemoteClient.RegistryServerRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegistryServerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegistryServerResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.RegistryServerResponseBody Body;
        
        public RegistryServerResponse() {
        }
        
        public RegistryServerResponse(MvcUpdate.RemoteClient.RegistryServerResponseBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RegistryServerResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool RegistryServerResult;
        
        public RegistryServerResponseBody() {
        }
        
        public RegistryServerResponseBody(bool RegistryServerResult) {
            this.RegistryServerResult = RegistryServerResult;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CreateLastDiffPairResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int CreateLastDiffPairResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strDiffZipFileName;
        
        public CreateLastDiffPairResponseBody() {
        }
        
        public CreateLastDiffPairResponseBody(int CreateLastDiffPairResult, string strDiffZipFileName) {
            this.CreateLastDiffPairResult = CreateLastDiffPairResult;
            this.strDiffZipFileName = strDiffZipFileName;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastUpdateDateRequestBody {
        
        public GetLastUpdateDateRequestBody() {
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class DownloadSQLFileRequestBody {
        
        public DownloadSQLFileRequestBody() {
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class DownloadSQLFileResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strData;
        
        public DownloadSQLFileResponseBody() {
        }
        
        public DownloadSQLFileResponseBody(string strData) {
            this.strData = strData;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class MakePacketRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MakePacket", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.MakePacketRequestBody Body;
        
        public MakePacketRequest() {
        }
        
        public MakePacketRequest(MvcUpdate.RemoteClient.MakePacketRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class MakePacketRequestBody {
        
        public MakePacketRequestBody() {
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class UploadPacketRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] data;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool bAppend;
        
        public UploadPacketRequestBody() {
        }
        
        public UploadPacketRequestBody(byte[] data, bool bAppend) {
            this.data = data;
            this.bAppend = bAppend;
        }
    }
}
