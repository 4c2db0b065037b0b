/*
 * Maps a flex balance to a color resource by asking the core use case for its state: credit and
 * debit get their own colors, and every other state gets the fallback. ObterColorStateList and
 * ObterColor resolve that resource through ColorService, always with the default neutral fallback.
 */
using Android.Content;
using Android.Content.Res;
using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;
using App.Droid.Utils;

namespace App.Droid.SaldoFlex.Usecases
{
    public static class ObterCorDoSaldoFlexUseCase
    {
        private const int CorEstadoNeutro = Resource.Color.cor_estado_neutro;
        private const int CorEstadoCredito = Resource.Color.cor_estado_credito;
        private const int CorEstadoDebito = Resource.Color.cor_estado_debito;

        /// <summary>
        /// Callers may pass their own fallback, such as cor_principal for account balances; it is
        /// returned only when the state is neither Credito nor Debito.
        /// </summary>
        public static int ObterColorResource(decimal saldo, int corEstadoNeutro = CorEstadoNeutro)
        {
            var estadoSaldo = ObterEstadoDoSaldoPrevistoUsecase.Executar(saldo);

            return estadoSaldo switch
            {
                EstadoSaldoFlex.Credito => CorEstadoCredito,
                EstadoSaldoFlex.Debito => CorEstadoDebito,
                _ => corEstadoNeutro
            };
        }
        
        public static ColorStateList ObterColorStateList(Context context, decimal saldo)
        {
            var resource = ObterColorResource(saldo);
            
            return ColorService.ObterColorStateList(context, resource);
        }
        
        public static Android.Graphics.Color ObterColor(Context context, decimal saldo)
        {
            var resource = ObterColorResource(saldo);
            
            return ColorService.ObterColor(context, resource);
        }
    }
}
