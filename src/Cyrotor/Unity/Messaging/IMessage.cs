/*
 * Declares an empty marker interface for messages.
 */
namespace Cyrotor.Unity.Messaging
{
    public interface IMessage
    {
    }
}
