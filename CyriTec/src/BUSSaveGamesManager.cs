/*
 * Reads and writes company save files in a Saves/Games folder beside the application data folder.
 * Each file starts with a four-byte header length, followed by the serialized
 * CompanySaveGameHeader and then the compressed CompanySaveGame. saveToFile builds that layout.
 * The load methods read the raw bytes, split off the header, and either return the header alone or
 * decompress the body. A name with or without the .save extension resolves to the same path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BUSSaveGamesManager
{
   const string _savesExtension=".save";
   static string _savesPath=null;

   public Company.CompanyData compData;
   public string companyOnlineID;

   /// <summary>
   /// Returns null when the file is missing, is too short for its declared header, or has a header
   /// that fails to deserialize.
   /// </summary>
   public static CompanySaveGameHeader loadSaveGameHeader(string saveName)
   {
      CompanySaveGameHeader header=null;
      byte[] fileData=loadFromFile(saveName,false);
      if(fileData != null)
         extractSaveAndHeader(fileData,out header);
      return header;
   }

   /// <summary>
   /// ignoreMissing only silences the error log for an absent file; the result is null either way.
   /// </summary>
   public static CompanySaveGame loadSaveGame(string saveName,bool ignoreMissing=false)
   {
      CompanySaveGame result=null;
      byte[] bytes=loadSaveGameBytes(saveName,ignoreMissing);
      if(bytes != null)
      {
         result=deserializeSave(bytes);
         if(result == null)
            Debug.LogError("Deserializing save failed!");
      }
      return result;
   }

   /// <summary>
   /// Copies to the full path plus the suffix, so Foo with suffix .bak becomes Foo.save.bak,
   /// replacing any existing copy. A missing source is ignored.
   /// </summary>
   public static void cloneSaveFile(string saveName,string suffix)
   {
      string savePath=getSavePath(saveName);
      if(System.IO.File.Exists(savePath))
         System.IO.File.Copy(savePath,savePath+suffix,true);
   }

   public static void deleteSaveGame(string saveName)
   {
      if(existsSave(saveName))
         ES2.Delete(getSavePath(saveName));
      else
         Debug.LogError(string.Format("Savegame {0} does not exists!",saveName));
   }

   public static bool saveToFile(CompanySaveGame saveGame)
   {
      // A save whose company bans the local Steam user is never written.
      if(saveGame.companyData.isBanned(SteamManager.inst.getSteamID()))
      {
         Debug.LogWarning("Local player banned, won't save to file!");
         return false;
      }

      byte[] encodedData=null;
      // Serialization and write errors are logged and reported as false instead of being thrown.
      try{
         encodedData=addSaveGameHeader(serializeSave(saveGame),saveGame);
         ES2.SaveRaw(encodedData,getSavePath(saveGame.companyData.name));
      }catch(System.Exception e)
      {
         Debug.LogException(e);
         return false;
      }

      return true;
   }

   static byte[] addSaveGameHeader(byte[] data,CompanySaveGame state)
   {
      // Without a state, the body is returned with no length prefix or header.
      if(state == null)
      {
         Debug.LogError("No GameState was provided to addGameStateHeader!");
         return data;
      }
      byte[] headerSerialized=GARRETRASerializer.Serialize(new CompanySaveGameHeader(state),true);
      int headerLength=headerSerialized.Length;
      byte[] headerLengthData=BitConverter.GetBytes(headerLength);

      // With a 100-byte header and a 5000-byte body, the result is 5104 bytes: the length at 0,
      // the header at 4 and the body at 104.
      byte[] resultData=new byte[4+headerLength+data.Length];
      headerLengthData.CopyTo(resultData,0);
      headerSerialized.CopyTo(resultData,4);
      data.CopyTo(resultData,4+headerLength);

      return resultData;
   }

   public static byte[] serializeSave(CompanySaveGame saveGame)
   {
      if(saveGame == null)
         return null;
      return GARRETRASerializer.SerializeAndCompress(saveGame);
   }

   public static CompanySaveGame deserializeSave(byte[] byteArray)
   {
      if(byteArray == null)
         return null;
      return GARRETRASerializer.DeserializeCompressed<CompanySaveGame>(byteArray);
   }

   public static string getSavesPath()
   {
      // Computed on first use and then cached.
      if(_savesPath == null)
         _savesPath=Application.dataPath+"/../Saves/Games/";
      return _savesPath;
   }

   public static string getSavePath(CompanySaveGame state)
   {
      return getSavePath(state.companyData.name);
   }

   public static string getSavePath(string saveName)
   {
      if(saveName.EndsWith(_savesExtension))
      {
         return getSavesPath()+saveName;
      }
      else
         return getSavesPath()+saveName+_savesExtension;
   }

   public static bool existsSave(string saveName)
   {
      // An empty name is rejected before any path is built.
      if(saveName.Equals(string.Empty))
         return false;
      return ES2.Exists(getSavePath(saveName));
   }

   public static byte[] loadSaveGameBytes(string saveName,bool ignoreMissing)
   {
      return removeSaveGameHeader(loadFromFile(saveName,ignoreMissing));
   }

   static byte[] loadFromFile(string saveName,bool ignoreMissing)
   {
      if(existsSave(saveName))
         return ES2.LoadRaw(getSavePath(saveName));
      if(!ignoreMissing)
         Debug.LogError("SaveGame <"+saveName+"> doesn't exist!");
      return null;
   }

   static byte[] removeSaveGameHeader(byte[] data)
   {
      if(data != null)
      {
         CompanySaveGameHeader header;
         return extractSaveAndHeader(data,out header);
      }
      return null;
   }

   static byte[] extractSaveAndHeader(byte[] data,out CompanySaveGameHeader header)
   {
      header=null;
      int headerLength=BitConverter.ToInt32(data,0);
      // A file too short for its declared header yields null, with header also null.
      if(data.Length < 4+headerLength)
         return null;
      byte[] headerData=new byte[headerLength];
      Array.Copy(data,4,headerData,0,headerLength);
      // A header that fails to deserialize leaves header null, but the body is still returned, so
      // such a save can still be loaded.
      try{
         header=GARRETRASerializer.Deserialize<CompanySaveGameHeader>(headerData,true);
      }catch
      {
         header=null;
      }

      int dataLength=data.Length-headerLength-4;
      byte[] resultData=new byte[dataLength];
      Array.Copy(data,4+headerLength,resultData,0,dataLength);
      return resultData;
   }
}
