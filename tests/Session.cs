using System;
using System.IO;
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
            Player.Program.Start();
        }

        public virtual void Dispose()
        {
            Player.Program.Web.Reset();
        }

        /// <summary>Runs player commands, one a line; returns what they printed. A command that fails fails the test.</summary>
        protected string Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines)
            {
                Player.Program.Execute(line, output);
            }
            string printed = output.ToString();
            Assert.DoesNotContain("\n> " + "call", "\n" + printed);
            return printed;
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
