using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.DynamicLinks;
using Firebase.Messaging;
using Newtonsoft.Json.Linq;
using Sfs2X.StandIn;
using StandIn.Web;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The start: starts the server stand-ins, registers the scenes, loads scene 0 and runs frames on the simulated
    /// clock while it reads commands from standard input, one a line:
    ///   wait SECONDS | call OBJECT METHOD [ARGS] | type OBJECT TEXT | server CMD JSON | server requests |
    ///   server drop | server chat NAME TEXT | server buddies NAME[:off] ... | server online|offline NAME |
    ///   server buddymessage NAME JSON | server messages | web PATH ANSWER | web requests | facebook WHAT ANSWER |
    ///   firebase push JSON | firebase link URL | firebase verify EMAIL | show | quit
    /// With no input it runs AppFramework to the welcome screen and shows it.
    /// </summary>
    public static class Program
    {
        private const float StartSeconds = 10f;

        public static WebServer Web { get; private set; }

        public static void Main(string[] args)
        {
            Start();
            string line = Console.ReadLine();
            if (line == null)
            {
                Engine.Run(StartSeconds);
                Show(Console.Out);
            }
            // the run ends when the game quits, as the app would
            while (line != null && Execute(line, Console.Out) && !Application.QuitRequested)
            {
                line = Console.ReadLine();
            }
            Web.Stop();
        }

        /// <summary>Starts the stand-ins and loads scene 0 (the first frame builds it).</summary>
        public static void Start()
        {
            Engine.Reset();
            GameServer.Reset();
            if (Web == null)
            {
                Web = WebServer.Start();
            }
            Web.Reset();
            Scenes.Register(Web.BaseUrl);
            SceneManager.LoadScene(0);
        }

        /// <summary>Runs one command line; false when it is quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "wait":
                        Engine.Run(Convert.ToSingle(rest, System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "call":
                        Call(words[1], words.Length > 2 ? words[2] : string.Empty, output);
                        break;
                    case "type":
                        Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                        break;
                    case "server":
                        Server(words[1], words.Length > 2 ? words[2] : "{}", output);
                        break;
                    case "web" when words[1] == "requests":
                        Web.Requests.ForEach(request => output.WriteLine("> " + request));
                        break;
                    case "web":
                        Web.SetAnswer(words[1], words.Length > 2 ? words[2] : string.Empty);
                        break;
                    case "facebook":
                        Facebook.Unity.FB.SetAnswer(words[1], words.Length > 2 ? words[2] : string.Empty);
                        break;
                    case "firebase":
                        Firebase(words[1], words.Length > 2 ? words[2] : string.Empty);
                        break;
                    case "show":
                        Show(output);
                        break;
                    case "quit":
                        return false;
                    default:
                        output.WriteLine("> unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("> " + line.Trim() + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            return true;
        }

        #region Commands

        /// <summary>Calls a public method on one of the object's components, the arguments converted to its parameters.</summary>
        private static void Call(string objectName, string methodAndArgs, TextWriter output)
        {
            GameObject target = Find(objectName);
            string[] parts = methodAndArgs.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            List<string> args = parts.Length > 1 ? Words(parts[1]) : new List<string>();
            foreach (Component component in target.GetComponents<Component>())
            {
                MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == parts[0] && m.GetParameters().Count(p => !p.IsOptional) <= args.Count)
                    .OrderBy(m => Math.Abs(m.GetParameters().Length - args.Count)).FirstOrDefault();
                if (method == null)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                if (args.Count > parameters.Length && parameters.Length > 0)
                {
                    // the last parameter takes the rest of the line
                    args[parameters.Length - 1] = string.Join(" ", args.Skip(parameters.Length - 1));
                }
                object[] values = parameters.Select((p, i) => i < args.Count ? ToType(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                object result = method.Invoke(component, values);
                if (result != null)
                {
                    output.WriteLine("> " + result);
                }
                return;
            }
            throw new MissingMethodException(objectName + " has no public method " + parts[0] + " taking " + args.Count + " argument(s)");
        }

        private static void Server(string what, string json, TextWriter output)
        {
            switch (what)
            {
                case "requests":
                    foreach (Sfs2X.StandIn.RecordedRequest request in GameServer.Requests)
                    {
                        output.WriteLine("> " + request);
                    }
                    break;
                case "messages":
                    foreach (RecordedMessage sent in GameServer.Messages)
                    {
                        output.WriteLine("> " + sent);
                    }
                    break;
                case "drop":
                    GameServer.DropConnections();
                    break;
                case "chat":
                    // server chat NAME TEXT: a user in the room writes in public (the game's data: name and avatar)
                    string[] chat = json.Split(' ', 2);
                    GameServer.SendPublicMessage(chat[0], chat.Length > 1 ? chat[1] : string.Empty,
                        Sfs2X.Entities.Data.SFSObject.NewFromJsonData("{\"MSN\":\"" + chat[0] + "\",\"MSI\":\"" + chat[0] + "\"}"));
                    break;
                case "buddies":
                    // server buddies NAME[:off] ...: the buddy list the server sends after a login
                    foreach (string buddy in json.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        GameServer.AddBuddy(buddy.Split(':')[0], !buddy.EndsWith(":off"));
                    }
                    GameServer.SendBuddyListInit();
                    break;
                case "online":
                case "offline":
                    GameServer.SetBuddyOnline(json, what == "online");
                    break;
                case "buddymessage":
                    // server buddymessage NAME JSON: a buddy's message with its data (a game invitation: GP1 2, GP2 battle, GP3 bet)
                    string[] message = json.Split(' ', 2);
                    GameServer.SendBuddyMessage(message[0], string.Empty, Sfs2X.Entities.Data.SFSObject.NewFromJsonData(message[1]));
                    break;
                default:
                    GameServer.SendExtensionResponse(what, json);
                    break;
            }
        }

        private static void Firebase(string what, string value)
        {
            switch (what)
            {
                case "push":
                    // firebase push JSON: a push message as Firebase sends it, {"notification":{"title","body"},"data":{"Action",...}}
                    JObject push = JObject.Parse(value);
                    FirebaseMessaging.Deliver(new FirebaseMessage
                    {
                        Notification = push["notification"]?.ToObject<FirebaseNotification>(),
                        Data = push["data"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>()
                    });
                    break;
                case "link":
                    // firebase link URL: the app is opened through a link
                    DynamicLinks.Deliver(new Uri(value));
                    break;
                case "verify":
                    // firebase verify EMAIL: the user opens the link of the verification e-mail sent to that address
                    global::Firebase.Auth.FirebaseAuth.OpenVerificationLink(value);
                    break;
                default:
                    throw new ArgumentException("unknown firebase command " + what);
            }
        }

        /// <summary>Prints every active object that shows something, by path.</summary>
        public static void Show(TextWriter output)
        {
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            {
                Show(root, output);
            }
        }

        private static void Show(Transform t, TextWriter output)
        {
            string state = StateOf(t.gameObject);
            if (state != null)
            {
                output.WriteLine(PathOf(t) + ": " + state);
            }
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                {
                    Show(child, output);
                }
            }
        }

        private static string StateOf(GameObject go)
        {
            var shown = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Behaviour b when !b.enabled:
                        break;
                    case Text text when text.text != string.Empty:
                        shown.Add("\"" + text.text + "\"");
                        break;
                    case TMP_Text text when text.text != string.Empty:
                        shown.Add("\"" + text.text + "\"");
                        break;
                    case InputField input:
                        shown.Add("input \"" + input.text + "\"");
                        break;
                    case Toggle toggle:
                        shown.Add(toggle.isOn ? "toggle on" : "toggle off");
                        break;
                    case Slider slider:
                        shown.Add("slider " + slider.value);
                        break;
                    case Image image when image.sprite != null:
                        shown.Add("image " + image.sprite.name + (image.fillAmount < 1f ? " " + image.fillAmount.ToString("0.##") : string.Empty));
                        break;
                    case Button _:
                        shown.Add("button");
                        break;
                }
            }
            return shown.Count == 0 ? null : string.Join(", ", shown);
        }

        #endregion

        #region Helpers

        /// <summary>An active object by its path ("A/B/C"), the end of its path ("B/C") or its name.</summary>
        public static GameObject Find(string nameOrPath)
        {
            Transform[] active = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy).ToArray();
            Transform found = active.FirstOrDefault(t => PathOf(t) == nameOrPath)
                ?? active.FirstOrDefault(t => PathOf(t).EndsWith("/" + nameOrPath))
                ?? active.FirstOrDefault(t => t.name == nameOrPath);
            if (found == null)
            {
                throw new ArgumentException("no active object " + nameOrPath);
            }
            return found.gameObject;
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>Words split at spaces; "a quoted text" is one word.</summary>
        private static List<string> Words(string text)
        {
            var words = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == ' ')
                {
                    i++;
                    continue;
                }
                bool quoted = text[i] == '"';
                int end = quoted ? text.IndexOf('"', i + 1) : text.IndexOf(' ', i);
                end = end < 0 ? text.Length : end;
                words.Add(quoted ? text.Substring(i + 1, end - i - 1) : text.Substring(i, end - i));
                i = end + 1;
            }
            return words;
        }

        private static object ToType(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }
            if (type == typeof(UnityEngine.EventSystems.PointerEventData))
            {
                // a pointer on a screen point ("x,y") or on the named object's, as Unity's event system hands it to a pointer handler
                string[] xy = value.Split(',');
                Vector3 point = xy.Length == 2 ? new Vector3(Convert.ToSingle(xy[0], System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToSingle(xy[1], System.Globalization.CultureInfo.InvariantCulture)) : Find(value).transform.position;
                return new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = point, pressPosition = point };
            }
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
