using System.Globalization;
using System.Threading;

namespace Core.Infraestrutura
{
    public static class CultureInfo_Setters
    {
        /// <summary>
        /// Ajusta a cultura atual para a thread atual e para todas as threads criadas pela thread pool do dotnet.
        /// </summary>
        public static void SetForApplication(this CultureInfo @this)
        {
            @this.SetForCurrentThread();
            @this.SetForThreadPoolThreads();
        }

        /// <summary>
        /// Sets both the formatting culture and the UI culture so number, date and resource lookups
        /// match.
        /// </summary>
        private static void SetForCurrentThread(this CultureInfo @this)
        {
            Thread.CurrentThread.CurrentCulture = @this;
            Thread.CurrentThread.CurrentUICulture = @this;
        }

        private static void SetForThreadPoolThreads(this CultureInfo @this)
        {
            CultureInfo.DefaultThreadCurrentCulture = @this;
            CultureInfo.DefaultThreadCurrentUICulture = @this;
        }
    }
}
