/*
 * Product image file record mapped to the representadas_arquivoimagemproduto table. JSON uses
 * opt-in serialization, so only members with JsonProperty are serialized. DownloadConcluido is a
 * column without JSON, and ExtensaoImagem is computed from ImagemUrl.
 */
using System.ComponentModel;
using System.IO;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Produtos
{
    [Table("representadas_arquivoimagemproduto")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ArquivoImagemProduto : ModelBase
    {
        public ArquivoImagemProduto()
        {
            // Empty-string defaults make ExtensaoImagem return empty on a fresh instance.
            ImagemUrl = string.Empty;
            Hash = string.Empty;
        }

        [Column("imagem_url")]
        [JsonProperty("imagem_url")]
        public string ImagemUrl { get; set; }

        [Column("hash")]
        [JsonProperty("hash")]
        public string Hash { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("download_concluido")]
        [DefaultValue(0)]
        public int DownloadConcluido { get; set; }

        public string ExtensaoImagem
        {
            get
            {
                if (string.IsNullOrEmpty(ImagemUrl))
                    return string.Empty;

                // The result includes the dot: a URL ending in foto.png gives ".png", and one with
                // no extension gives an empty string.
                return Path.GetExtension(ImagemUrl);
            }
        }
    }
}
