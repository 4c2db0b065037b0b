/*
 * Maps an optional numeric profile code to the Perfil enum once, at construction, and reports
 * whether the result is one of the accepted profiles.
 */
using static Core.Empresas.InformacoesEmpresa;

namespace Core.Metricas
{
    public class PerfilNovaConta
    {
        private readonly int? _codigoPerfil;
        private Perfil _perfil;

        public PerfilNovaConta(int? codigoPerfil)
        {
            _codigoPerfil = codigoPerfil;
            AtribuirPerfil();
        }

        private void AtribuirPerfil()
        {
            if (NaoTemCodigoPerfil())
            {
                // A missing code counts as Outro, which PerfilCorreto accepts.
                _perfil = Perfil.Outro;
                return;
            }
            // The cast does not check the value, so an undefined code is kept as is and
            // PerfilCorreto returns false for it.
            _perfil = (Perfil)_codigoPerfil.Value;
        }

        private bool NaoTemCodigoPerfil() => !_codigoPerfil.HasValue;

        public bool PerfilCorreto()
        {
            switch (_perfil)
            {
                case Perfil.Outro:
                case Perfil.Tecnico:
                case Perfil.Vendas:
                    return true;

                default:
                    return false;
            }
        }
    }
}
