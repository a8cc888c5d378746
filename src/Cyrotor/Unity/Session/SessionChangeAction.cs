/*
 * Lists session changes, of which SessionManager raises all but Reopened and OwnerChanged.
 */
namespace Cyrotor.Unity.Session
{
    public enum SessionChangeAction
    {
        Created,
        Reopened,
        Opened,
        OwnerChanged,
        Releasing,
        Released,
        Closed,
    }
}
