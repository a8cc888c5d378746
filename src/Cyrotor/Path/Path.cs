/*
 * Parses a slash-separated string into PathTokens and runs queries over a data hierarchy of T.
 * Each query hands this path and a callback to a PathNavigator. The queries differ only in that
 * callback: counting every reported item, keeping the first and breaking, collecting all, or
 * flagging that any exists. ValidateTagsAt tests one token's entries against a Tags set, sending
 * entries flagged as global to the overridable GlobalTagsContains.
 */
namespace Cyrotor.Path {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Cyrotor;

    /// <summary> This structure define a path to a specific information in a data hierarchy.
    /// Default implementation of path only implement 'root' and property navigation, but user can add more specific token by deriving this path structure to new types.
    /// Available tokens are :
    /// - root : go to the data-hierachy root.
    /// - '/' : delimiter character.
    /// - parentProperty : get a property or dictionnary value in the object;
    /// - parentProperty[key] : get an item from a dictionnary, list, or array.
    /// When implementing the navigator, you can modify token format as you which, to adapt user syntax to your needs.
    /// Built-in token implementation :
    /// #GLOBAL_TAG.Tag# : check if a tag is found in the global tag set.
    /// </summary>
    public class Path<T> where T : IPathCompliant<T> {
        /// <summary> Construct the path based on a string (use '/' to separate tokens) </summary>
        public Path(string path) {
            // Whitespace is stripped before splitting, so "a / b" and "a/b" give the same tokens.
            // An empty string still gives one empty token, since Split always returns at least one
            // element.
            path = this.ValidateString(path);
            string[] tokenStrings = path.Split(new char[] { '/' });
            this.tokens = new PathTokens[tokenStrings.Length];
            for (int i = 0; i < tokenStrings.Length; ++i) {
                this.tokens[i] = new PathTokens();
                this.tokens[i].Parse(tokenStrings[i]);
            }
        }

        #region Defaut Path
        /// <summary> Root path </summary>
        public static StaticString Root = (StaticString)"...";

        /// <summary> First parent path </summary>
        public static StaticString FirstParent = (StaticString)"..";

        /// <summary> Local parent path </summary>
        public static StaticString Parent = (StaticString)".";
        #endregion

        #region Properties

        public int Length {
            get { return this.tokens.Length; }
        }

        /// <summary> Get the token at a specified path index </summary>
        public PathTokens this[int index] {
            get { return this.tokens[index]; }
        }

        #endregion

        #region Methods

        /// <summary> Check whether a path token at a given path index contains a specific member name or Tag </summary>
        public bool ContainsAt(StaticString comparable, int pathIndex) {
            // An out-of-range index throws, with the path text in the message.
            if (pathIndex < 0 || pathIndex >= this.tokens.Length) {
                throw new ArgumentOutOfRangeException("pathIndex", "Invalid path index value '" + pathIndex + "', Path '" + this.ToString() + "'");
            }
            return this.tokens[pathIndex].Contains(comparable);
        }

        /// <summary> Count number of iterative values pointed by a simulation object along a simulation path accessor </summary>
        public float CountValidatedObjects(T start) {
            // The default semantic for every single-argument query is CheckValidity.
            return CountValidatedObjects(start, PathNavigatorSemantic.CheckValidity);
        }

        /// <summary>
        /// Count number of iterative values pointed by a simulation object along a simulation path accessor with the given semantic
        /// </summary>
        /// <param name="start">Root pointer</param>
        /// <param name="semantic">Custom navigation semantic. You can use the default semantics or your own ones. Default ones :
        ///     - CheckAvailability : Check for all IPathCompliant values (and only them) to be Available by conditions (is Valid = true, tags asked by path = true)
        ///     - CheckVAlidityAndCast : Similar to CheckAvailability but convert data into IPathCompliant compliant values.
        ///     - NoChecks ; no checks are made at all. Warning, the returned type can vary.
        ///     - CheckValidity : Similar to CheckAvailability but return all data and check only for IPathCompliant compliance.
        /// </param>
        public float CountValidatedObjects(T start, PathNavigatorSemantic semantic) {
            // The count is a float. The callback adds one per reported item and continues, so the
            // result is the number of items the navigator reports from start. Unlike the other
            // queries, there is no shortcut for an empty token list.
            float count = 0.0f;
            PathNavigator<T> navigator = new PathNavigator<T>(
                delegate(T foundItem, int pathIndex) {
                    count += 1.0f;
                    return PathNavigator<T>.Result.Continue;
                },
                semantic);
            navigator.Traverse(start, this, 0);
            return count;
        }

        /// <summary> Traverse the path on a simulation object to find simulation values, and return the first found, only if it's valid </summary>
        public T GetFirstValidatedObject(T start) {
            return this.GetFirstValidatedObject(start, PathNavigatorSemantic.CheckValidity);
        }

        /// <summary> Traverse the path on a pointer to find simulation values, and return the first found, only if it's valid </summary>
        /// <param name="start">Root simulation object of the traversal</param>
        /// <param name="semantic">Custom navigation semantic. You can use the default semantics or your own ones. Default ones :
        ///     - CheckAvailability : Check for all IPathCompliant values (and only them) to be Available by conditions (is Valid = true, tags asked by path = true)
        ///     - CheckVAlidityAndCast : Similar to CheckAvailability but convert data into IPathCompliant compliant values.
        ///     - NoChecks ; no checks are made at all. Warning, the returned type can vary.
        ///     - CheckValidity : Similar to CheckAvailability but return all data and check only for IPathCompliant compliance.
        /// </param>
        /// <returns>Found simulation object, or null if not found, or not available according to the semantic</returns>
        public T GetFirstValidatedObject(T start, PathNavigatorSemantic semantic) {
            // With no tokens the start object itself is the answer, whereas GetValidatedObjects
            // returns an empty array in the same case.
            if (this.tokens == null || this.tokens.Length == 0) {
                return start; // returning start, as there are no path constraints.
            }

            // default(T), null for reference types, is returned when nothing is reported. Break
            // stops the traversal after the first report.
            T result = default(T);
            PathNavigator<T> navigator = new PathNavigator<T>(
                delegate(T foundItem, int pathIndex) {
                    result = foundItem;
                    return PathNavigator<T>.Result.Break;
                },
                semantic);
            navigator.Traverse(start, this, 0);
            return result;
        }

