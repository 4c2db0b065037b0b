/*
 * Common contract for client-editing row holders: Configurar is required, while the validation
 * refresh and the event toggles default to doing nothing.
 */
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public interface ICriarCampo
    {
        void Configurar(BaseItemEdicaoCliente data);
        
        public void AtualizarValidacoesEstado(BaseItemEdicaoCliente campo){}

        public void HabilitarEventos(){}
        
        public void DesabilitarEventos(){}
    }
}
