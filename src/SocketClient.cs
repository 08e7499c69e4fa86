/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using System.Net.Sockets;
using UnityEngine;
using System.Security.Cryptography;

public class SocketClient : MonoBehaviour {
}
