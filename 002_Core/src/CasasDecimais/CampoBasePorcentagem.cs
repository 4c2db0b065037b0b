using Core.CasasDecimais;

namespace Core.CasasDecimais
{
    /// <summary>
    /// Utilizado para Campos que possuem um tipo Porcentagem.
    /// </summary>
    public abstract class CampoBasePorcentagem : CampoBase
    {
        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.<br></br>
        /// Equivalente a chamar <see cref="ApresentarPorcentagem.Executar(CamposEnum, string)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public override string Apresentar(string valor)
        {
            return ApresentarPorcentagem.Executar(Campo, valor);
        }

        /// <summary>
        ///  Retorna o valor formatado para ser apresentado a quem usou o sistema.<br></br>
        ///  Equivalente a chamar <see cref="ApresentarPorcentagem.Executar(CamposEnum, decimal)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public override string Apresentar(decimal valor)
        {
            return ApresentarPorcentagem.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.<br></br>
        /// Equivalente a chamar <see cref="ApresentarPorcentagemComSimbolo.Executar(CamposEnum, string)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public string ApresentarComSimbolo(string valor)
        {
            return ApresentarPorcentagemComSimbolo.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.<br></br>
        /// Equivalente a chamar <see cref="ApresentarPorcentagemComSimbolo.Executar(CamposEnum, decimal)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public string ApresentarComSimbolo(decimal valor)
        {
            return ApresentarPorcentagemComSimbolo.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.<br></br>
        /// Equivalente a chamar <see cref="ApresentarPorcentagemComSimbolo.Executar(CamposEnum, decimal?)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public string ApresentarComSimbolo(decimal? valor)
        {
            return ApresentarPorcentagemComSimbolo.Executar(Campo, valor);
        }
    }
}
