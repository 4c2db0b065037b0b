/*
 * Defines the link row that ties a category to a client within a represented company and account,
 * and a SQLite gateway that reads those links. The gateway keeps the account ID given at
 * construction and applies it to every lookup, so callers pass only the client and the represented
 * company.
 */
using Core.Clientes;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Representadas;
using Core.Sincronizacao;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;


namespace Core.Categorias
{
    [Table("representadas_categoriacliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CategoriaCliente : ModelBase, ICategoriaCliente
    {
        [Column("categoria_id")]
        [JsonProperty("categoria_id")]
        [ReferenciaModel(typeof(Categoria))]
        public int CategoriaID { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }

    public class CategoriaClienteGatewaySQLite : Gateway<CategoriaCliente>, ICategoriaClienteGateway
    {
        /// <summary>
        /// This is the account (empresa_id) every query is limited to, set once in the constructor.
        /// </summary>
        private readonly int _contaID;

        public CategoriaClienteGatewaySQLite(int contaID)
        {
            _contaID = contaID;
        }

        public IEnumerable<ICategoriaCliente> BuscarVinculosDeCategoriaPorCliente(int clienteID, int representadaID)
        {
            // Only links that match the account, the represented company and the client pass the
            // predicate. Links marked Excluido are left out.
            return Filtrar(t => t.Excluido == false && t.EmpresaID == _contaID && t.RepresentadaID == representadaID && t.ClienteID == clienteID);
        }
    }
}
