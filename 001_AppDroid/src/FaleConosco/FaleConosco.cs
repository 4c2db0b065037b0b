/*
 * Contact screen inside the drawer. It inflates the contact layout and attaches click handlers to
 * the chat, email and phone rows. Each handler starts an intent built by UtilsAndroid: a URL for
 * chat, a mail address for email, a dial URI for phone. The layout is then added as the activity's
 * main content. Each row is optional, and a missing row simply gets no handler. Apresentar opens
 * the screen without animation and does nothing when called from this screen itself.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Menu;
using App.Droid.Utils;
using System;

namespace App.Droid.FaleConosco
{
    /// <summary>
    /// Keyboard and orientation changes are handled by the activity itself, so it is not recreated
    /// when the device rotates.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class FaleConosco : DrawerActivity
    {
        private const string TelefoneUri = "tel:00000000000";
        private const string EmailUri =  "mailto:contato@empresa.example";
        private const string ChatUrl = "https://app.empresa.example";

        RelativeLayout _linkChatLayout;
        RelativeLayout _linkEmailLayout;
        RelativeLayout _linkTelefoneLayout;

        public static void Apresentar(Android.Content.Context context)
        {
            // Returns early when the caller is already a FaleConosco, so no second copy of the
            // screen is started.
            if (context.GetType().IsEquivalentTo(typeof(FaleConosco))) return;

            Intent intent = new Intent(context, typeof(FaleConosco));
            intent.AddFlags(ActivityFlags.NoAnimation);

            context.StartActivity(intent);
        }

        public FaleConosco()
            : base(ViewStates.Gone)
        {

        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            Title = GetString(Resource.String.TituloFaleConosco);

            // If the inflater service or inflation gives null, the activity keeps the title but
            // gets no content.
            var viewFalaConosco = ((LayoutInflater)GetSystemService("layout_inflater"))?.Inflate(Resource.Layout.FaleConosco, null);

            if (viewFalaConosco is null) return;

            _linkChatLayout = viewFalaConosco.FindViewById<RelativeLayout>(Resource.Id.linkChatLayout);
            _linkEmailLayout = viewFalaConosco.FindViewById<RelativeLayout>(Resource.Id.linkEmailLayout);
            _linkTelefoneLayout = viewFalaConosco.FindViewById<RelativeLayout>(Resource.Id.linkTelefoneLayout);

            CriarLinkDoChat();
            CriarLinkEmail();
            CriarLinkTelefone();
            AdicionarConteudoPrincipal(viewFalaConosco);
        }

        private void CriarLinkTelefone()
        {
            if (_linkTelefoneLayout is null) return;

            _linkTelefoneLayout.Click += (a, b) =>
            {
                Intent intent = UtilsAndroid.CriarAberturaDeTelefone(TelefoneUri);

                StartActivity(intent);
            };
        }

        private void CriarLinkEmail()
        {
            if (_linkEmailLayout is null) return;

            _linkEmailLayout.Click += (a, b) =>
            {
                Intent intent = UtilsAndroid.CriarAberturaDeEmail(EmailUri);

                StartActivity(intent);
            };
        }

        private void CriarLinkDoChat()
        {
            if (_linkChatLayout is null) return;

            _linkChatLayout.Click += (a, b) =>
            {
                Intent intent = UtilsAndroid.CriarAberturaUrl(ChatUrl);

                StartActivity(intent);
            };
        }
    }
}
