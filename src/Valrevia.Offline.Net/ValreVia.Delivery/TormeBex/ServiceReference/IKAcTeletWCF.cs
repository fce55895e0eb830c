namespace TormeBex.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://valrevia", ConfigurationName="ServiceReference.IKAcTeletWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKAcTeletWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_ApplyUpdates", ReplyAction="http://valrevia/IKAcTeletWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_GetRecords", ReplyAction="http://valrevia/IKAcTeletWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_DataRequest", ReplyAction="http://valrevia/IKAcTeletWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_GetProviderNames", ReplyAction="http://valrevia/IKAcTeletWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_GetParams", ReplyAction="http://valrevia/IKAcTeletWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_RowRequest", ReplyAction="http://valrevia/IKAcTeletWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AS_Execute", ReplyAction="http://valrevia/IKAcTeletWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/ProgramLogin", ReplyAction="http://valrevia/IKAcTeletWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/Generic", ReplyAction="http://valrevia/IKAcTeletWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/BuscarFechaServidor", ReplyAction="http://valrevia/IKAcTeletWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/ActualizarSalidas", ReplyAction="http://valrevia/IKAcTeletWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/BuscarPathProgramaArreglo", ReplyAction="http://valrevia/IKAcTeletWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/GenerarRMT", ReplyAction="http://valrevia/IKAcTeletWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/AsignaEmpresa", ReplyAction="http://valrevia/IKAcTeletWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/EjecutarSQL", ReplyAction="http://valrevia/IKAcTeletWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKAcTeletWCF/ActualizarDatos", ReplyAction="http://valrevia/IKAcTeletWCF/ActualizarDatosResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ActualizarDatos(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
