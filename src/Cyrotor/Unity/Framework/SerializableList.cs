/*
 * Holds a list in a settable property, which stays null until assigned.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Cyrotor.Unity.Framework
{
    public class SerializableList<T>
    {
        public SerializableList()
        {
        }

        public List<T> Elements { get; set; }
    }
}
