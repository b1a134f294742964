// Stand-in for the MasterAudio plug-in (the plug-in is not available here).
// A device stand-in: there is no sound; it records and prints what it is asked to play, stop, mute, fade and set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MasterAudio
{
	public static readonly List<string> History = new List<string>();
	public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();
	public static bool IsMuted { get; private set; }

	static MasterAudio()
	{
		EngineHost.Resetting += () =>
		{
			History.Clear();
			BusVolumes.Clear();
			IsMuted = false;
		};
	}

	public static void PlaySound(string sType, float volumePercentage = 1f)
	{
		Record("play " + sType + (volumePercentage != 1f ? " at " + volumePercentage : string.Empty) + (IsMuted ? " (muted)" : string.Empty));
	}

	public static void StopEverything()
	{
		Record("stop everything");
	}

	public static void MuteEverything()
	{
		IsMuted = true;
		Record("mute everything");
	}

	public static void UnmuteEverything()
	{
		IsMuted = false;
		Record("unmute everything");
	}

	public static void FadeOutAllOfSound(string sType, float fadeTime)
	{
		Record("fade out " + sType + " over " + fadeTime + " s");
	}

	public static void SetBusVolumeByName(string busName, float newVolume)
	{
		BusVolumes[busName] = newVolume;
		Record("bus " + busName + " volume " + newVolume);
	}

	static void Record(string what)
	{
		History.Add(what);
		Console.WriteLine("[audio] " + what);
	}
}
