namespace Core.CasasDecimais
{
    /// <summary>
    /// Utilizado para Campos que possuem um tipo monetário.
    /// </summary>
    public abstract class CampoBaseMonetario : CampoBase
    {
        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public override string Apresentar(string valor)
        {
            return ApresentarValorMonetario.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public override string Apresentar(decimal valor)
        {
            return ApresentarValorMonetario.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public override string Apresentar(decimal? valor)
        {
            return ApresentarValorMonetario.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado de acordo com Moeda, para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <param name="moeda">Descrição da moeda com o Simbolo para ser apresentado.</param>
        /// <returns>Valor monetário formatado de acordo com a moeda.</returns>
        public virtual string ApresentarComMoeda(string valor, string moeda)
        {
            return ApresentarValorMonetarioComMoeda.Executar(Campo, valor, moeda);
        }

        /// <summary>
        /// Retorna o valor formatado de acordo com Moeda, para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <param name="moeda">Descrição da moeda com o Simbolo para ser apresentado.</param>
        /// <returns>Valor monetário formatado de acordo com a moeda.</returns>
        public virtual string ApresentarComMoeda(decimal valor, string moeda = "0")
        {
            return ApresentarValorMonetarioComMoeda.Executar(Campo, valor, moeda);
        }

        /// <summary>
        /// Retorna o valor formatado de acordo com Moeda, para ser apresentado a quem usou o sistema.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <param name="moeda">Descrição da moeda com o Simbolo para ser apresentado.</param>
        /// <returns>Valor monetário formatado de acordo com a moeda.</returns>
        public virtual string ApresentarComMoeda(decimal? valor, string moeda = "0")
        {
            return ApresentarValorMonetarioComMoeda.Executar(Campo, valor, moeda);
        }
    }
}
