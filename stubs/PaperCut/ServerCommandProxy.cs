// Stands in for PaperCut's ServerCommandProxy (namespace PaperCut): calls the PaperCut server's
// XML-RPC web-services API (http://server:port/rpc/api/xmlrpc), each call carrying the auth token,
// with the members the PaperCut pages of the UMS site use.
using System;
using CookComputing.XmlRpc;

namespace PaperCut
{
    public class ServerCommandProxy
    {
        private readonly XmlRpcClientProtocol client;
        private readonly string authToken;

        public ServerCommandProxy(string server, int port, string authToken)
        {
            var uri = new UriBuilder(server.Contains("://") ? server : "http://" + server) { Port = port };
            if (uri.Path == "/")
                uri.Path = "/rpc/api/xmlrpc";
            client = new XmlRpcClientProtocol { Url = uri.Uri.ToString() };
            this.authToken = authToken;
        }

        public string LookUpUserNameByCardNo(string cardNo)
            => (string)client.Invoke("api.lookUpUserNameByCardNo", authToken, cardNo);

        public string GetUserProperty(string userName, string propertyName)
            => (string)client.Invoke("api.getUserProperty", authToken, userName, propertyName);

        public void SetUserProperty(string userName, string propertyName, string propertyValue)
            => client.Invoke("api.setUserProperty", authToken, userName, propertyName, propertyValue);

        public bool UserExists(string userName)
            => (bool)client.Invoke("api.isUserExists", authToken, userName);

        public void AddNewUser(string userName)
            => client.Invoke("api.addNewUser", authToken, userName);
    }
}
