/*
 * Creates the use case with a SQLite category gateway built for the given account id.
 */
namespace Core.Categorias
{
    public static class ObterTodasAsCategoriasAPartirDoPaiUsecaseFactory
    {
        public static ObterTodasAsCategoriasAPartirDoPaiUsecase Make(int contaId)
        {
            var gateway = CategoriaGatewaySQLiteFactory.Make(contaId);
            return new ObterTodasAsCategoriasAPartirDoPaiUsecase(gateway);
        }
    }
}
