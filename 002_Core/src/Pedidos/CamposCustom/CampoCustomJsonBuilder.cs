using System.Collections.Generic;
using Core.Infraestrutura;
using System.Linq;

namespace Core.Pedidos.CamposCustom
{
    /// <summary>
    /// Construtor do dicionário (key/value) que é posteriormente transformado em JSON.
    ///
    /// A construção do JSON foi encapsulada em um Builder para facilitar a manutenção, 
    /// teste e isolar a lógica específica de construção do JSON.
    /// </summary>
    public class CampoCustomJsonBuilder
    {
        /// <summary>
        /// Keyed by the field object, so adding the same field instance twice throws in Add.
        /// </summary>
        private readonly Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>> _camposDeValorMultiplo
            = new Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>>();
        private readonly Dictionary<CampoCustom, CampoCustomPedido> _camposDeValorUnico
            = new Dictionary<CampoCustom, CampoCustomPedido>();

        public IDictionary<string, object> Make()
        {
            var jsonObject = new Dictionary<string, object>();

            // Single-value fields go in first; a multi-value field with the same id would then
            // throw on the duplicate key.
            PopularComCamposDeValorUnico(jsonObject);
            PopularComCamposDeValorMultiplo(jsonObject);

            return jsonObject;
        }

        public void AdicionarCamposDeValorUnico(IDictionary<CampoCustom, CampoCustomPedido> camposDeValorUnico)
        {
            foreach (var keyValuePar in camposDeValorUnico)
            {
                AdicionarCampoDeValorUnico(keyValuePar.Key, keyValuePar.Value);
            }
        }

        public CampoCustomJsonBuilder AdicionarCampoDeValorUnico(
            CampoCustom campo, CampoCustomPedido valor)
        {
            // Throws ArgumentException if this field was already added.
            _camposDeValorUnico.Add(campo, valor);
            return this;
        }

        public void AdicionarCamposDeValorMultiplo(IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>> camposDeValorUnico)
        {
            foreach (var keyValuePar in camposDeValorUnico)
            {
                // Materialises the sequence so later enumeration does not rerun the source query.
                AdicionarCampoDeValorMultiplo(keyValuePar.Key, keyValuePar.Value.ToArray());
            }
        }

        public CampoCustomJsonBuilder AdicionarCampoDeValorMultiplo(
            CampoCustom campo, params CampoCustomPedido[] valores)
        {
            _camposDeValorMultiplo.Add(campo, valores);
            return this;
        }

        private void PopularComCamposDeValorUnico(Dictionary<string, object> jsonObject)
        {
            foreach (var campoValorPar in _camposDeValorUnico)
            {
                if (CampoDeValorUnicoNaoDeveSerAdicionadoAoJson(campoValorPar)) continue;

                // The key uses the field id, e.g. field 12 becomes "campo_custom_12".
                jsonObject.Add(
                    key: MakeNomeDaPropriedadeNoJson(campoValorPar.Key),
                    value: MakeValorTipadoNoJson(campoValorPar.Key, campoValorPar.Value));
            }
        }

        private void PopularComCamposDeValorMultiplo(Dictionary<string, object> jsonObject)
        {
            foreach (var campoValorPar in _camposDeValorMultiplo)
            {
                var campoDeValorMultiplo = ObterIdsDosCampoDeValorMultiplo(campoValorPar);

                // A multi-value field with no chosen options is left out of the JSON entirely.
                if (campoDeValorMultiplo.None())
                    continue;

                jsonObject.Add(
                    key: MakeNomeDaPropriedadeNoJson(campoValorPar.Key),
                    value: campoDeValorMultiplo);
            }
        }

        private IEnumerable<object> ObterIdsDosCampoDeValorMultiplo(KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> campoValorPar)
        {
            // Empty multi-select entries are skipped so only chosen option ids are written.
            return campoValorPar.Vinculos()
                .Where(vinculo => !vinculo.EhVinculoVazioDeListaMultipla)
                .Select(vinculo => MakeValorTipadoNoJson(campoValorPar.Campo(), vinculo));
        }

        private bool CampoDeValorUnicoNaoDeveSerAdicionadoAoJson(
            KeyValuePair<CampoCustom, CampoCustomPedido> campoValorPar)
        {
            return !CampoDeValorUnicoDeveSerAdicionadoAoJson(
                                campoValorPar.Key, campoValorPar.Value);
        }

        private bool CampoDeValorUnicoDeveSerAdicionadoAoJson(
            CampoCustom campo, CampoCustomPedido valor)
        {
            // os campos de tipo lista no UI possui uma opção vazia, que para o sistem
            // corresponde um item da lista com o id null, por isso campos com
            // este valor são ignorados e o campo é tratarado como se o usuáro não tivesse
            // sido escolhido um valor para ele.
            if (CampoCustomEntity.ObterTipo(campo.Tipo) == TiposCamposCustomEdicaoPedidoEnum.CampoLista)
            {
                return valor.ItemListaId.HasValue;
            }

            return true;
        }

        private object MakeValorTipadoNoJson(CampoCustom campo, CampoCustomPedido valor)
        {
            // campos lista devem ser gravados como números e não o texto referente ao item.
            if (CampoCustomEntity.ObterTipo(campo.Tipo) == TiposCamposCustomEdicaoPedidoEnum.CampoLista)
            {
                // A nullable int is returned, so an unset list value would be written as null;
                // single-value callers filter that case out beforehand.
                return valor.ItemListaId;
            }

            // Other types are written as the formatted text from GetValor.
            return campo.GetValor(valor);
        }

        private string MakeNomeDaPropriedadeNoJson(CampoCustom campo)
        {
            return $"campo_custom_{campo.ID}";
        }
    }
}
