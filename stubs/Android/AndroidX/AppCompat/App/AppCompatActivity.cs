// Stand-in for AndroidX.AppCompat.App.AppCompatActivity (androidx.appcompat): a FragmentActivity with a support action
// bar, which may be a Toolbar of its layout (SetSupportActionBar) showing its title and options menu.
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Java.Lang;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar barra;
        bool semTitulo;

        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The action bar: the support Toolbar's, else the window's own unless the window has no title.</summary>
        public ActionBar SupportActionBar => barra ??= semTitulo ? null : new ActionBar(this, null);

        public virtual void SetSupportActionBar(Toolbar toolbar)
        {
            if (barra?.Toolbar != null)
            {
                barra.Toolbar.MenuDaAtividade = null;
                barra.Toolbar.AoEscolherItemExtra = null;
                barra.Toolbar.AoNavegarExtra = null;
            }
            barra = toolbar == null ? null : new ActionBar(this, toolbar);
            InvalidateOptionsMenu();
        }

        public bool SupportRequestWindowFeature(int featureId)
        {
            if (featureId == (int)WindowFeatures.NoTitle) semTitulo = true;
            return RequestWindowFeature((WindowFeatures)featureId);
        }

        public virtual void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        public virtual bool OnSupportNavigateUp()
        {
            Finish();
            return true;
        }

        protected override void OnTitleChanged(ICharSequence title, Color color)
        {
            base.OnTitleChanged(title, color);
            if (barra != null) barra.TitleFormatted = title;
        }
    }
}
