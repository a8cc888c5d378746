/*
 * A marker interface that declares no members.
 */
namespace Cyrotor.Unity.AI
{
    public interface IAIParameter
    {
    }
}
