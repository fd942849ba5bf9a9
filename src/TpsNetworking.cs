using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class TpsNetworkReader : NetworkReader
    {
        public TpsNetworkReader(byte[] data) : base(data) { }

        public NetUid ReadNetUid()   //читаем NetUid из пакета
        {
            return new NetUid(ReadInt32());   //NetUid состоит из одного int.
        }
    }

    public class TpsNetworkWriter : NetworkWriter
    {
        public TpsNetworkWriter() : base() { }

        public void Write(NetworkMessageType type)   //пишем тип сообщения 
        {
            // Writing a message type rewinds to the start, so it begins a new message and
            // overwrites anything written before.
            SeekZero(); //ставим указатель в начало пакета
            Write((byte)type); //пишем байт
        }
        public void Write(NetUid uid)  //пишем NetUid в сообщение
        {
            // Written as its single Int32, matching ReadNetUid.
            Write(uid.Value);
        }
    }


}
