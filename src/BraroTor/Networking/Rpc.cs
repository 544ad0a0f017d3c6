/*
 * Remote calls addressed by an integer UID. The packet holds the UID at offsets 0 to 3 and strings
 * from offset 4, the first being the method name. RpcControl keeps a static map from UID to
 * registered IRpcService and passes each matching call to the Unity sync queue, so the service
 * runs there and not on the receiving thread.
 */
using System;
using System.Collections.Generic;

namespace BraroTor.Networking
{
    public class RpcPacket : TransportPacket
    {
        public RpcPacket() :
            base(TransportPacketType.Rpc, new BinaryBlob())
        {
            RpcUID = 0;
            Payload.Strings.SetPosition(4);
        }

        public RpcPacket(BinaryBlob data) :
            base(TransportPacketType.Rpc, data)
        {
            Payload.Strings.SetPosition(4);
        }

        public Int32 RpcUID
        {
            get { return Payload.ReadInt(0); }
            set { Payload.WriteInt(0, value); }
        }

        public string Method
        {
            get { return Payload.Strings[0]; }
        }
    }

    public class RpcControl
    {
        static Dictionary<int, IRpcService> m_rpcServices =
            new Dictionary<int, IRpcService>();
        static RpcPacket m_currentInvoke = null;

        /// <summary>
        /// Returns once the call is queued, without waiting for it to run; an unknown UID is only
        /// logged.
        /// </summary>
        public static void InvokeRpc(RpcPacket packet)
        {
            if(m_rpcServices.ContainsKey(packet.RpcUID))
            {
                m_currentInvoke = packet;

                IRpcService service = m_rpcServices[packet.RpcUID];
                UnitySyncObject.Singleton.Enqueue(
                    new BraroTor.Threading.SyncObjectTask((objects) =>
                {
                    // The service receives the whole string list of the payload along with the
                    // method name.
                    service.Invoke(packet.Method, packet.Payload.Strings);
                    return null;
                }, null));
                m_currentInvoke = null;
            }

            else
            {
                UnitySyncObject.DebugLog("Could not find instance: " + packet.RpcUID + 
                    " Unable to call method: " + packet.Method);
            }
        }
        public static void UnRegister(IRpcService service)
        {
            m_rpcServices.Remove(service.GetUID());
        }

        public static void Register(IRpcService service)
        {
            // A second registration under the same UID replaces the first and logs a message.
            if(!m_rpcServices.ContainsKey(service.GetUID()))
            {
                m_rpcServices.Add(service.GetUID(), service);
            } else
            {
                m_rpcServices[service.GetUID()] = service;
                UnityEngine.Debug.Log("RPC Broken.");
            }
        }

    }
}
