/*
 * Declares a singleton component that has no members of its own.
 */
using UnityEngine;


public class DebugMultiplayGUI : Singleton<DebugMultiplayGUI> {

}
