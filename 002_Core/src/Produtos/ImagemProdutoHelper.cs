/*
 * Keeps an in-memory map from product ID to ImagemDTO. It is loaded in bulk and checked first,
 * with a per-product database query as the fallback on a miss. Any failure during a lookup is
 * logged, and null is returned instead of an exception.
 */
using System;
using System.Collections.Generic;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Core.Produtos.Imagens;

namespace Core.Produtos
{
    public class ImagemProdutoHelper
    {
        private Dictionary<int, ImagemDTO> _imagensProdutosCompletos;

        public ImagemProdutoHelper()
        {
            _imagensProdutosCompletos = new Dictionary<int, ImagemDTO>();
        }
        
        /// <summary>
        /// Replaces the whole cache rather than merging; if two DTOs share a ProdutoId, the later
        /// one in the sequence wins.
        /// </summary>
        public void CarregarCacheImagemProduto(IEnumerable<ImagemDTO> imagensDTO)
        {
            LimparCacheImagemProduto();
            
            foreach (var imagemDTO in imagensDTO)
            {
                _imagensProdutosCompletos[imagemDTO.ProdutoId] = imagemDTO;
            }
        }

        public void LimparCacheImagemProduto()
        {
            _imagensProdutosCompletos.Clear();
            _imagensProdutosCompletos = new Dictionary<int, ImagemDTO>();
        }

        /// <summary>
        /// A cache miss, including a product that had no image in the last load, queries the
        /// database on every call. The fetched result is not added to the cache. The representadaId
        /// is used only in the error message.
        /// </summary>
        public ImagemDTO BuscarImagemProduto(int representadaId, Produto produto)
        {
            try
            {
                if (_imagensProdutosCompletos.ContainsKey(produto.ID))
                {
                    _imagensProdutosCompletos.TryGetValue(produto.ID, out var imagem);
                    return imagem;
                }

                return ImagemProduto.BuscarImagemProduto(produto.ID);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException($"Falha ao buscar a imagem do produto. Imagens carregadas: {_imagensProdutosCompletos?.Count}; Código do produto: {produto?.ID}; Código da representada: {representadaId}", e));
                return null;
            }
        }

        /// <summary>
        /// True once any image is cached, whatever product is later asked for.
        /// </summary>
        public bool PossuiImagemProduto()
        {
            return _imagensProdutosCompletos.Count > 0;
        }
    }
}
