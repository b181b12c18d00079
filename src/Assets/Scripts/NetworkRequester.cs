using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts
{
    /// <summary>
    /// Posts bug reports, feedback and analytics lines to the game's backend, beside the save and
    /// log uploads of SendSaveToDevs. Each request runs as a coroutine on this component.
    /// </summary>
    public class NetworkRequester : MonoBehaviour
    {
        public static NetworkRequester instance;

        private const string BugReportUrl = "https://game-backend.example/SendBugReport/SendBugReport.php";
        private const string AnalyticsUrl = "https://game-backend.example/SendAnalytics/SendAnalytics.php";

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// report is the full text (with the upload links and game state), message what the player
        /// typed; the player is told in chat whether it arrived.
        /// </summary>
        public void SendBugReport(string report, string message)
        {
            WWWForm form = new WWWForm();
            form.AddField("report", report);
            form.AddField("message", message);
            StartCoroutine(Send(BugReportUrl, form, true));
        }

        /// <summary>
        /// One dash-separated line, e.g. "questupdate-12-3-5400", sent with the player id and the
        /// game version.
        /// </summary>
        public void SendAnalytics(string data)
        {
            WWWForm form = new WWWForm();
            form.AddField("playerId", PlayerPrefs.GetString("CBUID"));
            form.AddField("version", GameHandler.GameVersion ?? "");
            form.AddField("data", data);
            StartCoroutine(Send(AnalyticsUrl, form, false));
        }

        IEnumerator Send(string url, WWWForm form, bool tellPlayer)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                yield return www.SendWebRequest();

                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("Request to " + url + " failed: " + www.error);
                    if (tellPlayer)
                        UI_Chatbox.instance.AddChatMessage("Failed to send report: " + www.error, UI_Chatbox.MessageType.system);
                }
                else if (tellPlayer)
                {
                    UI_Chatbox.instance.AddChatMessage("Report sent, thank you!", UI_Chatbox.MessageType.system);
                }
            }
        }
    }
}
