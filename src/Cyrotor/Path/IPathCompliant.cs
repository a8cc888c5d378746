/*
 * Lets a tree node of type T expose its parent, children, tags and modifier forwarding mode.
 */
using System.Collections.Generic;

namespace Cyrotor.Path
{
	public interface IPathCompliant<T>
    {
        ModifierForwardType ModifierForward { get; }
        T Parent { get; }

        Tags Tags { get; }
        List<T> Children { get; }
    }
}
