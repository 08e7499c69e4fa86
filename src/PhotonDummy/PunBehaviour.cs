// Stand-in for Photon's PunBehaviour: a MonoBehaviour with one empty virtual method per Photon
// callback. The dummy never connects, so nothing calls these; a test may call them directly.
using System.Collections;

namespace PhotonDummy
{
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton()
		{
		}

		public virtual void OnConnectedToMaster()
		{
		}

		public virtual void OnJoinedLobby()
		{
		}

		public virtual void OnLeftLobby()
		{
		}

		public virtual void OnCreatedRoom()
		{
		}

		public virtual void OnJoinedRoom()
		{
		}

		public virtual void OnLeftRoom()
		{
		}

		public virtual void OnReceivedRoomListUpdate()
		{
		}

		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
		{
		}

		public virtual void OnDisconnectedFromPhoton()
		{
		}

		public virtual void OnConnectionFail(DisconnectCause cause)
		{
		}

		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
		}

		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
		{
		}

		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
		}

		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
		{
		}

		/// <summary>
		/// Element 0 is the PhotonPlayer and element 1 the Hashtable of changed properties.
		/// </summary>
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
		}

		/// <summary>
		/// Element 0 is the error code and element 1 the message, for this and the two below.
		/// </summary>
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
		}

		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
		}

		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
		}

		public virtual void OnUpdatedFriendList()
		{
		}
	}
}
