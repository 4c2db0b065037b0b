/*
 * Sets a two-way kind for menu entries and holds fixed integer ids for menu entries.
 */
using Android.Widget;

namespace App.Droid.Menu
{
    /// <summary>
    /// Empresa is the zero value, so a default TipoItemMenu is Empresa.
    /// </summary>
    public enum  TipoItemMenu
    {
        Empresa,
        Item
    }
    /// <summary>
    /// Every id is a literal const, so a switch can use them as case labels, and any two equal
    /// values there would fail to compile as duplicate labels.
    /// </summary>
    public static class ItemMenu
    {
        public const int Pedidos = 2131362708;
        public const int Clientes = 2131362700;
        public const int Produtos = 2131362710;
        public const int Agenda = 2131362698;
        public const int Relatorios = 2131362711;
        public const int Online = 2131362705;
        public const int Pagamento = 2131362707;
        public const int Opcoes = 2131362706;
        public const int Novidades = 2131362704;
        public const int Atualizar = 2131362699;
        public const int FaleConosco = 2131362702;
        public const int Sincronizar = 2131362712;
        public const int Empresas = 2131362701;
    }
}
