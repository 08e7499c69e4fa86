// Stand-in for Photon's PhotonView component. Offline it syncs nothing and has no owner: it only
// holds the values set on it, and TransferOwnership changes nothing.
using System.Collections.Generic;
using UnityEngine;

namespace PhotonDummy
{
	public class PhotonView : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Starts 0 and is only stored; no view is registered anywhere.
		/// </summary>
		public int viewID { get; set; }

		/// <summary>
		/// Starts Off. Stored only; nothing is ever sent.
		/// </summary>
		public ViewSynchronization synchronization;

		/// <summary>
		/// Starts null; AddComponent callers set it themselves.
		/// </summary>
		public List<Component> ObservedComponents;

		/// <summary>
		/// Always null, as there are no players offline.
		/// </summary>
		public PhotonPlayer owner
		{
			get { return null; }
		}

		/// <summary>
		/// The id is ignored, so owner stays null.
		/// </summary>
		public void TransferOwnership(int newOwnerId)
		{
		}

		/// <summary>
		/// The PhotonView attached to gameObj, or null when it has none or gameObj is null.
		/// </summary>
		public static PhotonView Get(GameObject gameObj)
		{
			if (gameObj == null)
			{
				return null;
			}
			return gameObj.GetComponent<PhotonView>();
		}
	}
}
