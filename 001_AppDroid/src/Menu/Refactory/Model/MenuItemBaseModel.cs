using System;

namespace App.Droid.Menu.Refactory.Model
{
    /// <summary>
    /// One row of the side menu list. MenuId is the resource id (or, for accounts, the company id)
    /// handed back to the screen when the row is tapped.
    /// </summary>
    public abstract class MenuItemBaseModel
    {
        /// <summary>
        /// What the screen hosting the menu does when a row is tapped.
        /// </summary>
        public interface IAcao
        {
            void OnClick(int id);
            void OnCarregarEmpresa(int empresaId);
            void OnMessage();
        }

        protected MenuItemBaseModel(int menuId, IAcao acao)
        {
            MenuId = menuId;
            Acao = acao;
        }

        public int MenuId { get; }
        public IAcao Acao { get; }
        public string Descricao { get; set; }
        /// <summary>
        /// Hidden rows stay in the list (so positions never shift) but are drawn collapsed.
        /// </summary>
        public bool Visibilidade { get; set; } = true;
        public bool EstaSelecionado { get; set; }

        /// <summary>
        /// View type used by MenuListAdapter to pick the row layout.
        /// </summary>
        public abstract int TipoDaView { get; }

        public abstract void Executar();
    }

    /// <summary>
    /// Regular menu entry: icon, title, optional description and badge. Without an own action the
    /// tap goes to IAcao.OnClick with the MenuId.
    /// </summary>
    public class MenuItemModel : MenuItemBaseModel
    {
        public const int TipoView = 0;

        private readonly Action _acaoPropria;

        public MenuItemModel(int menuId, int icone, string titulo, IAcao acao, int badge = 0,
            bool visibilidade = true, Action acaoPropria = null) : base(menuId, acao)
        {
            Icone = icone;
            Titulo = titulo;
            Badge = badge;
            Visibilidade = visibilidade;
            _acaoPropria = acaoPropria;
        }

        public int Icone { get; }
        public string Titulo { get; }
        /// <summary>
        /// A count of 0 shows no badge.
        /// </summary>
        public int Badge { get; set; }

        public override int TipoDaView => TipoView;

        public override void Executar()
        {
            if (_acaoPropria != null)
            {
                _acaoPropria();
                return;
            }

            Acao?.OnClick(MenuId);
        }
    }

    /// <summary>
    /// Leading message row; a tap goes to IAcao.OnMessage.
    /// </summary>
    public class MenuMensagemModel : MenuItemBaseModel
    {
        public const int TipoView = 1;

        public MenuMensagemModel(string mensagem, IAcao acao) : base(0, acao)
        {
            Descricao = mensagem;
        }

        public override int TipoDaView => TipoView;

        public override void Executar() => Acao?.OnMessage();
    }

    /// <summary>
    /// Line between two sections; it does nothing when tapped.
    /// </summary>
    public class MenuDividerModel : MenuItemBaseModel
    {
        public const int TipoView = 2;

        public MenuDividerModel(int drawable) : base(0, null)
        {
            Drawable = drawable;
        }

        public int Drawable { get; }

        public override int TipoDaView => TipoView;

        public override void Executar()
        {
            //divisor não possui ação
        }
    }

    /// <summary>
    /// Another company account of the same user; MenuId is the company id and a tap goes to
    /// IAcao.OnCarregarEmpresa.
    /// </summary>
    public class MenuEmpresaModel : MenuItemBaseModel
    {
        public const int TipoView = 3;

        public MenuEmpresaModel(int empresaId, string nomeEmpresa, IAcao acao) : base(empresaId, acao)
        {
            NomeEmpresa = nomeEmpresa;
        }

        public string NomeEmpresa { get; }

        public override int TipoDaView => TipoView;

        public override void Executar() => Acao?.OnCarregarEmpresa(MenuId);
    }
}
