/*
 * Unity component that writes the text 1 to test.bin in the project data folder when it starts. It
 * also offers static helpers that save or load any object graph through BinaryFormatter.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class belvarexTest : MonoBehaviour {
	public TextAsset texts;
	// Use this for initialization
	void Start () {
		var sw = new  StreamWriter( Application.dataPath + "/test.bin");
		// StreamWriter.Write(int) writes the number's text form, not binary bytes.
		sw.Write( 1 );
		sw.Close();
	}

	/// <summary>
	/// バイナリファイルから読み込み
	/// </summary>
	/// <returns>読み込んだデータ</returns>
	public static object LoadFromBinaryFile( string path )
	{
		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
		BinaryFormatter bf = new BinaryFormatter();
		object obj = bf.Deserialize(fs);
		fs.Close();

		return obj;
	}
 
	/// <summary>
	/// バイナリファイルに保存
	/// </summary>
	/// <param name="obj">保存したいオブジェクト</param>
	/// <param name="path">保存先のファイルパス</param>
	public static void SaveToBinaryFile( object obj, string path )
	{
		FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(fs, obj);
		fs.Close();
	}
}
