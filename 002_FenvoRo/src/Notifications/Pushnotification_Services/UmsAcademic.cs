using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading.Tasks;

namespace FenvoRo.ParkZone_ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "ReadPermitsResult", Namespace = "http://parkcare.dk/")]
    public class ReadPermitsResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private int ErrorCodeField;

        [System.Runtime.Serialization.OptionalField()]
        private string ErrorTextField;

        [System.Runtime.Serialization.OptionalField()]
        private ParkingPermit[] ParkingPermitsField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired = true)]
        public int ErrorCode
        {
            get
            {
                return this.ErrorCodeField;
            }
            set
            {
                if ((this.ErrorCodeField.Equals(value) != true))
                {
                    this.ErrorCodeField = value;
                    this.RaisePropertyChanged("ErrorCode");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public string ErrorText
        {
            get
            {
                return this.ErrorTextField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ErrorTextField, value) != true))
                {
                    this.ErrorTextField = value;
                    this.RaisePropertyChanged("ErrorText");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false)]
        public ParkingPermit[] ParkingPermits
        {
            get
            {
                return this.ParkingPermitsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ParkingPermitsField, value) != true))
                {
                    this.ParkingPermitsField = value;
                    this.RaisePropertyChanged("ParkingPermits");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WebServiceSoapClient : System.ServiceModel.ClientBase<FenvoRo.ParkZone_ServiceReference.WebServiceSoap>, FenvoRo.ParkZone_ServiceReference.WebServiceSoap
    {

        public WebServiceSoapClient()
        {
        }

        public WebServiceSoapClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public WebServiceSoapClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public WebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public WebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        FenvoRo.ParkZone_ServiceReference.CreatePermitResponse FenvoRo.ParkZone_ServiceReference.WebServiceSoap.CreatePermit(FenvoRo.ParkZone_ServiceReference.CreatePermitRequest request)
        {
            return base.Channel.CreatePermit(request);
        }

        public FenvoRo.ParkZone_ServiceReference.CreatePermitResult CreatePermit(string clientKey, FenvoRo.ParkZone_ServiceReference.CreateParkingPermit permit)
        {
            FenvoRo.ParkZone_ServiceReference.CreatePermitRequest inValue = new FenvoRo.ParkZone_ServiceReference.CreatePermitRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.CreatePermitRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permit = permit;
            FenvoRo.ParkZone_ServiceReference.CreatePermitResponse retVal = ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).CreatePermit(inValue);
            return retVal.Body.CreatePermitResult;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.CreatePermitResponse> FenvoRo.ParkZone_ServiceReference.WebServiceSoap.CreatePermitAsync(FenvoRo.ParkZone_ServiceReference.CreatePermitRequest request)
        {
            return base.Channel.CreatePermitAsync(request);
        }

        public System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.CreatePermitResponse> CreatePermitAsync(string clientKey, FenvoRo.ParkZone_ServiceReference.CreateParkingPermit permit)
        {
            FenvoRo.ParkZone_ServiceReference.CreatePermitRequest inValue = new FenvoRo.ParkZone_ServiceReference.CreatePermitRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.CreatePermitRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permit = permit;
            return ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).CreatePermitAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        FenvoRo.ParkZone_ServiceReference.UpdatePermitResponse FenvoRo.ParkZone_ServiceReference.WebServiceSoap.UpdatePermit(FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest request)
        {
            return base.Channel.UpdatePermit(request);
        }

        public FenvoRo.ParkZone_ServiceReference.UpdatePermitResult UpdatePermit(string clientKey, FenvoRo.ParkZone_ServiceReference.UpdateParkingPermit permit)
        {
            FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest inValue = new FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.UpdatePermitRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permit = permit;
            FenvoRo.ParkZone_ServiceReference.UpdatePermitResponse retVal = ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).UpdatePermit(inValue);
            return retVal.Body.UpdatePermitResult;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.UpdatePermitResponse> FenvoRo.ParkZone_ServiceReference.WebServiceSoap.UpdatePermitAsync(FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest request)
        {
            return base.Channel.UpdatePermitAsync(request);
        }

        public System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.UpdatePermitResponse> UpdatePermitAsync(string clientKey, FenvoRo.ParkZone_ServiceReference.UpdateParkingPermit permit)
        {
            FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest inValue = new FenvoRo.ParkZone_ServiceReference.UpdatePermitRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.UpdatePermitRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permit = permit;
            return ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).UpdatePermitAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupResponse FenvoRo.ParkZone_ServiceReference.WebServiceSoap.ReadPermitsForPermissionGroup(FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest request)
        {
            return base.Channel.ReadPermitsForPermissionGroup(request);
        }

        public FenvoRo.ParkZone_ServiceReference.ReadPermitsResult ReadPermitsForPermissionGroup(string clientKey, int permissionGroup)
        {
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest inValue = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permissionGroup = permissionGroup;
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupResponse retVal = ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).ReadPermitsForPermissionGroup(inValue);
            return retVal.Body.ReadPermitsForPermissionGroupResult;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupResponse> FenvoRo.ParkZone_ServiceReference.WebServiceSoap.ReadPermitsForPermissionGroupAsync(FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest request)
        {
            return base.Channel.ReadPermitsForPermissionGroupAsync(request);
        }

        public System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupResponse> ReadPermitsForPermissionGroupAsync(string clientKey, int permissionGroup)
        {
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest inValue = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForPermissionGroupRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.permissionGroup = permissionGroup;
            return ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).ReadPermitsForPermissionGroupAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserResponse FenvoRo.ParkZone_ServiceReference.WebServiceSoap.ReadPermitsForUser(FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest request)
        {
            return base.Channel.ReadPermitsForUser(request);
        }

        public FenvoRo.ParkZone_ServiceReference.ReadPermitsResult ReadPermitsForUser(string clientKey, string userID)
        {
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest inValue = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.userID = userID;
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserResponse retVal = ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).ReadPermitsForUser(inValue);
            return retVal.Body.ReadPermitsForUserResult;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserResponse> FenvoRo.ParkZone_ServiceReference.WebServiceSoap.ReadPermitsForUserAsync(FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest request)
        {
            return base.Channel.ReadPermitsForUserAsync(request);
        }

        public System.Threading.Tasks.Task<FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserResponse> ReadPermitsForUserAsync(string clientKey, string userID)
        {
            FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest inValue = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequest();
            inValue.Body = new FenvoRo.ParkZone_ServiceReference.ReadPermitsForUserRequestBody();
            inValue.Body.clientKey = clientKey;
            inValue.Body.userID = userID;
            return ((FenvoRo.ParkZone_ServiceReference.WebServiceSoap)(this)).ReadPermitsForUserAsync(inValue);
        }
    }
}
