/*
 * Stores a product grade, either a color or a size, as a SQLite row and a JSON object, and orders
 * grades for display. Identity, equality and hashing rest on ID alone. CompareTo ranks sizes first
 * as numbers, then by a fixed list of common sizes, then by text. It ranks colors by text only.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Core.Produtos.Grades
{
    [Table("representadas_grade")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Grade : ModelBase, IGrade, IComparable
    {
        /// <summary>
        /// Sets the ranking of non-numeric sizes, where a lower index sorts first, so "P" (index 2)
        /// comes before "GG" (index 5). Matching is exact after trimming, so a lowercase "m" is not
        /// found and falls to the plain text comparison.
        /// </summary>
        readonly List<string> _gradesTamanhoComunsOrdenadas = new List<string> { "RN", "PP", "P", "M", "G", "GG", "XG" };

        /// <summary>
        /// Text fields start empty rather than null, and an empty TipoString reads as a size
        /// through Tipo.
        /// </summary>
        public Grade()
        {
            Texto = string.Empty;
            ImagemTexturaBase64 = string.Empty;
            TipoString = string.Empty;
        }

        [Column("texto"), Collation("NOCASE"), JsonProperty("texto")]
        public string Texto { get; set; }

        [Column("cor"), Collation("NOCASE"), JsonProperty("cor")]
        public string Cor { get; set; }

        [Column("tipo"), Collation("NOCASE"), JsonProperty("tipo")]
        public string TipoString { get; set; }

        /// <summary>
        /// Tipo is neither stored nor serialized; it maps the stored code, where "C" means color
        /// and any other value, empty included, means size. Setting it writes "C" or "T".
        /// </summary>
        [Ignore]
        public TipoGrade Tipo
        {
            get
            {
                return TipoString == "C" ? TipoGrade.Cor : TipoGrade.Tamanho;
            }
            set
            {
                TipoString = value == TipoGrade.Cor ? "C" : "T";
            }
        }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("imagem_textura_base64"), JsonProperty("imagem_textura_base64")]
        public string ImagemTexturaBase64 { get; set; }

        [Column("representada_id"), ReferenciaModel(typeof(Representada)), JsonProperty("representada_id")]
        public int RepresentadaID { get; set; }

        /// <summary>
        /// Two grades are equal when their IDs match, whatever their text or type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Grade))
            {
                return false;
            }

            var p = (Grade)obj;
            return p.ID == this.ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", ID, Texto);
        }

        /// <summary>
        /// The branch depends only on this grade's type. For sizes, two numeric texts compare as
        /// integers ("8" before "10"), and a number comes before any text. Common sizes follow the
        /// list order and come before other text. Remaining texts compare ordinally after trimming.
        /// </summary>
        public int CompareTo(object obj)
        {
            Grade comparador = (Grade)obj;
            string textoGradeAtual = this.Texto.Trim();
            string textoComparador = comparador.Texto.Trim();

            if (Tipo == TipoGrade.Cor)
            {
                return string.Compare(textoGradeAtual, textoComparador, StringComparison.Ordinal);
            }

            bool gradeAtualEhNumero = int.TryParse(this.Texto, out int gradeAtualNumero);
            bool comparadorEhNumero = int.TryParse(comparador.Texto, out int comparadorNumero);

            if (gradeAtualEhNumero && comparadorEhNumero)
            {
                return gradeAtualNumero.CompareTo(comparadorNumero);
            }

            if (gradeAtualEhNumero) return -1;
            if (comparadorEhNumero) return 1;

            bool gradeAtualEhTamanhoComumOrdenado = _gradesTamanhoComunsOrdenadas.Contains(textoGradeAtual);
            bool comparadorEhTamanhoComumOrdenado = _gradesTamanhoComunsOrdenadas.Contains(textoComparador);

            if (gradeAtualEhTamanhoComumOrdenado && comparadorEhTamanhoComumOrdenado)
            {
                int indiceAtual = _gradesTamanhoComunsOrdenadas.IndexOf(textoGradeAtual);
                int indiceComparador = _gradesTamanhoComunsOrdenadas.IndexOf(textoComparador);
                return indiceAtual.CompareTo(indiceComparador);
            }
            else if (gradeAtualEhTamanhoComumOrdenado) return -1;
            else if (comparadorEhTamanhoComumOrdenado) return 1;
            else return string.Compare(textoGradeAtual, textoComparador, StringComparison.Ordinal);
        }
    }
}
