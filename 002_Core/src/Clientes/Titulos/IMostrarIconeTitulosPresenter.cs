/*
 * Three icon calls that line up with the three StatusTitulosAbertosDoCliente values.
 */
namespace Core.Clientes.Titulos
{
    public interface IMostrarIconeTitulosPresenter
    {
        void MostrarIconeTitulosAbertos();

        void MostrarIconeTitulosVencidos();

        void EsconderIconeTitulos();
    }
}
