namespace MvcUpdate.RemoteClient {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RegistryServerRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strServer;
        
        public RegistryServerRequestBody() {
        }
        
        public RegistryServerRequestBody(string strServer) {
            this.strServer = strServer;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CreateLastDiffPairRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateLastDiffPair", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.CreateLastDiffPairRequestBody Body;
        
        public CreateLastDiffPairRequest() {
        }
        
        public CreateLastDiffPairRequest(MvcUpdate.RemoteClient.CreateLastDiffPairRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CreateLastDiffPairRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public System.DateTime dtClientMaxDate;
        
        public CreateLastDiffPairRequestBody() {
        }
        
        public CreateLastDiffPairRequestBody(System.DateTime dtClientMaxDate) {
            this.dtClientMaxDate = dtClientMaxDate;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CreateLastDiffPairResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateLastDiffPairResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.CreateLastDiffPairResponseBody Body;
        
        public CreateLastDiffPairResponse() {
        }
        
        public CreateLastDiffPairResponse(MvcUpdate.RemoteClient.CreateLastDiffPairResponseBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastUpdateDateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastUpdateDate", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.GetLastUpdateDateRequestBody Body;
        
        public GetLastUpdateDateRequest() {
        }
        
        public GetLastUpdateDateRequest(MvcUpdate.RemoteClient.GetLastUpdateDateRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastUpdateDateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastUpdateDateResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.GetLastUpdateDateResponseBody Body;
        
        public GetLastUpdateDateResponse() {
        }
        
        public GetLastUpdateDateResponse(MvcUpdate.RemoteClient.GetLastUpdateDateResponseBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastUpdateDateResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool GetLastUpdateDateResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime dtUpdate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string strFileName;
        
        public GetLastUpdateDateResponseBody() {
        }
        
        public GetLastUpdateDateResponseBody(bool GetLastUpdateDateResult, System.DateTime dtUpdate, string strFileName) {
            this.GetLastUpdateDateResult = GetLastUpdateDateResult;
            this.dtUpdate = dtUpdate;
            this.strFileName = strFileName;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DownloadSQLFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DownloadSQLFile", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.DownloadSQLFileRequestBody Body;
        
        public DownloadSQLFileRequest() {
        }
        
        public DownloadSQLFileRequest(MvcUpdate.RemoteClient.DownloadSQLFileRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DownloadSQLFileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DownloadSQLFileResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.DownloadSQLFileResponseBody Body;
        
        public DownloadSQLFileResponse() {
        }
        
        public DownloadSQLFileResponse(MvcUpdate.RemoteClient.DownloadSQLFileResponseBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class MakePacketResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MakePacketResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.MakePacketResponseBody Body;
        
        public MakePacketResponse() {
        }
        
        public MakePacketResponse(MvcUpdate.RemoteClient.MakePacketResponseBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class MakePacketResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int MakePacketResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strZipFile;
        
        public MakePacketResponseBody() {
        }
        
        public MakePacketResponseBody(int MakePacketResult, string strZipFile) {
            this.MakePacketResult = MakePacketResult;
            this.strZipFile = strZipFile;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadPacketRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadPacket", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.UploadPacketRequestBody Body;
        
        public UploadPacketRequest() {
        }
        
        public UploadPacketRequest(MvcUpdate.RemoteClient.UploadPacketRequestBody Body) {
            this.Body = Body;
        }
    }
}


namespace MvcUpdate.RemoteClient {
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadPacketResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadPacketResponse", Namespace="http://tempuri.org/", Order=0)]
        public MvcUpdate.RemoteClient.UploadPacketResponseBody Body;
        
        public UploadPacketResponse() {
        }
        
        public UploadPacketResponse(MvcUpdate.RemoteClient.UploadPacketResponseBody Body) {
            this.Body = Body;
        }
    }
}
