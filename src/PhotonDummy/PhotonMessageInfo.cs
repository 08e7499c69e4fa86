/*
 * Plain holder for a message's sender player and its PhotonView.
 */
namespace PhotonDummy
{
	public class PhotonMessageInfo
	{
		public PhotonPlayer		sender;

		public PhotonView		photonView;
	}
}
