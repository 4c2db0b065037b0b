/*
 * Row with an icon, an optional label, text and an optional info message. Its int fields are
 * Android resource ids, as their annotations mark, and LimiteCreditoHolder resolves them.
 */
using AndroidX.Annotations;
using App.Droid.Utils.Componentes;

namespace App.Droid.Clientes.LimiteDeCredito.Models
{
    public class LimiteCreditoItem : LimiteCreditoItemBase
    {
        [DrawableRes]
        public int Icone;

        [ColorRes]
        public int CorIcone;

        [ColorRes]
        public int CorIconeBackground;

        public string Label;

        [ColorRes]
        public int CorTexto;

        public string InfoMensagem;

        public InfoMessageCard.TipoDeMensagem? InfoMensagemTipo;
    }
}
