/*
 * A view that is activated or deactivated with parameters, focused, and reactivated, and that
 * reports whether it has loaded.
 */
namespace Cyrotor.Unity.View
{
    public interface IView
    {
        bool HasBeenLoaded { get; }

        object[] Parameters { get; }

        bool Static { get; }

        void Activate(bool active, params object[] parameters);

        void Focus(bool focused);

        void Reactivate(params object[] parameters);
    }
}
