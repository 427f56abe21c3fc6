// SKELETON (compile only): issue 7 replaces this file.
namespace XNA_Car_Game
{
    public class OnlineOptions
    {
        public string PlayerName = "";
        public bool OnlineModEnable;
    }
}
