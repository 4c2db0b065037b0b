/*
 * Settings for one model in the sync run: its type, URL path, flags, extra query parameters and
 * pluggable delegates. BaixadorDeModels.Baixar<T> fits BaixarDelegate. JsonParser.Parse<T> and
 * JsonParserItemUnico.Parse<T> fit ParserDelegate. Baixar reads Classe, Url, SincronizarCompleto,
 * QueryParameters and Parser.
 */
namespace Core.Sincronizacao
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Core.Infraestrutura;
    using Flurl.Http;

    public class ModelSincronizacao
    {
        public Type Classe { get; set; }

        public string Url { get; set; }

        public string Nome { get; set; }

        public float Peso { get; set; }

        /// <summary>
        /// When true, Baixar sends neither the record-limit header nor ultima_atualizacao.
        /// </summary>
        public bool SincronizarCompleto { get; set; }

        public bool EnviarAlteracoes { get; set; }

        public bool BuscarAlteracoes { get; set; }

        /// <summary>
        /// The tuple holds success, the downloaded records and whether more pages should be
        /// requested, in that order.
        /// </summary>
        public delegate Task<(bool, IEnumerable<IModel>, bool)> BaixarDelegate(
            ModelSincronizacao modelSincronizacao,
            FlurlClient client,
            string urlBase,
            ISincronizadorGateway gateway);

        public delegate IEnumerable<IModel> ParserDelegate(Stream stream);

        public delegate Task<bool> SalvarDelegate(
            ModelSincronizacao modelSincronizacao,
            IEnumerable<IModel> dadosBaixados,
            ISincronizadorGateway gateway);

        public ParserDelegate Parser { get; set; }
        public BaixarDelegate Baixar { get; set; }
        public SalvarDelegate Salvar { get; set; }

        public ModelSincronizacaoGrupo Grupo { get; set; }

        public Dictionary<string, string> QueryParameters { get; set; }
    }
}
