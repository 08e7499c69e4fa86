/*
 * Loads a map table from an XML text asset and serves map resources from static tables.
 * LoadMapTableXML fills one array of asset names and one base path for each category (ground,
 * object, sky, cliff, under), plus one MapTable row per map. Each row holds indexes into those
 * arrays. The loaders read from the assigned AssetBundle by bare name when one is set, or
 * otherwise through AssetLoader with the category's base path prefixed. The static state is shared
 * by all callers, so the table must be loaded before any lookup.
 */
using System.Xml;
using UnityEngine;

public class LevelResources : MonoBehaviour
{
    const string RESOURCESOUT_PATH_ROOT = "Assets/ResourcesOut/";
    const string RESOURCES_PATH_ROOT = "Assets/Resources/";

    /// <summary>
    /// The expected layout is a Root element whose category elements carry a path attribute and
    /// data children holding asset names; MapData's data children carry the per-map attributes
    /// below.
    /// </summary>
    const string NODE_ROOT = @"Root";
    const string NODE_GROUND = @"GroundTexture";
    const string NODE_OBJECT = @"ObjectPrefab";
    const string NODE_SKY = @"SkyPrefab";
    const string NODE_CLIFF = @"CliffPrefab";
    const string NODE_UNDER = @"UnderPrefab";
    const string NODE_MAPTABLE = @"MapData";
    const string NODE_DATA = @"data";

    const string ATTR_PATH = @"path";
    const string ATTR_GROUND = @"ground";
    const string ATTR_OBJECT = @"object";
    const string ATTR_SKY = @"sky";
    const string ATTR_CLIFF = @"cliff";
    const string ATTR_UNDER = @"under";
    const string ATTR_TYPE = @"type";
    const string ATTR_ASSETBUNDLE = @"assetbundle";

    /// <summary>
    /// クリフプレハブオブジェクト
    /// </summary>
    static public Object m_CliffResource = null;

    /// <summary>
    /// クリフの下部プレハブオブジェクト
    /// </summary>
    static public Object m_UnderResource = null;

    /// <summary>
    /// アセットバンドル
    /// </summary>
    static private AssetBundle  m_AssetBundle = null;

    /// <summary>
    /// One row per data element under MapData. ground, bg, sky, cliff and under index into the
    /// matching name arrays, and a negative cliff or under means the map has none.
    /// </summary>
    public class MapTable
    {
        /// <summary>
        /// マップタイプ
        /// </summary>
        public enum E_MAP_TYPE
        {
            /// <summary>
            /// Values come from the type attribute through an integer cast with no range check, so
            /// any integer is accepted.
            /// </summary>
            NORMAL = 0,
            SKY,
            STORM,

            MAX
        }

        /// <summary>
        /// 地面テクスチャ
        /// </summary>
        public int          ground;

        /// <summary>
        /// 背景オブジェID
        /// </summary>
        public int          bg;

        /// <summary>
        /// 遠景オブジェID
        /// </summary>
        public int          sky;

        /// <summary>
        /// クリフID
        /// </summary>
        public int          cliff;

        /// <summary>
        /// クリフの下部ID
        /// </summary>
        public int          under;

        /// <summary>
        /// マップの種類
        /// </summary>
        public E_MAP_TYPE   map_type;

        /// <summary>
        /// アセットバンドル可否
        /// </summary>
        public bool         is_assetbundle;
    }
    
    static readonly string[] TEXTURE_EXT = { ".png", ".tga" };
    static readonly string   PREFAB_EXT = ".prefab";
    /// <summary>
    /// Stays null until LoadMapTableXML runs, and is also null if MapData is missing or has no data
    /// children.
    /// </summary>
    static MapTable[]        m_MapTable = null;

    // Resourcesフォルダからリソースを出す前提。拡張子は無し。
    static string   [] m_GroundTexture = null;
    static string   [] m_ObjectPrefab = null;
    static string   [] m_SkyPrefab = null;
    static string   [] m_CliffPrefab = null;
    static string   [] m_UnderPrefab = null;

