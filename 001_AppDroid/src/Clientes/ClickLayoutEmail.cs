/*
 * Opens the device's email apps addressed to a contact's email when its view is tapped; a null
 * address is passed on as an empty string.
 */
using Android.Content;
using Android.Views;
using Core.Contatos;
using System;
using Java.Lang;

namespace App.Droid.Clientes
{
    public class ClickLayoutEmail : Java.Lang.Object, View.IOnClickListener
    {
        private Context context;
        private Email email;

        public ClickLayoutEmail(Context context, Email email) : base()
        {
            this.context = context;
            this.email = email;
        }

        void View.IOnClickListener.OnClick(View v)
        {
            AbrirEnviarEmail(context, email.Email_ ?? "");
        }

        public static void AbrirEnviarEmail(Context context, string email)
        {
            // The address goes in EXTRA_EMAIL as a one-item array, and the message/rfc822 type
            // steers the chooser towards apps that handle email.
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraEmail, new string[] { email });
            intent.SetType("message/rfc822");
            context.StartActivity(Intent.CreateChooser(intent, context.GetString(Resource.String.email)));
        }
    }
}
