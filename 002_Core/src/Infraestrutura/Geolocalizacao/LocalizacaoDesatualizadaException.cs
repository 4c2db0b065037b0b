namespace Core.Infraestrutura.Geolocalizacao
{
    /// <summary>
    /// Exceção usada apenas para indicar que a localizacão é desatualizada e assim poder trabalhar a partir dela.
    /// </summary>
    internal class LocalizacaoDesatualizadaException : ObterLocalizacaoException
    {
        /// <summary>
        /// Caught inside the gateway to trigger the Default-accuracy retry and the empty result, so
        /// callers never see it.
        /// </summary>
        internal LocalizacaoDesatualizadaException() : base("Não foi possível obter localização atualizada do dispositivo.") { }
    }
} 
