/*
 * Holds the company's profile, such as name, e-mail, plan, customer status, segment and user
 * count, in vendas_informacoesempresa, and reads back the first stored row. Segmentos and
 * DicionarioQuantidadeUsuarios map numeric codes to display labels. The constructor starts the
 * text fields empty and fills Plataforma from the session, so Sessao.sessao must already be set
 * up. Plataforma is neither stored in the table nor serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Empresas
{
    [Table("vendas_informacoesempresa"), JsonObject(MemberSerialization.OptIn)]
    public class InformacoesEmpresa : ModelBase
    {
        /// <summary>
        /// RepresentacaoComercial and Distribuicao share the values of Representante (0) and
        /// Distribuidora (1). They therefore compare equal, and converting either value to text may
        /// give either of its names.
        /// </summary>
        public enum Perfil
        {
            Representante,
            Distribuidora,
            Industria,
            Outro,
            Tecnico,
            Vendas,
            RepresentacaoComercial = Representante,
            Distribuicao = Distribuidora
        }

        /// <summary>
        /// The keys run from 0 to 19, with 19 as the catch-all "Outro".
        /// </summary>
        public static readonly IDictionary<int, string> Segmentos = new Dictionary<int, string>
        {
            { 0, "Alimentos / Bebida" },
            { 1, "Áudio / Música / Som" },
            { 2, "Autopeças" },
            { 3, "Brinquedos" },
            { 4, "Calçados" },
            { 5, "Confecção / Textil" },
            { 6, "Cosméticos / Perfumaria / Higiene" },
            { 7, "Decoração / Cama / Mesa / Banho" },
            { 8, "Eletrônicos / Eletrodomésticos" },
            { 9, "Embalagens" },
            { 10, "Informática" },
            { 11, "Jóias e Bijuterias" },
            { 12, "Limpeza / Higiene" },
            { 13, "Máquinas / Equipamentos" },
            { 14, "Materiais de Construção" },
            { 15, "Medicamentos" },
            { 16, "Móveis" },
            { 17, "Pet-Shop" },
            { 18, "Utilidades" },
            { 19, "Outro" }
        };

        /// <summary>
        /// The keys 0 to 4 map to user-count ranges; for example, 2 gives "6 a 20".
        /// </summary>
        public static readonly IDictionary<int, string> DicionarioQuantidadeUsuarios = new Dictionary<int, string>
        {
            { 0, "1" },
            { 1, "2 a 5" },
            { 2, "6 a 20" },
            { 3, "21 a 50" },
            { 4, "Mais de 50" }
        };

        public InformacoesEmpresa()
        {
            EmpresaID = string.Empty;
            Name = string.Empty;
            RamoAtividade = string.Empty;
            DataCadastro = string.Empty;
            Segmento = string.Empty;
            StatusCliente = string.Empty;
            OrigemCadastro = string.Empty;
            Plano = string.Empty;
            Email = string.Empty;
            Plataforma = Sessao.sessao.Plataforma.ToString();
        }

        [Column("name"), JsonProperty("name")]
        public string Name { get; set; }

        [Column("email"), JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// From here on the JSON names are PascalCase while the columns stay snake_case, unlike
        /// name and email above.
        /// </summary>
        [Column("data_cadastro"), JsonProperty("DataCadastro")]
        public string DataCadastro { get; set; }

        /// <summary>
        /// Kept as a string, unlike the int company ids in the other models, even though it
        /// references Empresa.
        /// </summary>
        [Column("empresa_id"), JsonProperty("EmpresaID"), ReferenciaModel(typeof(Empresa))]
        public string EmpresaID { get; set; }

        [Column("status_cliente"), JsonProperty("StatusCliente")]
        public string StatusCliente { get; set; }

        [Column("origem_cadastro"), JsonProperty("OrigemCadastro")]
        public string OrigemCadastro { get; set; }

        [Column("eh_cliente"), JsonProperty("EhCliente")]
        public bool EhCliente { get; set; }

        [Column("plano"), JsonProperty("Plano")]
        public string Plano { get; set; }

        [Column("tipo_plano"), JsonProperty("TipoPlano")]
        public string TipoPlano { get; set; }

        [Column("quantidade_usuarios"), JsonProperty("QuantidadeUsuarios")]
        public int QuantidadeUsuarios { get; set; }

        [Column("meses_como_cliente"), JsonProperty("MesesComoCliente")]
        public int MesesComoCliente { get; set; }

        [Column("ramo_atividade"), JsonProperty("RamoAtividade")]
        public string RamoAtividade { get; set; }

        [Column("segmento"), JsonProperty("Segmento")]
        public string Segmento { get; set; }

        [Column("numero_vendedores"), JsonProperty("NumeroVendedores")]
        public string NumeroVendedores { get; set; }

        /// <summary>
        /// Ignored by both SQLite and JSON, so it keeps only the value set in the constructor or
        /// later in memory.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Plataforma { get; set; }

        /// <summary>
        /// Returns the first row the table yields, with no ordering. It returns null when the table
        /// is empty, and also when any exception occurs, after logging it, so callers must handle
        /// null.
        /// </summary>
        public static InformacoesEmpresa ObterInformacoesEmpresa()
        {
            try
            {
                return MobileBD.bd
                               .database
                           .Table<InformacoesEmpresa>()
                        .FirstOrDefault();
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
                return null;
            }
        }
    }
}
