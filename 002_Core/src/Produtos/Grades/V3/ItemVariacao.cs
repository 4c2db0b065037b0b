/*
 * Stores one item of a variation, linked to its Variacao through VariacaoId. From its image field
 * it derives both a download URL and a local file path named after the item's ID.
 */
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.IO;

namespace Core.Produtos.Grades.V3
{
    [Table("representadas_itemvariacao")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemVariacao : Infraestrutura.ModelBase
    {
        [Column("empresa_id"), ReferenciaModel(typeof(Empresas.Empresa)), JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [Column("representada_id"), ReferenciaModel(typeof(Representadas.Representada)), JsonProperty("representada_id")]
        public int RepresentadaId { get; set; }

        [Column("variacao_id"), JsonProperty("variacao_id")]
        public int VariacaoId { get; set; }

        [Column("nome"), JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("imagem"), JsonProperty("imagem")]
        public string Imagem { get; set; }

        /// <summary>
        /// Builds the path from the system image folder, the "ItemVariacao" subfolder and a file
        /// named ID plus extension, so ID 15 with ".png" gives ".../ItemVariacao/15.png". The path
        /// is computed once and kept, so later changes to ID or Imagem do not alter it.
        /// </summary>
        [Ignore]
        public string ImagemIOS
        {
            get
            {
                var path = Path.Combine(Infraestrutura.Database.MobileBD.DefaultPathImagensSistema, "ItemVariacao");
                return _imagemIOS ??= Path.Combine(path, ID + ExtensaoImagem);
            }
        }

        [Column("cor"), JsonProperty("cor")]
        public string Cor { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }

        /// <summary>
        /// Has no JsonProperty, so this flag is stored locally but never serialized.
        /// </summary>
        [Column("download_concluido")]
        public bool DownloadConcluido { get; set; }

        [Ignore]
        public string ImagemUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Imagem))
                {
                    return string.Empty;
                }
                else if (Imagem.StartsWith("https://"))
                {
                    return Imagem;
                }

                // A media address set on the host (environment variable URL_DA_MIDIA) takes the place of the fixed one.
                return (Environment.GetEnvironmentVariable("URL_DA_MIDIA") ?? "https://arquivos.peltaro.com/media/") + Imagem;
            }
        }

        [Ignore]
        public string ExtensaoImagem
        {
            // Taken from the resolved URL, for example ".jpg". It is empty when there is no image,
            // which makes ImagemIOS a file named only by the ID.
            get
            {
                if (string.IsNullOrEmpty(ImagemUrl))
                {
                    return string.Empty;
                }

                return Path.GetExtension(ImagemUrl);
            }
        }

        string _imagemIOS;
    }
}
