/*
 * Coordinate pair with optional accuracy and a flag for fixes from a mock provider. Timestamp
 * records when this object was built, not when the device took the fix. MakeLocalizacaoVazia gives
 * 0,0 with accuracy 0 as the no-fix value.
 */
using System;

namespace Core.Infraestrutura.Geolocalizacao
{
    public class Localizacao
    {
        public DateTimeOffset Timestamp { get; } = DateTimeOffset.Now;

        protected internal Localizacao(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Precisao { get; protected internal set; }
        public bool OriginadoDeUmMock { get; set; } = false;

        public static Localizacao MakeLocalizacaoVazia() 
            => new Localizacao(0, 0) 
            { 
                Precisao = 0, 
                OriginadoDeUmMock = false 
            };
    }
}
