namespace App.Droid.Utils
{
    using System.Threading.Tasks;
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;
    using global::App.Droid.Extensions;

    [Android.App.ActivityAttribute(
           Label = "DetalheActivity")]
    public abstract class DetalheActivity : AppCompatActivity
    {
        private int _layout;
        private bool _fechouActivity;

        #region Abstracts

        protected abstract int BuscarLayout();
        protected abstract bool PermiteEditar();
        protected abstract void EditarRegistro();

        protected abstract Task AtualizarDados();

        #endregion Abstracts

        protected override void OnCreate(Bundle bundle)
        {
            // The title feature must be requested before base.OnCreate and SetContentView,
            // otherwise Android throws.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            _layout = this.BuscarLayout();
            this.SetContentView(_layout);

            // Stops setup when the session check fails, leaving the toolbar unset, so subclasses
            // should not assume SupportActionBar exists.
            if (!this.VerificarSessao()) return;

            // MÉTODO NECESSÁRIO PARA ESCONDER/APARECER O ToolBar CASO PRECISE DE SCROLL NA PÁGINA.
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            this.SetSupportActionBar(toolbar);

            // recurso das setinhas da tool bar
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.Ic_Back);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;

                case Resource.Id.BtnEditar:
                    this.EditarRegistro();
                    break;
            }

            // Home and edit are handled here but still passed to the base, so the return value
            // comes from the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // The flag lets back run only once, which stops a double tap on the arrow or key from
            // closing two screens.
            if (!_fechouActivity)
            {
                _fechouActivity = true;
                base.OnBackPressed();
            }
        }

        #region Metodos ChildControles

        protected void DefinirTitulo(string titulo)
        {
            this.Title = titulo;
        }

        /// <summary>
        /// Conveniencia para não ter que verificar todo campo, se tem valor ou não.
        /// Preenche o campo com Valor informado. E esconde o Label do campo, caso o valor não seje preenchido.
        /// <param name="valor">Define o valor que o campo ira Mostrar</param>
        /// <param name="campo">Declaração do campo. (Precisa ser um TextView)</param>
        /// <param name="viewDoPainel">ViewGroup Pai do Campo para ser ocultado. GONE</param>
        /// </summary>
        protected void PopularCampo(string valor, int campo, int viewDoPainel)
        {
            var campoCast = (TextView)this.FindViewById(campo);
            var viewPainel = this.FindViewById<View>(viewDoPainel);
            // Whitespace-only values count as empty. The field and its parent panel are hidden
            // together so no orphan label remains.
            if (!string.IsNullOrWhiteSpace(valor))
            {
                campoCast.Text = valor;

                campoCast.Visibility = ViewStates.Visible;
                viewPainel.Visibility = ViewStates.Visible;
            }
            else
            {
                campoCast.Text = "";

                campoCast.Visibility = ViewStates.Gone;
                viewPainel.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Cria campos dinamicos em um painel especifico.
        /// </summary>
        /// <param name="valor">Valor a ser mostrado</param>
        /// <param name="label">Referencia do campo</param>
        /// <param name="painel">Painel que o campo será inserido.</param>
        /// <returns></returns>
        protected LinearLayout CampoDinamico(string valor, string label, int painel)
        {
            var linearLayout = this.LayoutInflater.Inflate(Resource.Layout.Os_Detalhe_CampoDinamico, null);
            var lblCampoValor = linearLayout.FindViewById<TextView>(Resource.Id.LblCampo);
            var txtCampoValor = linearLayout.FindViewById<TextView>(Resource.Id.TxtCampo);
            lblCampoValor.Text = label + ":";
            // The leading space separates the value from the "label:" text written just before it.
            txtCampoValor.Text = " " + valor;

            var elementoPai = this.FindViewById<LinearLayout>(painel);
            // Each call appends a new row and never clears the panel, so calling it again, for
            // example from AtualizarDados on every resume, duplicates rows.
            elementoPai.AddView(linearLayout);

            return linearLayout as LinearLayout;
        }

        #endregion Metodos ChildControles

        /// <summary>
        /// Data is reloaded on every resume, including the first one after OnCreate. Because this
        /// is async void, exceptions thrown by AtualizarDados are not caught here.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await this.AtualizarDados();
        }
    }
}
