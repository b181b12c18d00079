using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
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
                    case "screen": foreach (string s in UiHost.ScreenLines(true)) Console.WriteLine("  " + s); break;
                    case "point": UiHost.Point(Point(arg)); Scenes.Frames(1); break;
                    case "click":
                    case "rclick":
                        var button = parts[0] == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right;
                        if (!IsPoint(arg)) { if (!UiHost.ClickLabel(arg, button)) Console.WriteLine("no button: " + arg); }
                        // Where no UI is under the point, the world's input takes the press.
                        else if (!UiHost.ClickAt(Point(arg), button)) EngineHost.PressMouseButton((int)button);
                        Scenes.Frames(1);
                        break;
                    case "drag":
                        string[] d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (!UiHost.Drag(Point(d[0] + " " + d[1]), Point(d[2] + " " + d[3]))) Console.WriteLine("nothing to drag there");
                        Scenes.Frames(1);
                        break;
                    case "world": foreach (string s in World()) Console.WriteLine("  " + s); break;
                    case "key":
                        EngineHost.PressKey(Enum.Parse<KeyCode>(arg, true));
                        Scenes.Frames(1);
                        break;
                    case "type":
                        if (!UiHost.Type(arg)) Console.WriteLine("no input field has the keyboard");
                        Scenes.Frames(1);
                        break;
                    case "event":
                        // The event's values, as the game sends them: whole numbers as ints, x,y,z as a Vector3, the rest
                        // as text. It arrives at the start of the next frame, where a throw in its handler is logged.
                        string[] e = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        object[] values = e.Skip(1).Select(v => int.TryParse(v, out int n) ? n : v.Split(',') is { Length: 3 } xyz && xyz.All(c => float.TryParse(c, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                            ? new Vector3(F(xyz[0]), F(xyz[1]), F(xyz[2])) : (object)v).ToArray();
                        if (!Photon.Pun.PhotonNetwork.InRoom) Console.WriteLine("no room joined: the event is not delivered");
                        else new AsyncOperation(() => Photon.Pun.PhotonNetwork.DeliverEvent(byte.Parse(e[0]), values, 2));
                        Scenes.Frames(1);
                        break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("commands: frames N, wait S, screen, point X Y, click LABEL|X Y, rclick LABEL|X Y, world, drag X1 Y1 X2 Y2, key NAME, type [TEXT], event CODE [VALUE ...], quit"); break;
                }
            }
        }

        // The player and the objects with a collider within 40 units of him, nearest first: the name (an
        // NPC's or an interactable's, else the object's), world position and the screen point of the
        // collider's middle (see Aim), where a click hits it.
        static string[] World()
        {
            Camera cam = Camera.main;
            if (Player.instance == null || cam == null) return new[] { "no world in view" };
            Vector3 p = Player.instance.transform.position;
            string F(float v) => v.ToString("0.#", CultureInfo.InvariantCulture);
            string Line(string name, Vector3 w, Vector3 at)
            {
                Vector3 s = cam.WorldToScreenPoint(at);
                string where = s.z < cam.nearClipPlane ? " (behind the camera)" : s.x < 0 || s.y < 0 || s.x > Screen.width || s.y > Screen.height ? " (off screen)" : "";
                return $"{name} at ({F(w.x)}, {F(w.y)}, {F(w.z)}) screen {F(s.x)} {F(s.y)}{where}";
            }
            float Distance(Collider c) => Vector3.Distance(Vector3.Max(c.bounds.min, Vector3.Min(c.bounds.max, p)), p);
            return new[] { Line("Player", p, p + Vector3.up) }.Concat(UnityEngine.Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && c.gameObject.activeInHierarchy && Distance(c) < 40)
                .OrderBy(Distance)
                .Select(c => Line(c.GetComponentInParent<NPC>()?.npcName ?? c.GetComponentInParent<Interactable>()?.objectName ?? c.name, c.transform.position, Aim(c.bounds)))).ToArray();
            // The middle of the collider, or for what the player stands on, its point under him.
            Vector3 Aim(Bounds b) => b.Contains(new Vector3(p.x, b.center.y, p.z)) ? Vector3.Max(b.min, Vector3.Min(b.max, p)) : b.center;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static bool IsPoint(string s) => s.Split(' ') is { Length: 2 } p && p.All(c => float.TryParse(c, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        static Vector2 Point(string s) { string[] p = s.Split(' ', StringSplitOptions.RemoveEmptyEntries); return new Vector2(F(p[0]), F(p[1])); }
    }
}
