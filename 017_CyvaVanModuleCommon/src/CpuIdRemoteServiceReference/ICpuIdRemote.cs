namespace CyvaVan.Module.Common.CpuIdRemoteServiceReference {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadSMBusResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReadSMBusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool ReadSMBusResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public byte pValue;
        
        public ReadSMBusResponse() {
        }
        
        public ReadSMBusResponse(bool ReadSMBusResult, byte pValue) {
            this.ReadSMBusResult = ReadSMBusResult;
            this.pValue = pValue;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemorySlotsConfig", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetMemorySlotsConfigRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int nbslots;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int nbusedslots;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long slotmap;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public int maxmodulesize;
        
        public GetMemorySlotsConfigRequest() {
        }
        
        public GetMemorySlotsConfigRequest(int nbslots, int nbusedslots, long slotmap, int maxmodulesize) {
            this.nbslots = nbslots;
            this.nbusedslots = nbusedslots;
            this.slotmap = slotmap;
            this.maxmodulesize = maxmodulesize;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemorySlotsConfigResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetMemorySlotsConfigResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int nbslots;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int nbusedslots;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long slotmap;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public int maxmodulesize;
        
        public GetMemorySlotsConfigResponse() {
        }
        
        public GetMemorySlotsConfigResponse(int nbslots, int nbusedslots, long slotmap, int maxmodulesize) {
            this.nbslots = nbslots;
            this.nbusedslots = nbusedslots;
            this.slotmap = slotmap;
            this.maxmodulesize = maxmodulesize;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSensorInfos", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetSensorInfosRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int deviceIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int sensorIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public int sensorClass;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public int sensorId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string szName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public int rawValue;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public float value;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=7)]
        public float minValue;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=8)]
        public float maxValue;
        
        public GetSensorInfosRequest() {
        }
        
        public GetSensorInfosRequest(int deviceIndex, int sensorIndex, int sensorClass, int sensorId, string szName, int rawValue, float value, float minValue, float maxValue) {
            this.deviceIndex = deviceIndex;
            this.sensorIndex = sensorIndex;
            this.sensorClass = sensorClass;
            this.sensorId = sensorId;
            this.szName = szName;
            this.rawValue = rawValue;
            this.value = value;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSensorInfosResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetSensorInfosResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool GetSensorInfosResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int sensorId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string szName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public int rawValue;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public float value;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public float minValue;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public float maxValue;
        
        public GetSensorInfosResponse() {
        }
        
        public GetSensorInfosResponse(bool GetSensorInfosResult, int sensorId, string szName, int rawValue, float value, float minValue, float maxValue) {
            this.GetSensorInfosResult = GetSensorInfosResult;
            this.sensorId = sensorId;
            this.szName = szName;
            this.rawValue = rawValue;
            this.value = value;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }
}
