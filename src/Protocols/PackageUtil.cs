using System;
using System.Collections.Generic;

namespace Protocols
{
    /// <summary>
    /// Maps a received msgID to the message class its body is read into. Messages that carry no
    /// body (ping, confirm room, ...) map to HProtocol itself.
    /// </summary>
    public static class PackageUtil
    {
        private static readonly Dictionary<int, Type> s_downTypes = new Dictionary<int, Type>();

        public static void Init()
        {
            lock (s_downTypes)
            {
                s_downTypes.Clear();
                s_downTypes[PackageType.PING] = typeof(HProtocol);
                s_downTypes[PackageType.LOGIN] = typeof(LoginDown);
                s_downTypes[PackageType.LOGOUT] = typeof(HProtocol);
                s_downTypes[PackageType.RELOGIN] = typeof(ReloginDown);
                s_downTypes[PackageType.JOINROOM] = typeof(JoinRoomDown);
                s_downTypes[PackageType.UPDATEROOM] = typeof(UpdateRoomDown);
                s_downTypes[PackageType.COMFIRMROOM] = typeof(HProtocol);
                s_downTypes[PackageType.STARTGAME] = typeof(StartGameDown);
                s_downTypes[PackageType.UPDATESTARTGAME] = typeof(HProtocol);
                s_downTypes[PackageType.COMMITCARSTATUS] = typeof(HProtocol);
                s_downTypes[PackageType.UPDATECARSTATUS] = typeof(UpdateCarStatusDown);
                s_downTypes[PackageType.COMPLETEGAME] = typeof(HProtocol);
                s_downTypes[PackageType.EXITROOM] = typeof(HProtocol);
                s_downTypes[PackageType.GAMERESULT] = typeof(GameResultDown);
            }
        }

        /// <summary>
        /// Null for an id that has no message class.
        /// </summary>
        public static Type GetDownType(int msgID)
        {
            lock (s_downTypes)
            {
                Type type;
                return s_downTypes.TryGetValue(msgID, out type) ? type : null;
            }
        }
    }
}
