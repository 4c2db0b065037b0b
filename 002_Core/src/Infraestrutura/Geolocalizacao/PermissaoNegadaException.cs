/*
 * Denied-permission error; its new Mensagem hides the base constant, and both constructors pass it
 * explicitly instead of the base text.
 */
using System;

namespace Core.Infraestrutura.Geolocalizacao
{
    public class PermissaoNegadaException : ObterLocalizacaoException 
    { 
        public new const string Mensagem = "Permissão de acesso ao serviço de Geolocalização do dispositivo foi negada.";
        
        public PermissaoNegadaException() : base(Mensagem) {}
        
        public PermissaoNegadaException(Exception e) : base(Mensagem, e) {}
    }
} 
