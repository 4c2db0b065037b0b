/*
 * Keeps the drawer's selected item both in preferences and in a LiveData that the activity
 * observes to move the highlight. Creating it with abrirMenu true clears the stored choice and
 * selects Pedidos. Otherwise the stored id, defaulting to Pedidos, is restored.
 */
using AndroidX.Lifecycle;
using Core.Infraestrutura.Preferencias;
using System;

namespace App.Droid.Menu.Refactory
{
    public class DrawerViewModel : ViewModel
    {
        private IPreferencias preferencias = PreferenciasFactory.Make();

        public const string ChaveMenuSelecionado = nameof(ChaveMenuSelecionado);
        /// <summary>
        /// Only RecuperarItemSelecionado changes it; when abrirMenu is true it keeps the Pedidos
        /// default.
        /// </summary>
        public int AntigoItemSelecionado = Resource.Id.menuPedidos;
        public bool AbrirMenu = false;
        public bool RecarregarDados = false;

        /// <summary>
        /// Starts at 0; BuscarMenuSelecionado maps a null value to Pedidos.
        /// </summary>
        private MutableLiveData _menuSelecionado { get; } = new MutableLiveData(0);

        public DrawerViewModel(bool abrirMenu)
        {
            AbrirMenu = abrirMenu;
            if (abrirMenu)
            {
                ReiniciarSelecao();
                SalvarItemSelecionado(Resource.Id.menuPedidos);
            }
            else
            {
                RecuperarItemSelecionado();
            }
        }

        public LiveData MenuSelecionado => _menuSelecionado;

        public int BuscarMenuSelecionado()
        {
            if (_menuSelecionado.Value == null) { return Resource.Id.menuPedidos; }
            return Convert.ToInt32(_menuSelecionado.Value);
        }

        public void SalvarItemSelecionado(int menuId)
        {
            preferencias.Set<int>(ChaveMenuSelecionado, menuId);
            // PostValue delivers later on the main thread, so right after this call observers and
            // BuscarMenuSelecionado may still see the old value.
            _menuSelecionado.PostValue(menuId);
        }

        private void RecuperarItemSelecionado()
        {
            var validarItemSelecionado = preferencias.Get<int>(ChaveMenuSelecionado, Resource.Id.menuPedidos);
            AntigoItemSelecionado = validarItemSelecionado;

            // Compares against the LiveData's current value, which is the initial 0 at
            // construction time.
            if (validarItemSelecionado != BuscarMenuSelecionado())
            {
                // SetValue updates at once, unlike the PostValue in SalvarItemSelecionado.
                _menuSelecionado.SetValue(validarItemSelecionado);
            }
        }

        public void ReiniciarSelecao()
        {
            preferencias.Remove(ChaveMenuSelecionado);
        }
    }
}
