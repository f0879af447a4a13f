using System.Runtime.Remoting.Messaging;

namespace WeldaRex.SDK.Extend
{
    public static class PublicClassServiceExtensions
    {
        public static void X()
        {
            
        }
        
        /// <summary>
        /// Smart access to singleton with CallContext backing
        /// </summary>
        public static TService Singleton<TService>(this PublicClass publicClass)
            where TService : class, new()
        {
            // The key is the full type name, so same-named types from different namespaces keep
            // their own slots.
            var key = typeof(TService).FullName;
            var item = CallContext.GetData(key) as TService;
            if (item == null)
            {
                item = new TService();
            }

            // The item is stored on every call, even when it was already there.
            CallContext.SetData(key, item);
            return item;
        }

        /// <summary>
        /// Creates a new instance of the implementation as the service type
        /// </summary>
        public static TService FactoryNew<TService, TImplementation>(this PublicClass publicClass)
            where TService : class
            where TImplementation : class, TService, new()
        {
            return new TImplementation();
        }
    }
}
