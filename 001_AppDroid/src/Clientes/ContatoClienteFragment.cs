/*
 * Shows the non-deleted contacts of the client held by the host DetalheCliente activity, or a
 * no-contacts message when there are none. ConfigurarLayout builds a fresh list and adapter each
 * time it runs, from OnCreateView and again from AtualizarContato, so a refresh redraws from the
 * client's current contacts. Tapping a card reaches AbrirEdicaoContato with the card's position,
 * and that method opens EdicaoContato for the contact through an activity result launcher.
 */
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Core.Contatos;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using System;
using System.Linq;

namespace App.Droid.Clientes
{
    public class ContatoClienteFragment : Fragment
    {
        /// <summary>
        /// Read from the host on every use, so the fragment only works while attached to a
        /// DetalheCliente.
        /// </summary>
        public Core.Clientes.Cliente Cliente => ((DetalheCliente)RequireActivity()).Cliente;

        private readonly AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEdicaoContato;
        private System.Collections.Generic.List<Contato> _contatos;
        private Android.Views.View view;

        public ContatoClienteFragment() { }

        public ContatoClienteFragment(AndroidX.Activity.Result.ActivityResultLauncher activityResultLauncherEdicaoContato)
        {
            _activityResultLauncherEdicaoContato = activityResultLauncherEdicaoContato;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_contatos_cliente, container, false);

            ConfigurarLayout();
            return view;
        }

        private void ConfigurarLayout()
        {
            try
            {
                // Contacts flagged Excluido are left out, so a contact deleted in EdicaoContato
                // disappears on the next refresh.
                _contatos = Cliente.Contatos.Where(c => !c.Excluido).ToList();
                var listagem = view.FindViewById<RecyclerView>(Resource.Id.listagemContatos);
                var tvSemContatos = view.FindViewById<TextView>(Resource.Id.tvSemContatos);

                if (_contatos.Any())
                {
                    tvSemContatos.Visibility = Android.Views.ViewStates.Gone;
                    listagem.Visibility = Android.Views.ViewStates.Visible;

                    listagem.HasFixedSize = true;
                    var layoutmanager = new LinearLayoutManager(Context)
                    {
                        Orientation = LinearLayoutManager.Vertical
                    };
                    listagem.SetLayoutManager(layoutmanager);

                    var adapter = new ContatoClienteAdapter(Context, AbrirEdicaoContato, _contatos);
                    listagem.SetAdapter(adapter);
                }
                else
                {
                    listagem.Visibility = Android.Views.ViewStates.Gone;
                    tvSemContatos.Visibility = Android.Views.ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as AtualizarContato running before OnCreateView has set view,
                // is logged and swallowed, leaving the screen as it was.
                DevLogGateway.LogarErro(new FalhaInesperadaException($"Falha ao chamar o método {nameof(ConfigurarLayout)} da classe {nameof(ContatoClienteFragment)}", ex));
            }
        }

        private void AbrirEdicaoContato(int indice)
        {
            var intent = new Android.Content.Intent(RequireActivity(), typeof(EdicaoContato));

            // The index is a position in _contatos, the filtered list the adapter shows, so it
            // points at the tapped contact and not at an entry of Cliente.Contatos.
            intent.PutExtra("RegistroID", _contatos[indice].ID);
            intent.PutExtra("ClienteID", Cliente.ID);
            // Any value other than 4 makes EdicaoContato title the screen as editing rather than
            // creating.
            intent.PutExtra("modoEdicao", 5);

            // A fragment the system rebuilt through the parameterless constructor has no launcher
            // of its own, so the host's is used.
            (_activityResultLauncherEdicaoContato ?? ((DetalheCliente)RequireActivity()).ActivityResultLauncherEdicaoContato).Launch(intent);
        }

        public void AtualizarContato()
        {
            ConfigurarLayout();
        }
    }
}
