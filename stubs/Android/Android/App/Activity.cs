// Stand-in for Android.App.Activity (Mono.Android): a screen. The device (Android.Host.Dispositivo) runs its lifecycle;
// it keeps its window (content view), options menu, result and the intent it was started with.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        public const int ResultOk = -1;
        public const int ResultCanceled = 0;
        public const int ResultFirstUser = 1;

        Application aplicacao;
        Window janela;
        MenuBuilder menu;
        IWindowManager gerenciadorDeJanela;
        string titulo;

        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #region Device hooks

        /// <summary>The activity that started this one for a result, and the request code (-1 when not for a result).</summary>
        internal Activity Chamador { get; private set; }
        internal int CodigoDaRequisicao { get; private set; } = -1;
        internal ActivityAttribute Atributo { get; private set; }
        internal bool SemHistorico { get; set; }

        /// <summary>Where the activity is in its lifecycle (Created, Started, Resumed, Paused, Stopped, Destroyed).</summary>
        public string Estado { get => estado; private set { estado = value; AoMudarEstado(value); } }
        string estado = "Initialized";

        /// <summary>Called after each lifecycle step (AndroidX's lifecycle owners follow it).</summary>
        internal virtual void AoMudarEstado(string novoEstado) { }

        internal void Anexar(Context contextoBase, Application app, Intent intent, Activity chamador, int codigo, ActivityAttribute atributo)
        {
            AnexarContextoBase(contextoBase);
            aplicacao = app;
            Intent = intent;
            Chamador = chamador;
            CodigoDaRequisicao = codigo;
            Atributo = atributo;
            titulo = atributo?.Label;
            if (atributo != null && atributo.ScreenOrientation != ScreenOrientation.Unspecified) RequestedOrientation = atributo.ScreenOrientation;
            var tema = atributo?.Theme != null ? Recursos.Referencia(atributo.Theme) : 0;
            SetTheme(tema != 0 ? tema : Dispositivo.TemaDoApp);
        }

        internal void ExecutarCriacao(Bundle estado)
        {
            OnCreate(estado);
            Estado = "Created";
            OnPostCreate(estado);
        }

        internal void ExecutarInicio()
        {
            OnStart();
            Estado = "Started";
        }

        internal void ExecutarReinicio()
        {
            OnRestart();
            ExecutarInicio();
        }

        internal void ExecutarRetomada()
        {
            // Results that came back while it was away are delivered just before OnResume (after OnRestart/OnStart),
            // as Android does for apps targeting API 32+.
            while (resultadosPendentes.Count > 0)
            {
                var r = resultadosPendentes[0];
                resultadosPendentes.RemoveAt(0);
                OnActivityResult(r.Codigo, r.Resultado, r.Dados);
            }
            OnResume();
            Estado = "Resumed";
            Window.Anexar(true);
            OnPostResume();
            if (menu == null) CriarMenuDeOpcoes();
        }

        internal void ExecutarPausa()
        {
            OnPause();
            Estado = "Paused";
        }

        internal void ExecutarParada()
        {
            var estado = new Bundle();
            if (!IsFinishing)
            {
                OnSaveInstanceState(estado);
                aplicacao?.DispatchActivitySaveInstanceState(this, estado);
            }
            OnStop();
            Estado = "Stopped";
            Window.Anexar(false);
        }

        internal void ExecutarDestruicao()
        {
            OnDestroy();
            Estado = "Destroyed";
            IsDestroyed = true;
        }

        readonly System.Collections.Generic.List<(int Codigo, Result Resultado, Intent Dados)> resultadosPendentes
            = new System.Collections.Generic.List<(int, Result, Intent)>();

        /// <summary>
        /// A result for this activity: kept until it comes back (delivered in ExecutarRetomada); an activity never takes
        /// a result while resumed, so a resumed one is paused, given it and resumed.
        /// </summary>
        internal void EntregarResultado(int requestCode, Result resultCode, Intent data)
        {
            resultadosPendentes.Add((requestCode, resultCode, data));
            if (Estado == "Resumed")
            {
                ExecutarPausa();
                ExecutarRetomada();
            }
        }

        internal void EntregarNovaIntent(Intent intent) => OnNewIntent(intent);

        internal Result CodigoDoResultado { get; private set; } = Result.Canceled;
        internal Intent DadosDoResultado { get; private set; }

        /// <summary>The result as it stood when Finish was called: the one the caller gets (later SetResult calls are lost).</summary>
        internal (Result Codigo, Intent Dados) ResultadoAoFinalizar { get; private set; } = (Result.Canceled, null);

        #endregion

        public virtual Intent Intent { get; set; }
        public Application Application => aplicacao;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>
        /// This is always false. Android returns true while the activity is being destroyed for a
        /// configuration change.
        /// </summary>
        public virtual bool IsChangingConfigurations => false;
        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        public string LocalClassName
        {
            get
            {
                var nome = GetType().FullName;
                var pacote = PackageName;
                return nome.StartsWith(pacote + ".", StringComparison.OrdinalIgnoreCase) ? nome.Substring(pacote.Length + 1) : nome;
            }
        }
        public ComponentName CallingActivity => Chamador == null || CodigoDaRequisicao < 0 ? null : Chamador.ComponentName;
        public virtual bool IsTaskRoot => Dispositivo.Atividades.Count > 0 && Dispositivo.Atividades[0] == this;

        public virtual Window Window => janela ??= new Window(this);
        public virtual IWindowManager WindowManager => gerenciadorDeJanela ??= new WindowManagerImpl();
        public virtual LayoutInflater LayoutInflater => Window.LayoutInflater;
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => Window.CurrentFocus;

        /// <summary>The options menu the activity made (OnCreateOptionsMenu), for the device to show and choose from.</summary>
        public IMenu MenuDeOpcoes => menu;

        public override Java.Lang.Object GetSystemService(string name)
            => name == WindowService ? (Java.Lang.Object)WindowManager : base.GetSystemService(name);

        public virtual string Title
        {
            get => titulo;
            set { titulo = value; OnTitleChanged(value == null ? null : new Java.Lang.String(value), default(Android.Graphics.Color)); }
        }
        public Java.Lang.ICharSequence TitleFormatted
        {
            get => titulo == null ? null : new Java.Lang.String(titulo);
            set => Title = value?.ToString();
        }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Android.Graphics.Color color) { }

        #region Lifecycle (the app overrides these; the base parts tell the application's callbacks)

        protected virtual void OnCreate(Bundle savedInstanceState) => aplicacao?.DispatchActivityCreated(this, savedInstanceState);
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() => aplicacao?.DispatchActivityStarted(this);
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => aplicacao?.DispatchActivityResumed(this);
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() => aplicacao?.DispatchActivityPaused(this);
        protected virtual void OnStop() => aplicacao?.DispatchActivityStopped(this);
        protected virtual void OnDestroy() => aplicacao?.DispatchActivityDestroyed(this);
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnUserInteraction() { }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Back calls OnBackPressed here on key down. Android's Activity only starts tracking the
        /// key on down and calls onBackPressed on key up.
        /// </summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            OnBackPressed();
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            OnUserInteraction();
            return Window.DecorView.DispatchTouchEvent(ev);
        }

        #endregion

        #region Content

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);
        public virtual View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public bool RequestWindowFeature([GeneratedEnum] WindowFeatures featureId) => Window.RequestFeature(featureId);

        #endregion

        #region Options menu

        void CriarMenuDeOpcoes()
        {
            menu = new MenuBuilder(this) { AoSelecionar = item => OnMenuItemSelected(0, item) };
            if (CriarPainelDeMenu(menu)) PrepararPainelDeMenu(menu);
        }

        /// <summary>onCreatePanelMenu / onPreparePanel: AndroidX adds its fragments' and menu providers' items here.</summary>
        internal virtual bool CriarPainelDeMenu(IMenu menu) => OnCreateOptionsMenu(menu);
        internal virtual bool PrepararPainelDeMenu(IMenu menu) => OnPrepareOptionsMenu(menu);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
        public virtual void OnOptionsMenuClosed(IMenu menu) { }

        public virtual void InvalidateOptionsMenu()
        {
            if (menu == null) return;
            Dispositivo.Post(() =>
            {
                if (IsDestroyed) return;
                menu.Clear();
                if (CriarPainelDeMenu(menu)) PrepararPainelDeMenu(menu);
            });
        }

        #endregion

        #region Threads

        public void RunOnUiThread(Action action)
        {
            if (Dispositivo.EhThreadDaUi) action();
            else Dispositivo.Post(action);
        }

        public void RunOnUiThread(IRunnable action) => RunOnUiThread(action.Run);

        #endregion

        #region Starting and finishing

        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);

        public override void StartActivity(Intent intent, Bundle options) => StartActivityForResult(intent, -1, options);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivityForResult(intent, requestCode, null);

        /// <summary>
        /// The options Bundle is ignored.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options)
            => Dispositivo.IniciarAtividade(this, intent, requestCode >= 0 ? requestCode : (int?)null);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult([GeneratedEnum] Result resultCode)
        {
            CodigoDoResultado = resultCode;
            DadosDoResultado = null;
        }

        public void SetResult([GeneratedEnum] Result resultCode, Intent data)
        {
            CodigoDoResultado = resultCode;
            DadosDoResultado = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            // Android hands the result to the system in finish(): what is set afterwards never reaches the caller.
            ResultadoAoFinalizar = (CodigoDoResultado, DadosDoResultado);
            Dispositivo.Post(() => Dispositivo.Finalizar(this));
        }

        /// <summary>
        /// Affinity is not checked: every activity from the bottom of the stack up to this one is
        /// finished. Android finishes only those below it with the same affinity.
        /// </summary>
        public void FinishAffinity()
        {
            var pilha = new System.Collections.Generic.List<Activity>(Dispositivo.Atividades);
            var indice = pilha.IndexOf(this);
            for (int i = 0; i <= indice; i++) pilha[i].Finish();
        }

        /// <summary>
        /// Only this activity is finished. Android finishes every activity in the task and removes
        /// the task from recents.
        /// </summary>
        public void FinishAndRemoveTask() => Finish();

        /// <summary>
        /// This always returns false and moves nothing, whereas Android moves the task to the back
        /// and returns true when it does.
        /// </summary>
        public virtual bool MoveTaskToBack(bool nonRoot) => false;

        #endregion

        #region Permissions

        /// <summary>Asks for permissions; the device's user grants all but Dispositivo.PermissoesNegadas, answered on the loop.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var resultado = Array.ConvertAll(permissions, p => Dispositivo.PermissoesNegadas.Contains(p) ? Permission.Denied : Permission.Granted);
            Dispositivo.Post(() => { if (!IsDestroyed) OnRequestPermissionsResult(requestCode, permissions, resultado); });
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>
        /// This always returns false. Android returns true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;

        #endregion
    }
}
