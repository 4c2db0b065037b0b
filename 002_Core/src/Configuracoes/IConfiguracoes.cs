/*
 * One key/value configuration entry scoped to an empresa.
 */
namespace Core.Configuracoes
{
    public interface IConfiguracoes
    {
        int EmpresaId { get; set; }
        string Chave { get; set; }
        string Valor { get; set; }
    }
}
