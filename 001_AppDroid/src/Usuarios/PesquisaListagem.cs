/*
 * Base for the sign-up survey screens: it reads the sign-up data sent as JSON in the
 * "dadosCadastro" extra, lets the subclass choose its layout and build its list, sets the title
 * from the chosen profile, and wires the back arrow.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Core.Administrativo.CriarConta;
using static Core.Empresas.InformacoesEmpresa;
using Newtonsoft.Json;

namespace App.Droid.Usuarios
{
    [Activity(Label = "PesquisaListagem")]
    public abstract class PesquisaListagem : AppCompatActivity
    {
        protected DadosCadastro DadosCadastro;

        protected abstract void DefinirContentView();

        protected abstract void CriarListagem();

        /// <summary>
        /// The order matters: the layout must be set before any FindViewById call, and
        /// DadosCadastro must be filled before AdaptarLayout and CriarListagem read it.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            DefinirContentView();

            DadosCadastro = JsonConvert.DeserializeObject<DadosCadastro>(Intent.Extras.GetString("dadosCadastro"));

            AdaptarLayout();

            CriarListagem();

            FindViewById<ImageView>(Resource.Id.toolbar_submenu_botao_voltar).Click += (a, b) => OnBackPressed();
        }

        private void AdaptarLayout()
        {
            // Perfil is held as an int and cast to a nullable Perfil; Representante, null or any
            // value without a case keeps the layout's own title text.
            var perfil = (Perfil?)DadosCadastro.Perfil;
            switch (perfil)
            {
                case Perfil.Distribuidora:
                    FindViewById<TextView>(Resource.Id.pesquisa_generica_titulo).SetText(Resource.String.titulo_elemento_colecao_empresas);
                    break;
                case Perfil.Industria:
                    FindViewById<TextView>(Resource.Id.pesquisa_generica_titulo).SetText(Resource.String.titulo_elemento_colecao_empresas_industria);
                    break;
                case Perfil.Outro:
                    FindViewById<TextView>(Resource.Id.pesquisa_generica_titulo).SetText(Resource.String.titulo_elemento_colecao_empresas_representantescritorio);
                    break;
            }
        }
    }
}
