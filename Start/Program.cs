using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The host: registers the scenes, loads "MainMenu" and runs frames. Commands on standard
    /// input stand in for the screen, mouse and keyboard (see README).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The editor's two tools: print their result and exit.
            if (args.Length > 0 && args[0] == "wordcount") { Console.WriteLine(XMLWordCounter.CountWordsInXML()); return; }
            if (args.Length > 0 && args[0] == "datalists") { Console.Write(Tools.DataLists()); return; }
            Scenes.Register();
            SceneManager.LoadScene("MainMenu");
            Scenes.Frames(2);
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(' ', 2);
                string arg = parts.Length > 1 ? parts[1] : "";
                switch (parts[0])
                {
                    case "": break;
                    case "frames": Scenes.Frames(int.Parse(arg)); break;
                    case "wait": Scenes.Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Scenes.FrameLength)); break;
                    case "screen": foreach (string s in UiHost.ScreenLines()) Console.WriteLine("  " + s); break;
                    case "click":
                        if (!UiHost.ClickLabel(arg)) Console.WriteLine("no button: " + arg);
                        Scenes.Frames(1);
                        break;
                    case "key":
                        EngineHost.PressKey(Enum.Parse<KeyCode>(arg, true));
                        Scenes.Frames(1);
                        break;
                    case "type":
                        if (!UiHost.Type(arg)) Console.WriteLine("no input field has the keyboard");
                        Scenes.Frames(1);
                        break;
                    case "event":
                        // The event's values, as the game sends them: whole numbers as ints, the rest as text.
                        string[] e = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        object[] values = e.Skip(1).Select(v => int.TryParse(v, out int n) ? (object)n : v).ToArray();
                        if (!Photon.Pun.PhotonNetwork.DeliverEvent(byte.Parse(e[0]), values, 2)) Console.WriteLine("no room joined: the event is not delivered");
                        Scenes.Frames(1);
                        break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("commands: frames N, wait S, screen, click LABEL, key NAME, type TEXT, event CODE [VALUE ...], quit"); break;
                }
            }
        }
    }
}
