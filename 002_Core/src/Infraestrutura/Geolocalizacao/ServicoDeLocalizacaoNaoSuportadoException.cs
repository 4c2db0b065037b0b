/*
 * Raised when the device cannot provide geolocation at all; it wraps the underlying platform
 * exception under its own message.
 */
using System;

namespace Core.Infraestrutura.Geolocalizacao
{
    public class ServicoDeLocalizacaoNaoSuportadoException : ObterLocalizacaoException 
    { 
        public new const string Mensagem = "O Serviço de Geolocalização não é suportado pelo dispositivo.";

        public ServicoDeLocalizacaoNaoSuportadoException(Exception e) : base(Mensagem, e) {}
    }
} 
