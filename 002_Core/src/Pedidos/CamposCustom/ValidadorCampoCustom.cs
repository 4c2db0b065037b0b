/*
 * Validates an order header's custom fields and returns a validity flag together with a
 * ResultadoGeracaoPedido. Saving only checks the length of text-type single fields. Generating the
 * order checks required single fields, then required list fields. Both paths stop at the first
 * failing field. They build a result carrying its status, a "field name: error" message and the
 * invalid field. On success the result is null.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Pedido;

namespace Core.Pedidos.CamposCustom
{
    public static class ValidadorCampoCustom
    {
        public static (bool ehValido, ResultadoGeracaoPedido resultadoGeracaoPedido) ValidarSalvar(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            // Stays null when every field passes, so a valid outcome is always (true, null).
            ResultadoGeracaoPedido resultadoGeracaoPedido = null;
            foreach (var itemCamposCustomSimples in cabecalhoDoPedido.CamposCustomSimples)
            {
                var campo = itemCamposCustomSimples.Key;
                var campoCustomPedido = itemCamposCustomSimples.Value;
                var (ehValido, erroValidacao, status) = 
                    ValidarSalvarDeCampoCustomSimples(campo, campoCustomPedido);
                if (!ehValido)
                {
                    resultadoGeracaoPedido = CriarResultadoInvalido(status, campo, erroValidacao);
                    // Returns on the first failure, so later fields are not checked and only one
                    // error is reported.
                    return CriarRetornoInvalido(resultadoGeracaoPedido);
                }
            }
            
            return CriarRetornoValido(resultadoGeracaoPedido);
        }

        public static (bool ehValido, ResultadoGeracaoPedido resultadoGeracaoPedido) ValidarGerarPedido(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            ResultadoGeracaoPedido resultadoGeracaoPedido = null;
            foreach (var itemCamposCustomSimples in cabecalhoDoPedido.CamposCustomSimples)
            {
                var campo = itemCamposCustomSimples.Key;
                var campoCustomPedido = itemCamposCustomSimples.Value;
                var (ehValido, erroValidacao, status) = 
                    ValidarGerarPedidoDeCampoCustomSimples(campo, campoCustomPedido);
                if (!ehValido)
                {
                    resultadoGeracaoPedido = CriarResultadoInvalido(status, campo, erroValidacao);
                    return CriarRetornoInvalido(resultadoGeracaoPedido);
                }
            }

            // List fields are checked only once every single-value field has passed.
            foreach (var itensCamposCustomMultiplo in cabecalhoDoPedido.CamposCustomMultiplo)
            {
                var campo = itensCamposCustomMultiplo.Campo();
                var listaCampoCustomPedido = itensCamposCustomMultiplo.Vinculos();
                
                var (ehValido, erroValidacao, status) = 
                    ValidarGerarPedidoDeCampoCustomMultiplo(campo, listaCampoCustomPedido);
                if (!ehValido)
                {
                    resultadoGeracaoPedido = CriarResultadoInvalido(status, campo, erroValidacao);
                    return CriarRetornoInvalido(resultadoGeracaoPedido);
                }
            }
            
            return CriarRetornoValido(resultadoGeracaoPedido);
        }

        private static (bool ehValido, ResultadoGeracaoPedido resultadoGeracaoPedido) CriarRetornoValido(ResultadoGeracaoPedido resultadoGeracaoPedido)
        {
            return (ehValido: true, resultadoGeracaoPedido);
        }
        
        private static (bool ehValido, ResultadoGeracaoPedido resultadoGeracaoPedido) CriarRetornoInvalido(ResultadoGeracaoPedido resultadoGeracaoPedido)
        {
            return (ehValido: false, resultadoGeracaoPedido);
        }

        private static ResultadoGeracaoPedido CriarResultadoInvalido(StatusGeracaoPedido status, CampoCustom campoCustom,
            ErroValidacao erroValidacao)
        {
            // The message joins the field name and the error text, such as "Observação: " followed
            // by the validator's message.
            var resultadoGeracaoPedido = new
                ResultadoGeracaoPedido(status, $"{campoCustom.Nome}: { erroValidacao.Erro }", false);
            
            // Attaches the failing field and its error to the result so the caller can point at
            // that field.
            resultadoGeracaoPedido
                .AtribuirCampoCustomInvalido(campoCustom, erroValidacao);

            return resultadoGeracaoPedido;
        }

        public static (bool ehValido, ErroValidacao erroValidacao, StatusGeracaoPedido status) 
            ValidarSalvarDeCampoCustomSimples(CampoCustom campoCustom, CampoCustomPedido campoCustomPedido)
        {
            var valorDoCampoCustom = campoCustom.GetValor(campoCustomPedido);
            
            // The field type goes through Convert.ToInt32 before the enum cast. Only Texto is
            // checked on save, and every other type passes.
            var tipo = (TipoCampoCustom)System.Convert.ToInt32(campoCustom.Tipo);
            if (tipo == TipoCampoCustom.Texto)
            {
                // Any error from the 100-length text validator is reported as
                // TamanhoMaximoExcedido.
                var erroValidacao = new ValidacaoTexto(100)
                    .Validar(valorDoCampoCustom);
                if (erroValidacao != null)
                {
                    return (ehValido: false, erroValidacao, StatusGeracaoPedido.TamanhoMaximoExcedido);
                }
            }

            return (ehValido: true, erroValidacao: null, StatusGeracaoPedido.Sucesso);
        }
        
        public static (bool ehValido, ErroValidacao erroValidacao, StatusGeracaoPedido status) 
            ValidarGerarPedidoDeCampoCustomSimples(CampoCustom campoCustom, CampoCustomPedido campoCustomPedido)
        {
            var valorDoCampoCustom = campoCustom.GetValor(campoCustomPedido);
            
            // Fields not marked Obrigatorio always pass here, even when empty.
            if (campoCustom.Obrigatorio)
            {
                var erroValidacao = new ValidacaoObrigatorio()
                    .Validar(valorDoCampoCustom);
                if (erroValidacao != null)
                {
                    return (ehValido: false, erroValidacao, StatusGeracaoPedido.CampoObrigatorioNaoInformado);
                }
            }

            return (ehValido: true, erroValidacao: null, StatusGeracaoPedido.Sucesso);
        }
        
        public static (bool ehValido, ErroValidacao erroValidacao, StatusGeracaoPedido status) 
            ValidarGerarPedidoDeCampoCustomMultiplo(CampoCustom campoCustom, IEnumerable<CampoCustomPedido> camposCustomPedido)
        {
            if (campoCustom.Obrigatorio)
            {
                // Empty list placeholders are excluded, so a required field whose links are all
                // empty reaches the check with an empty sequence.
                var validos = camposCustomPedido.Where(c => !c.EhVinculoVazioDeListaMultipla);
                var erroValidacao = new ValidacaoObrigatorio()
                    .Validar((IEnumerable<object>)validos);
                if (erroValidacao != null)
                {
                    return (ehValido: false, erroValidacao, StatusGeracaoPedido.CampoObrigatorioNaoInformado);
                }
            }

            return (ehValido: true, erroValidacao: null, StatusGeracaoPedido.Sucesso);
        }
    }
}
