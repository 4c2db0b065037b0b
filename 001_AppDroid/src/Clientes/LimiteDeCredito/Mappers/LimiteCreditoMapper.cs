/*
 * Flattens a credit-limit model into the ordered list of rows that the credit-limit screen
 * displays. The list holds a title row, then the supplying company's section, then a Trademaster
 * section only when the model says such a limit is defined. The Trademaster section is a header
 * followed by rows chosen by its status, each with its own icon, colors and optional info message.
 * Plain label/value rows all come from one helper, so they share the same styling. The order of
 * the Add and AddRange calls is the on-screen order.
 */
using App.Droid.Utils.Componentes;
using Core.Clientes.LimiteDeCredito;
using System.Collections.Generic;
using AppColors = App.Droid.Resource.Color;
using AppDrawables = App.Droid.Resource.Drawable;

namespace App.Droid.Clientes.LimiteDeCredito.Mappers
{
    public static class LimiteCreditoMapper
    {
        /// <summary>
        /// The result always starts with a title item of the base type, followed by three company
        /// rows. Example: with a defined Trademaster limit and status Aprovado it holds 1 + 3 + 1
        /// header + 2 = 7 items; without a defined limit it holds 4.
        /// </summary>
        public static List<Models.LimiteCreditoItemBase> Map(ModeloLimiteCredito modelo)
        {
            var lista = new List<Models.LimiteCreditoItemBase>
            {
                new()
                {
                    Texto = "Limites de crédito",
                },
            };

            lista.AddRange(ObterSecaoEmpresa(modelo));

            // A null return means the section is absent, which is why it is appended only after
            // the null check.
            var secaoTrademaster = ObterSecaoTrademaster(modelo);

            if (secaoTrademaster != null)
                lista.AddRange(secaoTrademaster);

            return lista;
        }

        /// <summary>
        /// The header row carries the supplier name, and the available and total values are shown
        /// as the model's strings, unformatted.
        /// </summary>
        private static List<Models.LimiteCreditoItemBase> ObterSecaoEmpresa(ModeloLimiteCredito modelo)
            => new()
            {
                new Models.LimiteCreditoEmpresaFornecedoraItem()
                {
                    Texto = modelo.EmpresaFornecedora,
                },

                ObterItemPadrao("Limite disponível", modelo.LimiteDisponivelEmpresa),
                ObterItemPadrao("Limite total", modelo.LimiteTotalEmpresa)
            };

        /// <summary>
        /// Returns null instead of an empty list so that the caller adds no header either; the
        /// header reuses the company header item type with fixed text.
        /// </summary>
        private static List<Models.LimiteCreditoItemBase>? ObterSecaoTrademaster(ModeloLimiteCredito modelo)
        {
            if (!modelo.PossuiLimiteTrademasterDefinido)
                return null;

            var lista = new List<Models.LimiteCreditoItemBase>
            {
                new Models.LimiteCreditoEmpresaFornecedoraItem()
                {
                    Texto = "Trademaster (Boleto garantido)",
                },
            };

            // Each status adds its own rows under the section header; only NaoDefinido and Aprovado
            // add two rows (available and total), the others add one.
            switch (modelo.StatusTrademaster)
            {
                case StatusLimiteCreditoTrademaster.NaoAplicavel:
                    lista.Add(ObterSecaoLimiteNaoAplicavelTrademaster(modelo));
                    break;

                case StatusLimiteCreditoTrademaster.NaoDefinido:
                    lista.AddRange(ObterSecaoLimiteNaoDefinidoTrademaster());
                    break;

                case StatusLimiteCreditoTrademaster.EmAnalise:
                    lista.Add(ObterSecaoLimiteEmAnaliseTrademaster());
                    break;

                case StatusLimiteCreditoTrademaster.Reprovado:
                    lista.Add(ObterSecaoLimiteReprovadoTrademaster(modelo));
                    break;

                case StatusLimiteCreditoTrademaster.Aprovado:
                    lista.AddRange(ObterSecaoLimitesTrademaster(modelo));
                    break;

                case StatusLimiteCreditoTrademaster.Bloqueado:
                    lista.Add(ObterSecaoLimiteBloqueadoTrademaster(modelo));
                    break;

                // Reached by any status value not listed above, such as a number cast to the enum.
                // It shows a failure row with MotivoTrademaster as its info message.
                default:
                    lista.Add(ObterSecaoErroConsultarLimiteTrademaster(modelo));
                    break;
            }

            return lista;
        }

