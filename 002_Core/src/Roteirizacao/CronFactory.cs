/*
 * Supplies the ICron implementation as a new Cron on every call.
 */
namespace Core.Roteirizacao
{
    public static class CronFactory
    {
        public static ICron Make()
        {
            return new Cron();
        }
    }
}
