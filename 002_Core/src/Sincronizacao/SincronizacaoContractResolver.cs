using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Core.Sincronizacao
{
    /// <summary>
    /// Serializes only the fields that changed in the record: only "id" for ModelBase, and all
    /// fields for nested models.
    /// </summary>
    public class SincronizacaoContractResolver : DefaultContractResolver
    {
        private IModel _registro;
        private Dictionary<Type, List<string>> _propriedadesEnviar;
        public SincronizacaoContractResolver(IModel registro)
        {
            _registro = registro;
            _propriedadesEnviar = new Dictionary<Type, List<string>>();
            _propriedadesEnviar[typeof(ModelBase)] = new List<string>() { "id" };
            DeterminarPropriedadesEnvio(_registro.GetType(), true);

        }

        private void DeterminarPropriedadesEnvio(Type tipo, bool modelRaiz)
        {
            _propriedadesEnviar[tipo] = new List<string>();
            foreach (var member in tipo.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                var jsonProp = member.GetCustomAttributes(typeof(JsonPropertyAttribute), false).FirstOrDefault() as JsonPropertyAttribute;
                var naoEnviarSincronizacao = member.GetCustomAttributes(typeof(NaoEnviarSincronizacao), false).FirstOrDefault() as NaoEnviarSincronizacao;
                // Only properties that have a JsonProperty and no NaoEnviarSincronizacao can be
                // sent.
                if (jsonProp != null && naoEnviarSincronizacao == null)
                {
                    /**
                     * Caso seja um model raiz do objeto, apenas as propriedades alteradas nele serão enviadas.
                     * Caso seja um model aninhado, podemos assumir que as propriedades precisam de envio pois
                     * somente tudo que é alterado nele chega as caracteristicas aqui de validação.
                     */

                    if (!modelRaiz || 
                        _registro.CamposAlterados.IndexOf("TODOS") != -1 || 
                        _registro.CamposAlterados.IndexOf(jsonProp.PropertyName) != -1)
                    {
                        _propriedadesEnviar[tipo].Add(jsonProp.PropertyName);
                    }

                    // Follows nested models, and their properties are always sent in full.
                    var refAninhado = member.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault() as ModelAninhado;
                    if (refAninhado != null)
                    {
                        DeterminarPropriedadesEnvio(refAninhado.Model, false);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each property against the list for the type that declares it, so an inherited
        /// property uses its base type's list.
        /// </summary>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            prop.ShouldSerialize =
                instancia =>
                {
                    /**
                     * caso a propriedade seja calculada de acordo com os dados/características de sincronização, 
                     * preencher na lista de envio
                     */
                    return _propriedadesEnviar[member.DeclaringType].Contains(prop.PropertyName);
                };


            return prop;
        }
    }
}
