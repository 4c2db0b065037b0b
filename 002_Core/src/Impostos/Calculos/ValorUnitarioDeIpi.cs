namespace Core.Impostos.Calculos
{
    public static class ValorUnitarioDeIpi
    {
        /// <summary>
        /// An IPI of type "V" is already a unit amount. Any other type is a percentage of the net price.
        /// </summary>
        public static decimal Executar(decimal precoLiquido, decimal valorIpi, string tipoIpi)
        {
            if (valorIpi == 0)
                return valorIpi;

            if (tipoIpi == TipoIPI.Valor)
                return valorIpi;

            return precoLiquido * valorIpi / 100;
        }
    }
}
