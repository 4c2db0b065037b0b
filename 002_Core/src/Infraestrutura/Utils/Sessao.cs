/*
 * Holds the process-wide login session as a lazily created singleton reached through
 * Sessao.sessao. It carries the device configuration, logged-in company, collaborator id,
 * integration configuration, model observer and platform. The IniciarSessao overloads chain
 * together: the parameterless one finds the account in use, the ColaboradorMulticonta one writes
 * matching Colaborador and Empresa records and marks the account in use, and the (Empresa,
 * Colaborador) one sets the fields and runs the follow-up steps. ReiniciarSessao drops the
 * instance.
 */
using System;

using Core.Colaboradores;
using Core.Configuracoes;
using Core.Empresas;
using Core.Infraestrutura.Database;

namespace Core.Infraestrutura.Utils
{
    public sealed class Sessao
    {
        private static object locker = new object();

        /// <summary>
        /// volatile plus the lock gives double-checked creation. The outer null test avoids locking
        /// on every access, and the inner one stops two threads from both constructing an instance.
        /// </summary>
        private static volatile Sessao instancia;

        public ConfiguracaoDispositivo Dispositivo { get; private set; }
        public int ColaboradorId { get; private set; }
        public Empresa EmpresaLogada { get; private set; }
        public ConfiguracaoIntegracao ConfiguracaoIntegracao { get; private set; }
        public IModelObserver ModelObserver { get; private set; }

        /// <summary>
        /// The constructor does not fill this, so it is null until a caller assigns it.
        /// </summary>
        public IDeviceControl ControlDevice { get; set; }

        public Plataforma Plataforma { get; private set; }

        public static Sessao sessao
        {
            get
            {
                if (instancia == null)
                {
                    lock (locker)
                    {
                        if (instancia == null)
                            instancia = new Sessao();
                    }
                }

                return instancia;
            }
        }

        /// <summary>
        /// Only clears the static reference. Code still holding the old instance keeps using it,
        /// and the next read of sessao builds a fresh one with default values.
        /// </summary>
        public void ReiniciarSessao()
        {
            lock (locker)
            {
                instancia = null;
            }
        }

