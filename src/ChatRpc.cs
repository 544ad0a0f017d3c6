using BraroTor.Networking;

/// <summary>
/// Chat lines from the server: shown in its own chat and sent to every client.
/// </summary>
public class ChatRpc : IRpcService {
    public const int UID = 1;

    public int GetUID() {
        return UID;
    }

    public void Invoke(string method, BinaryBlob.StringBlob parameters) {
        if (method == "PrintSystem") {
            Chat.GetInstance().AddMessage(parameters[1]);
        }
    }

    public static void PrintSystem(string line) {
        if (NetworkObject.IsServer) {
            Chat.GetInstance().AddMessage(line);
            RpcPacket packet = new RpcPacket { RpcUID = UID };
            packet.Payload.Strings.WriteString("PrintSystem");
            packet.Payload.Strings.WriteString(line);
            NetworkLoop.SchedulePacket(packet);
        }
    }
}
