// Stand-in for Photon Chat (Photon.Chat): imported by src but never called, so one empty type.
namespace Photon.Chat
{
    public class ChatClient
    {
    }
}
