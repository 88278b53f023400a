/*
 * Loads and saves one SaveData. Awake registers the first instance and reads GameData.xml from the
 * persistent data folder if that file exists, otherwise starting blank. Save overwrites the file
 * with the current data as XML.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class GameData : MonoBehaviour {
	static GameData instance;
	
	public SaveData data;
	
	public static GameData Instance {
		get {
			return instance;
		}
	}
	
	private void Awake() {
		if(instance != null)
			Debug.LogError("Multiple instances");
		else {
			instance = this;
			data = new SaveData();
			if(File.Exists(FilePath())) {
				using (FileStream file = File.OpenRead(FilePath()))
					data = (SaveData) new XmlSerializer(typeof(SaveData)).Deserialize(file);
			}
		}
	}
	
	public void Save() {
		using (FileStream file = File.Create(FilePath()))
			new XmlSerializer(typeof(SaveData)).Serialize(file, data);
	}
	
	string FilePath() {
		return Path.Combine(Application.persistentDataPath, "GameData.xml");
	}
}

public class SaveData {
	public int timeExtenderMaster;
	public int arcadeCount;
}
