using System.Net.Http;
using System.Threading.Tasks;

namespace XNA_Car_Game
{
    /// <summary>
    /// One request to the replay server, sent on a pool thread so the frame does not wait:
    /// POSTs _Data when there is some, GETs otherwise. IsRady turns true once the response
    /// has been read, or once the request has failed.
    /// </summary>
    public class HTTPClient
    {
        static HttpClient Client = new HttpClient();

        public int ResponseLenght;
        public byte[] ResponseData;

        Task Request;

        public HTTPClient(string _Url, byte[] _Data)
        {
            Request = Task.Run(() => Send(_Url, _Data));
        }

        async Task Send(string _Url, byte[] _Data)
        {
            try
            {
                HttpResponseMessage Response;
                if (_Data != null)
                {
                    Response = await Client.PostAsync(_Url, new ByteArrayContent(_Data));
                }
                else
                {
                    Response = await Client.GetAsync(_Url);
                }
                ResponseData = await Response.Content.ReadAsByteArrayAsync();
                ResponseLenght = ResponseData.Length;
            }
            catch
            {
            }
        }

        public bool IsRady() { return Request.IsCompleted; }
    }
}
