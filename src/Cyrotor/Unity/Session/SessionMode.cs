/*
 * Four session modes, named only; nothing shown here attaches behaviour to them.
 */
namespace Cyrotor.Unity.Session
{
    public enum SessionMode
    {
        Single,
        Public,
        Protected,
        Private,
    }
}
