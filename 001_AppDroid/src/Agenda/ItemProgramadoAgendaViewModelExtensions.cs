/*
 * Turns taps on the address and phone icons into navigation or a call, doing nothing when the
 * matching field is empty.
 */
using Android.Content;
using App.Droid.Navegacao;
using Core.Agenda.UI;

namespace App.Droid.Agenda
{
    public static class ItemProgramadoAgendaViewModelExtensions
    {
        public static void NotificarEnderecoClicado(this ItemProgramadoAgendaViewModel @this, Context context)
        {
            if (!@this.EnderecoEstaPreenchido)
            {
                return;
            }

            NavegarParaEndereco.Executar(context, @this.Sumario.Endereco);
        }

        public static void NotificarTelefoneClicado(this ItemProgramadoAgendaViewModel @this, Context context)
        {
            if (!@this.TelefoneEstaPreenchido)
            {
                return;
            }

            NavegarParaFazerLigacao.Executar(context, @this.Sumario.Telefone);
        }
    }
}
