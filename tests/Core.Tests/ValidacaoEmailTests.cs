/*
 * Checks ValidacaoEmail.Validar on sample inputs; empty or whitespace-only input counts as valid.
 */
using Core.Contatos;
using Xunit;

namespace Core.Tests
{
    public class ValidacaoEmailTests
    {
        [Theory]
        [InlineData("", true)]
        [InlineData("   ", true)]
        [InlineData("a@b.c", true)]
        [InlineData(" vendas@empresa.com.br ", true)]
        [InlineData("a@b", false)]
        [InlineData("a b@c.d", false)]
        [InlineData("a@@b.c", false)]
        [InlineData("@b.c", false)]
        public void Email_FormatoNomeArrobaDominioComPonto(string email, bool valido)
        {
            // A null result from Validar means valid; any non-null result means invalid.
            Assert.Equal(valido, new ValidacaoEmail().Validar(email) == null);
        }
    }
}
