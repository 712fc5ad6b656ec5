/*
 * Listener for nearby messages, given payload bytes and a reliability flag, and for disconnects.
 */
namespace GooglePlayGames.BasicApi.Nearby {
    public interface IMessageListener {
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
