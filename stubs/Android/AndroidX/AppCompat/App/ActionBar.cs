// Stand-in for AndroidX.AppCompat.App.ActionBar (androidx.appcompat): the activity's action bar, drawn by its support
// Toolbar when there is one: title, up button (Home item to OnOptionsItemSelected), shown or hidden.
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Java.Lang;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public const int DisplayUseLogo = 0x1;
        public const int DisplayShowHome = 0x2;
        public const int DisplayHomeAsUp = 0x4;
        public const int DisplayShowTitle = 0x8;
        public const int DisplayShowCustom = 0x10;

        readonly AppCompatActivity atividade;
        ICharSequence titulo;
        ICharSequence subtitulo;
        bool mostrando = true;

        internal ActionBar(AppCompatActivity atividade, Toolbar toolbar)
        {
            this.atividade = atividade;
            Toolbar = toolbar;
            DisplayOptions = DisplayShowHome | DisplayShowTitle;
            if (toolbar == null) { titulo = atividade.TitleFormatted; return; }
            titulo = toolbar.TitleFormatted ?? atividade.TitleFormatted;
            toolbar.TitleFormatted = titulo;
            subtitulo = toolbar.SubtitleFormatted;
            toolbar.MenuDaAtividade = () => atividade.MenuDeOpcoes;
            toolbar.AoEscolherItemExtra = item => atividade.OnMenuItemSelected(0, item);
            toolbar.AoNavegarExtra = () =>
            {
                if ((DisplayOptions & DisplayHomeAsUp) == 0) return;
                var menu = new MenuBuilder(atividade);
                var home = menu.Add(0, Android.Resource.Id.Home, 0, new Java.Lang.String(""));
                atividade.OnMenuItemSelected(0, home);
            };
        }

        internal Toolbar Toolbar { get; }

        public int DisplayOptions { get; private set; }
        public bool IsShowing => mostrando;
        /// <summary>
        /// Only stored here; AppCompat's ActionBar applies the elevation to the bar.
        /// </summary>
        public float Elevation { get; set; }
        public Drawable HomeAsUpIndicator { get; private set; }
        public View CustomView { get; private set; }

        public ICharSequence TitleFormatted
        {
            get => titulo;
            set
            {
                titulo = value;
                if (Toolbar != null && (DisplayOptions & DisplayShowTitle) != 0) Toolbar.TitleFormatted = value;
            }
        }

        public string Title
        {
            get => titulo?.ToString();
            set => TitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public ICharSequence SubtitleFormatted
        {
            get => subtitulo;
            set
            {
                subtitulo = value;
                if (Toolbar != null) Toolbar.SubtitleFormatted = value;
            }
        }

        public string Subtitle
        {
            get => subtitulo?.ToString();
            set => SubtitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public void SetTitle(int resId) => Title = atividade.GetString(resId);
        public void SetSubtitle(int resId) => Subtitle = atividade.GetString(resId);

        void Opcao(int opcao, bool ligada)
        {
            DisplayOptions = ligada ? DisplayOptions | opcao : DisplayOptions & ~opcao;
            if (Toolbar == null) return;
            if (opcao == DisplayShowTitle) Toolbar.TitleFormatted = ligada ? titulo : null;
            // With no indicator and no navigation icon, an empty ColorDrawable is used, where
            // AppCompat shows the theme's up arrow.
            if (opcao == DisplayHomeAsUp) Toolbar.NavigationIcon = ligada ? HomeAsUpIndicator ?? Toolbar.NavigationIcon ?? new ColorDrawable() : null;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Opcao(DisplayHomeAsUp, showHomeAsUp);
        public void SetDisplayShowTitleEnabled(bool showTitle) => Opcao(DisplayShowTitle, showTitle);
        public void SetDisplayShowHomeEnabled(bool showHome) => Opcao(DisplayShowHome, showHome);
        public void SetDisplayShowCustomEnabled(bool showCustom) => Opcao(DisplayShowCustom, showCustom);
        public void SetDisplayUseLogoEnabled(bool useLogo) => Opcao(DisplayUseLogo, useLogo);
        /// <summary>
        /// The body is empty, so the flag is ignored; AppCompat enables or disables the home button
        /// with it.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }

        public void SetHomeAsUpIndicator(int resId) => SetHomeAsUpIndicator(resId == 0 ? null : atividade.GetDrawable(resId));

        public void SetHomeAsUpIndicator(Drawable indicator)
        {
            HomeAsUpIndicator = indicator;
            if (Toolbar != null && (DisplayOptions & DisplayHomeAsUp) != 0) Toolbar.NavigationIcon = indicator ?? new ColorDrawable();
        }

        /// <summary>
        /// Only stored; the view is never added to the Toolbar, while AppCompat shows it when
        /// DisplayShowCustom is set.
        /// </summary>
        public void SetCustomView(View view) => CustomView = view;
        public void SetBackgroundDrawable(Drawable d) { if (Toolbar != null) Toolbar.Background = d; }

        public void Show()
        {
            mostrando = true;
            if (Toolbar != null) Toolbar.Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            mostrando = false;
            if (Toolbar != null) Toolbar.Visibility = ViewStates.Gone;
        }
    }
}
