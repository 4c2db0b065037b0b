/*
 * Runs each validator on the field's text in order. The first error is set on the field, focus
 * moves there, and false is returned without running the rest. With no validators, or when all
 * pass, the result is true.
 */
using Android.Widget;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;

namespace App.Droid.Utils {
    public static class ValidacaoUtils {
        public static bool ValidarCampo(TextView campo, params IValidacaoCampo[] validacoes)
        {
            foreach (var validacaoCampo in validacoes) {
                var erro = validacaoCampo.Validar(campo.Text);
                if(erro != null) {
                    campo.Error = erro.Erro;
                    campo.RequestFocus();
                    return false;
                }
            }
            return true;
        }        
    }
}
