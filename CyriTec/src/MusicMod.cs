/*
 * Loads every file with the music extensions found in rootFolder as an AudioClip and appends all
 * of them to ModManager's playlist through the friend-access instance, so several music mods add
 * up rather than replace each other.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicMod : Mod, GARRETRAFriendSingleton<ModManager>.Friend
{
	public override void activateMod()
	{
		List<string> musicFilenames = ModManager.getMusicFilenames(rootFolder);
		List<AudioClip> clips = new List<AudioClip>();
		List<string>.Enumerator enumerator = musicFilenames.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				string musicFilename = enumerator.Current;
				AudioClip item = ModManager.loadAudioClipFromFile(musicFilename);
				clips.Add(item);
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		GARRETRAFriendSingleton<ModManager>.instance<MusicMod>(this).ModPlaylist.AddRange(clips);
	}
}
