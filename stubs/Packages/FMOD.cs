// Stand-in for the FMOD sound package, written for this project's build: there is no sound device, so
// each sound prints the event it plays.
using System;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static void PlayOneShot(string path, Vector3 position = default) => Console.WriteLine("[sound] " + path);
        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance(path);
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventInstance
    {
        private readonly string path;
        internal EventInstance(string path) { this.path = path; }
        public void start() => Console.WriteLine("[sound] start " + path);
        public void stop(STOP_MODE mode) => Console.WriteLine("[sound] stop " + path);
        public void release() { }
    }
}
