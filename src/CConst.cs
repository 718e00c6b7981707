/*
 * Protocol constants shared by the packing code and the socket: byte order on the wire, pack type
 * codes and action names.
 */
using UnityEngine;

using PrivetorLab.Net;

public class CConst
{
    //socket Endian
    public const Endian SOCKET_ENDIAN = Endian.BIG_ENDIAN;

    //type
    public class CType
    {
        /// <summary>
        /// Each request code has a partner one above it; for the message types ChatSocket handles
        /// both codes alike.
        /// </summary>
        public const int LOGIN = 10;
        public const int LOGIN_F = 11;
        
        public const int UPDATE_INFO = 15;
        public const int UPDATE_INFO_F = 16;

        public const int MSG_GLOBAL = 20;
        public const int MSG_GLOBAL_F = 21;
        public const int MSG_WHISPER = 30;
        public const int MSG_WHISPER_F = 31;

        public const int TICK = 60;
    }

    //action
    public class Action
    {
        public const string AC_GROUPS = "ac_groups";
    }
}
