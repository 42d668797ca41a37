using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// The start while the program's core (AppFramework and the scenes' classes) is not in the build yet:
    /// an empty scene 0. Program.cs and Scenes.cs take its place when it is.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Engine.Reset();
            SceneManager.AddSceneBuilder(0, "AppFramework", () => { });
            SceneManager.LoadScene(0);
            Engine.Run(1f);
            Console.WriteLine("scene 0 loaded");
        }
    }
}
