namespace CommandHandler_1_1.ServiceReference1 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://licensing.example/", ConfigurationName="ServiceReference1.Service1Soap")]
    public interface Service1Soap {
        
        // CODEGEN: Generating message contract since the operation ActivateLic is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://licensing.example/ActivateLic", ReplyAction="*")]
        CommandHandler_1_1.ServiceReference1.ActivateLicResponse ActivateLic(CommandHandler_1_1.ServiceReference1.ActivateLicRequest request);
        
        // CODEGEN: Generating message contract since the operation DeactivateSN is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://licensing.example/DeactivateSN", ReplyAction="*")]
        CommandHandler_1_1.ServiceReference1.DeactivateSNResponse DeactivateSN(CommandHandler_1_1.ServiceReference1.DeactivateSNRequest request);
        
        // CODEGEN: Generating message contract since the operation CheckBlacklist is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://licensing.example/CheckBlacklist", ReplyAction="*")]
        CommandHandler_1_1.ServiceReference1.CheckBlacklistResponse CheckBlacklist(CommandHandler_1_1.ServiceReference1.CheckBlacklistRequest request);
        
        // CODEGEN: Generating message contract since the operation TestConnection is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://licensing.example/TestConnection", ReplyAction="*")]
        CommandHandler_1_1.ServiceReference1.TestConnectionResponse TestConnection(CommandHandler_1_1.ServiceReference1.TestConnectionRequest request);
    }
}
