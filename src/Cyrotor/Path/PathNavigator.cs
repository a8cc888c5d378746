/*
 * Walks a tree of T nodes, using their Parent, Children, Tags and ModifierForward, along a Path<T>
 * whose segments are either tag tests or the directives '..', '^' and '/'. It calls the found
 * callback for every node where the last segment is reached. The public Traverse stores the path,
 * then the protected recursive Traverse carries the segment index from node to node. A Break
 * result from the callback unwinds every frame at once. The semantics value restricts which parent
 * and child moves are allowed, and the optional hooks run just before each move.
 */
using System;


namespace Cyrotor.Path {
    public class PathNavigator<T> where T : IPathCompliant<T> {


        /// <summary>
        /// Returned by the found callback and by every Traverse step. Break unwinds the whole
        /// recursion at once; Continue lets the walk go on to the remaining siblings and branches.
        /// </summary>
        public enum Result {
            Continue = 0,
            Break = 1,
        }


        /// <summary>
        /// Shared by every recursive step of the current walk and replaced by the next call to the
        /// public Traverse.
        /// </summary>
        private Path<T> path;
        private PathNavigatorSemantic semantics;
        private Func<T, int, Result> foundFunction;
        private Action<T, int> beforeMoveToChildrenFunction;
        private Action<T, int> beforeMoveToParentFunction;


        /// <summary>
        /// Without move callbacks the Before* hooks do nothing. A null found callback makes Found
        /// return Continue, so the walk runs to the end.
        /// </summary>
        public PathNavigator(Func<T, int, Result> foundFunction, PathNavigatorSemantic semantics) {

            this.foundFunction = foundFunction;
            this.semantics = semantics;

        }


        public PathNavigator(Func<T, int, Result> foundFunction, Action<T, int> beforeMoveToChildrenFunction, Action<T, int> beforeMoveToParentFunction, PathNavigatorSemantic semantics) {

            this.foundFunction = foundFunction;
            this.beforeMoveToChildrenFunction = beforeMoveToChildrenFunction;
            this.beforeMoveToParentFunction = beforeMoveToParentFunction;
            this.semantics = semantics;

        }


        /// <summary>
        /// index is the first path segment to match against current.
        /// </summary>
        public void Traverse(T current, Path<T> path, int index) {

            this.path = path;

            this.Traverse(current, index);

        }


