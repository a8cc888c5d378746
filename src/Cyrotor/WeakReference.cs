/*
 * A typed wrapper over System.WeakReference. Target is cast to T, and implicit conversions wrap an
 * object or unwrap a reference. Unwrapping a null reference or a collected target yields null.
 */
using System;
using System.Runtime.Serialization;

namespace Cyrotor
{
    public class WeakReference<T> : WeakReference where T : class
    {
        public WeakReference(T target) : base(target)
        {
        }

        public WeakReference(T target, bool trackResurrection) : base(target, trackResurrection)
        {
        }

        /// <summary>
        /// Deserialization constructor, passed straight to the base class.
        /// </summary>
        protected WeakReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public new T Target
        {
            get
            {
                return (T)base.Target;
            }
            set
            {
                base.Target = value;
            }
        }

        public static implicit operator WeakReference<T>(T target)
        {
            // Wrapping null through the conversion throws, although the constructors themselves
            // accept null.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            return new WeakReference<T>(target);
        }

        public static implicit operator T(WeakReference<T> reference)
        {
            return (reference != null) ? reference.Target : default(T);
        }
    }
}
