/*
 * Sends the user to the login screen. Each method adds a different boolean extra that tells the
 * login screen why it was opened. Only the blocked-collaborator case also passes the error message
 * and starts a fresh task.
 */
using Android.Content;
using Core.Pedidos.UI;

namespace App.Droid.Pedidos.Presenter
{
    public class NavegarParaTelaDeLoginPresenter : INavegarParaTelaDeLoginPresenter
    {
        private readonly Context _context;

        public NavegarParaTelaDeLoginPresenter(Context context)
        {
            _context = context;
        }

        public void SolicitarAtualizacaoDaSenha()
        {
            Intent telaDeLogin = new Intent(_context, typeof(Usuarios.LoginUsuario));
            telaDeLogin.PutExtra("AtualizarSenha", true);
            _context.StartActivity(telaDeLogin);
        }

        public void InformarPerdaDeAcesso()
        {
            Intent telaDeLogin = new Intent(_context, typeof(Usuarios.LoginUsuario));
            telaDeLogin.PutExtra("PerdeuAcesso", true);
            _context.StartActivity(telaDeLogin);
        }

        public void InformarColaboradorBloqueado(string mensagemErro)
        {
            Intent telaDeLogin = new Intent(_context, typeof(Usuarios.LoginUsuario));
            telaDeLogin.PutExtra("ColaboradorBloqueado", true);
            telaDeLogin.PutExtra("MensagemErro", mensagemErro);
            // ClearTask together with NewTask makes the login screen the only activity in a new
            // task, removing the back stack.
            telaDeLogin.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            
            _context.StartActivity(telaDeLogin);
        }
    }
}
