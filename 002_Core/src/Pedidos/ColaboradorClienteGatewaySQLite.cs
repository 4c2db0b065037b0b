/*
 * Answers access questions between collaborators and clients from the ColaboradorCliente table in
 * MobileBD.bd.database. Only rows with Liberado true count. The three queries are: which
 * collaborators can reach a client, which clients belong to a collaborator, and whether one given
 * pair has access. Duplicate ids are removed.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores;
using Core.Infraestrutura.Database;

namespace Core.Pedidos
{
    public class ColaboradorClienteGatewaySQLite : IColaboradorClienteGateway
    {
        /// <summary>
        /// The query is deferred and runs each time the result is enumerated. The other list
        /// method, by contrast, materialises its result with ToList.
        /// </summary>
        public IEnumerable<int> ObterIdsDosColaboradoresComAcessoAoCliente(int clienteID)
        {
            return MobileBD.bd.database.Table<ColaboradorCliente>()
                .Where(cliente => cliente.ClienteID == clienteID)
                .Where(cliente => cliente.Liberado == true)
                .Select(colab => colab.ColaboradorID).Distinct();
        }
        
        public List<int> ObterIdsDosClientesDoColaborador(int colaboradorId)
        {
            return MobileBD.bd.database.Table<ColaboradorCliente>()
                .Where(cliente => cliente.ColaboradorID == colaboradorId)
                .Where(cliente => cliente.Liberado == true)
                .Select(cliente => cliente.ClienteID)
                .Distinct()
                .ToList();
        }
        
        /// <summary>
        /// Returns true when at least one matching released row exists, so duplicate rows do not
        /// change the answer.
        /// </summary>
        public bool PossuiAcesso(int colaboradorId, int clienteId)
        {
            var colaboradorCliente = MobileBD.bd.database
                .Table<ColaboradorCliente>()
                .FirstOrDefault(cc => cc.ColaboradorID == colaboradorId && cc.ClienteID == clienteId && cc.Liberado == true);
            return colaboradorCliente != null;
        }
    }
}
