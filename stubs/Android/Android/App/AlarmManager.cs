// Stand-in for Android.App.AlarmManager (Mono.Android): alarms run their PendingIntent on the device's UI loop when due
// (wall-clock time in ms since 1970 for the Rtc types); setting one for the same PendingIntent replaces it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Runtime;

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        internal static AlarmManager Padrao { get; } = new AlarmManager();

        readonly Dictionary<PendingIntent, (DateTimeOffset Quando, object Marca)> agendados = new Dictionary<PendingIntent, (DateTimeOffset, object)>();

        AlarmManager() { }

        /// <summary>The alarms waiting, with when they go off.</summary>
        public IReadOnlyList<(PendingIntent Operacao, DateTimeOffset Quando)> Agendados
        {
            get { lock (agendados) return agendados.Select(a => (a.Key, a.Value.Quando)).OrderBy(a => a.Item2).ToList(); }
        }

        public bool CanScheduleExactAlarms() => !Dispositivo.PermissoesNegadas.Contains("android.permission.SCHEDULE_EXACT_ALARM");

        /// <summary>
        /// Set and SetAndAllowWhileIdle fire at the exact time here, whereas Android treats them as
        /// inexact and may defer them.
        /// </summary>
        public void Set([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation) => Agendar(type, triggerAtMillis, operation);
        /// <summary>
        /// SetExact here has no SCHEDULE_EXACT_ALARM check, unlike Android 12 and later, where it
        /// throws SecurityException without that permission.
        /// </summary>
        public void SetExact([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation) => Agendar(type, triggerAtMillis, operation);
        public void SetAndAllowWhileIdle([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation) => Agendar(type, triggerAtMillis, operation);

        public void SetExactAndAllowWhileIdle([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            if (!CanScheduleExactAlarms())
                throw new Java.Lang.SecurityException("Caller " + Dispositivo.NomeDoPacote + " needs to hold android.permission.SCHEDULE_EXACT_ALARM to set exact alarms.");
            Agendar(type, triggerAtMillis, operation);
        }

        void Agendar(AlarmType tipo, long quando, PendingIntent operacao)
        {
            if (operacao == null) throw new ArgumentNullException(nameof(operacao));
            var agora = DateTimeOffset.UtcNow;
            var momento = tipo == AlarmType.Rtc || tipo == AlarmType.RtcWakeup
                ? DateTimeOffset.FromUnixTimeMilliseconds(quando)
                : agora + TimeSpan.FromMilliseconds(quando - Environment.TickCount64);
            Cancel(operacao);
            var marca = new object();
            lock (agendados) agendados[operacao] = (momento, marca);
            Dispositivo.PostDelayed(() =>
            {
                lock (agendados)
                {
                    if (!agendados.TryGetValue(operacao, out var a) || a.Marca != marca) return;
                    agendados.Remove(operacao);
                }
                if (!operacao.Cancelado) operacao.Send();
            }, (long)Math.Max(0, (momento - agora).TotalMilliseconds), marca);
        }

        public void Cancel(PendingIntent operation)
        {
            lock (agendados)
            {
                if (!agendados.TryGetValue(operation, out var a)) return;
                agendados.Remove(operation);
                Dispositivo.Remover(a.Marca);
            }
        }
    }
}
