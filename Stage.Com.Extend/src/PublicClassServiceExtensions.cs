using Newtonsoft.Json;


using Stage.Model;


using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.XPath;
using System.Web;
using System.Data.Entity.Infrastructure;
using System.Runtime.Remoting.Messaging;
namespace Stage.Com.Extend
{
    public static class PublicClassServiceExtensions
    {
        public static void X()
        {

        }
        //单例
        public static TService Singleton<TService>(this PublicClass publicClass) where TService : class, new()
        {
            // The key is the full type name, so two service types with the same name in
            // different namespaces keep their own slots.
            string key = typeof(TService).FullName;
            TService t = CallContext.GetData(key) as TService;
            if (t == null)
            {
                t = new TService();
            }
            // Storing on every call keeps the instance for later calls in the same call context.
            CallContext.SetData(key, t);
            return t;
        }
        //实体采用简单工厂方法)
        public static TService FactoryNew<TService, TImplementation>(this PublicClass publicClass) where TService : class where TImplementation : class, TService, new()
        {
            return new TImplementation();
        }
    }    
}
