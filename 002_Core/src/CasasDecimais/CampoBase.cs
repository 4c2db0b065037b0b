namespace Core.CasasDecimais
{
    /// <summary>
    /// Base for one configured numeric field. Subclasses supply only Campo, which selects the
    /// decimal settings used for rounding, validation and display.
    /// </summary>
    public abstract class CampoBase
    {
        protected abstract CamposEnum Campo { get; }

        /// <summary>
        /// Arredonda o Valor de acordo com a configuração do campo.
        /// </summary>
        public decimal Arredondar(decimal valor)
        {
            return ArredondarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Arredonda o Valor de acordo com a configuração do campo.
        /// </summary>
        public decimal Arredondar(string valor)
        {
            return ArredondarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Valida o Valor de acordo com as configurações do campo.
        /// </summary>
        /// <param name="valor">Valor que vai ser validado.</param>
        public decimal Validar(decimal valor)
        {
            return ValidarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Valida o Valor de acordo com as configurações do campo.
        /// </summary>
        /// <param name="valor">Valor que vai ser validado.</param>
        public decimal Validar(string valor)
        {
            return ValidarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// Methodo equivalente <see cref="ApresentarCampo.Executar(CamposEnum, decimal?)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public virtual string Apresentar(decimal? valor)
        {
            return ApresentarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// Methodo equivalente <see cref="ApresentarCampo.Executar(CamposEnum, decimal)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public virtual string Apresentar(decimal valor)
        {
            return ApresentarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Retorna o valor formatado para ser apresentado a quem usou o sistema.
        /// Methodo equivalente <see cref="ApresentarCampo.Executar(CamposEnum, string)"/>.
        /// </summary>
        /// <param name="valor">Valor que vai ser apresentado.</param>
        /// <returns>Valor formatado.</returns>
        public virtual string Apresentar(string valor)
        {
            return ApresentarCampo.Executar(Campo, valor);
        }

        /// <summary>
        /// Obtêm as configurações do campo.
        /// Equivalente a chamar <see cref="ObterConfiguracoesDoCampo.Executar(CamposEnum)"/>.
        /// </summary>
        /// <returns>As configurações do Campo.</returns>
        public ConfiguracoesDoCampo ObterConfiguracoes()
        {
            return ObterConfiguracoesDoCampo.Executar(Campo);
        }
    }
}
