// Stand-in for Android.App.TaskStackBuilder (Mono.Android): a back stack of intents to start together.
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Runtime;

namespace Android.App
{
    public sealed class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context contexto;
        readonly List<Intent> intents = new List<Intent>();

        TaskStackBuilder(Context contexto) { this.contexto = contexto; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        public int IntentCount => intents.Count;
        public Intent EditIntentAt(int index) => intents[index];

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        /// <summary>The parents named by [Activity(ParentActivity)] of the class, from the root down, before it.</summary>
        public TaskStackBuilder AddParentStack(System.Type sourceActivityClass)
        {
            var pais = new List<Intent>();
            // The cap of 20 parents is this stub's own, while Android follows the parent chain
            // until it ends.
            for (var pai = Pai(sourceActivityClass); pai != null && pais.Count < 20; pai = Pai(pai))
                pais.Insert(0, new Intent(contexto, pai));
            intents.InsertRange(intents.Count, pais);
            return this;
        }

        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => AddParentStack(sourceActivityClass.Tipo);
        public TaskStackBuilder AddParentStack(Activity sourceActivity) => AddParentStack(sourceActivity.GetType());

        static System.Type Pai(System.Type t)
            => (System.Attribute.GetCustomAttribute(t, typeof(ActivityAttribute)) as ActivityAttribute)?.ParentActivity;

        public void StartActivities()
        {
            // With no intents this does nothing, while Android throws IllegalStateException.
            for (int i = 0; i < intents.Count; i++)
            {
                var intent = new Intent(intents[i]);
                if (i == 0) intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                Dispositivo.IniciarAtividade(Dispositivo.Aplicacao ?? contexto, intent, null);
            }
        }

        /// <summary>
        /// This stub gives null on no intents and wraps only the last intent, while Android throws
        /// IllegalStateException and wraps the whole stack through getActivities.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, [GeneratedEnum] PendingIntentFlags flags)
            => intents.Count == 0 ? null : PendingIntent.GetActivity(contexto, requestCode, intents[intents.Count - 1], flags);
    }
}
