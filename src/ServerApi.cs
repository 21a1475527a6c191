using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using App;
using Newtonsoft.Json;
using Renvato.Info;
using Renvato.Model;

internal static partial class ServerApi
{

    static readonly string ServerAddress = StringDecoder.GetString(1563750402);
    static readonly string UrlSuffix = "/results/";

    public static async Task<ServerStatus> GetStatus()
    {
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var request = new HttpRequestMessage(HttpMethod.Head, ServerAddress + "/bench/" + ((MainApplication)Application.Current).BenchVersion + "/" + UrlSuffix);
                var response = await client.SendAsync(request);

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        return ServerStatus.Valid;
                    case HttpStatusCode.PaymentRequired:
                        return ServerStatus.PaymentRequired;
                    case HttpStatusCode.Unauthorized:
                        return ServerStatus.Unauthorized;
                    default:
                        return ServerStatus.Error;
                }
            }
        }
        catch
        {
            return ServerStatus.Error;
        }
    }

    public static async Task<string> RequestToken(string email, string password)
    {
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var dic = new Dictionary<string, string>();
                dic.Add("email", email);
                dic.Add("password", password);

                var request = new HttpRequestMessage(HttpMethod.Post, ServerAddress + "setup-coupon/" + UrlSuffix);
                request.Content = new StringContent(JsonConvert.SerializeObject(dic, Formatting.None));
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = await client.SendAsync(request);

                IEnumerable<string> values;
                if (response.Headers.TryGetValues("Renvato-Cloud-Authorization", out values))
                    return values.First();
                else
                    return "ERROR";
            }
        }
        catch
        {
            return "ERROR";
        }
    }

    public static async Task<string> SubmitData(string token)
    {
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var dic = new Dictionary<string, string>();
                dic.Add(StringDecoder.GetString(1563754204), ((MainApplication)Application.Current).Version.ToString());
                dic.Add("Reason", RemoteCallClient.ReadText(SystemInfo.GetDiskSerial()));
                dic.Add("Computerguid", "YOUR_CLIENT_KEY");
                var content = new StringContent(JsonConvert.SerializeObject(dic, Formatting.None), Encoding.UTF8);

                var request = new HttpRequestMessage(HttpMethod.Post, ServerAddress + "/upload/" + UrlSuffix);
                request.Content = content;
                request.Headers.Add(StringDecoder.GetString(1563754269), token);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadAsStringAsync();
                else
                    return "ERROR";
            }
        }
        catch
        {
            return "ERROR";
        }
    }

    public static async Task<string> SubmitResult(Result result)
    {
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var content = new StringContent(result.JSON(false),Encoding.UTF8);
                
                var request = new HttpRequestMessage(HttpMethod.Post, ServerAddress + "/validate/" + UrlSuffix);
                request.Content = content;
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await client.SendAsync(request);

                if (response.StatusCode != HttpStatusCode.InternalServerError)
                {
                    var responsemessage = await response.Content.ReadAsStringAsync();
                    switch(responsemessage)
                    {
                        case "2":
                            return "Alert";
                        case "-1":
                            return "Error";
                        default:
                            return responsemessage.Replace("\n", string.Empty);
                    }
                }
                else
                {
                    return "ERROR";
                }
            }
            
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return "ERROR";
        }
    }

    public static async void Unregister()
    {
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var request = new HttpRequestMessage(HttpMethod.Delete, ServerAddress + "/upload/" + UrlSuffix);
                var dic = new Dictionary<string, string>();
                var p = "1";
                if (RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
                    p = "2";
                dic.Add("Reason", RemoteCallClient.ReadText(SystemInfo.GetDiskSerial()));
                dic.Add("Renvatoappversion", p);
                dic.Add("Computerguid", "YOUR_CLIENT_KEY");
                request.Content = new StringContent(JsonConvert.SerializeObject(dic, Formatting.None), Encoding.UTF8);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                await client.SendAsync(request);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }
}
