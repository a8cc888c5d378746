/*
 * Holds the Where conditions of an XmlQuery as an object array deserialized from
 * InterpreterPrerequisite and PathPrerequisite elements. It exposes the count, indexed access and
 * an implicit conversion to the array.
 */
using System.Xml.Serialization;
using UnityEngine;

using Cyrotor.Unity.Simulation.Advanced;


namespace Cyrotor.Query.Xml {
    public class XmlQueryPrerequisites {


        public XmlQueryPrerequisites() {
            // Starts empty so Length works when the XML has no conditions.
            this.Prerequisites = new object[0];
        }


        [XmlElement(Type = typeof(InterpreterPrerequisite)), XmlElement(Type = typeof(PathPrerequisite))]
        public object[] Prerequisites { get; set; }


        public int Length {
            get {
                return this.Prerequisites.Length;
            }
        }


        public object this[int index] {
            get {
                return this.Prerequisites[index];
            }
        }


        public static implicit operator object[](XmlQueryPrerequisites queryPrerequisites) {
            return queryPrerequisites.Prerequisites;
        }

    }

}
