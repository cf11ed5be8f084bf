/*
 * Holds build flags on the shared data object, set from command-line switches.
 */
using UnityEngine;
using System;

public class BUSBuildSettings : GARRETRADataObject<BUSBuildSettings>
{
   public bool devBuild;
   public bool gcVersion;
   public bool noAchievements;

   /// <summary>
   /// Splits the command line on spaces and sets a flag only for an exact, case-sensitive token
   /// such as -devBuild; a missing switch sets its flag to false.
   /// </summary>
   public static void parseCmdArguments()
   {
      string[] args=Environment.CommandLine.Split(' ');
      data.devBuild=Array.Exists(args, x => x == "-devBuild");
      data.gcVersion=Array.Exists(args,x => x == "-gcVersion");
      data.noAchievements=Array.Exists(args,x => x == "-noAchievements");
      Debug.Log(data);
   }

   public override string ToString()
   {
      string str="BUSBuildSettings:\n";
      str+="DevBuild "+devBuild+"\n";
      str+="GamesCom "+gcVersion+"\n";
      return str;
   }
}
