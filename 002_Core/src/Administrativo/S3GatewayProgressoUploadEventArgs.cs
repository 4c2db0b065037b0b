/*
 * Carries an integer upload progress value to event handlers; the value is set only in the
 * constructor.
 */
using System;

namespace Core.Administrativo
{
    public class S3GatewayProgressoUploadEventArgs : EventArgs
    {
        public S3GatewayProgressoUploadEventArgs(int progresso)
        {
            this.Progresso = progresso;
        }

        public int Progresso {get; private set;}
    }
}
