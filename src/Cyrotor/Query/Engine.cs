/*
 * Runs keyword queries over registered data sources, then filters and sorts the results through
 * handlers looked up by type. Query takes the first keyword from a table of plain enumerators. It
 * then feeds every result into the parametized enumerator registered for the next keyword and that
 * result's exact runtime type, flattening the outputs step by step. Filter and Sort are separate
 * passes: Filter picks handlers by the filter object's type and the element's type, Sort by the
 * first non-null element's type. The typed Register methods wrap delegates into object-typed ones.
 * Every Register method rejects a duplicate with a warning and false, keeping the first
 * registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Cyrotor.Query {

    [Diagnostics.Tag("Query")]
    public class Engine {

        /// <summary>
        /// Source for the first query keyword; it receives that keyword itself.
        /// </summary>
        public delegate IEnumerable Enumerable(StaticString keyword);

        /// <summary>
        /// Expands one element from the previous step into the elements for the next keyword.
        /// </summary>
        public delegate IEnumerable ParametizedEnumerable<T>(T source);

        public delegate bool ParametizedFilter<F, T>(F filter, T source);

        public delegate IEnumerable ParametizedSorter<S, T>(S sorter, IEnumerable<T> source);


        /// <summary>
        /// First-keyword sources, one per keyword.
        /// </summary>
        private Dictionary<StaticString, Enumerable> enumerators = new Dictionary<StaticString, Enumerable>();

        /// <summary>
        /// Keyed by keyword, then by the exact source type the delegate was registered for.
        /// </summary>
        private Dictionary<StaticString, Dictionary<Type, ParametizedEnumerable<object>>> parametizedEnumerators = new Dictionary<StaticString, Dictionary<Type, ParametizedEnumerable<object>>>();

        /// <summary>
        /// Keyed by filter type, then by input element type, so one filter type can carry several
        /// input-type checks.
        /// </summary>
        private Dictionary<Type, Dictionary<Type, ParametizedFilter<object, object>>> parametizedFilters = new Dictionary<Type, Dictionary<Type, ParametizedFilter<object, object>>>();

        /// <summary>
        /// Keyed only by element type, so the sorter object's type plays no part in the lookup.
        /// </summary>
        private Dictionary<Type, ParametizedSorter<object, object>> parametizedSorters = new Dictionary<Type, ParametizedSorter<object, object>>();
        /// <summary>
        /// Keywords added through RegisterTemporaryEnumerable, removed together by
        /// FlushTemporaryEnumerables.
        /// </summary>
        private List<StaticString> temporaryEnumarableKeyword = new List<StaticString>();
        

        public Engine() {
        }


        /// <summary>
        /// The filter's runtime type, not F, selects the implementations, so a filter passed as
        /// object still dispatches on its real type. If no implementation exists for that type, the
        /// input is copied unchanged.
        /// </summary>
        public List<object> Filter<F>(IEnumerable<object> input, F filter) {

            Dictionary<Type, ParametizedFilter<object, object>> filterImplementations;

            if (this.parametizedFilters.TryGetValue(filter.GetType(), out filterImplementations)) {

                List<object> results = new List<object>();
                Type currentInputType = null;

                IEnumerator sourceEnumerator = input.GetEnumerator();
                while (sourceEnumerator.MoveNext()) {


                    if (sourceEnumerator.Current != null) {
                        currentInputType = sourceEnumerator.Current.GetType();
                    }

                    bool canSkip = false;
                    foreach (KeyValuePair<Type, ParametizedFilter<object, object>> item in filterImplementations) {

                        // Every implementation whose input type accepts the element must return
                        // true, and an element that no implementation applies to is kept. Example:
                        // with checks for Unit and for object, a Unit must pass both, while a
                        // string must pass only the object one.
                        if (!item.Key.IsAssignableFrom(currentInputType)) {
                            continue;
                        }

                        ParametizedFilter<object, object> implementation = (ParametizedFilter<object, object>)item.Value;

                        if (!implementation(filter, sourceEnumerator.Current)) {
                            canSkip = true;
                            break;
                        }
                    }

                    if (!canSkip) {
                        results.Add(sourceEnumerator.Current);
                    }

                }

                return results;
            }

            return new List<object>(input);
        }


        /// <summary>
        /// The sorter is chosen by the exact runtime type of the first non-null element and
        /// receives the whole input. An empty or all-null input, an unregistered type or a null
        /// sorter result gives an unsorted copy.
        /// </summary>
        public List<object> Sort<S>(IEnumerable<object> input, S sorter) {

            object objectResult = input.FirstOrDefault((object match) => match != null);

            if (objectResult != null) {

                Type inputType = objectResult.GetType();
                ParametizedSorter<object, object> parametizedSorter;
                if (parametizedSorters.TryGetValue(inputType, out parametizedSorter)) {

                    Diagnostics.Assert(parametizedSorter != null);

                    IEnumerable results = parametizedSorter(sorter, input);

                    if (results != null) {

                        IEnumerable<object> castedResults = results.Cast<object>();

                        Diagnostics.Assert(castedResults != null);

                        return castedResults.ToList<object>();
                    }

                }

            }

            return new List<object>(input);
        }


        /// <summary>
        /// The types come from the type arguments. A filter registered for a base input type
        /// therefore also applies to derived elements, while at lookup the filter object's type
        /// must equal F exactly.
        /// </summary>
        public bool RegisterParametizedFilter<F, T>(ParametizedFilter<F, T> filter) {

            if (filter == null) {
                throw new ArgumentNullException("filter");
            }

            Dictionary<Type, ParametizedFilter<object, object>> filterImplementations;
            Type filterType = typeof(F);

            if (!this.parametizedFilters.TryGetValue(filterType, out filterImplementations)) {
                filterImplementations = new Dictionary<Type, ParametizedFilter<object, object>>();

                this.parametizedFilters.Add(filterType, filterImplementations);
            }


            Type inputType = typeof(T);

            if (filterImplementations.ContainsKey(inputType)) {
                Diagnostics.LogWarning("A parametized filter of type '{0}' was already registered for input type of '{1}'.", new object[] { filterType, inputType });
                return false;
            }

            // The wrapper casts back to F and T; Filter only calls it for elements assignable to
            // T.
            filterImplementations.Add(inputType, (object f, object t) => {
                return filter((F)f, (T)t);
            });

            return true;

        }


        public bool RegisterParametizedSorter<S, T>(ParametizedSorter<S, T> sorter) {

            if (sorter == null) {
                throw new ArgumentNullException("sorter");
            }

            Type inputType = typeof(T);

            // A second sorter for the same element type is rejected even when its S differs.
            if (this.parametizedSorters.ContainsKey(inputType)) {
                Diagnostics.LogWarning("A parametized sorter of type '{0}' was already registered for input type of '{1}'.", new object[] { typeof(S), inputType });
                return false;
            }

            // At Sort time the sorter object is cast to S, so a sorter of another type throws
            // InvalidCastException. Enumerating an element that is not a T throws the same.
            this.parametizedSorters.Add(inputType, (object s, IEnumerable<object> t) => {
                return sorter((S)s, t.Cast<T>());
            }
            );


            return true;
        }


        /// <summary>
        /// A null or empty query is logged and returns null rather than an empty list. An unknown
        /// first keyword throws InvalidQueryException.
        /// </summary>
        public List<object> Query(StaticString[] query) {

            if (query == null) {
                Diagnostics.LogError("Query is null.");
                return null;
            }

            if (query.Length == 0) {
                Diagnostics.LogWarning("Query is empty.");
                return null;
            }

            List<object> results = new List<object>();

            try {

                Enumerable enumerator;

                if (this.enumerators.TryGetValue(query[0], out enumerator)) {

                    IEnumerator sourceEnumerator = enumerator(query[0]).GetEnumerator();
                    while (sourceEnumerator.MoveNext()) {
                        results.Add(sourceEnumerator.Current);
                    }

                    // The first element of query is not parametized, so the following part is called only
                    // if there is a snowball effect (ex: here the engine will call Query with ["Unit", {2}], where {2} is the current element found by the first "Unit").
                    if (query.Length > 1) {
                        // Each first-step result is expanded separately and the outputs are joined
                        // in order. Example: for ['Unit','Skill'], units u1 and u2 yielding skills
                        // s1 and s2, s3 give [s1, s2, s3].
                        List<object> snow = new List<object>();
                        for (int i = 0; i < results.Count; i++) {
                            object sourceObject = results[i];
                            sourceEnumerator = Query(query, 1, sourceObject).GetEnumerator();
                            while (sourceEnumerator.MoveNext()) {
                                snow.Add(sourceEnumerator.Current);
                            }
                        }

                        results = snow;
                    }

                } else {
                    throw new InvalidQueryException("Error while processing the query; keyword '{0}' is unknown.", query[0]);
                }

            }
            catch {
                // Rethrows unchanged, keeping the stack trace, so errors from enumerators and
                // deeper steps reach the caller.
                throw;
            }

            return results;
        }


        /// <summary>
        /// An empty keyword is logged and rejected with false, while a null delegate throws.
        /// </summary>
        public bool RegisterEnumerable(StaticString keyword, Enumerable enumerable) {

            if (enumerable == null) {
                throw new ArgumentNullException("enumerator");
            }

            if (StaticString.IsNullOrEmpty(keyword)) {
                Diagnostics.LogError("Cannot register an enumerator when the keyword is null or empty.");
                return false;
            }

            if (this.enumerators.ContainsKey(keyword)) {
                Diagnostics.LogWarning("An enumerator was already registered for keyword '{0}'.", new object[] { keyword });
                return false;
            }

            this.enumerators.Add(keyword, enumerable);

            return true;
        }


        /// <summary>
        /// Several source types may share a keyword. The one matching each element's exact runtime
        /// type is used, with no fallback to base types.
        /// </summary>
        public bool RegisterParametizedEnumerable<T>(StaticString keyword, ParametizedEnumerable<T> enumerator) {

            if (enumerator == null) {
                throw new ArgumentNullException("enumerator");
            }

            if (StaticString.IsNullOrEmpty(keyword)) {
                Diagnostics.LogError("Cannot register an enumerator when the keyword is null or empty.");
                return false;
            }

            Dictionary<Type, ParametizedEnumerable<object>> parametizedEnumerator;

            if (!this.parametizedEnumerators.TryGetValue(keyword, out parametizedEnumerator)) {
                parametizedEnumerator = new Dictionary<Type, ParametizedEnumerable<object>>();

                this.parametizedEnumerators.Add(keyword, parametizedEnumerator);
            }

            if (parametizedEnumerator.ContainsKey(typeof(T))) {
                Diagnostics.LogWarning("A parametized enumerator was already registered for keyword '{0}' and type of '{1}'.", new object[] { keyword, typeof(T) });
                return false;
            }

            parametizedEnumerator.Add(typeof(T), delegate(object t) {
                return enumerator((T)t);
            }
            );

            return true;


        }


        /// <summary>
        /// Only keywords that actually registered are recorded, so a rejected duplicate adds no
        /// entry to the flush list.
        /// </summary>
        public bool RegisterTemporaryEnumerable(StaticString keyword, Enumerable enumerable) {
            if (this.RegisterEnumerable(keyword, enumerable)) {
                this.temporaryEnumarableKeyword.Add(keyword);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Keywords already removed through UnRegisterEnumerable are skipped. If an unregister
        /// fails, the method returns false at once and leaves the list uncleared.
        /// </summary>
        public bool FlushTemporaryEnumerables() {
            for (int i = 0; i < this.temporaryEnumarableKeyword.Count; i++) {
                if (this.enumerators.ContainsKey(this.temporaryEnumarableKeyword[i]) && !this.UnRegisterEnumerable(this.temporaryEnumarableKeyword[i])) {
                    return false;
                }
            }
            this.temporaryEnumarableKeyword.Clear();
            return true;
        }


        public bool UnRegisterEnumerable(StaticString keyword) {

            if (StaticString.IsNullOrEmpty(keyword)) {
                Diagnostics.LogError("Cannot unregister an enumerator when the keyword is null or empty.");
                return false;
            }

            if (!this.enumerators.ContainsKey(keyword)) {
                Diagnostics.LogWarning("There isn't any enumerator registered for keyword '{0}'.", new object[] { keyword });
                return false;
            }

            this.enumerators.Remove(keyword);

            return true;
        }


        /// <summary>
        /// Handles the keyword at position for one source element, then recurses on its outputs
        /// until the last keyword. Lookups need the exact runtime type of source. An unknown
        /// keyword or unmatched type throws InvalidQueryException, which aborts the whole query.
        /// </summary>
        private IEnumerable<object> Query(StaticString[] query, int position, object source) {

            Dictionary<Type, ParametizedEnumerable<object>> parametizedEnumerator;

            if (this.parametizedEnumerators.TryGetValue(query[position], out parametizedEnumerator)) {

                Type sourceObjectType = source.GetType();

                ParametizedEnumerable<object> parametizedEnumerable;

                if (parametizedEnumerator.TryGetValue(sourceObjectType, out parametizedEnumerable)) {

                    List<object> output = new List<object>();

                    IEnumerator sourceEnumerator = parametizedEnumerable(source).GetEnumerator();
                    while (sourceEnumerator.MoveNext()) {
                        output.Add(sourceEnumerator.Current);
                    }

                    if (position < query.Length - 1) {
                        List<object> snow = new List<object>();
                        for (int i = 0; i < output.Count; i++) {
                            sourceEnumerator = Query(query, position + 1, output[i]).GetEnumerator();
                            while (sourceEnumerator.MoveNext()) {
                                snow.Add(sourceEnumerator.Current);
                            }
                        }

                        output = snow;
                    }

                    return output;
                }

                throw new InvalidQueryException("Error while processing the query; parametized keyword '{0}' matches no source type of '{1}'.", new object[] { query[position], sourceObjectType.ToString() });

            }

            throw new InvalidQueryException("Error while processing the query; parametized keyword '{0}' is unknown.", new object[] { query[position] });
        }


    }

}
