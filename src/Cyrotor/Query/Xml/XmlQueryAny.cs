/*
 * Runs the wrapped From query and keeps one randomly chosen result. Zero or one result passes
 * through unchanged, and a missing Query gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Cyrotor.Query.Xml {

    public class XmlQueryAny : IQuery {

        /// <summary>
        /// One generator shared by every instance.
        /// </summary>
        private static Random random = new Random();


        [XmlElement(ElementName = "From", Type = typeof(XmlQuery))]
        public XmlQuery Query { get; set; }


        public XmlQueryAny() {
        }


        public virtual List<object> Execute(Engine engine) {

            if (this.Query != null) {

                List<object> results = this.Query.Execute(engine);

                if (results.Count > 1) {

                    // Drops everything after index, then everything before it. Example: 5 results
                    // and index 2 remove items 3 and 4, then items 0 and 1, leaving the original
                    // item 2.
                    int index = random.Next(results.Count);
                    if (index < results.Count - 1) {
                        results.RemoveRange(index + 1, results.Count - 1 - index);
                    }
                    if (index > 0) {
                        results.RemoveRange(0, index);
                    }
                    results.TrimExcess();
                }

                return results;
            }

            return new List<object>();

        }

        public override string ToString() {
            return (this.Query != null ? this.Query.ToString() : base.ToString()).Replace("SELECT *", "SELECT any");
        }


    }

}