        /// <summary> Traverse the path on a simulation object to find all simulation values, knowing they have been checked as valid </summary>
        /// <param name="start">Root simulation object of the traversal</param>
        /// <returns>A list of all simulation object respecting the path, given they valid</returns>
        public T[] GetValidatedObjects(T start) {
            return GetValidatedObjects(start, PathNavigatorSemantic.CheckValidity);
        }

        /// <summary> Traverse the path on a simulation object to find all simulation values, knowing they have been checked as valid </summary>
        /// <param name="start">Root simulation object of the traversal</param>
        /// <param name="semantic">Custom navigation semantic. You can use the default semantics or your own ones. Default ones :
        ///     - CheckAvailability : Check for all IPathCompliant values (and only them) to be Available by conditions (is Valid = true, tags asked by path = true)
        ///     - CheckVAlidityAndCast : Similar to CheckAvailability but convert data into IPathCompliant compliant values.
        ///     - NoChecks ; no checks are made at all. Warning, the returned type can vary.
        ///     - CheckValidity : Similar to CheckAvailability but return all data and check only for IPathCompliant compliance.
        /// </param>
        /// <returns>A list of all simulation object respecting the path, given they valid</returns>
        public T[] GetValidatedObjects(T start, PathNavigatorSemantic semantic) {
            if (this.tokens == null || this.tokens.Length == 0) {
                return new T[0];
            }

            // Items are kept in the order the navigator reports them, duplicates included.
            List<T> foundItems = new List<T>();
            PathNavigator<T> navigator = new PathNavigator<T>(
                delegate(T foundItem, int pathIndex) {
                    foundItems.Add(foundItem);
                    return PathNavigator<T>.Result.Continue;
                },
                semantic);
            navigator.Traverse(start, this, 0);
            return foundItems.ToArray();
        }

        /// <summary>
        /// Tells whether the path leads from start to at least one reported item under
        /// CheckValidity.
        /// </summary>
        public bool IsSimulationObjectValid(T start) {
            return IsSimulationObjectValid(start, PathNavigatorSemantic.CheckValidity);
        }

        public bool IsSimulationObjectValid(T start, PathNavigatorSemantic semantic) {
            if (this.tokens == null || this.tokens.Length == 0) {
                return true; // we do not have anything to navigate into, so, object is automatically considered as valid.
            }
            // Becomes true at the first report, and Break ends the traversal there.
            bool result = false;
            PathNavigator<T> navigator = new PathNavigator<T>(
                delegate(T foundItem, int pathIndex) {
                    result = true;
                    return PathNavigator<T>.Result.Break;
                },
                semantic);
            navigator.Traverse(start, this, 0);

            return result;
        }

        /// <summary> Convert to string </summary>
        public override string ToString() {
            StringBuilder buffer = new StringBuilder();
            // Joins the token strings with '/'. The whitespace stripped at construction is not
            // restored.
            for (int i = 0; i < this.tokens.Length; ++i) {
                if (i > 0) {
                    buffer.Append("/");
                }
                buffer.Append(this.tokens[i].ToString());
            }
            return buffer.ToString();
        }

        /// <summary> Test a path index component against a tags </summary>
        public bool ValidateTagsAt(Tags tags, int pathIndex) {
            if (pathIndex < 0 || pathIndex >= this.tokens.Length) {
                throw new ArgumentOutOfRangeException("pathIndex", "Invalid path index value '" + pathIndex + "'");
            }
            PathTokens token = this[pathIndex];
            // Every entry of the token must pass, so one failing entry returns false and a token
            // with no entries passes.
            int i = 0;
            for (; i < token.Length; ++i) {
                bool result;
                // Global and inverted flags are addressed in groups of eight: entry i uses group k
                // = i / 8 and position shift = i % 8, so entry 10 reads group 1, position 2.
                int k = i / 8;
                int shift = i % 8;
                if (token.GetGlobalBit(shift, k)) {
                    // Global entries ignore the tags argument and ask GlobalTagsContains instead.
                    result = this.GlobalTagsContains(token[i]);
                } else {
                    result = tags.Contains(token[i]);
                }
                // An inverted entry passes when its tag is absent. With the base
                // GlobalTagsContains returning false, a global entry passes only when it is
                // inverted.
                if (token.GetInvertedBit(shift, k)) {
                    result = !result;
                }
                if (!result) {
                    return false;
                }
            }
            return true;
        }

        /// <summary> When this navigator is returning Results.GlobalTags this method get called to identify if an object respect the requirements. </summary>
        protected virtual bool GlobalTagsContains(StaticString tag) {
            // by default, no global tag is available.
            return false;
        }

        private string ValidateString(string input) {
            // Only spaces, line feeds and tabs are removed, so names inside the path cannot
            // contain them.
            input = input.Replace(" ", string.Empty);
            input = input.Replace("\n", string.Empty);
            input = input.Replace("\t", string.Empty);
            return input;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Assigned only in the constructor, where it always receives at least one token.
        /// </summary>
        private PathTokens[] tokens;
        #endregion
    }
}
