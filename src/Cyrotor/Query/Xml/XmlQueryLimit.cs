/*
 * Runs the wrapped From query and keeps a slice of its results, bounded by LimitMin and LimitMax
 * counted from the front or from the back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Cyrotor.Query.Xml {
    using Math = System.Math;


    public class XmlQueryLimit : IQuery {


        /// <summary>
        /// Which end LimitMin and LimitMax count from.
        /// </summary>
        public enum Extremities {
            First,
            Last,
        }


        [XmlElement(ElementName = "From", Type = typeof(XmlQuery))]
        public XmlQuery Query { get; set; }


        [XmlAttribute(AttributeName = "StartBy")]
        public Extremities StartBy { get; set; }


        /// <summary>
        /// A negative value leaves that bound open. Both bounds default to -1, so the whole result
        /// is kept.
        /// </summary>
        [XmlAttribute(AttributeName = "LimitMin")]
        public int LimitMin { get; set; }


        [XmlAttribute(AttributeName = "LimitMax")]
        public int LimitMax { get; set; }

        [XmlAttribute(AttributeName = "Clamp")]
        public bool Clamp { get; set; }


        public XmlQueryLimit() {
            StartBy = Extremities.First;
            LimitMin = -1;
            LimitMax = -1;
            Clamp = true;
        }


        public virtual List<object> Execute(Engine engine) {

            if (this.Query != null) {

                List<object> results = this.Query.Execute(engine);

                if (results.Count > 0) {
                    // From the front the slice is [LimitMin, LimitMax): with 10 results, min 2 and
                    // max 5 keep indices 2 to 4.
                    int beginIndex = LimitMin;
                    int endIndex = LimitMax;

                    // Find absolute indices
                    if (StartBy == Extremities.First) {
                        if (beginIndex < 0) {
                            beginIndex = 0;
                        }
                        if (endIndex < 0) {
                            endIndex = results.Count;
                        }
                    } else {
                        // From the back the bounds swap roles: begin is Count - LimitMax and end
                        // is Count - LimitMin. With 10 results, min 2 and max 5 give [5, 8), so
                        // the last two are skipped and items 5 to 7 kept.
                        if (endIndex < 0) {
                            beginIndex = 0;
                        } else {
                            beginIndex = results.Count - endIndex;
                        }

                        if (LimitMin < 0) {
                            endIndex = results.Count;
                        } else {
                            endIndex = results.Count - LimitMin;
                        }
                    }

                    // Apply clamping
                    if (Clamp) {
                        // Clamping pulls begin into 0..Count-1 and end into 0..Count. Without
                        // clamping, any bound outside those ranges makes the result empty.
                        beginIndex = Math.Max(beginIndex, 0);
                        beginIndex = Math.Min(beginIndex, results.Count - 1);

                        endIndex = Math.Max(endIndex, 0);
                        endIndex = Math.Min(endIndex, results.Count);
                    } else {
                        // otherwise checks values
                        if (beginIndex < 0 || beginIndex > results.Count - 1 || endIndex < 0 || endIndex > results.Count) {
                            return new List<object>();
                        }
                    }

                    // Removes values
                    if (endIndex <= results.Count - 1) {
                        // The tail is cut first so begin still indexes the unshifted list; an end
                        // equal to Count cuts nothing.
                        results.RemoveRange(endIndex, results.Count - endIndex);
                    }
                    
                    if (beginIndex > 0) {
                        results.RemoveRange(0, beginIndex);
                    }

                    results.TrimExcess();

                }

                return results;
            }

            return new List<object>();

        }


    }

}
