/*
 * Static coroutines that post a save string, a log string or a JPEG screenshot as form data to web
 * endpoints. Callers must run them with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SendSaveToDevs : MonoBehaviour
{
    private static string url = "https://game-backend.example/SendSave/SendSave.php";
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Sends the name as the form field "title" and the content as "inputString", then reports
    /// success or the request error in the chat box.
    /// </summary>
    public static IEnumerator SendSave(string saveName, string testString)
    {

        WWWForm form = new WWWForm();
        form.AddField("inputString", testString);
        form.AddField("title", saveName);

        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();
        if (www.result == UnityWebRequest.Result.Success)
            UI_Chatbox.instance.AddChatMessage("Save file successfully sent!", UI_Chatbox.MessageType.system);
        else
            UI_Chatbox.instance.AddChatMessage("Failed to send save file: " + www.error, UI_Chatbox.MessageType.system);
    }

    public static IEnumerator SendLogs(string saveName, string testString)
    {
        WWWForm form = new WWWForm();
        form.AddField("inputString", testString);
        form.AddField("title", saveName);

        // Uses the same form fields as SendSave, but gives no chat feedback either way.
        UnityWebRequest www = UnityWebRequest.Post("https://game-backend.example/SendLogs/SendLogs.php", form);
        yield return www.SendWebRequest();
    }

    public static IEnumerator CaptureAndUploadScreenshot(string guid)
    {
        // Waits for the end of the frame so the capture holds the finished rendered frame.
        yield return new WaitForEndOfFrame();

        Texture2D screenImage = ScreenCapture.CaptureScreenshotAsTexture();
        // Copies the pixels into an RGB24 texture with no mipmaps, sized to the screen, before
        // encoding.
        Texture2D temp = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        temp.SetPixels(screenImage.GetPixels());
        temp.Apply();
        screenImage = temp;

        // JPEG quality 40; the texture is destroyed once the bytes exist, since only the bytes are
        // uploaded.
        byte[] imageBytes = screenImage.EncodeToJPG(40);
        Destroy(screenImage);

        WWWForm form = new WWWForm();
        form.AddBinaryData("screenshot", imageBytes, "screenshot.jpg", "image/jpg");
        form.AddField("guid", guid);

        string url = "https://game-backend.example/SendScreenshot/SendScreenshot.php";
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
                UI_Chatbox.instance.AddChatMessage("Error uploading screenshot: " + www.error, UI_Chatbox.MessageType.system);
            else
                UI_Chatbox.instance.AddChatMessage("Screenshot uploaded successfully!", UI_Chatbox.MessageType.system);
        }
    }
}
