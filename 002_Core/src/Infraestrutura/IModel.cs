/*
 * Base contract for stored models: ID, last change time and offline flags, plus saving, loading
 * and saving nested models, and a hook run before saving an item that came from sync.
 * BuscarAssociacoes returns related types paired with reflection PropertyInfo values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Preferencias;

namespace Core.Infraestrutura
{
    public interface IModel
    {
        int ID { get; set; }
        DateTime UltimaAlteracao { get; set; }
        bool CadastradoOffline { get; set; }
        bool AlteradoOffline { get; set; }
        string CamposAlterados { get; set; }

        void Salvar();
        List<KeyValuePair<Type, PropertyInfo>> BuscarAssociacoes();
        void CarregarModelsAninhados();
        void SalvarModelsAninhados();
        void OnAntesSalvarItemQueVeioDaSincronizacao();
        bool IsNovoRegistro();
    }
}
