/*
 * A contract for showing views and running a session around one; views are supplied as factories,
 * not instances.
 */
using SailPlayPlugin.Views;
using System;

namespace SailPlayPlugin
{
    public interface IViewController
    {
        IView CurrentView { get; }

        void CloseSession();

        void ShowView(Func<IView> viewGenerator);

        void StartSession(Func<IView> view);
    }
}
