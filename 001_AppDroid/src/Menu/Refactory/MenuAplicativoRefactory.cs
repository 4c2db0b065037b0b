/*
 * Builds the drawer's content once and then keeps it current on request from the hosting screen.
 * The constructor fills the header from the account whose company is logged in, prepares a
 * separate section with the other accounts, and gives MenuListView three fixed sections, with a
 * leading message row when notification permission is missing. Tapping the header flips
 * _exibeEmpresas, which adds or removes that prepared section and turns the header arrow. Later
 * calls find rows by resource id to change descriptions or visibility, move the selection, or
 * switch to another account.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using App.Droid.Menu.Refactory.Model;
using App.Droid.Sincronizacao;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;

namespace App.Droid.Menu.Refactory
{
    /// <summary>
    /// Builds the side drawer on MenuListView: the header with the logged-in account, the fixed
    /// sections and, while the header is open, the user's other company accounts at the top.
    /// </summary>
    public sealed class MenuAplicativoRefactory
    {
        private readonly AppCompatActivity _activity;
        private readonly HeaderView _headerView;
        private readonly MenuListView _menuListView;
        private readonly DrawerLayout _drawerLayout;
        /// <summary>
        /// One handler is shared by every row, so all taps reach the same screen, distinguished
        /// only by MenuId or the called method.
        /// </summary>
        private readonly MenuItemBaseModel.IAcao _acao;
        /// <summary>
        /// Never null after construction; a null list becomes empty, so the header lookup, the
        /// account rows and MudarEmpresaComId simply find nothing.
        /// </summary>
        private readonly List<ColaboradorMulticonta> _contasMulticonta;
        private readonly int _empresaLogadaID;

        /// <summary>
        /// Built once and reused: the same instance goes to AdicionarUmaSecao and later to
        /// RemoverUmaSecao, so the list can tell which section to drop.
        /// </summary>
        private readonly MenuSectionModel _secaoEmpresas;
        /// <summary>
        /// Starts closed each time the menu is built.
        /// </summary>
        private bool _exibeEmpresas = false;

        public MenuAplicativoRefactory(
            AppCompatActivity activity,
            HeaderView headerView,
            MenuListView menuListView,
            DrawerLayout drawerLayout,
            MenuItemBaseModel.IAcao acao,
            bool ehIndustria,
            bool ehCliente,
            bool ehAdministrador,
            List<ColaboradorMulticonta> contasMulticonta,
            int quantidadeDeEventosDaAgenda,
            int quantidadeDeNovidadesNaoLidas,
            int empresaLogadaID,
            bool ehContaDeTeste)
        {
            _activity = activity;
            _headerView = headerView;
            _menuListView = menuListView;
            _drawerLayout = drawerLayout;
            _acao = acao;
            _contasMulticonta = contasMulticonta ?? new List<ColaboradorMulticonta>();
            _empresaLogadaID = empresaLogadaID;

            // Needs _contasMulticonta and _empresaLogadaID, which is why it runs only after both
            // are assigned.
            ConfigurarCabecalho();
            // Created here but not added to the list; it enters the menu only when the header is
            // tapped.
            _secaoEmpresas = CriarSecaoEmpresas();

            // Payments are only for administrators, and never for the store review account.
            var deveExibirMenuPagamento = ehAdministrador && !ehContaDeTeste;

            // Rows that may be hidden (payments, news, app update) are still created, so the later
            // calls that look them up by resource id always find them.
            var secoes = new List<MenuSectionModel>
            {
                new MenuSectionModel(new List<MenuItemBaseModel>
                {
                    new MenuItemModel(Resource.Id.menuPedidos, Resource.Drawable.manager_cart, "Pedidos", _acao),
                    new MenuItemModel(Resource.Id.menuClientes, Resource.Drawable.manager_contact, "Clientes", _acao),
                    new MenuItemModel(Resource.Id.menuRepresentada, Resource.Drawable.manager_folder,
                        ehIndustria ? "Produtos" : "Representadas", _acao),
                    new MenuItemModel(Resource.Id.menuAgenda, Resource.Drawable.manager_calendar, "Agenda", _acao,
                        badge: quantidadeDeEventosDaAgenda),
                    new MenuItemModel(Resource.Id.menuRelatorios, Resource.Drawable.manager_graphic, "Relatórios e comissões", _acao),
                }),
                new MenuSectionModel(new List<MenuItemBaseModel>
                {
                    new MenuItemModel(Resource.Id.menuSistemaOnline, Resource.Drawable.manager_globe, "Sistema Online", _acao),
                    new MenuItemModel(Resource.Id.menuPlanos, Resource.Drawable.manager_dolar,
                        ehCliente ? "Planos e Pagamentos" : "Gostei do teste, quero pagar!", _acao,
                        visibilidade: deveExibirMenuPagamento),
                    new MenuItemModel(Resource.Id.menuOpcoes, Resource.Drawable.manager_gear, "Opções", _acao),
                    // Shown only once a news URL exists (ExibirMenuNovidades).
                    new MenuItemModel(Resource.Id.menuNovidades, Resource.Drawable.manager_rocket, "Novidades", _acao,
                        badge: quantidadeDeNovidadesNaoLidas, visibilidade: false),
                    // Shown only when a newer version exists (ConfigurarAtualizarApp); it opens the
                    // store page itself instead of going through the screen.
                    new MenuItemModel(Resource.Id.item_menu_atualizar_aplicativo, Resource.Drawable.manager_reload,
                        "Atualizar aplicativo", _acao, visibilidade: false, acaoPropria: AbrirAtualizacaoDoApp),
                }),
                new MenuSectionModel(new List<MenuItemBaseModel>
                {
                    new MenuItemModel(Resource.Id.menuCompartilharApp, Resource.Drawable.manager_smile, "Compartilhar aplicativo", _acao),
                    new MenuItemModel(Resource.Id.menuFaleConosco, Resource.Drawable.manager_smile, "Fale com a gente! :)", _acao),
                    new MenuItemModel(Resource.Id.menuAtualizarDadosApp, Resource.Drawable.manager_loop, "Sincronizar", _acao),
                }),
            };

            // Without notification permission a message row leads the list, pointing to the
            // recommended settings.
            if (!PermissoesAplicativoFactory.Make(_activity).PossuiPermissaoDeNotificacoes())
            {
                // Index 0 of the first section puts the message above Pedidos; it is inserted
                // before AdicionarSections, so the list receives it with the other rows.
                secoes[0].Itens.Insert(0, new MenuMensagemModel(
                    "Ative as notificações do aplicativo. Toque para ver as configurações recomendadas.", _acao));
            }

            _menuListView.AdicionarSections(secoes);
        }

        private void ConfigurarCabecalho()
        {
            // The logged-in account fills the header instead of getting a row.
            var contaLogada = _contasMulticonta.FirstOrDefault(c => c.EmpresaID == _empresaLogadaID);
            // With no account for the logged-in company, the header text is left untouched while
            // the arrow and the tap handler are still set.
            if (contaLogada != null)
            {
                _headerView.ConfigurarColaborador(contaLogada.NomeColaborador);
                _headerView.AdicionarNomeDaEmpresa(contaLogada.NomeEmpresa);
            }

            // _exibeEmpresas is always false at this point, so the arrow starts in its closed
            // direction.
            _headerView.MudarDirecaoDaSeta(_exibeEmpresas);
            // Tapping the header shows or hides the other accounts.
            _headerView.Click += (sender, args) => AlternarExibicaoDasEmpresas();
        }

        private MenuSectionModel CriarSecaoEmpresas()
        {
            // Example: accounts for companies 10, 20 and 30 with 20 logged in give rows for 10 and
            // 30, in list order; an empty list gives an empty section.
            var empresas = _contasMulticonta
                .Where(c => c.EmpresaID != _empresaLogadaID)
                .Select(c => (MenuItemBaseModel)new MenuEmpresaModel(c.EmpresaID, c.NomeEmpresa, _acao))
                .ToList();

            return new MenuSectionModel(empresas);
        }

        private void AlternarExibicaoDasEmpresas()
        {
            // The flag flips before the list changes, so the first tap shows the accounts, the
            // second hides them, and so on.
            _exibeEmpresas = !_exibeEmpresas;

            if (_exibeEmpresas)
                _menuListView.AdicionarUmaSecao(_secaoEmpresas);
            else
                _menuListView.RemoverUmaSecao(_secaoEmpresas);

            _headerView.MudarDirecaoDaSeta(_exibeEmpresas);
        }

        public void AtualizarUltimaSincronizacao()
        {
            // Both a missing logged-in company and a missing date end up as default(DateTime),
            // which the next check treats as never synced.
            var dataUltimaSincronizacao = Sessao.sessao.EmpresaLogada?.DataUltimaSincronizacao ?? default;
            // A company never synced has no date, so no description is shown.
            var descricao = dataUltimaSincronizacao == default
                ? string.Empty
                : $"Última sincronização: {dataUltimaSincronizacao:dd/MM/yyyy HH:mm}";

            // The sync row is found by its resource id; an empty string is passed when there is no
            // date.
            _menuListView.AtualizarDescricao(Resource.Id.menuAtualizarDadosApp, descricao);
        }

        public void SetPosicaoDoItemSelecionado(int antigoItemSelecionado, int novoItemSelecionado)
        {
            _menuListView.SelecionarItemClicado(antigoItemSelecionado, novoItemSelecionado);
        }

        /// <summary>
        /// Switches to another linked account: the drawer closes and the sync screen logs in and
        /// syncs that account, restarting the app when done. An id with no account does nothing.
        /// </summary>
        public void MudarEmpresaComId(int empresaId)
        {
            // The logged-in account is in this list as well, so its own id is not turned away
            // here.
            var colaborador = _contasMulticonta.FirstOrDefault(c => c.EmpresaID == empresaId);
            // An unknown id returns before the drawer closes, so nothing on screen changes.
            if (colaborador == null)
                return;

            // With a null drawer layout the drawer is not closed, but the sync screen still opens.
            _drawerLayout?.CloseDrawer(GravityCompat.Start);
            SincronizacaoFragment.ApresentarModoLogarESincronizar(_activity, colaborador);
        }

        public void ConfigurarAtualizarApp(bool deveAtualizarOApp, string versaoRecomendada)
        {
            // The version text is set even when the row stays hidden, so it is already in place
            // when the row is shown later.
            _menuListView.AtualizarDescricao(Resource.Id.item_menu_atualizar_aplicativo, versaoRecomendada);
            // The same flag can hide the row again on a later call, since this sets visibility
            // either way.
            _menuListView.ExibirOuOcultarItems(Resource.Id.item_menu_atualizar_aplicativo, deveAtualizarOApp);
        }

        public void ExibirMenuNovidades()
        {
            // This only shows the news row; nothing in this class hides it again.
            _menuListView.ExibirOuOcultarItems(Resource.Id.menuNovidades, true);
        }

        private void AbrirAtualizacaoDoApp()
        {
            // The cast throws InvalidCastException unless the activity given to the constructor is
            // a DrawerActivity.
            _drawerLayout?.CloseDrawer(GravityCompat.Start);
            ((DrawerActivity)_activity).AbrirPlayStore();
        }
    }
}
