/*
 * Defines the contract that selector option sources implement: list the options, return or replace
 * the selected ones, refresh from new data, and optionally take extra configuration. The refresh
 * and configuration members have empty default bodies, so implementers need not provide them.
 * ConsultarOpcoesCamposExtras builds its options from a custom field's items. That field must be
 * assigned, for example through ConfigurarComportamentoDinamico, before Consultar returns
 * anything.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores
{
    public interface IConsultarOpcoes
    {
        List<OptionModel> Consultar();

        List<OptionModel> BuscarSelecionados();

        void AtualizarSelecionados(List<OptionModel> itensSelecionados);

        /// <summary>
        /// A call made through the interface reaches the class's public method with a matching
        /// signature when one exists; otherwise this empty body runs and nothing changes.
        /// </summary>
        [Obsolete("Essa opção será descontinuada em breve. Recomendamos utilizar a alternativa disponível.")]
        void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
        { }

        /// <summary>
        /// Neither class in this file implements the generic overload, so calling it on them
        /// through the interface does nothing.
        /// </summary>
        void AtualizarDados<T>(T dados, bool ehParaLimpar = false)
        { }

        /// <summary>
        /// Default no-op. ConsultarOpcoesCamposExtras replaces it to receive its CampoCustom.
        /// </summary>
        public void ConfigurarComportamentoDinamico(object objeto)
        {

        }
    }

    public class ConsultarOpcoesCamposExtras : IConsultarOpcoes
    {
        private Pedido _pedido = null;
        private int _empresaID;
        /// <summary>
        /// Null until ConfigurarComportamentoDinamico runs or a caller assigns it; while it is
        /// null, Consultar returns an empty list.
        /// </summary>
        public CampoCustom CampoCustom;
        private List<OptionModel> _itensSelecionados = new List<OptionModel>();

        public ConsultarOpcoesCamposExtras(List<OptionModel> itensSelecionados, Pedido pedido)
        {
            _itensSelecionados = itensSelecionados;
            _pedido = pedido;
            _empresaID = Sessao.sessao.EmpresaLogada.ID;
        }

        public List<OptionModel> Consultar()
        {
            // An item is marked selected when any stored selected option has the same Id. For
            // example, items 1, 2 and 3 with selection {2} give false, true, false. A null
            // CampoCustom or Itens short-circuits the whole chain, and ?? then returns an empty
            // list.
            return this.CampoCustom?.Itens?.Select(c => new OptionModel(c.ID, c.Valor, this._itensSelecionados.Any(i => i.Id == c.ID), true).GerarOptionModelDinamico(this.CampoCustom.Nome))
                                          .ToList()
                                          ?? new List<OptionModel>() { };
        }

        public void ConfigurarComportamentoDinamico(object objeto)
        {
            // The cast throws InvalidCastException for any object that is not a CampoCustom.
            CampoCustom = ((CampoCustom)objeto);
        }


        public List<OptionModel> BuscarSelecionados()
        {
            return _itensSelecionados;
        }

        public void AtualizarDados(Pedido pedido, Boolean ehParaLimpar = false)
        {
            // Clears the same list instance the caller supplied, before the order and company id
            // are refreshed.
            if (ehParaLimpar)
                _itensSelecionados.Clear();

            this._pedido = pedido;
            this._empresaID = Sessao.sessao.EmpresaLogada.ID;
        }

        public void AtualizarSelecionados(List<OptionModel> itensSelecionados)
        {
            this._itensSelecionados = itensSelecionados;
        }
    }
}
