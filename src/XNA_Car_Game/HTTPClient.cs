// SKELETON (compile only): issue 7 replaces this file.
namespace XNA_Car_Game
{
    public class HTTPClient
    {
        public int ResponseLenght;
        public byte[] ResponseData;

        public HTTPClient(string _Url, byte[] _Data) { }
        public bool IsRady() { return true; }
    }
}
