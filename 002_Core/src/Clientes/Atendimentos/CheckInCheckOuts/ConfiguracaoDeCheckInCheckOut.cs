/*
 * Holds the two check-in/check-out configuration flags and converts them to and from JSON.
 */
using Core.Infraestrutura.Exceptions;
using Newtonsoft.Json;
using System;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are written or read, which here means the two
    /// flags under lowercase keys.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class ConfiguracaoDeCheckInCheckOut
    {
        public const string ChaveDaConfiguracao = "CONFIGURACAO_CHECKIN_CHECKOUT";

        /// <summary>
        /// Used by deserialization; it leaves both flags false.
        /// </summary>
        public ConfiguracaoDeCheckInCheckOut()
        {
        }

        public ConfiguracaoDeCheckInCheckOut(bool habilitado, bool obrigatorio)
        {
            Habilitado = habilitado;
            Obrigatorio = obrigatorio;
        }

        [JsonProperty("habilitado")]
        public bool Habilitado { get; set; }

        [JsonProperty("obrigatorio")]
        public bool Obrigatorio { get; set; }

        /// <summary>
        /// Every failure becomes FormatoInvalidoException, with the raw input in the message and a
        /// prefix naming the exception kind. The specific catches must stay above the general one,
        /// or C# rejects them as unreachable.
        /// </summary>
        public static ConfiguracaoDeCheckInCheckOut MakeFromJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<ConfiguracaoDeCheckInCheckOut>(json);
            }
            catch (JsonReaderException e)
            {
                throw new FormatoInvalidoException("JsonReaderException: Formato inválido para desserialização de Configuração de Check-In e Check-Out. Valor: " + json, e);
            }
            catch (TypeLoadException e)
            {
                throw new FormatoInvalidoException("TypeLoadException: Tipo inválido para desserialização de Configuração de Check-In e Check-Out. Valor: " + json, e);
            }
            catch (Exception e)
            {
                throw new FormatoInvalidoException("Exception: Não foi possivel realizar a desserialização de Configuração de Check-In e Check-Out. Valor: " + json, e);
            }
        }

        /// <summary>
        /// Serializes only the two opted-in flags, for example
        /// {"habilitado":true,"obrigatorio":false}.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
