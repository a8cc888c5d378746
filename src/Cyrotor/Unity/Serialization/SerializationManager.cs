/*
 * Hands out XmlSerializer instances, building one per type on first request and reusing it
 * afterwards. When services are bound, it registers itself as the serialization service.
 * Serializers built with extra known types go in a second cache, so they never mix with the plain
 * ones. The generic overloads only pass typeof(T) on to the type-based methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Serialization;

namespace Cyrotor.Unity.Serialization
{
    [Diagnostics.Tag("Serialization")]
    public class SerializationManager : Manager, IService, ISerializationService
    {
        /// <summary>
        /// Plain serializers keyed by root type; entries are never removed, so each one lasts as
        /// long as the manager.
        /// </summary>
        private Dictionary<Type, XmlSerializer> cache = new Dictionary<Type, XmlSerializer>();
        private Dictionary<string, XmlSerializer> cacheWithExtraTypes = new Dictionary<string, XmlSerializer>();

        public SerializationManager()
        {
        }

        public override IEnumerator BindServices()
        {
            // The base binding is yielded before the registration, so this manager becomes visible
            // as ISerializationService only after it.
            yield return base.BindServices();
            Services.AddService<ISerializationService>(this);
        }

        public XmlSerializer GetXmlSerializer<T>()
        {
            return this.GetXmlSerializerForType(typeof(T));
        }

        public XmlSerializer GetXmlSerializer<T>(Type[] extraTypes)
        {
            return this.GetXmlSerializerForType(typeof(T), extraTypes);
        }

        public XmlSerializer GetXmlSerializerForType(Type type)
        {
            Diagnostics.Assert(!object.ReferenceEquals(null, type), "[SerializationManager] GetXmlSerializerForType: invalid null type.");
            XmlSerializer serializer = null;
            // On a miss the serializer is built once and stored; every later call for the same
            // type returns that same instance.
            if (!this.cache.TryGetValue(type, out serializer))
            {
                serializer = new XmlSerializer(type);
                this.cache.Add(type, serializer);
            }
            return serializer;
        }

        public XmlSerializer GetXmlSerializerForType(Type type, Type[] extraTypes)
        {
            Diagnostics.Assert(!object.ReferenceEquals(null, type), "[SerializationManager] GetXmlSerializerForType: invalid null type.");
            // A null or empty list means there are no extras, so the plain cache is used and the
            // call returns the same serializer as the one-argument overload.
            if (((extraTypes == null) || (extraTypes.Length == 0)))
            {
                return this.GetXmlSerializerForType(type);
            }
            XmlSerializer serializer = null;
            string key = type.AssemblyQualifiedName + "|" + string.Join("|", Array.ConvertAll(extraTypes, t => t.AssemblyQualifiedName));
            if (!this.cacheWithExtraTypes.TryGetValue(key, out serializer))
            {
                serializer = new XmlSerializer(type, extraTypes);
                this.cacheWithExtraTypes.Add(key, serializer);
            }
            return serializer;
        }
    }
}
