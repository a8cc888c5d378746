/*
 * Holds the OrderBy sorter object; while it stays null, XmlQuery skips sorting.
 */
using System.Xml.Serialization;


namespace Cyrotor.Query.Xml {
    public class XmlQuerySorter {


        public XmlQuerySorter() {
            this.Sorter = null;
        }


        public object Sorter { get; set; }


    }

}
