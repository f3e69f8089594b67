namespace CommandHandler_1_1.ServiceReference1 {
    using System;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateLicRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string SerialKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=1)]
        public string HWFP;
        
        public ActivateLicRequest() {
        }
        
        public ActivateLicRequest(string SerialKey, string HWFP) {
            this.SerialKey = SerialKey;
            this.HWFP = HWFP;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateLicResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string ActivateLicResult;
        
        public ActivateLicResponse() {
        }
        
        public ActivateLicResponse(string ActivateLicResult) {
            this.ActivateLicResult = ActivateLicResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeactivateSNRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string SerialKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=1)]
        public string LicenseText;
        
        public DeactivateSNRequest() {
        }
        
        public DeactivateSNRequest(string SerialKey, string LicenseText) {
            this.SerialKey = SerialKey;
            this.LicenseText = LicenseText;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeactivateSNResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string DeactivateSNResult;
        
        public DeactivateSNResponse() {
        }
        
        public DeactivateSNResponse(string DeactivateSNResult) {
            this.DeactivateSNResult = DeactivateSNResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckBlacklistRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string[] SerialKeys;
        
        public CheckBlacklistRequest() {
        }
        
        public CheckBlacklistRequest(string[] SerialKeys) {
            this.SerialKeys = SerialKeys;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckBlacklistResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string CheckBlacklistResult;
        
        public CheckBlacklistResponse() {
        }
        
        public CheckBlacklistResponse(string CheckBlacklistResult) {
            this.CheckBlacklistResult = CheckBlacklistResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestConnectionRequest {
        
        public TestConnectionRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestConnectionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://licensing.example/", Order=0)]
        public string TestConnectionResult;
        
        public TestConnectionResponse() {
        }
        
        public TestConnectionResponse(string TestConnectionResult) {
            this.TestConnectionResult = TestConnectionResult;
        }
    }
}
