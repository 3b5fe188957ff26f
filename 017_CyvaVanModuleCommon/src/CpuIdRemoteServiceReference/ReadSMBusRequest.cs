namespace CyvaVan.Module.Common.CpuIdRemoteServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadSMBus", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReadSMBusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int smbController;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public byte address;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public uint reg;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public byte pValue;
        
        public ReadSMBusRequest() {
        }
        
        public ReadSMBusRequest(int smbController, byte address, uint reg, byte pValue) {
            this.smbController = smbController;
            this.address = address;
            this.reg = reg;
            this.pValue = pValue;
        }
    }
}
