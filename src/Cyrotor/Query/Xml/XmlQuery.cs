/*
 * Maps a query to XML. The Source attribute is split into keywords, and Execute runs them through
 * the Engine, applies each Where prerequisite as a filter in order, then the optional OrderBy
 * sorter. ToString renders an SQL-like description that the wrapper queries rewrite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;


namespace Cyrotor.Query.Xml {

    public class XmlQuery : IQuery {

        /// <summary>
        /// Any of these splits keywords, and runs of them collapse: 'Unit, Skill' and 'Unit.Skill'
        /// both give ['Unit','Skill'].
        /// </summary>
        public static char[] Separators = new char[] { '.', ',', ';', '/', '\\', ' ', '\t' };

        private string source;


        [XmlElement(ElementName = "Where")]
        public XmlQueryPrerequisites Prerequisites { get; set; }
        
        
        [XmlElement(ElementName = "OrderBy")]
        public XmlQuerySorter SorterContainer { get; set; }
        
        
        [XmlIgnore]
        public StaticString[] Source { get; private set; }
        
        
        [XmlAttribute(AttributeName = "Source")]
        public string XmlSerializableSource {
            get { return this.source; }
            // Setting the raw string also rebuilds and interns Source, so the two stay in step
            // after deserialization.
            set {
                this.source = value;
                string[] items = value.Split(Separators, StringSplitOptions.RemoveEmptyEntries);

                this.Source = new StaticString[items.Length];
                for (int i = 0; i < items.Length; i++) {
                    this.Source[i] = new StaticString(items[i]);
                }
            }
        }


        public XmlQuery() {
        }

        
        /// <summary>
        /// A missing or empty Source gives an empty list without touching the engine.
        /// </summary>
        public virtual List<object> Execute(Engine engine) {

            if (Source != null && Source.Length > 0) {

                try {

                    IEnumerable<object> results = engine.Query(Source);

                    if (Prerequisites != null && Prerequisites.Length > 0) {
                        for (int i = 0; i < Prerequisites.Length; i++) {
                            // Each prerequisite narrows the previous result. Since F is object
                            // here, Engine.Filter dispatches on the prerequisite's runtime type.
                            results = engine.Filter(results, Prerequisites[i]);
                        }
                    }

                    if (this.SorterContainer != null && this.SorterContainer.Sorter != null) {
                        results = engine.Sort(results, this.SorterContainer.Sorter);
                    }


                    return new List<object>(results);

                }
                catch {
                    throw;
                }

            }

            return new List<object>();
        }


        public override string ToString() {

            StringBuilder result = new StringBuilder();
            // This 'SELECT *' prefix is the text that XmlQueryAny, XmlQueryFirst and XmlQueryLast
            // replace in their ToString.
            result.AppendFormat("SELECT * FROM {0}", this.source);

            if (Prerequisites != null && Prerequisites.Length > 0) {
                result.Append(" WHERE ");
                for (int i = 0; i < Prerequisites.Length; i++) {
                    if (i > 0) {
                        result.Append(" AND ");
                    }
                    result.AppendFormat("{0}({1}) ", Prerequisites[i].GetType().Name, Prerequisites[i].ToString());
                }
            }

            return result.ToString();

        }
    }

}
