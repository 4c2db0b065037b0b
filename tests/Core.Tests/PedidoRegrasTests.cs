using Core.Infraestrutura.Database;
using Core.Pedidos;
using Core.Produtos.Grades;
using Xunit;

namespace Core.Tests
{
    /// <summary>The colour/size grid quantities of an order item, as the older grid screen keeps them.</summary>
    [Collection("Banco")]
    public class PedidoRegrasTests
    {
        static Grade Salvar(string texto, string tipo)
        {
            var grade = new Grade { Texto = texto, TipoString = tipo, Cor = "" };
            MobileBD.bd.SaveItem(grade);
            return grade;
        }

        [Fact]
        public void QuantidadesDaGrade_LidasDaString_SomamNaQuantidadeDoItemERegravamAString()
        {
            Grade azul = Salvar("Azul", "C"), branco = Salvar("Branco", "C"), p = Salvar("P", "T"), g = Salvar("G", "T");
            string Chave(Grade cor, Grade tamanho) => new GradesKey(cor, tamanho).ToString();
            // A stored item (ID > 0) reads its grid from the string, "colour#size:quantity|".
            var item = new ItemPedido { ID = 1, QuantidadeGradeString = $"{Chave(azul, p)}:3|{Chave(branco, g)}:5|" };

            var quantidades = item.Quantidades;
            Assert.Equal(new[] { 3m, 5m }, new[] { quantidades[Chave(azul, p)], quantidades[Chave(branco, g)] });

            // EdicaoGrade adds to the keys in place, then rebuilds: the item's quantity is the sum of the grid.
            quantidades[Chave(azul, p)] += 2;
            item.AtualizarStringGradesEQuantidade();

            Assert.Equal(10m, item.Quantidade);
            Assert.Equal($"{Chave(azul, p)}:5|{Chave(branco, g)}:5|", item.QuantidadeGradeString);
        }

        [Fact]
        public void ProximaPaginaDaListagem_TrazOPedidoDeDataAnteriorComIdMaior()
        {
            var hoje = DateTime.Today;
            // Newest first: id 10 today, id 5 yesterday, then id 20 two days ago (typed with an older date).
            foreach (var (id, dias) in new[] { (10, 0), (5, 1), (20, 2) })
                MobileBD.bd.database.Insert(new Pedido { ID = id, EmpresaID = BancoDeTestes.EmpresaId, CriadorID = 7, Status = ((int)StatusDoPedido.Concluido).ToString(), DataEmissao = hoje.AddDays(-dias) });

            var primeira = Pedido.BuscarProximaPagina(FiltroPedidos.Todos, "", 2, DateTime.MaxValue, int.MaxValue, int.MaxValue).ToList();
            Assert.Equal(new[] { 10, 5 }, primeira.Select(p => p.ID));
            // The next page starts after the last one shown (yesterday, id 5).
            var segunda = Pedido.BuscarProximaPagina(FiltroPedidos.Todos, "", 2, primeira[1].DataEmissao, 5, int.MaxValue).ToList();
            Assert.Equal(new[] { 20 }, segunda.Select(p => p.ID));
        }
    }
}
