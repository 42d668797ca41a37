using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// The start: registers the scenes with the engine stand-in, loads scene 0 and runs frames.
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
