// Stand-in for Plugin.SimpleAudioPlayer (not served here): loads a sound from the app's asset folder
// (or the path as given) and "plays" it by printing `[device] play <name>`.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static AudioPlayerStandIn Current { get; } = new AudioPlayerStandIn();
    }

    public class AudioPlayerStandIn
    {
        // The folder the app unpacks its downloaded assets into.
        static readonly string AssetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "asset");

        string loaded;

        public bool Load(string fileName)
        {
            loaded = null;
            var inAssets = Path.Combine(AssetFolder, fileName);
            if (File.Exists(inAssets))
                loaded = inAssets;
            else if (File.Exists(fileName))
                loaded = fileName;
            return loaded != null;
        }

        public void Play()
        {
            if (loaded != null)
                Console.WriteLine("[device] play " + Path.GetFileName(loaded));
        }
    }
}
