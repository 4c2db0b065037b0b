/*
 * Base type of the geolocation errors in this module; the constructor that takes only an inner
 * exception uses the generic Mensagem text.
 */
using System;

namespace Core.Infraestrutura.Geolocalizacao
{
    public class ObterLocalizacaoException : Exception 
    { 
        public const string Mensagem = "Não foi possível obter a Geolocalização.";

        internal ObterLocalizacaoException(string message) : base(message) {}

        internal ObterLocalizacaoException(Exception e) : this(Mensagem, e) { }

        internal ObterLocalizacaoException(string message, Exception e) : base(message, e) {}
    }
} 
