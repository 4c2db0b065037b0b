/*
 * Writes sync-progress and failure entries to the developer log through DevLogGateway, with one
 * static method per event in the download, save and image-saving steps. Most methods send a title
 * and a dictionary of string fields to LogarConsole. The failure methods also pass the exception
 * to LogarErro, and FalhaAoSincronizarModel sends only an exception built by
 * ModelSincronizacaoException. The class holds no state, so callers can invoke the methods in any
 * order.
 */
using Core.Infraestrutura.Utils;
using Core.Produtos;
using Core.Produtos.Grades.V3;
using System;
using System.Collections.Generic;

namespace Core.Sincronizacao
{
    public static class SincronizacaoLog
    {
        public static void ComecouABaixar(string nomeDoModel)
        {
            // The "G" format is the general date with long time in the current culture, so the
            // logged text varies with the device's locale.
            DevLogGateway.LogarConsole("Começou a baixar", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Data", DateTime.Now.ToString("G")}
            });
        }

        public static void BaixouRegistros(string nomeDoModel, int modelsBaixadosNessaRequisicao, TimeSpan tempo,
                                            string url)
        {
            // The hh\:mm\:ss custom format shows only the hours component, so a duration of a day
            // or more loses its days; 25 hours is written as 01:00:00.
            DevLogGateway.LogarConsole("Baixou registros", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Data", DateTime.Now.ToString("G") },
                {"Tempo", tempo.ToString(@"hh\:mm\:ss") },
                {"Quantidade", modelsBaixadosNessaRequisicao.ToString() },
                {"URL:", url }
            });
        }


        public static void FalhaAoSincronizarModel(string nomeDoModel, Exception e)
        {
            // Nothing goes to the console here; the model name and the cause travel inside the
            // exception that CreateFalhaAoSincronizarModel creates.
            DevLogGateway.LogarErro(ModelSincronizacaoException.CreateFalhaAoSincronizarModel(nomeDoModel, e));
        }

        public static void ComecouASalvar(string nomeDoModel)
        {

            DevLogGateway.LogarConsole("Começou a salvar", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Data", DateTime.Now.ToString("G")}
            });
        }

        public static void SalvouRegistros(string nomeDoModel, int quantidadeDeModelsSalvos, TimeSpan tempo)
        {
            DevLogGateway.LogarConsole("Salvou registros", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Quantidade", quantidadeDeModelsSalvos.ToString()},
                {"Tempo", tempo.ToString(@"hh\:mm\:ss") }
            });
        }

        public static void ComecouASalvarImagens()
        {
            DevLogGateway.LogarConsole("Começou a salvar imagens", new Dictionary<string, string>
           {
               {"Data", DateTime.Now.ToString("G")}
           });
        }

        public static void SalvouImagemNoDispositivo(ArquivoImagemProduto arquivoImagemProduto)
        {
            // Index initializers are used here instead of collection initializers, so a repeated
            // key would overwrite rather than throw. With two distinct keys the result is the
            // same.
            DevLogGateway.LogarConsole("Salvou imagem no dispositivo", new Dictionary<string, string>
            {
                ["ArquivoImagemProdutoID"] = arquivoImagemProduto.ID.ToString(),
                ["URL"] = arquivoImagemProduto.ImagemUrl
            });
        }

        /// <summary>
        /// Overload for item-variation images; it differs from the product-image version only in
        /// the name of the ID field.
        /// </summary>
        public static void SalvouImagemNoDispositivo(ItemVariacao arquivoImagemItemVariacao)
        {
            DevLogGateway.LogarConsole("Salvou imagem no dispositivo", new Dictionary<string, string>
            {
                ["ArquivoImagemItemVariacaoID"] = arquivoImagemItemVariacao.ID.ToString(),
                ["URL"] = arquivoImagemItemVariacao.ImagemUrl
            });
        }

        public static void FalhaAoSalvarImagemNoDispositivo(int idImagem, string url, Exception ex)
        {
            // The console entry is written first and the exception second, so the failing image's
            // ID and URL come before the error in the log.
            DevLogGateway.LogarConsole("Falha ao salvar imagem no dispositivo", new Dictionary<string, string>
            {
                ["ArquivoImagemProdutoID"] = idImagem.ToString(),
                ["URL"] = url
            });

            DevLogGateway.LogarErro(ex);
        }

        public static void FalhaAoAtualizarImagensSalvasComSucesso(Exception ex)
        {
            // Only a title goes to the console, with no fields; the details are in the exception.
            DevLogGateway.LogarConsole("Falha ao atualizar imagens salvas com sucesso");
            DevLogGateway.LogarErro(ex);
        }

        public static void TerminouDeSalvarImagens(Boolean sucesso, int quantidadeDeImagens,
                                                    int quantidadeDeImagensComErro, TimeSpan tempo)
        {

            // Logs a summary in which the success flag and both counts come straight from the
            // caller; nothing is computed here.
            DevLogGateway.LogarConsole("Terminou de salvar imagens", new Dictionary<string, string>
            {
                {"Data", DateTime.Now.ToString("G")},
                {"Sucesso", sucesso.ToString() },
                {"Quantidade de imagens", quantidadeDeImagens.ToString() },
                {"Quantidade de imagens com erro", quantidadeDeImagensComErro.ToString() },
                {"Tempo", tempo.ToString(@"hh\:mm\:ss")}
            });
        }

        public static void FalhaAoBaixar(string nomeDoModel, Exception ex, TimeSpan tempo)
        {
            DevLogGateway.LogarConsole("Falha ao baixar model", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Tempo", tempo.ToString(@"hh\:mm\:ss") }
            });
            DevLogGateway.LogarErro(ex);
        }

        public static void FalhaAoSalvar(string nomeDoModel, TimeSpan tempo, Exception ex)
        {
            DevLogGateway.LogarConsole("Falha ao salvar model", new Dictionary<string, string>
            {
                {"Model", nomeDoModel },
                {"Tempo", tempo.ToString(@"hh\:mm\:ss") }
            });
            DevLogGateway.LogarErro(ex);
        }

        public static void FinalizouAPrimeiraSincronizacao(Boolean finalizadaComSucesso)
        {
            // DateTime.ToString() without a format gives the same current-culture "G" text used by
            // the other methods.
            DevLogGateway.LogarConsole("Primeira Sincronização", new Dictionary<string, string>
            {
                {"Finalizada com sucesso", finalizadaComSucesso.ToString() },
                {"Data e hora do dispositivo", DateTime.Now.ToString()}
            });
        }
    }
}
