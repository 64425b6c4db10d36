/*
 * Defines a message header with a message ID and index, plus the integer IDs for each message
 * kind. The 1000x values cover session messages such as ping, login, logout and relogin; the 2000x
 * values cover room and race messages.
 */
namespace Protocols
{
    public class HProtocol
    {
        public int msgID;
        public int index;
    }

    public class PackageType
    {
        public const int LOGIN = 10001;
        public const int LOGOUT = 10002;
        public const int PING = 10000;

        public const int JOINROOM = 20001;
        public const int UPDATEROOM = 20002;
        public const int COMFIRMROOM = 20003;
        public const int STARTGAME = 20004;
        public const int UPDATESTARTGAME = 20005;
        public const int COMMITCARSTATUS = 20006;
        public const int UPDATECARSTATUS = 20007;
        public const int COMPLETEGAME = 20008;
        public const int EXITROOM = 20009;
        public const int GAMERESULT = 20010;

        public const int RELOGIN = 10003;
    }

}
