/*
 * Keeps one process-wide registry that maps a type to a service instance. Adding creates entries,
 * and lookup returns the instance, or null when the type is absent.
 */
using System;
using System.Collections.Generic;


namespace Cyrotor.Unity.Framework
{
    public static class Services
    {
        private static Dictionary<Type, IService> services = new Dictionary<Type, IService>();


        public static void AddService(Type type, IService service)
        {
            // Dictionary.Add throws ArgumentException when the type is already registered.
            services.Add(type, service);
        }

        /// <summary>
        /// The key is the static type argument, not the runtime type of the service.
        /// </summary>
        public static void AddService<T>(T service)
            where T : IService
        {
            services.Add(typeof(T), service);
        }

        public static IService GetService(Type type)
        {
            IService result;
            if (services.TryGetValue(type, out result))
            {
                return result;
            }

            return null;
        }

        public static T GetService<T>()
            where T : class, IService
        {
            IService result;
            if (services.TryGetValue(typeof(T), out result))
            {
                // A stored instance that isn't a T yields null here, because of the `as` cast.
                return result as T;
            }

            return null;
        }
    }
}
