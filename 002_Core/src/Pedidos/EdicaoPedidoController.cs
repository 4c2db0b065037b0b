/*
 * Runs two actions on the order being edited: a one-time guide prompt chosen by how far the order
 * has progressed, and sending the order by email through Sincronizador while a progress dialog is
 * shown. Both act on the Pedido given at construction. Guide prompts are reported through the
 * callbacks passed in. The short constructor fills those callbacks with empty actions, so the
 * guide logic still runs and clears flags without showing anything, and it leaves the exception
 * handler null.
 */
using Core.Colaboradores;
using Core.Configuracoes;
using Core.Empresas;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Pedidos
{
    public class EdicaoPedidoController
    {
        private readonly Infraestrutura.Utils.IDeviceContext _context;
        private readonly Pedido _pedido;
        private Action _cbGuiaSelecionarCliente;
        private Action _cbGuiaSelecionarRepresentada;
        private Action _cbGuiaAbrirCatalogo;
        private Action _cbGuiaEnviarEmail;
        private Action _cbGuiaAcessarOnline;
        private Action<Exception> _actionExceptionSincronizador;


        public EdicaoPedidoController(
            Infraestrutura.Utils.IDeviceContext context,
            Pedido pedido)
        {
            this._context = context;
            this._pedido = pedido;
            this._cbGuiaSelecionarCliente = () => { };
            this._cbGuiaSelecionarRepresentada = () => { };
            this._cbGuiaAbrirCatalogo = () => { };
            this._cbGuiaEnviarEmail = () => { };
            this._cbGuiaAcessarOnline = () => { };

        }

        public EdicaoPedidoController(
            Infraestrutura.Utils.IDeviceContext context,
            Pedido pedido,
            Action cbGuiaSelecionarCliente,
            Action cbGuiaSelecionarRepresentada,
            Action cbGuiaAbrirCatalogo,
            Action cbGuiaEnviarEmail,
            Action cbGuiaAcessarOnline,
            Action<Exception> actionExceptionSincronizador)
        {
            this._context = context;
            this._pedido = pedido;
            this._cbGuiaSelecionarCliente = cbGuiaSelecionarCliente;
            this._cbGuiaSelecionarRepresentada = cbGuiaSelecionarRepresentada;
            this._cbGuiaAbrirCatalogo = cbGuiaAbrirCatalogo;
            this._cbGuiaEnviarEmail = cbGuiaEnviarEmail;
            this._cbGuiaAcessarOnline = cbGuiaAcessarOnline;
            this._actionExceptionSincronizador = actionExceptionSincronizador;
        }

        /// <summary>
        /// Checks only the first unmet step, in this order: client, representada, at least one
        /// item, an online number, then online access. If that step's flag is already off, nothing
        /// happens, even when later steps still have their flags on. A null order ends the method
        /// early.
        /// </summary>
        public void VerificarGuiaInicial()
        {
            if (this._pedido == null) return;

            Colaborador colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Core.Infraestrutura.Utils.Sessao.sessao.ColaboradorId);
            if (this._pedido.ClienteID <= 0)
            {
                if (colaborador.GuiaAndroidSelecionarCliente)
                {
                    // The flag is cleared and saved before the callback runs, so this method does
                    // not offer the same prompt again even if the callback fails.
                    colaborador.GuiaAndroidSelecionarCliente = false;
                    colaborador.Salvar();
                    this._cbGuiaSelecionarCliente();
                }
            }
            else if (this._pedido.RepresentadaID <= 0)
            {
                if (colaborador.GuiaAndroidSelecionarRepresentada)
                {
                    colaborador.GuiaAndroidSelecionarRepresentada = false;
                    colaborador.Salvar();
                    this._cbGuiaSelecionarRepresentada();
                }
            }
            else if (this._pedido.Itens.Count == 0)
            {
                if (colaborador.GuiaAndroidAbrirCatalogo)
                {
                    colaborador.GuiaAndroidAbrirCatalogo = false;
                    colaborador.Salvar();
                    this._cbGuiaAbrirCatalogo();
                }
            }
            else if (this._pedido.OnlineNumero == 0)
            {
                if (colaborador.GuiaAndroidEnviarEmail)
                {
                    colaborador.GuiaAndroidEnviarEmail = false;
                    colaborador.Salvar();
                    this._cbGuiaEnviarEmail();
                }
            }
            else
            {
                if (colaborador.GuiaAndroidAcessarOnline)
                {
                    colaborador.GuiaAndroidAcessarOnline = false;
                    colaborador.Salvar();
                    this._cbGuiaAcessarOnline();
                }
            }
        }

        /// <summary>
        /// Shows the progress dialog, sends the email, then reports through exactly one callback:
        /// cbSucesso on Sucesso status, cbErro otherwise. If the send throws, the exception
        /// propagates and neither callback runs.
        /// </summary>
        public async Task EnviarPedidoEmail(
          List<string> emails,
          string assunto,
          string mensagemEmail,
          string assinatura,
          Action<Core.Sincronizacao.ResultadoSincronizacao> cbErro,
          Action<Core.Sincronizacao.ResultadoEnvioEmail> cbSucesso)
        {
            _context.IniciarDialogProgresso(null, "Iniciando...");
            Sincronizacao.ProgressoSincronizacaoHelper progressoSincronizacaoHelper = new Sincronizacao.ProgressoSincronizacaoHelper(_context);
            Sincronizacao.Sincronizador sincronizador = new Sincronizacao.Sincronizador(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.EmailSenhaCodificado, _actionExceptionSincronizador);
            // ProgressoSincronizacao is a static event, so the handler must be removed in the
            // finally block. Otherwise the helper would keep receiving progress from later
            // synchronizations.
            Sincronizacao.SincronizadorBase.ProgressoSincronizacao += progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

            Core.Sincronizacao.ResultadoSincronizacao resultadoSincronizacao;
            try
            {
                resultadoSincronizacao = await sincronizador.EnviarPedidoEmail(_pedido, emails, assunto, mensagemEmail, assinatura);
                // Keeps the dialog up for a further 500 ms after the send finishes.
                await System.Threading.Tasks.Task.Delay(500);
            }
            finally
            {
                _context.FecharDialogProgresso();
                Sincronizacao.SincronizadorBase.ProgressoSincronizacao -= progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
            }

            if (resultadoSincronizacao.Status == Sincronizacao.StatusSincronizacao.Sucesso)
            {
                // The as cast gives null when the result is not a ResultadoEnvioEmail, and in that
                // case cbSucesso receives null.
                cbSucesso(resultadoSincronizacao as Sincronizacao.ResultadoEnvioEmail);
            }
            else
            {
                cbErro(resultadoSincronizacao);
            }
        }

        /// <summary>
        /// Inverts the setting for the logged-in company, so it returns true when duplicate items
        /// are not allowed.
        /// </summary>
        public bool NaoPermiteDuplicarItensNoPedido()
        {
            return !Configuracoes.ConfiguracoesGatewayFactory.Make().PermiteDuplicarItensNoPedido(Sessao.sessao.EmpresaLogada.ID);
        }


    }
}