    /// <summary>
    /// Filled from each category's path attribute, and null when that attribute is absent. They are
    /// prefixed only when no asset bundle is set, and the two strings are joined directly, so a
    /// base path must end with its own separator.
    /// </summary>
    static string m_BasePathGround = string.Empty;
    static string m_BasePathObject = string.Empty;
    static string m_BasePathSky = string.Empty;
    static string m_BasePathCliff = string.Empty;
    static string m_BasePathUnder = string.Empty;

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Only the cached prefabs and the bundle reference are dropped here; the name tables and
        // the map table stay loaded in the statics.
        m_CliffResource = null;
        m_UnderResource = null;
        m_AssetBundle = null;
        //リソースに含まれるテクスチャなどは解放しないのが一般的
    }

    /// <summary>
    /// マップ情報を取得する
    /// </summary>
    static public void GetMapInfo(int id, ref int _ground, ref int _bg, ref int _sky)
    {
        // id is used as a 0-based index here, unlike GetMapType(int) and IsAssetBundle, which
        // subtract 1.
        _ground = m_MapTable[id].ground;
        _bg     = m_MapTable[id].bg;
        _sky    = m_MapTable[id].sky;
    }

    /// <summary>
    /// リソースにアセットバンドルをセットする
    /// </summary>
    static public void SetAssetBundle(AssetBundle assetBundle)
    {
        // While a bundle is set, every loader below looks assets up in it by bare name and ignores
        // the base paths, until ClearAssetBundle runs.
        m_AssetBundle = assetBundle;
    }

    /// <summary>
    /// リソースにセットしているアセットバンドルをクリアする
    /// </summary>
    static public void ClearAssetBundle()
    {
        m_AssetBundle = null;
    }

    /// <summary>
    /// プレハブの内容から生成したオブジェクトを作る
    /// </summary>
    static GameObject CreatePrefabInstance(string resourcesPath, string objectFileName)
    {
		GameObject newObj = null;

		if (m_AssetBundle != null)
		{
			// The bundle asset is loaded as a GameObject and then instantiated; the as cast yields
			// null if the result is not a GameObject.
			newObj = Instantiate(m_AssetBundle.LoadAsset(objectFileName, typeof(GameObject))) as GameObject;
		}
		else
		{
			string newPath = resourcesPath + objectFileName;
			
			newObj = Instantiate(AssetLoader.Load(newPath)) as GameObject;
		}

		return newObj;
    }

    /// <summary>
    /// プレハブを読み込む
    /// </summary>
    static Object LoadPrefab(string resourcesPath, string objectFileName)
    {
        // Returns the asset itself without instantiating it, so the caller decides when to create
        // instances.
        Object newObj = null;

        if (m_AssetBundle != null)
        {
            newObj = m_AssetBundle.LoadAsset(objectFileName, typeof(GameObject));
        }
        else
        {
            string newPath = resourcesPath + objectFileName;
            
            newObj = AssetLoader.Load(newPath);
        }

        return newObj;
    }

    /// <summary>
    /// 配置するグラウンドのテクスチャをロード
    /// </summary>
    static public Texture LoadGroundResouce(int id)
    {
        Texture newTex = null;

        // Same source choice as the prefab loaders, but the asset is loaded as a Texture and
        // nothing is instantiated.
        if (m_AssetBundle != null)
        {
            string newPath = m_GroundTexture[id];
            Debug.Log(">>>> LevelResources.LoadGroundResource : " + newPath);
            newTex = m_AssetBundle.LoadAsset(newPath, typeof(Texture)) as Texture;
        }
        else
        {
            string newPath = m_BasePathGround + m_GroundTexture[id];
            Debug.Log(">>>> LevelResources.LoadGroundResource : " + newPath);
            newTex = AssetLoader.Load(newPath) as Texture;
        }

        return newTex;
    }

    /// <summary>
    /// 背景オブジェクトを生成
    /// </summary>
    static public GameObject CreateBackground(int id, Vector3 pos, Quaternion rot)
    {
        GameObject retGameObject = null;

        // オブジェクト作成
        retGameObject = CreatePrefabInstance(m_BasePathObject, m_ObjectPrefab[id]);
        // The transform is set only when an instance was created.
        if (retGameObject != null)
        {
            retGameObject.transform.position = pos;
            retGameObject.transform.rotation = rot;
        }

        // If any child carries LevelBackground, the root also gets a LevelEffectSupport component.
        LevelBackground bg = retGameObject.GetComponentInChildren<LevelBackground>();
        if (bg != null)
        {
			retGameObject.AddComponent<LevelEffectSupport>();
        }

        return retGameObject;
    }

    /// <summary>
    /// 遠景オブジェクトを生成
    /// </summary>
    static public GameObject CreateSky(int id, Vector3 pos, Quaternion rot)
    {
        GameObject retGameObject = null;

        // オブジェクト作成
        retGameObject = CreatePrefabInstance(m_BasePathSky, m_SkyPrefab[id]);
        // Same placement as CreateBackground, but taking names from the sky table.
        if (retGameObject != null)
        {
            retGameObject.transform.position = pos;
            retGameObject.transform.rotation = rot;
        }

        LevelBackground bg = retGameObject.GetComponentInChildren<LevelBackground>();
        if (bg != null)
        {
			retGameObject.AddComponent<LevelEffectSupport>();
        }

        return retGameObject;
    }

    /// <summary>
    /// クリフオブジェクト作成
    /// </summary>
    static public Object Load_CliffResource(int mapID)
    {
        // The cache is cleared first, so a map with a negative cliff ID returns null instead of
        // the previous map's cliff.
        m_CliffResource = null;

        // mapID indexes the table directly here, as in GetMapInfo.
        int cliffID = m_MapTable[mapID].cliff;
        if (0 <= cliffID)
        {
            m_CliffResource = LoadPrefab(m_BasePathCliff, m_CliffPrefab[cliffID]);
        }

        return m_CliffResource;
    }

    /// <summary>
    /// クリフの下部オブジェクト作成
    /// </summary>
    static public Object Load_UnderResource(int mapID)
    {
        // The cache is cleared first for the same reason as the cliff loader; a negative under ID
        // leaves it null.
        m_UnderResource = null;

        int underID = m_MapTable[mapID].under;
        if (0 <= underID)
        {
            m_UnderResource = LoadPrefab(m_BasePathUnder, m_UnderPrefab[underID]);
        }

        return m_UnderResource;
    }

    /// <summary>
    /// マップタイプを取得する
    /// </summary>
    static public MapTable.E_MAP_TYPE GetMapType(int mapID)
    {
        // mapID is 1-based, so map 1 reads m_MapTable[0].
        return m_MapTable[mapID - 1].map_type;
    }

    /// <summary>
    /// 現在ロード中のマップタイプを取得する
    /// </summary>
    static public MapTable.E_MAP_TYPE GetMapType()
    {
        // The selected quest's map number is also treated as 1-based.
        int mapID = ClientData.m_SelectedQuest.map - 1;

        return m_MapTable[mapID].map_type;
    }

    /// <summary>
    /// マップテーブルの数を取得
    /// </summary>
    static public int GetMapTableCount()
    {
        // Returns 0 before the table has been loaded.
        return m_MapTable == null ? 0 : m_MapTable.Length;
    }

    /// <summary>
    /// アセットバンドルかどうか
    /// </summary>
    static public bool IsAssetBundle(int mapID)
    {
        // Returns false before the table is loaded or when the ID is past its end; with 3 rows,
        // mapID 4 gives 3 >= 3 and returns false.
        if (m_MapTable == null)
        {
            return false;
        }
        else if ((mapID - 1) >= m_MapTable.Length)
        {
            return false;
        }

        return m_MapTable[mapID - 1].is_assetbundle;
    }
    
    // Use this for initialization
    void Start()
    {
        // The component exists only to trigger the load; it disables itself afterwards, and the
        // static methods keep working.
        LoadMapTableXML();
        this.enabled = false;
    }
    
    static public void LoadMapTableXML()
    {
        // Reads the TextAsset at Level/MapTable under a Resources folder.
        TextAsset resource = Resources.Load("Level/MapTable") as TextAsset;
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(resource.text);

        XmlNode rootNode = doc.SelectSingleNode(NODE_ROOT);
        XmlNode childNode = null;

        // Each category fills its name array from the data children and its base path from the
        // path attribute.
        childNode = rootNode.SelectSingleNode(NODE_GROUND);
        m_GroundTexture = CreateStringArray(childNode);
        m_BasePathGround = GetAttribute(childNode, ATTR_PATH);
        
        childNode = rootNode.SelectSingleNode(NODE_OBJECT);
        m_ObjectPrefab = CreateStringArray(childNode);
        m_BasePathObject = GetAttribute(childNode, ATTR_PATH);

        childNode = rootNode.SelectSingleNode(NODE_SKY);
        m_SkyPrefab = CreateStringArray(childNode);
        m_BasePathSky = GetAttribute(childNode, ATTR_PATH);
        
        childNode = rootNode.SelectSingleNode(NODE_CLIFF);
        m_CliffPrefab = CreateStringArray(childNode);
        m_BasePathCliff = GetAttribute(childNode, ATTR_PATH);

        childNode = rootNode.SelectSingleNode(NODE_UNDER);
        m_UnderPrefab = CreateStringArray(childNode);
        m_BasePathUnder = GetAttribute(childNode, ATTR_PATH);

        childNode = rootNode.SelectSingleNode(NODE_MAPTABLE);
        m_MapTable = CreateMapTable(childNode);

        resource = null;
        doc = null;
    }

    static string[] CreateStringArray(XmlNode top)
    {
        if (top == null)
        {
            return null;
        }
        
        // Returns null when the element is missing or has no data children, so that category's
        // array stays null.
        XmlNodeList nodeList = top.SelectNodes(NODE_DATA);
        if (nodeList == null || nodeList.Count < 1)
        {
            return null;
        }
        
        int length = nodeList.Count;
        string[] t = new string[length];
        for (int i = 0; i < length; i++)
        {
            t[i] = nodeList[i].InnerText;
        }
        
        return t;        
    }

    static string GetAttribute(XmlNode node, string attrName)
    {
        if (node == null || node.Attributes == null)
        {
            return null;
        }
        
        // Returns null when the attribute is absent, which int.Parse and bool.Parse in
        // CreateMapTable reject.
        XmlNode attrNode = node.Attributes[attrName];
        if (attrNode == null)
        {
            return null;
        }
        
        return attrNode.InnerText;
    }
    
    /// <summary>
    /// マップテーブル生成
    /// </summary>
    static MapTable[] CreateMapTable(XmlNode top)
    {
        if (top == null)
        {
            return null;
        }
        
        XmlNodeList nodeList = top.SelectNodes(NODE_DATA);
        if (nodeList == null || nodeList.Count < 1)
        {
            return null;
        }
        
        int length = nodeList.Count;
        var t = new MapTable[length];

        for (int i = 0; i < length; i++)
        {
            t[i] = new MapTable();
            // int.Parse throws on a missing or non-numeric attribute, so every MapData data
            // element must carry all seven attributes; bool.Parse accepts true or false in any
            // letter case.
            t[i].ground = int.Parse(GetAttribute(nodeList[i], ATTR_GROUND));
            t[i].bg     = int.Parse(GetAttribute(nodeList[i], ATTR_OBJECT));
            t[i].sky    = int.Parse(GetAttribute(nodeList[i], ATTR_SKY));
            t[i].cliff  = int.Parse(GetAttribute(nodeList[i], ATTR_CLIFF));
            t[i].under  = int.Parse(GetAttribute(nodeList[i], ATTR_UNDER));
            t[i].map_type   = (MapTable.E_MAP_TYPE)int.Parse(GetAttribute(nodeList[i], ATTR_TYPE));
            t[i].is_assetbundle = bool.Parse(GetAttribute(nodeList[i], ATTR_ASSETBUNDLE));
        }

        return t;
    }
}
