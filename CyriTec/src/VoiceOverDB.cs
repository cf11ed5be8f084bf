using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Collections.ObjectModel;
using System.IO;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class VoiceOverDB : ScriptableObject, ISerializationCallbackReceiver
{
    private static VoiceOverDB instance;

    [SerializeField]
    string voiceOverPath = "Assets/_game_/GameAudio/Resources/VoiceOver";
    [SerializeField]
    List<LanguageCode> voiceOverLangCodes = new List<LanguageCode>();

    [HideInInspector]
    [SerializeField]
    private List<SerializeableKeyList> voiceDatabaseSerializable = new List<SerializeableKeyList>();

    ReadOnlyCollection<SerializeableKeyList> readOnlyVersion;


    public Dictionary<LanguageCode, Dictionary<string, List<int>>> voiceDatabase = new Dictionary<LanguageCode, Dictionary<string, List<int>>>();

    public static VoiceOverDB Instance {
        get {
            if(instance == null) {
                instance = Resources.Load("VoiceOVerDB") as VoiceOverDB;
            }
            return instance;
        }
    }

    public ReadOnlyCollection<SerializeableKeyList> DBList {
        get {
            if(readOnlyVersion == null) {
                readOnlyVersion = voiceDatabaseSerializable.AsReadOnly();
            }
            return readOnlyVersion;
        }
    }

    public void OnBeforeSerialize() {
        voiceDatabaseSerializable.Clear();
        foreach(var languageEntry in voiceDatabase) {
            foreach(var keyEntry in languageEntry.Value) {
                voiceDatabaseSerializable.Add(new SerializeableKeyList(languageEntry.Key, keyEntry.Key, keyEntry.Value));
            }
        }
    }

    public void OnAfterDeserialize() {
        voiceDatabase.Clear();
        foreach(var item in voiceDatabaseSerializable) {
            if(!voiceDatabase.ContainsKey(item.lang)) {
                voiceDatabase[item.lang] = new Dictionary<string, List<int>>();
            }
            voiceDatabase[item.lang][item.key] = item.values;
        }
    }

    [System.Serializable]
    public class SerializeableKeyList
    {

        public LanguageCode lang;
        public string key;
        public List<int> values;
        private string indizes;

        public SerializeableKeyList(LanguageCode lang, string key, List<int> values) {
            this.lang = lang;
            this.key = key;
            this.values = values;
            if(values != null && values.Count > 0) {
                indizes = string.Empty;
                for(int i = 0; i < values.Count; i++) {
                    indizes += values[i] + (i < values.Count - 1 ? ", " : string.Empty);
                }
            }
        }

        public override string ToString() {
            return lang + "/" + key + ": " + indizes;
        }
    }


    public void fillVoiceOverDB() {
        foreach(var code in voiceOverLangCodes) {
           
            voiceDatabase[code] = new Dictionary<string, List<int>>();
            string[] fileNames = Directory.GetFiles(voiceOverPath + "/" + code + "/");

            int integerValue = -1;
            
            foreach(string file in fileNames) {
                if(file.EndsWith(".meta")) {
                    continue;
                }
                string fileName = Path.GetFileNameWithoutExtension(file);
                string suffix = fileName.Substring(fileName.Length - 1);

                if(Int32.TryParse(suffix, out integerValue)) {
                    string baseFileName = fileName.Substring(0, fileName.Length - 2);
                    if(!voiceDatabase[code].ContainsKey(baseFileName)) {
                        voiceDatabase[code][baseFileName] = new List<int>();
                    }
                    voiceDatabase[code][baseFileName].Add(integerValue);
                }
            }
        }
    }

}
