/*
 * Uploads a local file to an S3 bucket with the AWS SDK's TransferUtility and passes upload
 * progress on through the AoAtualizarProgressoDoUpload event. The short overload derives the
 * object key from the logged-in company's ID and the file name; the long one takes the key as
 * given. Both end in the same upload path, which logs and rethrows any failure.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;
using Core.Infraestrutura.Utils;
using System;
using System.Threading.Tasks;
using IOPath = System.IO.Path;

namespace Core.Administrativo
{
    public class S3Gateway
    {
        public const string BucketMobile = "example-bucket-mobile";
        private readonly string _accessKey;
        private readonly string _apiKey;

        /// <summary>
        /// Raised with the SDK's percent done on every progress callback of any upload this
        /// instance runs; handlers must be attached before the upload starts to get every update.
        /// </summary>
        public event EventHandler<S3GatewayProgressoUploadEventArgs> AoAtualizarProgressoDoUpload;

        /// <summary>
        /// The first parameter goes to BasicAWSCredentials as the access key ID and the second as
        /// the secret key.
        /// </summary>
        public S3Gateway(string apiKey, string accessKey)
        {
            _apiKey = apiKey;
            _accessKey = accessKey;
        }

        public async Task FazerUploadAsync(string nomeDoBucket, string arquivoParaEnviar)
        {
            await FazerUploadAsync(nomeDoBucket, arquivoParaEnviar, ObterSubdiretorioNoBucket(arquivoParaEnviar));
        }

        /// <summary>
        /// A new client and TransferUtility are built on every call. Upload failures are logged and
        /// rethrown to the caller.
        /// </summary>
        public async Task FazerUploadAsync(string nomeDoBucket, string arquivoParaEnviar, string caminhoCompletoDoArquivoNoBucket)
        {
            // An S3 address set on the host (environment variable URL_DO_S3) takes the place of the region's, with
            // path-style requests (/bucket/key).
            var urlDoS3 = Environment.GetEnvironmentVariable("URL_DO_S3");
            var amazonS3 = urlDoS3 == null
                ? new AmazonS3Client(new BasicAWSCredentials(_apiKey, _accessKey), RegionEndpoint.SAEast1)
                : new AmazonS3Client(new BasicAWSCredentials(_apiKey, _accessKey), new AmazonS3Config { ServiceURL = urlDoS3, ForcePathStyle = true });
            var transferUtility = new TransferUtility(amazonS3);
            var request = new TransferUtilityUploadRequest();
            request.FilePath = arquivoParaEnviar;
            request.BucketName = nomeDoBucket;
            request.Key = caminhoCompletoDoArquivoNoBucket;
            request.UploadProgressEvent += (object sender, UploadProgressArgs e) =>
                AoAtualizarProgressoDoUpload?.Invoke(sender, new S3GatewayProgressoUploadEventArgs(e.PercentDone));
            try
            {
                await transferUtility.UploadAsync(request);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                throw;
            }
        }

        private string ObterSubdiretorioNoBucket(string arquivoParaEnviar)
        {
            // Example: company 42 and "/tmp/foto.jpg" give the key "42/foto.jpg", joined with the
            // platform's path separator; with no session or company the key is empty.
            var idDaEmpresaLogada = Sessao.sessao?.EmpresaLogada?.ID.ToString();
            if (string.IsNullOrWhiteSpace(idDaEmpresaLogada))
                return string.Empty;
            return IOPath.Combine(idDaEmpresaLogada, IOPath.GetFileName(arquivoParaEnviar));
        }
    }
}
