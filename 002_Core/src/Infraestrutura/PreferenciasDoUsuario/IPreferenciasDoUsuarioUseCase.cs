/*
 * Typed user preferences: each getter takes a default, and each type has a matching
 * SalvarPreferencia overload, for string, int, DateTime and bool. LimparPreferencias returns a
 * bool, like IPreferenciasGateway.Limpar.
 */
using System;

namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    public interface IPreferenciasDoUsuarioUseCase
    {
        string ObterString(string chave, string valorPadrao);
        int ObterInt(string chave, int valorPadrao);
        DateTime ObterDateTime(string chave, DateTime valorPadrao);
        bool ObterBool(string chave, bool valorPadrao);
        void SalvarPreferencia(string chave, string valor);
        void SalvarPreferencia(string chave, int valor);
        void SalvarPreferencia(string chave, DateTime valor);
        void SalvarPreferencia(string chave, bool valor);
        bool LimparPreferencias();
    }
}
