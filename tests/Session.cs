using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the program as the player starts it (its scenes, stand-ins and commands) and reads what it shows.
    /// </summary>
    public abstract class Session : IDisposable
    {
        protected Session()
        {
            FreshApp();
            Player.Program.Start();
        }

        /// <summary>
        /// A fresh app start: the engine, the stand-ins' state and the game's statics are forgotten, and the settings a
        /// test class may give (platform, prefs file) are cleared; a class that needs one sets it after construction.
        /// </summary>
        public static void FreshApp()
        {
            // Environment variables are process-wide; a platform or prefs file set by an earlier
            // test class would otherwise still be in force.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", null);
            Engine.Reset();
            Sfs2X.StandIn.GameServer.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            Firebase.Auth.FirebaseAuth.ResetStandIn();
            Facebook.Unity.FB.ResetStandIn();
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            // the purchase manager keeps its store in statics
            foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
            {
                // The fields are private statics, so they are reached by reflection. A renamed
                // field makes GetField return null and this line throw.
                typeof(JalraNix.Addons.UnityPurchaseManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        /// <summary>Game code threw nowhere (Unity would have logged it and gone on).</summary>
        public virtual void Dispose()
        {
            // Web is reset before the assertion, so it is reset even when the assertion fails.
            Player.Program.Web.Reset();
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>Runs player commands, one a line; returns what they printed. A command that fails fails the test.</summary>
        protected string Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines)
            {
                // Marks where this line's output begins, so the checks below see only what this
                // command printed.
                int start = output.GetStringBuilder().Length;
                Player.Program.Execute(line, output);
                string printed = output.ToString().Substring(start);
                // a failure prints "> LINE: message"; a call's result prints "> value"
                Assert.DoesNotContain("> " + line.Trim() + ":", printed);
                Assert.DoesNotContain("> unknown command", printed);
            }
            return output.ToString();
        }

        /// <summary>Every active object that shows something, as the player's show command prints it.</summary>
        protected string Shown()
        {
            var output = new StringWriter();
            Player.Program.Show(output);
            return output.ToString();
        }
    }
}
