/*
 * Resolves an IAlertView from the Splat service locator on every call.
 */
using Splat;

namespace Core.Infraestrutura.UI
{
    public static class AlertViewFactory
    {
        public static IAlertView Make()
        {
            return Locator.Current.GetService<IAlertView>();
        }
    }
}