        /// <summary>
        /// Grey icon with normal text color, plus a Default info card carrying the reason from the
        /// model.
        /// </summary>
        private static Models.LimiteCreditoItemBase ObterSecaoLimiteNaoAplicavelTrademaster(ModeloLimiteCredito modelo)
            => new Models.LimiteCreditoItem()
            {
                Icone = AppDrawables.ic_cancel,
                CorIcone = AppColors.colorLightGrayIconOne,
                CorIconeBackground = AppColors.colorLightGrayVariationSix,
                Texto = "Não aplicável",
                CorTexto = AppColors.colorText,
                InfoMensagemTipo = InfoMessageCard.TipoDeMensagem.Default,
                InfoMensagem = modelo.MotivoTrademaster
            };

        /// <summary>
        /// Does not read the model: both rows show the fixed placeholder "Não definido".
        /// </summary>
        private static List<Models.LimiteCreditoItemBase> ObterSecaoLimiteNaoDefinidoTrademaster()
            => new()
            {
                ObterItemPadrao("Limite disponível", "Não definido"),
                ObterItemPadrao("Limite total", "Não definido")
            };

        /// <summary>
        /// Uses warning colors for both icon and text, and sets no info message.
        /// </summary>
        private static Models.LimiteCreditoItemBase ObterSecaoLimiteEmAnaliseTrademaster()
            => new Models.LimiteCreditoItem()
            {
                Icone = AppDrawables.ic_cancel,
                CorIcone = AppColors.colorWarning,
                CorIconeBackground = AppColors.colorWarningVariationTwo,
                Texto = "Limite em análise",
                CorTexto = AppColors.colorWarning
            };

        /// <summary>
        /// Uses a separate item type whose only value set here is the reason text, so its look
        /// comes from that type rather than from colors set here.
        /// </summary>
        private static Models.LimiteCreditoItemBase ObterSecaoLimiteReprovadoTrademaster(ModeloLimiteCredito modelo)
            => new Models.LimiteCreditoReprovadoItem()
            {
                Texto = modelo.MotivoTrademaster
            };

        private static List<Models.LimiteCreditoItemBase> ObterSecaoLimitesTrademaster(ModeloLimiteCredito modelo)
            => new()
            {
                ObterItemPadrao("Limite disponível", modelo.LimiteDisponivelTrademaster),
                ObterItemPadrao("Limite total", modelo.LimiteTotalTrademaster)
            };

        /// <summary>
        /// Uses danger colors and a Critical info card holding the reason.
        /// </summary>
        private static Models.LimiteCreditoItemBase ObterSecaoLimiteBloqueadoTrademaster(ModeloLimiteCredito modelo)
            => new Models.LimiteCreditoItem()
            {
                Icone = AppDrawables.ic_cancel,
                CorIcone = AppColors.colorDanger,
                CorIconeBackground = AppColors.dangerIconTintBackgroud,
                Texto = "Limite bloqueado",
                CorTexto = AppColors.colorDanger,
                InfoMensagemTipo = InfoMessageCard.TipoDeMensagem.Critical,
                InfoMensagem = modelo.MotivoTrademaster
            };

        /// <summary>
        /// Unlike the not-applicable row, the text is grey rather than colorText, which sets the
        /// failure row apart.
        /// </summary>
        private static Models.LimiteCreditoItemBase ObterSecaoErroConsultarLimiteTrademaster(ModeloLimiteCredito modelo)
            => new Models.LimiteCreditoItem()
            {
                Icone = AppDrawables.ic_cancel,
                CorIcone = AppColors.colorLightGrayIconOne,
                CorIconeBackground = AppColors.colorLightGrayVariationSix,
                Texto = "Falha ao consultar limite",
                CorTexto = AppColors.colorLightGrayIconOne,
                InfoMensagemTipo = InfoMessageCard.TipoDeMensagem.Default,
                InfoMensagem = modelo.MotivoTrademaster
            };

        /// <summary>
        /// Shared style for plain rows: label is the caption and texto is the value under it.
        /// </summary>
        private static Models.LimiteCreditoItem ObterItemPadrao(string label, string texto)
            => new Models.LimiteCreditoItem()
            {
                Icone = AppDrawables.ic_cancel,
                CorIcone = AppColors.colorLightGrayIconOne,
                CorIconeBackground = AppColors.colorLightGrayVariationSix,
                Label = label,
                Texto = texto,
                CorTexto = AppColors.colorText
            };
    }
}
