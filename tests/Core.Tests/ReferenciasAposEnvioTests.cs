using Core.Clientes;
using Core.Colaboradores;
using Core.Contatos;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// After a record created offline is sent, the id the server gave it replaces the local one, in the record and in
    /// every column that refers to it, before the records that depend on it are sent.
    /// </summary>
    public class ReferenciasAposEnvioTests
    {
        [Fact]
        public void EnviarClienteCadastradoOffline_IdsDoServidorNoClienteNoContatoENoVinculo()
        {
            using var servidor = new ServidorDeTestes();
            var bd = MobileBD.bd.database;
            // A rep limited to released customers: saving a new customer also links it to the rep (ColaboradorCliente).
            var rep = bd.Get<Colaborador>(ServidorDeTestes.Vendedor);
            rep.BloquearClientes = true;
            bd.Update(rep);
            Cached.Clear();
            var contato = new Contato { Nome = "Marta Compras", Cargo = "Compradora" };
            contato.Emails.Add(new Email { Email_ = "marta@novo.com.br", Tipo = "C" });
            var cliente = new Cliente { RazaoSocial = "Cliente Novo Offline Ltda", NomeFantasia = "Novo Offline", Tipo = "J" };
            cliente.Contatos.Add(contato);
            cliente.Salvar();
            var idLocal = cliente.ID;

            var resultado = new SincronizadorEnvio(new SincronizadorGateway(), ServidorDeTestes.Credenciais).EnviarModels();

            Assert.Equal(StatusSincronizacao.Sucesso, resultado.Status);
            var noServidor = servidor.Listar("clientes/").Single(c => (string)c["razao_social"] == cliente.RazaoSocial);
            int id = (int)noServidor["id"], idContato = (int)noServidor["contatos"][0]["id"], idEmail = (int)noServidor["contatos"][0]["emails"][0]["id"];
            Assert.NotEqual(idLocal, id);

            var local = Assert.Single(bd.Table<Cliente>().ToList());
            Assert.Equal((id, false), (local.ID, local.CadastradoOffline));
            var contatoLocal = Assert.Single(bd.Table<Contato>().ToList());
            Assert.Equal((idContato, id), (contatoLocal.ID, contatoLocal.ClienteID));
            var emailLocal = Assert.Single(bd.Table<Email>().ToList());
            Assert.Equal((idEmail, idContato), (emailLocal.ID, emailLocal.ContatoID));
            Assert.Equal(id, Assert.Single(bd.Table<ColaboradorCliente>().ToList()).ClienteID);
            // The link was sent after the customer, so it reached the server with the server's customer id.
            Assert.Contains(servidor.Listar("colaboradores_clientes/"), v => (int)v["cliente_id"] == id && (int)v["colaborador_id"] == ServidorDeTestes.Vendedor);
        }
    }
}
