/*
 * Raised when the device location service is turned off; it always wraps the underlying platform
 * exception.
 */
using System;

namespace Core.Infraestrutura.Geolocalizacao
{
    public class ServicoDeLocalizacaoDesabilitadoException : ObterLocalizacaoException 
    { 
        public new const string Mensagem = "Serviço de Geolocalização do dispositivo está desabilitado.";

        public ServicoDeLocalizacaoDesabilitadoException(Exception e) : base(Mensagem, e) {}
    }
} 
