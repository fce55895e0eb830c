// Plain stand-in for the Valrevia application server (the maker's, with its database behind it):
// it serves the contract IKAcTeletWCF over net.tcp, one session per client, and answers each call
// from its inputs and its session. Run with Mono: mono KAcTeletServer.exe PORT PROVIDER...
namespace KAcTeletServer
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Xml;
    using TormeBex.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcTeletServer : IKAcTeletWCF
    {
        static string[] proveedores;
        object usuario;
        object empresa;

        static void Main(string[] args)
        {
            proveedores = new string[args.Length - 1];
            Array.Copy(args, 1, proveedores, 0, proveedores.Length);
            ServiceHost host = new ServiceHost(typeof(KAcTeletServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKAcTeletWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKAcTeletWCF");
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new ConArreglos(operacion));
            }
            host.Open();
            ((ChannelDispatcher)host.ChannelDispatchers[0]).Endpoints[0].DispatchRuntime.MessageInspectors.Add(new ConRelatesTo());
            Console.WriteLine("Escuchando en " + endpoint.Address);
            Console.In.ReadToEnd();
            host.Abort();
        }

        // Mono's WCF ignores [ServiceKnownType]: object[] is made a known type of every operation.
        class ConArreglos : DataContractSerializerOperationBehavior
        {
            public ConArreglos(OperationDescription operacion) : base(operacion)
            {
            }
            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return new DataContractSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
            }
        }

        // Mono's WCF sends its faults without RelatesTo, and the client waits for the reply to its request.
        class ConRelatesTo : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                return request.Headers.MessageId;
            }
            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                if (reply.Headers.RelatesTo == null)
                {
                    reply.Headers.RelatesTo = (UniqueId)correlationState;
                }
            }
        }

        // Prints the call, refuses it before a login or for an unknown provider (the first input
        // of an AS_ call), and returns the echo: the operation, the session's user and company, the inputs.
        object[] Eco(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + " " + string.Join(" ", entradas));
            if (usuario == null)
            {
                throw new FaultException("No hay login en esta sesion: " + operacion);
            }
            if (operacion.StartsWith("AS_") && entradas.Length > 0 && Array.IndexOf(proveedores, entradas[0]) < 0)
            {
                throw new FaultException("Proveedor desconocido: " + entradas[0]);
            }
            List<object> eco = new List<object> { operacion, usuario, empresa };
            eco.AddRange(entradas);
            return eco.ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Falta el codigo de usuario";
                return 1;
            }
            usuario = pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Eco("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Eco("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Eco("AS_DataRequest", ProviderName, Data);
        }
        public object AS_GetProviderNames()
        {
            Eco("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Eco("AS_GetParams", ProviderName, OwnerData);
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Eco("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Eco("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Eco("Generic", (object)pDataIN);
            return pDataIN.Length;
        }
        public DateTime BuscarFechaServidor()
        {
            Eco("BuscarFechaServidor");
            return DateTime.Now;
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            Eco("ActualizarSalidas", pStCodProg);
        }
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Eco("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }
        public int GenerarRMT(object[] pDataIN)
        {
            Eco("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }
        public void AsignaEmpresa(object[] pDataIN)
        {
            Eco("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN[0];
        }
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Eco("EjecutarSQL", (object)pDataIN);
            pStError = "";
            return 0;
        }
        public int ActualizarDatos(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = Eco("ActualizarDatos", (object)pDataIn);
            pStError = "";
            return 0;
        }
    }
}
