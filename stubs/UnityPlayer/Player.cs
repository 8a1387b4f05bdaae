// The start: plays the Unity player's part (the engine host is not rebuilt). It sets the data folder, builds the
// first scene's root objects as the scene holds them, calls CommandLineScene.InitGame as the first scene does, and
// runs the frame loop in real time until Application.Quit.
using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
    public static class Player
    {
        public static void Main(string[] args)
        {
            Boot(args);
            Engine.Run();
        }

        // Game arguments (+connect ip:port, +password, +port, +outport, -batchmode) reach the game through
        // Environment.GetCommandLineArgs; args here only decides which first-scene objects are built.
        public static void Boot(string[] args)
        {
            string data = Environment.GetEnvironmentVariable("ICEFISHING_DATA");
            if (!string.IsNullOrEmpty(data))
                Engine.DataPath = data;
            bool batch = Array.IndexOf(args, "-batchmode") >= 0;
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);

            // The first scene's roots, in its order. The screen manager object carries the UI event system and the
            // listener; the Game object boots the game's singletons and outlives the first scene.
            new GameObject("ScreenManager", typeof(EventSystem), typeof(StandaloneInputModule), typeof(AudioListener),
                typeof(SoundManager), typeof(ScreenManager));
            var game = new GameObject("Game");
            game.AddComponent<Game>();
            UnityEngine.Object.DontDestroyOnLoad(game);

            if (batch)
            {
                new GameObject("DedicatedServerScreen").AddComponent<DedicatedServerScreen>();
                return;
            }
            // The command-line object with its inactive Android content downloader child (CommandLineScene.Start
            // activates it).
            var cmd = new GameObject("CommandLineScene");
            cmd.SetActive(false);
            var commandLine = cmd.AddComponent<CommandLineScene>();
            var obb = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("DownloadObbExample"), cmd.transform);
            obb.name = "DownloadObbExample";
            obb.SetActive(false);
            commandLine.androidContentDownloader = obb.GetComponent<DownloadObbExample>();
            cmd.SetActive(true);
            commandLine.InitGame();
        }
    }
}
