/*
 * Runs the wrapped From query and keeps only its last result. Empty and single results pass
 * through, and a missing Query gives an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Cyrotor.Query.Xml {

    public class XmlQueryLast : IQuery {


        [XmlElement(ElementName = "From", Type = typeof(XmlQuery))]
        public XmlQuery Query { get; set; }


        public XmlQueryLast() {
        }


        public virtual List<object> Execute(Engine engine) {

            if (this.Query != null) {

                List<object> results = this.Query.Execute(engine);

                if (results.Count > 1) {
                    // Reversing first lets the same trim as in XmlQueryFirst keep the former last
                    // element.
                    results.Reverse();
                    results.RemoveRange(1, results.Count - 1);
                    results.TrimExcess();
                }

                return results;
            }

            return new List<object>();

        }

        public override string ToString() {
            return (this.Query != null ? this.Query.ToString() : base.ToString()).Replace("SELECT *", "SELECT last");
        }


    }

}
