/*
 * A weight value wrapping a decimal and formatted as kilograms through Formatacao.PesoKg.
 */
using Core.Infraestrutura.Utils;

namespace Core.Infraestrutura.ValueObjects
{
    public struct Peso
    {
        private readonly decimal _valor;

        private Peso(decimal valor)
        {
            _valor = valor;
        }

        public static Peso Make(decimal valor)
        {
            return new Peso(valor);
        }

        public string ToString(int numeroDeCasasDecimais)
        {
            return Formatacao.PesoKg(_valor, numeroDeCasasDecimais);
        }

        public override string ToString()
        {
            // Without an explicit count, the number of decimal places comes from the logged-in
            // company's quantity setting in the global session at call time.
            return ToString(Sessao.sessao.EmpresaLogada.CasasDecimaisQuantidade);
        }

    }
}
