/*
 * A tree node filled in by GerarArvoreDeCategoria: Filhos holds the children and CategoriaPai
 * links back up. TemPais tests only CategoriaPaiID, not whether CategoriaPai has been set.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public class CategoriaViewStruct
    {
        public int? ID;
        public string Nome;
        public int? CategoriaPaiID;
        public CategoriaViewStruct CategoriaPai;
        public List<CategoriaViewStruct> Filhos = new List<CategoriaViewStruct>();
        public const string TodasAsCategorias = "Selecionar todas";
        public const string SemCategoria = "Sem Categoria";
        public bool TemFilhos => Filhos.Count > 0;
        public bool TemPais => CategoriaPaiID.HasValue;
    }

}
