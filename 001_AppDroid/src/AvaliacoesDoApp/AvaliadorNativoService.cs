/*
 * Asks the Play in-app review API for a review flow and, once that request finishes, launches the
 * flow on the activity. The same OnCompleteListener instance handles both completions. Its
 * _launchTask field tells them apart: while it is null, the callback belongs to the request task,
 * and once it is set, the callback belongs to the launch task. Failures in either stage are sent
 * to DevLogGateway with the review error code, message and API status. Java exceptions thrown
 * while starting the request are also logged and do not reach the caller.
 */
using System.Collections.Generic;
using Android.App;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Core.AvaliacoesDoApp;
using Core.Infraestrutura.Utils;
using Java.Lang;
using Xamarin.Google.Android.Play.Core.Review;
using Exception = Java.Lang.Exception;
using Task = Android.Gms.Tasks.Task;
using Object = Java.Lang.Object;

namespace App.Droid.AvaliacoesDoApp;

public class AvaliadorNativoService : IAvaliadorNativo
{
    private SelecionarGerenteDeAvaliacao _manager;

    public AvaliadorNativoService(Activity activity)
    {
        _manager = new SelecionarGerenteDeAvaliacao(activity);
    }

    public void Avaliar()
    {
        try
        {
            // The listener gets the manager so it can start the launch stage itself once the
            // request task completes.
            _manager.RequisitarAvaliacao().AddOnCompleteListener(new OnCompleteListener(_manager));
        }
        catch (Java.Lang.Exception ex)
        {
            DevLogGateway.LogarErro(ex);
        }
    }

    /// <summary>
    /// Returns true unconditionally, so callers get no gating from this implementation.
    /// </summary>
    public bool PodeAvaliar()
    {
        return true;
    }
}

public class OnCompleteListener : Java.Lang.Object, IOnCompleteListener
{
    private readonly SelecionarGerenteDeAvaliacao _manager;
    /// <summary>
    /// Stays null until LaunchReview runs, and that null check is what routes OnComplete between
    /// the request stage and the launch stage.
    /// </summary>
    private Task _launchTask;

    public OnCompleteListener(SelecionarGerenteDeAvaliacao manager)
    {
        _manager = manager;
    }

    public void OnComplete(Task task)
    {
        // Once the launch has been started, every later completion is treated as the launch
        // result, whatever task is passed in.
        if (_launchTask != null)
        {
            ValidarLaunchTask();
        }
        else if (task.IsSuccessful)
        {
            try
            {
                LaunchReview(task);
            }
            catch (System.Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }
        else
        {
            // The failed request is logged with the review error code, message and API status, all
            // read from the task's exception.
            var reviewException = (ReviewException)task.Exception;
            int reviewErrorCode = reviewException.ErrorCode;
            ApiException apiException = (ApiException)reviewException;

            DevLogGateway.LogarErro(
                new Exception("Erro ao avaliar aplicativo na loja - OnComplete"),
                new Dictionary<string, string>
                {
                    ["code"] = reviewErrorCode.ToString(),
                    ["message"] = reviewException.Message,
                    ["status"] = apiException.Status.ToString(),
                    ["exception_error_code"] = reviewException.ErrorCode.ToString()
                });
        }
    }

    private void ValidarLaunchTask()
    {
        // Only a failed launch is logged; a successful launch needs no further handling.
        if (!_launchTask.IsSuccessful)
        {
            var reviewException = (ReviewException)_launchTask.Exception;
            int reviewErrorCode = reviewException.ErrorCode;
            ApiException apiException = (ApiException)reviewException;

            DevLogGateway.LogarErro(
                new Exception("Erro ao avaliar aplicativo na loja - ValidarLaunchTask"),
                new Dictionary<string, string>
                {
                    ["launch_code"] = reviewErrorCode.ToString(),
                    ["launch_status_message"] = reviewException.Message,
                    ["launch_status"] = apiException.Status.ToString(),
                    ["launch_exception_error_code"] = reviewException.ErrorCode.ToString()
                });

            _launchTask.Dispose();
        }
    }

    private void LaunchReview(Task task)
    {
        // Reads the ReviewInfo produced by the request task, which the launch call then needs.
        Object reviewInfoObject = task.GetResult(Class.FromType(typeof(ReviewInfo)));
        _launchTask = _manager.ExecutarAvaliacao((ReviewInfo)reviewInfoObject);

        // Registering this same listener makes OnComplete run again for the launch task, and the
        // now non-null _launchTask sends it to ValidarLaunchTask.
        _launchTask.AddOnCompleteListener(this);
    }
}

public static class AvaliadorNativoServiceFactory
{
    public static IAvaliadorNativo Make(Activity activity)
    {
        return new AvaliadorNativoService(activity);
    }
}
