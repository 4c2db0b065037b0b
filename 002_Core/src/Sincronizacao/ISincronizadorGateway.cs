/*
 * Persistence contract behind synchronization. It finds records created or changed offline,
 * updates their control fields after upload, rewrites id references inside server JSON, replaces
 * whole tables and maintains multi-account collaborators. Generic members require T to be a class
 * that implements IModel and has a public parameterless constructor.
 */
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Produtos;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Core.Sincronizacao
{
    public interface ISincronizadorGateway
    {
        /// <summary>
        /// Swaps antigoId for novoId in references, with tipoRegistroAtual naming the type of the
        /// record whose id changed.
        /// </summary>
        void AtualizarReferenciasJson<T>(int antigoId, int novoId, Type tipoRegistroAtual, JObject jsonServidor) where T : class, IModel, new();

        void AtualizarReferenciasAninhados<T>(JObject jsonAtual, IModel registroRaiz, JObject jsonServidorCompleto) where T : class, IModel, new();

        /// <summary>
        /// Returns a T; registroRaiz and jsonServidorCompleto give context when the model is
        /// nested.
        /// </summary>
        T AtualizarReferencias<T>(JObject jsonAtual, bool modelAninhado, IModel registroRaiz, JObject jsonServidorCompleto) where T : class, IModel, new();

        List<T> BuscarAlteradosOffline<T>() where T : class, IModel, new();

        List<T> BuscarCadastradosOffline<T>() where T : class, IModel, new();

        void AtualizarDadosSincronizacaoEmpresa(int idEmpresaLogada, int colaboradorLogado);

        void AtualizarNumeroPedidoRetornoOnline(Pedido pedido, int numero, int onlineNumero, int onlineId);

        void AtualizarCamposDeControleAposEnvioParaOOnline<T>(T registro, bool atualizarCadastradoOffline) where T : class, IModel, new();

        /// <summary>
        /// The next method takes this date to find the id of the last synced record of type T.
        /// </summary>
        DateTime BuscarDataUltimaAlteracao<T>() where T : class, IModel, new();

        int BuscarIdDoUltimoRegistroSincronizado<T>(DateTime dataDoUltimoRegistroSincronizado) where T : class, IModel, new();

        void AtualizarListaImagemQueDownloadFoiConcluido(List<ArquivoImagemProduto> listaImagensDownloadConcluido);

        void DeleteAll(Type tipo);

        /// <summary>
        /// dados is typed as object, so the caller must pass data that matches tipo.
        /// </summary>
        void InsertAllWithDelete(Type tipo, object dados);

        ColaboradorMulticonta AtualizarExcluirColaboradoresMultiConta(ColaboradorMulticonta colaboradorMulticontaServidor, string authBasic, List<ColaboradorMulticonta> listaColaboradoresLocal);
        void ExcluirColaboradoresQueNaoVieramDoServidor(List<ColaboradorMulticonta> listaColaboradorMulticontas);
        void AtualizarEmpresaMultiConta(ColaboradorMulticonta colaboradorMultiContaLocal);
        int SalvarModels<T>(List<T> objects) where T : class, IModel, new();
    }
}
