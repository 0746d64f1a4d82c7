// Stand-in for the Package Advices Service (PAS) REST back end, which can't be had here: it answers the
// JSON POSTs of ServiceMethods from a data file, kept in memory; an unknown access token is refused, as a
// back end that checks sign-in would refuse it, but sign-in itself is not rebuilt.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using PackageAdvicesService.Entities;
using PackageAdvicesService.Request;
using PackageAdvicesService.Requests;
using PackageAdvicesService.Services.Request;
using PackageAdvicesService.Services.Response;

namespace PackageAdvicesService.StandIn
{
    public class StoredAdvice
    {
        public Advice Advice;
        public int[] MsiTableIds;
        public bool Moderated;
    }

    public class PasData
    {
        public Dictionary<string, Permissions> Permissions;
        public List<MsiTable> MsiTables;
        public List<StoredAdvice> Advices;
    }

    public class PasStandIn
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly PasData data;

        public PasStandIn(string url, string dataFile)
        {
            data = JsonConvert.DeserializeObject<PasData>(File.ReadAllText(dataFile));
            listener.Prefixes.Add(url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                ResponseTemplate<object> answer;
                lock (data)
                {
                    answer = Answer(context.Request.Url.Segments.Last(), body);
                }
                if (answer == null)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                }
                else
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        private ResponseTemplate<object> Answer(string method, string body)
        {
            BasicRequest request = JsonConvert.DeserializeObject<BasicRequest>(body);
            Permissions permissions;
            if (!data.Permissions.TryGetValue(request.AccessToken ?? string.Empty, out permissions))
            {
                return new ResponseTemplate<object>()
                {
                    Errors = new[] { new ServiceError() { Code = (int)HttpStatusCode.Unauthorized, Message = "The access token is not known" } }
                };
            }

            object content;
            if (method == ServiceMethods.GetMsiTables)
            {
                content = new GetMsiTablesResponseContent() { MsiTables = data.MsiTables.ToArray() };
            }
            else if (method == ServiceMethods.GetUserPermissions)
            {
                content = new GetUserPermissionsResponseContent() { Permissions = permissions };
            }
            else if (method == ServiceMethods.FindAdvice)
            {
                int[] tableIds = JsonConvert.DeserializeObject<FindAdviceRequest>(body).MsiTableIdList;
                List<StoredAdvice> moderated = data.Advices.Where(stored => stored.Moderated).ToList();
                Dictionary<string, int[]> tableAdvices = tableIds.Distinct().ToDictionary(
                    tableId => tableId.ToString(),
                    tableId => moderated.Where(stored => stored.MsiTableIds.Contains(tableId)).Select(stored => stored.Advice.Id).ToArray());
                content = new FindAdviceResponseContent()
                {
                    MsiTableIdAdvices = tableAdvices.Where(pair => pair.Value.Any()).ToDictionary(pair => pair.Key, pair => pair.Value),
                    AppUIIdAdvices = new Dictionary<string, int[]>(),
                    Advices = moderated.Where(stored => stored.MsiTableIds.Intersect(tableIds).Any()).Select(stored => stored.Advice).ToArray()
                };
            }
            else if (method == ServiceMethods.SubmitAdvice)
            {
                SubmitAdviceRequest submit = JsonConvert.DeserializeObject<SubmitAdviceRequest>(body);
                submit.Advice.Id = data.Advices.Max(stored => stored.Advice.Id) + 1;
                data.Advices.Add(new StoredAdvice() { Advice = submit.Advice, MsiTableIds = submit.MsiTableIdList });
                content = submit.Advice.Id.ToString();
            }
            else if (method == ServiceMethods.GetNotModeratedTableAdvices)
            {
                content = new GetNotModeratedTableAdvicesResponseContent() { Advices = data.Advices.Where(stored => !stored.Moderated).Select(stored => stored.Advice).ToArray() };
            }
            else
            {
                return null;
            }
            return new ResponseTemplate<object>() { IsOk = true, Content = content };
        }
    }
}
