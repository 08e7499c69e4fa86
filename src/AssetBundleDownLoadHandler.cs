/*
 * Gathers a web request's body chunk by chunk, then on completion joins the chunks into one array
 * and hands it with the bundle id to UnitViewModeMenu.Instance, then sets its static success flag.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

public class AssetBundleDownLoadHandler : DownloadHandlerScript
{
    int m_AssetBundleID;
    Dictionary<int, byte []> m_ByteList = new Dictionary<int, byte []>();
    List<byte[]> m_DownLoadBytes = new List<byte[]>();

    public AssetBundleDownLoadHandler(int id){
        m_AssetBundleID = id;
    }

    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        // Returning false here tells Unity to stop the download.
        if (data == null || data.Length < 1)
        {
            return false;
        }

        if (m_DownLoadBytes == null)
        {
            m_DownLoadBytes = new List<byte[]>();
        }

        m_DownLoadBytes.Add(data);

        return true;
    }

    protected override void CompleteContent()
    {
        // Sums sizes first so a single array is allocated: chunks of 3 and 5 bytes give 8, copied
        // at offsets 0 and 3.
        int length = 0;
        for(int i = 0; i < m_DownLoadBytes.Count; ++i)
        {
            length += m_DownLoadBytes[i].Length;
        }

        byte []bytes = new byte[length];
        int offset = 0;
        for (int i = 0; i < m_DownLoadBytes.Count; ++i)
        {
            System.Array.Copy(m_DownLoadBytes[i], 0, bytes, offset, m_DownLoadBytes[i].Length);
            offset += m_DownLoadBytes[i].Length;
        }

        // Without a menu instance the bytes are dropped, yet the success flag below is still set.
        if (UnitViewModeMenu.Instance != null)
        {
            UnitViewModeMenu.Instance.m_LoadBundleID = m_AssetBundleID;
            UnitViewModeMenu.Instance.m_LoadByteData = bytes;
        }

        m_DownLoadBytes.Clear();
        // A later ReceiveData call rebuilds the list.
        m_DownLoadBytes = null;

        UnitViewModeMenu.m_IsDownLoadSucces = true;
    }

    protected override void ReceiveContentLength(int contentLength)
    {
    }
}
