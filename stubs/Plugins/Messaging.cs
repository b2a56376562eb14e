// Stands in for Plugin.Messaging (Xam.Plugins.Messaging): the phone dialer; a call is handed to
// the host as an "llamada" notice.
namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Mensajeria Current { get; } = new Mensajeria();
    }

    public sealed class Mensajeria
    {
        public Marcador PhoneDialer { get; } = new Marcador();
    }

    public sealed class Marcador
    {
        public bool CanMakePhoneCall => true;
        public void MakePhoneCall(string number) => Stubs.Anfitrion.Anfitrion.Avisar("llamada", number);
    }
}
