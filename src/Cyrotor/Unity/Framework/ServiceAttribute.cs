/*
 * Declares a data-free marker attribute, allowed once per field or property.
 */
using System;

using UnityEngine;


namespace Cyrotor.Unity.Framework
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ServiceAttribute : Attribute
    {
        public ServiceAttribute()
        {
        }
    }
}
