/*
 * The two values a controller node reads from its CompletionPolicy XML attribute.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    public enum CompletionPolicy
    {
        One,
        All
    }
}
