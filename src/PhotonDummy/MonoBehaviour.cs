/*
 * Unity MonoBehaviour subclass whose photonView and networkView getters always return null.
 */
namespace PhotonDummy
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return null; }
		}

		public PhotonView networkView
		{
			get { return null; }
		}
	}
}
