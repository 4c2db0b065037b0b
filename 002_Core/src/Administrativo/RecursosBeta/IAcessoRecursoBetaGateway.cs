namespace Core.Administrativo.RecursosBeta
{
    public interface IAcessoRecursoBetaGateway
    {
        bool TemAcessoARecurso(string recurso);
    }
}
