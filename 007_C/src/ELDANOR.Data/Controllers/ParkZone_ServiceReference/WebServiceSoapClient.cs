/*
 * Defines the WCF contract, message shapes and client for a SOAP parking permit service with two
 * operations, creating and updating a permit. A caller builds WebServiceSoapClient with its own
 * binding and address and calls the two-argument methods. These wrap the client key and permit in
 * a request message and send it over the channel that ClientBase creates. The reply's body object
 * carries a PermitResult.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace ELDANOR.Data.Controllers.ParkZone_ServiceReference
{
    /// <summary>The ParkZone parking permit web service (SOAP), as a WCF client.</summary>
    [ServiceContract(Namespace = ParkZoneService.Namespace, ConfigurationName = "ParkZone_ServiceReference.WebServiceSoap")]
    public interface WebServiceSoap
    {
        /// <summary>
        /// The SOAP action is the namespace followed by the operation name, and ReplyAction *
        /// accepts a reply with any action. XmlSerializerFormat makes the permit classes serialise
        /// by their public property names.
        /// </summary>
        [OperationContract(Action = ParkZoneService.Namespace + "CreatePermit", ReplyAction = "*")]
        [XmlSerializerFormat]
        Task<CreatePermitResponse> CreatePermitAsync(CreatePermitRequest request);

        [OperationContract(Action = ParkZoneService.Namespace + "UpdatePermit", ReplyAction = "*")]
        [XmlSerializerFormat]
        Task<UpdatePermitResponse> UpdatePermitAsync(UpdatePermitRequest request);
    }

    internal static class ParkZoneService
    {
        /// <summary>
        /// The contract, the actions and the message members all use this value, so they change
        /// together when it changes.
        /// </summary>
        public const string Namespace = "http://tempuri.org/";
    }

    public class CreateParkingPermit
    {
        public DateTime EndDate { get; set; }
        public int PermissionGroup { get; set; }
        public string RegNo { get; set; }
        public string UserID { get; set; }
    }

    public class UpdateParkingPermit
    {
        public int ID { get; set; }
        public DateTime NewEndDate { get; set; }
        public string NewRegNo { get; set; }
        public string NewUserID { get; set; }
    }

    public class ParkingPermit
    {
        public int ID { get; set; }
        public string RegNo { get; set; }
        public string UserID { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class PermitResult
    {
        public int ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public ParkingPermit ParkingPermit { get; set; }
    }

    /// <summary>
    /// Wrapped: the body is one CreatePermit element holding clientKey and then permit, in the
    /// Order given.
    /// </summary>
    [MessageContract(WrapperName = "CreatePermit", WrapperNamespace = ParkZoneService.Namespace, IsWrapped = true)]
    public class CreatePermitRequest
    {
        [MessageBodyMember(Namespace = ParkZoneService.Namespace, Order = 0)] public string clientKey;
        [MessageBodyMember(Namespace = ParkZoneService.Namespace, Order = 1)] public CreateParkingPermit permit;
    }

    /// <summary>
    /// Not wrapped: the single body member reads the CreatePermitResponse element itself, and its
    /// CreatePermitResult property takes the result element inside it.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class CreatePermitResponse
    {
        [MessageBodyMember(Name = "CreatePermitResponse", Namespace = ParkZoneService.Namespace, Order = 0)] public CreatePermitResponseBody Body;
    }

    public class CreatePermitResponseBody
    {
        public PermitResult CreatePermitResult { get; set; }
    }

    /// <summary>
    /// Same shape as CreatePermitRequest, under the UpdatePermit wrapper element.
    /// </summary>
    [MessageContract(WrapperName = "UpdatePermit", WrapperNamespace = ParkZoneService.Namespace, IsWrapped = true)]
    public class UpdatePermitRequest
    {
        [MessageBodyMember(Namespace = ParkZoneService.Namespace, Order = 0)] public string clientKey;
        [MessageBodyMember(Namespace = ParkZoneService.Namespace, Order = 1)] public UpdateParkingPermit permit;
    }

    [MessageContract(IsWrapped = false)]
    public class UpdatePermitResponse
    {
        [MessageBodyMember(Name = "UpdatePermitResponse", Namespace = ParkZoneService.Namespace, Order = 0)] public UpdatePermitResponseBody Body;
    }

    public class UpdatePermitResponseBody
    {
        public PermitResult UpdatePermitResult { get; set; }
    }

    /// <summary>
    /// ClientBase creates the channel from the binding and address passed in, so this constructor
    /// reads no endpoint configuration.
    /// </summary>
    public class WebServiceSoapClient : ClientBase<WebServiceSoap>
    {
        public WebServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public Task<CreatePermitResponse> CreatePermitAsync(string clientKey, CreateParkingPermit permit) =>
            Channel.CreatePermitAsync(new CreatePermitRequest { clientKey = clientKey, permit = permit });

        public Task<UpdatePermitResponse> UpdatePermitAsync(string clientKey, UpdateParkingPermit permit) =>
            Channel.UpdatePermitAsync(new UpdatePermitRequest { clientKey = clientKey, permit = permit });
    }
}
