/*
 * A record, persisted locally and mapped to JSON, of per-platform version rules for iOS and
 * Android. For each platform it holds the minimum and recommended app versions, the minimum OS
 * level and a cutoff date. OptIn serialises only members marked JsonProperty, while Table and
 * Column map the class to the SQLite table configuracao_versao.
 */
using System;
using SQLite;
using Newtonsoft.Json;

namespace Core.Infraestrutura.VerificacaoSO
{
    [Table("configuracao_versao")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoVerificacaoSO : ModelBase
    {
        /// <summary>
        /// Stored as text but read by ServicoVerificacaoVersaoSO with Convert.ToInt32, so it must
        /// be integer text. Null reads as 0.
        /// </summary>
        [Column("ios_versao_minima")]
        [JsonProperty("ios_versao_minima")]
        public string VersaoMinimaiOS { get; set; }

        /// <summary>
        /// Null turns off the OS-version check for iOS in ServicoVerificacaoVersaoSO.
        /// </summary>
        [Column("ios_api_level_data_limite")]
        [JsonProperty("ios_api_level_data_limite")]
        public DateTime? DataLimiteiOS { get; set; }

        [Column("ios_versao_recomendada")]
        [JsonProperty("ios_versao_recomendada")]
        public string VersaoRecomendadaiOS { get; set; }

        /// <summary>
        /// Compared directly with the device's OS number.
        /// </summary>
        [Column("ios_api_level_minima")]
        [JsonProperty("ios_api_level_minima")]
        public int ApiLevelMinimaiOS { get; set; }

        [Column("android_versao_minima")]
        [JsonProperty("android_versao_minima")]
        public string VersaoMinimaAndroid { get; set; }

        /// <summary>
        /// Null turns off the OS-version check for Android.
        /// </summary>
        [Column("android_api_level_data_limite")]
        [JsonProperty("android_api_level_data_limite")]
        public DateTime? DataLimiteAndroid { get; set; }

        [Column("android_versao_recomendada")]
        [JsonProperty("android_versao_recomendada")]
        public string VersaoRecomendadaAndroid { get; set; }

        /// <summary>
        /// An Android API level, compared with the device's API level and shown by its release
        /// name.
        /// </summary>
        [Column("android_api_level_minima")]
        [JsonProperty("android_api_level_minima")]
        public int ApiLevelMinimaAndroid { get; set; }
    }
}
