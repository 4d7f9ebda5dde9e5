// Stand-in for the WebDAVClient NuGet package, which the NuGet registry here does not serve.
// It holds only the members DBJsonUploader calls; Upload does a real HTTP PUT.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace WebDAVClient
{
    public class Client
    {
        private readonly NetworkCredential credential;

        public Client(NetworkCredential credential)
        {
            this.credential = credential;
        }

        public string Server { get; set; }

        public string BasePath { get; set; }

        /// <summary>
        /// Puts the content to Server + BasePath + remoteFilePath + "/" + name, each part joined
        /// with a single slash, and tells whether the server answered with a success status.
        /// </summary>
        public async Task<bool> Upload(string remoteFilePath, Stream content, string name)
        {
            var url = Server.TrimEnd('/');
            foreach (var part in new[] { BasePath, remoteFilePath, name })
            {
                var trimmed = (part ?? "").Trim('/');
                if (trimmed != "")
                    url += "/" + trimmed;
            }
            var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
            using (var http = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(content) };
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
                using (var response = await http.SendAsync(request))
                    return response.IsSuccessStatusCode;
            }
        }
    }
}
