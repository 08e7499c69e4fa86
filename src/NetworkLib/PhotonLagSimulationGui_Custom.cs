using UnityEngine;

namespace NetworkLib
{
	/// <summary>
	/// Debug object for network lag simulation, made once by NetworkUtil.ShowLagSimulation and kept
	/// across scenes. The offline Photon stand-in has no connection to put lag on, so it only marks
	/// that the simulation window was asked for.
	/// </summary>
	public class PhotonLagSimulationGui_Custom : MonoBehaviour
	{
		public bool		Visible		= true;
	}
}
