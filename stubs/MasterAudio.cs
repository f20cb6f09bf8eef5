// Stand-in for the MasterAudio plug-in: no sound is made; sounds played while bus "sfx" is unmuted are recorded,
// and the current playlist, its pause state and the mute state of buses and playlists are kept.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
	public static readonly List<string> played = new List<string>();
	public static string playlist;
	public static bool playlistPaused;
	static readonly HashSet<string> mutedBuses = new HashSet<string>();
	static bool playlistsMuted;
	const string SoundBus = "sfx"; // every sound of the game is on this bus

	public static void PlaySound(string sound) { if (!mutedBuses.Contains(SoundBus)) played.Add(sound); }
	public static void PausePlaylist() { playlistPaused = true; }
	public static void ResumePlaylist() { playlistPaused = false; }
	public static void ChangePlaylistByName(string playlist, bool start) { MasterAudio.playlist = playlist; playlistPaused = !start; }
	// Recorded sounds do not go on playing, so a group has nothing to pause.
	public static void PauseSoundGroup(string group) { }
	public static bool PlaylistsMuted { get { return playlistsMuted; } set { playlistsMuted = value; } }
	public static void MuteBus(string bus) { mutedBuses.Add(bus); }
	public static void UnmuteBus(string bus) { mutedBuses.Remove(bus); }
}
