/*
 * Shows a small connection-status icon in the HUD's top-right corner and refreshes it once a
 * second from Photon's client state. Start builds the container and icon, then schedules Check,
 * which maps the state to a label, adds server notes to the hover text and colours the icon; when
 * online play is off the icon is hidden.
 */
using LUI;
using Photon.Pun;
using UnityEngine;

public class UI_HUDConnectionStatus : MonoBehaviour
{
    private LUI_Image online_image_connectionStatus;

    private LUIRect container;

    private void Start()
    {
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("ConnectionStatus");
        online_image_connectionStatus = LUI_Core.instance.AddImage("Options/connectionStatus", Position.topRight, Position.topRight, new Vector2(-5f, -5f), new Vector2(25f, 25f), container);
        // Check is found by name, so renaming it silently stops the updates; the first call comes
        // after one second.
        InvokeRepeating("Check", 1f, 1f);
    }

    private void Check()
    {
        if (OnlineOptions.instance.options.enableOnline > 0)
        {
            // Only three states get friendly labels; any other, such as
            // "ConnectingToMasterServer", is shown under its raw enum name and coloured yellow.
            string text = PhotonNetwork.NetworkClientState.ToString();
            if (text == "Joined")
            {
                text = "Connected";
            }

            if (text == "PeerCreated")
            {
                text = "Disconnected";
            }

            if (text == "JoinedLobby")
            {
                text = "In queue...";
            }

            string text2 = "";
            if (NetworkHandler.instance.serverStatus != "")
            {
                text2 = "\nInformation: " + NetworkHandler.instance.serverStatus;
            }

            if (!NetworkHandler.instance.onlineEnabled)
            {
                text2 += "\nOnline mode temporarily disabled";
            }

            if (text == "Connected")
            {
                // The room name is read only here, once the client state was "Joined".
                Utils.AddUIMouseHover("Connection status: Connected to server " + PhotonNetwork.CurrentRoom.Name + text2, online_image_connectionStatus);
            }
            else
            {
                Utils.AddUIMouseHover("Connection status: " + text + text2, online_image_connectionStatus);
            }

            online_image_connectionStatus.SetActive(true);
            if (text == "Disconnected")
            {
                online_image_connectionStatus.SetImageColor(Color.red);
            }
            else if (text == "Connected")
            {
                online_image_connectionStatus.SetImageColor(Color.green);
            }
            else
            {
                online_image_connectionStatus.SetImageColor(Color.yellow);
            }
        }
        else
        {
            online_image_connectionStatus.SetActive(false);
        }
    }
}
