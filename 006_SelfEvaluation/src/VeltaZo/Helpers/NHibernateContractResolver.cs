namespace SelfEvaluation.Helpers;

using Newtonsoft.Json.Serialization;
using NHibernate.Proxy;
using System;
using System.Collections.Generic;
using System.Reflection;

public class NHibernateContractResolver : CamelCasePropertyNamesContractResolver
{
    protected override List<MemberInfo> GetSerializableMembers(Type objectType)
    {
        // oddly, NH creates a dynamic proxy for our object that inherits from the type we want and implments INHibernateProxy.
        // The dynamic proxy is never visible to the developer.  This part of the code handles this situation.  We look to
        // see if this object type is a proxy and if so pass the base type to the base resolver.
        // http://stackoverflow.com/questions/3178939/how-to-use-json-net-to-serialize-proxied-linq-result-set
        if (typeof(INHibernateProxy).IsAssignableFrom(objectType))
        {
            return base.GetSerializableMembers(objectType.BaseType);
        }
        else
        {
            return  base.GetSerializableMembers(objectType);
        }
    }
}