        protected virtual Result Traverse(T current, int pathIndex) {

            // A path made of one empty segment matches the start node itself and reports it with
            // index 0.
            if ((this.path.Length == 1) && this.path[0].IsNullOrEmpty) {
                return this.Found(current, 0);
            }

            // Running past the last segment means this branch has no match.
            if (pathIndex >= this.path.Length) {
                return Result.Continue;
            }

            // case ".." (parent) directive
            if (this.path.ContainsAt(Path<T>.Parent, pathIndex)) {
                // The index moves past '..' before the hook runs, so BeforeMoveToParent sees the
                // segment that will be matched on the parent. At a node with no parent the branch
                // ends without a match.
                if (!this.CanMoveToParent(current)) {
                    return Result.Continue;
                }
                pathIndex++;
                this.BeforeMoveToParent(current, pathIndex);
                if (null != current.Parent) {
                    return this.Traverse(current.Parent, pathIndex);
                }
                return Result.Continue;
            }

            // case "^" (firstparent) directive
            if (this.path.ContainsAt(Path<T>.FirstParent, pathIndex)) {
                // '^' climbs from the current node towards the root until a node's tags validate
                // against the next segment, then continues on that node. As the last segment it
                // reports the current node.
                if (pathIndex == this.path.Length - 1) {
                    return this.Found(current, pathIndex);
                }
                // The next segment is tested on the current node itself, so the current node
                // counts as its own first parent.
                if (this.path.ValidateTagsAt(current.Tags, pathIndex + 1)) {
                    pathIndex++;
                    return this.Traverse(current, pathIndex);
                }
                if (this.CanMoveToParent(current)) {
                    // Unlike '..', the index stays on '^' while climbing, so the hook and the
                    // parent see the same directive again.
                    this.BeforeMoveToParent(current, pathIndex);
                    if (null != current.Parent) {
                        return this.Traverse(current.Parent, pathIndex);
                    }
                }
                return Result.Continue;
            }

            // case "/" (root) directive
            if (this.path.ContainsAt(Path<T>.Root, pathIndex)) {
                // '/' climbs parent by parent while keeping its index. Only the node without a
                // parent advances the path or, if '/' is last, is reported.
                if (null == current.Parent) {
                    if (pathIndex == this.path.Length - 1) {
                        return this.Found(current, pathIndex);
                    }
                    pathIndex++;
                    return this.Traverse(current, pathIndex);
                }
                if (this.CanMoveToParent(current)) {
                    this.BeforeMoveToParent(current, pathIndex);
                    if (null != current.Parent) {
                        return this.Traverse(current.Parent, pathIndex);
                    }
                }
                return Result.Continue;
            }


            // tags list is empty, can match one or more nodes
            if (this.path[pathIndex].IsNullOrEmpty) {
                if (this.CanMoveToChildren(current)) {
                    this.BeforeMoveToChildren(current, pathIndex);
                    // Children keep the same index, so the empty segment is tried again on each
                    // descendant at every depth before the path advances.
                    for (int i = 0; i < current.Children.Count; i++) {
                        if (!this.CanMoveToChild(current.Children[i])) {
                            continue;
                        }
                        if (this.Traverse(current.Children[i], pathIndex) == Result.Break) {
                            return Result.Break;
                        }
                    }
                }
                // end of path, found
                if (pathIndex == this.path.Length - 1) {
                    return this.Found(current, pathIndex);
                }
                // otherwise continue and dig unless a root / first parent / up parent directive is detected
                pathIndex++;
                // After its descendants, the node that holds the empty segment also tries the next
                // segment itself. As a result, matches in descendants are reported before the
                // current node.
                return this.Traverse(current, pathIndex);

            }


            // current node matches with the path
            if (this.path.ValidateTagsAt(current.Tags, pathIndex)) {

                // end of path, found
                if (pathIndex == this.path.Length - 1) {
                    return this.Found(current, pathIndex);
                }
                // otherwise search deeper in the children
                pathIndex++;

                // case parent, first parent or root directive
                if (this.path.ContainsAt(Path<T>.Parent, pathIndex) || this.path.ContainsAt(Path<T>.FirstParent, pathIndex) || this.path.ContainsAt(Path<T>.Root, pathIndex)) {
                    // A directive after a matched segment applies to the matched node itself, not
                    // to its children.
                    return this.Traverse(current, pathIndex);
                }

                // otherwise don't forget to digg the children
                if (this.CanMoveToChildren(current)) {
                    this.BeforeMoveToChildren(current, pathIndex);
                    for (int i = 0; i < current.Children.Count; i++) {
                        if (!this.CanMoveToChild(current.Children[i])) {
                            continue;
                        }
                        if (this.Traverse(current.Children[i], pathIndex) == Result.Break) {
                            return Result.Break;
                        }
                    }
                    return Result.Continue;
                }
            }


            // there is not enough information to decide, continue searching
            return Result.Continue;
        }


        /// <summary>
        /// The callback's Break travels back up through every Traverse frame.
        /// </summary>
        protected virtual Result Found(T current, int pathIndex) {
            if (null != this.foundFunction) {
                return this.foundFunction(current, pathIndex);
            }
            return Result.Continue;
        }


        protected virtual void BeforeMoveToParent(T current, int pathIndex) {
            if (null != this.beforeMoveToParentFunction) {
                this.beforeMoveToParentFunction(current, pathIndex);
            }
        }


        protected virtual void BeforeMoveToChildren(T current, int pathIndex) {
            if (null != this.beforeMoveToChildrenFunction) {
                this.beforeMoveToChildrenFunction(current, pathIndex);
            }
        }


        /// <summary>
        /// Only WriteModifier restricts climbing: a ChildrenOnly node cannot be left upwards.
        /// </summary>
        private bool CanMoveToParent(T current) {
            if ((this.semantics == PathNavigatorSemantic.WriteModifier) && (current.ModifierForward == ModifierForwardType.ChildrenOnly)) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Only WriteModifier restricts descending: a ParentOnly node keeps the walk out of its
        /// children.
        /// </summary>
        private bool CanMoveToChildren(T current) {
            if (semantics == PathNavigatorSemantic.WriteModifier && current.ModifierForward == ModifierForwardType.ParentOnly) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Checked per child: ReadValue skips ChildrenOnly children and WriteModifier skips
        /// ParentOnly children. Any other pairing is entered.
        /// </summary>
        private bool CanMoveToChild(T child) {
            if ((semantics == PathNavigatorSemantic.ReadValue) && (child.ModifierForward == ModifierForwardType.ChildrenOnly)) {
                return false;
            }
            if (semantics == PathNavigatorSemantic.WriteModifier && child.ModifierForward == ModifierForwardType.ParentOnly) {
                return false;
            }
            return true;
        }

    }

}
