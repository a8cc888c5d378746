/*
 * The three results of a node's execution; a controller resets only on Success or Failure, as its
 * flags choose.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    public enum State
    {
        Success,
        Failure,
        Running
    }
}