        /// <summary>
        /// The session starts with an empty company, collaborator id 0 and no integration
        /// configuration until an IniciarSessao overload runs.
        /// </summary>
        private Sessao()
        {
            Dispositivo = new ConfiguracaoDispositivo();

            ColaboradorId = 0;

            EmpresaLogada = new Empresa();

            ModelObserver = new ModelObserver();

            try
            {
                // Any exception while reading the platform yields Plataforma.Indeterminada, so
                // construction never fails on this step.
                Plataforma = ApplicationEnvironment.DeviceContext.Plataforma;
            }
            catch (Exception)
            {
                Plataforma = Plataforma.Indeterminada;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no collaborator is in use; otherwise it starts
        /// the session from that account and returns true.
        /// </summary>
        public bool IniciarSessao()
        {
            var colaboradorMulticonta = ColaboradorMulticonta.BuscarColaboradorEmUso();

            if (colaboradorMulticonta == null)
                return false;

            IniciarSessao(colaboradorMulticonta);

            return true;
        }

        public void IniciarSessao(ColaboradorMulticonta colaboradorMulticonta)
        {
            // An existing Colaborador with the account's ID is updated in place; otherwise a new
            // one is created with that ID and company ID. Either way, email, name, admin flag and
            // a fixed UltimaAlteracao are copied from the account before saving.
            var colaborador = MobileBD.bd.GetItem<Colaborador>(colaboradorMulticonta.ID);

            if (colaborador == null)
            {
                colaborador = new Colaborador();
                colaborador.ID = colaboradorMulticonta.ID;
                colaborador.EmpresaID = colaboradorMulticonta.EmpresaID;
            }

            colaborador.Email = colaboradorMulticonta.Email;
            var dataBase = new DateTime(1996, 6, 3, 22, 15, 0);
            colaborador.UltimaAlteracao = dataBase;
            colaborador.Nome = colaboradorMulticonta.NomeColaborador;
            colaborador.Administrador = colaboradorMulticonta.Administrador;

            MobileBD.bd.SaveItem(colaborador);

            // The company follows the same rule: the existing record is updated or a new one is
            // created. Its email, encoded password, name, logged-in collaborator and last sync
            // time then come from the account.
            var empresa = MobileBD.bd.GetItem<Empresa>(colaboradorMulticonta.EmpresaID);

            if (empresa == null)
            {
                empresa = new Empresa();
                empresa.ID = colaboradorMulticonta.EmpresaID;
            }

            empresa.Email = colaboradorMulticonta.Email;
            empresa.EmailSenhaCodificado = colaboradorMulticonta.EmailSenhaCodificado;
            empresa.NomeEmpresa = colaboradorMulticonta.NomeEmpresa;
            empresa.ColaboradorLogadoID = colaboradorMulticonta.ID;
            empresa.DataUltimaSincronizacao = colaboradorMulticonta.UltimaSincronizacao;

            MobileBD.bd.SaveItem(empresa);

            // Marking the account in use is what lets the parameterless IniciarSessao find it
            // again on a later start.
            colaboradorMulticonta.EmUso = true;
            MulticontasBD.bd.SaveItem(colaboradorMulticonta);

            IniciarSessao(empresa, colaborador);
        }

        /// <summary>
        /// The collaborator is looked up by empresa.ColaboradorLogadoID, and the next overload
        /// reads its ID, so that record must exist.
        /// </summary>
        public void IniciarSessao(Empresa empresa)
        {
            var colaborador = MobileBD.bd.GetItem<Colaborador>(empresa.ColaboradorLogadoID);

            IniciarSessao(empresa, colaborador);
        }

        public void IniciarSessao(Empresa empresa, Colaborador colaborador)
        {
            // Cached is cleared before any session field changes.
            Cached.Clear();

            EmpresaLogada = empresa;
            ColaboradorId = colaborador.ID;
            // Takes the first ConfiguracaoIntegracao row, which FirstOrDefault makes null when the
            // table is empty.
            var configuracao = MobileBD.bd.database.Table<ConfiguracaoIntegracao>().FirstOrDefault();

            GerarIdentificadorId();

            ConfiguracaoIntegracao = configuracao;

            // GerarGuid must run after EmpresaLogada is assigned, because it fills the GUID of the
            // company just set. DevLogGateway runs last, once company and collaborator are in
            // place.
            GerarGuid();

            DevLogGateway.DefinirPropriedadesDoUsuario();
        }

        /// <summary>
        /// Sets only the company and collaborator id, with none of the database, cache or
        /// identifier steps.
        /// </summary>
        public void IniciarSessaoMigracao(Empresa empresaLogada, Colaborador colaboradorLogado)
        {
            EmpresaLogada = empresaLogada;
            ColaboradorId = colaboradorLogado.ID;
        }

        /// <summary>
        /// Builds Colaborador and Empresa in memory from the account and makes them current. Only
        /// the account is saved, to MulticontasBD, and the cache, device id, integration
        /// configuration and GUID steps are not run.
        /// </summary>
        public void IniciarSessaoPrimeiroLogin(ColaboradorMulticonta colaboradorMulticonta)
        {
            var colaborador = new Colaborador()
            {
                ID = colaboradorMulticonta.ID,
                EmpresaID = colaboradorMulticonta.EmpresaID,
                Email = colaboradorMulticonta.Email,
            };

            var dataBase = new DateTime(1996, 6, 3, 22, 15, 0);
            colaborador.UltimaAlteracao = dataBase;
            colaborador.Nome = colaboradorMulticonta.NomeColaborador;

            colaborador.Administrador = colaboradorMulticonta.Administrador;

            var empresa = new Empresa()
            {
                ID = colaboradorMulticonta.EmpresaID,
                Email = colaboradorMulticonta.Email,
                EmailSenhaCodificado = colaboradorMulticonta.EmailSenhaCodificado,
                NomeEmpresa = colaboradorMulticonta.NomeEmpresa,
                ColaboradorLogadoID = colaboradorMulticonta.ID,
                DataUltimaSincronizacao = colaboradorMulticonta.UltimaSincronizacao,
            };

            colaboradorMulticonta.EmUso = true;

            MulticontasBD.bd.SaveItem(colaboradorMulticonta);


            EmpresaLogada = empresa;
            ColaboradorId = colaborador.ID;
        }

        private void GerarGuid()
        {
            // Only a company with an empty or whitespace GuidMobile gets a new GUID, so an
            // existing one is never replaced.
            if (EmpresaLogada != null &&
                string.IsNullOrWhiteSpace(EmpresaLogada.GuidMobile))
            {
                EmpresaLogada.GuidMobile = Guid.NewGuid().ToString();
            }
        }

        private void GerarIdentificadorId()
        {
            try
            {
                // Reads the stored device configuration with ID 1. If the lookup or the read of
                // IdUnico throws for any reason, a new GUID becomes the device id and is saved
                // through Dispositivo.Salvar.
                Dispositivo.IdUnico = MobileBD.bd.GetItem<ConfiguracaoDispositivo>(1).IdUnico;
            }
            catch
            {
                Dispositivo.IdUnico = Guid.NewGuid().ToString();
                Dispositivo.Salvar();
            }
        }
    }
}
