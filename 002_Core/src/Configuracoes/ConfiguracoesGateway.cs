/*
 * Reads company settings stored as key-and-value text rows in the local database and turns them
 * into typed answers. Most keys end with the company ID. Each setting parses its value with its
 * own default for a missing or unreadable row: duplicated items and viewing other sellers' orders
 * default to allowed, zero-price blocking defaults to off, and sync days default to 0. Some
 * methods return the raw row for the caller to interpret.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core.Clientes;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;

namespace Core.Configuracoes
{
    public class ConfiguracoesGateway : IConfiguracoesGateway
    {
        public int BuscarDiasParaExibirSincronizacao(string chave, int empresaId)
        {
            var configuracao = ObterConfiguracaoDaChaveDaEmpresa(chave, empresaId);
            if (configuracao == null)
                return 0;
            // Only what Formatar.SomenteNumeros returns is parsed, and a null or empty result
            // gives 0. A digit string too large for an int makes Convert.ToInt32 throw.
            var dias = Formatar.SomenteNumeros(configuracao.Valor);
            return Convert.ToInt32(string.IsNullOrEmpty(dias) ? "0" : dias);
        }


        public List<CamposObrigatoriosCadastroCliente> BuscarCamposObrigatoriosCadastroCliente(int empresaId)
        {
            var configuracaoesDeCamposObrigatorios = BuscarConfiguracoesCamposObrigatorio(empresaId);
            var configuracaoesDeCpfCnpjJaCadastrado = BuscarConfiguracoesParaBloqueioDeCpfCnpjJaCadastrado(empresaId);

            var camposObrigatorios = new List<CamposObrigatoriosCadastroCliente>();

            if (configuracaoesDeCamposObrigatorios != null)
            {
                // Each check is a substring test on the raw value, so each field is added at most
                // once, in the order of these checks rather than the stored order. Note that
                // "cnpj" maps to CpfCnpj, "rua" to Endereco and "observacao" to
                // InformacaoAdicional.
                if (configuracaoesDeCamposObrigatorios.Valor.Contains("cnpj"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.CpfCnpj);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("rua"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Endereco);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("numero"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Numero);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("complemento"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Complemento);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("nome_fantasia"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.NomeFantasia);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("bairro"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Bairro);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("cidade"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Cidade);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("inscricao_estadual"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.InscricaoEstadual);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("observacao"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.InformacaoAdicional);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("cep"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Cep);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("estado"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Estado);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("segmento"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Segmento);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("telefone"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Telefone);

                if (configuracaoesDeCamposObrigatorios.Valor.Contains("email"))
                    camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.Email);
            }

            // Convert.ToBoolean accepts "True" or "False" in any case and treats null as false;
            // any other text throws FormatException.
            if (configuracaoesDeCpfCnpjJaCadastrado != null && Convert.ToBoolean(configuracaoesDeCpfCnpjJaCadastrado.Valor))
            {
                camposObrigatorios.Add(CamposObrigatoriosCadastroCliente.CpfCnpjJaCadastrado);
            }
            return camposObrigatorios;
        }

        public bool PermiteDuplicarItensNoPedido(int empresaId)
        {
            // The key carries the company ID; for example, company 7 reads
            // PERMITE_ITENS_DUPLICADOS_7.
            var chaveConfiguracao = $"PERMITE_ITENS_DUPLICADOS_{empresaId}";
            var configuracao = ObterConfiguracaoDaChaveDaEmpresa(chaveConfiguracao, empresaId);
            return ObterValorDaPermissaoDeItensDuplicadosNoPedido(configuracao);
        }

        private Configuracoes BuscarConfiguracoesCamposObrigatorio(int empresaId)
        {
            var chave = $"CAMPOS_REQUERIDOS_ADICIONAIS_NO_CADASTRO_DO_CLIENTE_{empresaId}";
            var configuracao = ObterConfiguracaoDaChaveDaEmpresa(chave, empresaId);
            return configuracao;
        }

        private Configuracoes BuscarConfiguracoesParaBloqueioDeCpfCnpjJaCadastrado(int empresaId)
        {
            var chave = $"BLOQUEIO_DO_CADASTRO_DE_CLIENTE_QUANDO_CNPJ_CPF_JA_CADASTRADO_{empresaId}";
            var configuracao = ObterConfiguracaoDaChaveDaEmpresa(chave, empresaId);
            return configuracao;
        }

        /// <summary>
        /// Overload taking a ChaveDaConfiguracao, which resolves through its Valor to the
        /// string-key lookup.
        /// </summary>
        internal Configuracoes ObterConfiguracaoDaChaveDaEmpresa(ChaveDaConfiguracao chave, int empresaId)
        {
            return ObterConfiguracaoDaChaveDaEmpresa(chave.Valor, empresaId);
        }

        internal Configuracoes ObterConfiguracaoDaChaveDaEmpresa(string chave, int empresaId)
        {
            // A null Excluido counts as not deleted, just like false. If several rows match, the
            // first one returned is used.
            var configuracao =
                MobileBD.bd.database.Table<Configuracoes>()
                        .FirstOrDefault(c => c.EmpresaId == empresaId &&
                                             c.Chave == chave &&
                                             (c.Excluido == false || c.Excluido == null));
            return configuracao;
        }

        private bool ObterValorDaPermissaoDeItensDuplicadosNoPedido(Configuracoes configuracao)
        {
            // Duplicates stay allowed when the row is missing or its value does not parse as a
            // boolean; for example, "sim" gives true.
            bool padrao = true;
            if (configuracao == null)
                return padrao;

            bool valor;
            bool convertido = bool.TryParse(configuracao.Valor, out valor);

            if (convertido == true)
                return valor;

            return padrao;
        }

        public Configuracoes BuscarConfiguracoesParaTransportadoraObrigatoria(int empresaId)
        {
            var chaveChaveTransportadoraObrigatoria = $"TRANSPORTADORA_OBRIGATORIA_{empresaId}";

            // Returns the row whatever its deleted flag, leaving the caller to read Valor and
            // Excluido.
            var configuracao = MobileBD.bd.database
                    .Table<Configuracoes>()
                    .Where(config => config.EmpresaId == empresaId)
                    .Where(config => config.Chave == chaveChaveTransportadoraObrigatoria)
                    .FirstOrDefault();

            return configuracao;
        }

        public Configuracoes ObterConfiguracaoParaFreteObrigatorio(int empresaId)
        {
            var chave = $"FRETE_OBRIGATORIO_{empresaId}";
            // Same shape as the carrier lookup: no deleted-flag filter, and the raw row is
            // returned.
            var configuracao = MobileBD.bd.database
                    .Table<Configuracoes>()
                    .Where(config => config.EmpresaId == empresaId)
                    .FirstOrDefault(config => config.Chave == chave);
            return configuracao;
        }

        public bool ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado(int empresaId)
        {
            var chave = $"BLOQUEAR_VENDA_PRODUTOS_COM_PRECO_ZERADO_{empresaId}";
            var configuracao = MobileBD.bd.database.Table<Configuracoes>()
                                       .Where(config => config.EmpresaId == empresaId)
                                       .FirstOrDefault(config => config.Chave == chave);

            // Blocking is off when the row is missing or its value is not a boolean. Deleted rows
            // are not filtered out in this lookup.
            if (configuracao == null)
                return false;

            var valor = configuracao.Valor;

            if (bool.TryParse(valor, out bool valorBool))
                return valorBool;

            return false;
        }

        public bool ObterConfiguracaoParaVisualizarPedidosDeOutrosVendedoresNoDetalhamentoDoCliente(int empresaId, int colaboradorId)
        {
            // Keyed per company and per collaborator; for example, company 7 and collaborator 12
            // read VISUALIZAR_PEDIDOS_DE_OUTROS_VENDEDORES_7_12.
            string chave = $"VISUALIZAR_PEDIDOS_DE_OUTROS_VENDEDORES_{empresaId}_{colaboradorId}";
            string sql = @"SELECT valor
                                   FROM configuracoes_configuracao
                                  WHERE empresa_id = ?
                                    AND chave = ?
                                    AND excluido = 0";
            string valorConfiguracaoBase = MobileBD.bd.database.ExecuteScalar<string>(sql, empresaId, chave);

            if (bool.TryParse(valorConfiguracaoBase, out bool valorBool))
                return valorBool;

            // Viewing stays allowed when no non-deleted row exists or its value is not a boolean.
            return true;
        }
    }
}
