/*
 * Provides a debug camera flown with the numeric keypad. Toggle swaps between it and the main
 * CBCameraController camera and moves the weather target, the enabled AudioListener and the UI's
 * main-camera reference with it. It also starts the free camera at the main camera's pose.
 * FixedUpdate reads keys only while active. With Keypad0 held, keys 8/5/4/6 rotate the camera and
 * plus/minus change rotation speed rs; otherwise they move it and plus/minus change move speed ms.
 */
using UnityEngine;

public class CBFreeCamera : MonoBehaviour
{
    public Camera cam;
    public static CBFreeCamera instance;
    /// <summary>
    /// Pitch and yaw in degrees, added to by the rotation keys and used to rebuild the full
    /// rotation.
    /// </summary>
    public float rotX;
    public float rotY;
    public bool active;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // These values replace the field initialisers and any inspector values, so at run time rs
        // starts at 30 and ms at 4.
        rs = 30;
        ms = 4;
    }

    public void Toggle()
    {
        active = !active;
        if (active)
        {
            WeatherController.instance.target = cam.transform;

            CBCameraController.instance.cam.gameObject.SetActive(false);
            CBCameraController.instance.gameObject.GetComponent<AudioListener>().enabled = false;
            cam.gameObject.SetActive(true);

            cam.transform.position = CBCameraController.instance.cam.transform.position;
            cam.transform.rotation = CBCameraController.instance.cam.transform.rotation;

            LUI.CBUI.instance.SetMainCamera(cam);

            // The angles are seeded from the current view so the first rotation key press does not
            // snap the camera to another angle.
            rotX = cam.transform.eulerAngles.x;
            rotY = cam.transform.eulerAngles.y;

            cam.backgroundColor = CBCameraController.instance.cam.backgroundColor;
        }
        else
        {
            // On switching back the weather follows the player rather than the main camera.
            WeatherController.instance.target = Player.instance.transform;

            CBCameraController.instance.cam.gameObject.SetActive(true);
            CBCameraController.instance.gameObject.GetComponent<AudioListener>().enabled = true;
            cam.gameObject.SetActive(false);
            LUI.CBUI.instance.SetMainCamera(CBCameraController.instance.cam);
        }
    }

    public float ms = 3;
    public float rs = 30;

    /// <summary>
    /// When true the camera moves along its own forward and right axes; when false it moves along
    /// world axes whatever way it faces. KeypadEnter toggles it.
    /// </summary>
    public bool localMovement = true;

    /// <summary>
    /// Time.deltaTime inside FixedUpdate returns the fixed step, so ms is in units per second and
    /// rs in degrees per second.
    /// </summary>
    void FixedUpdate()
    {
        if (active)
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                localMovement = !localMovement;
                UI_Chatbox.instance.AddChatMessage("localmovement " + localMovement.ToString(), UI_Chatbox.MessageType.system);
            }

            // Keypad0 works as a modifier that switches the same keys between rotation and
            // movement.
            if (Input.GetKey(KeyCode.Keypad0))
            {
                if (Input.GetKeyDown(KeyCode.KeypadPlus))
                {
                    rs += 2;
                    UI_Chatbox.instance.AddChatMessage("rs " + rs.ToString(), UI_Chatbox.MessageType.system);
                }

                // The message prints the value before the change, unlike the plus branch; with rs
                // 30 it prints 30 and rs becomes 28.
                if (Input.GetKeyDown(KeyCode.KeypadMinus))
                {
                    UI_Chatbox.instance.AddChatMessage("rs " + rs.ToString(), UI_Chatbox.MessageType.system);
                    rs -= 2;
                }

                if (Input.GetKey(KeyCode.Keypad8))
                {
                    rotX -= rs * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.Keypad5))
                {
                    rotX += rs * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.Keypad4))
                {
                    rotY -= rs * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.Keypad6))
                {
                    rotY += rs * Time.deltaTime;
                }

                // Roll is always 0, and the rotation is only rewritten while Keypad0 is held.
                cam.transform.rotation = Quaternion.Euler(rotX, rotY, 0);
            }
            else
            { 
                if (Input.GetKeyDown(KeyCode.KeypadPlus))
                {
                    ms += 0.5f;
                    UI_Chatbox.instance.AddChatMessage("ms " + ms.ToString(), UI_Chatbox.MessageType.system);
                }

                if (Input.GetKeyDown(KeyCode.KeypadMinus))
                {
                    UI_Chatbox.instance.AddChatMessage("ms " + ms.ToString(), UI_Chatbox.MessageType.system);
                    ms -= 0.5f;
                }

                // Vertical movement runs at half speed and ignores localMovement; with ms 4 the
                // camera rises 2 units per second.
                if (Input.GetKey(KeyCode.Keypad9))
                {
                    cam.transform.position += Vector3.up * ms * 0.5f * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.Keypad3))
                {
                    cam.transform.position -= Vector3.up * ms * 0.5f * Time.deltaTime;
                }

                if(localMovement)
                {
                    if (Input.GetKey(KeyCode.Keypad8))
                    {
                        // With ms 4 and a 0.02 s step, each step moves the camera 0.08 units.
                        cam.transform.position += cam.transform.forward * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad5))
                    {
                        cam.transform.position -= cam.transform.forward * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad4))
                    {
                        cam.transform.position -= cam.transform.right * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad6))
                    {
                        cam.transform.position += cam.transform.right * ms * Time.deltaTime;
                    }
                }
                else
                {
                    if (Input.GetKey(KeyCode.Keypad8))
                    {
                        cam.transform.position += Vector3.forward * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad5))
                    {
                        cam.transform.position -= Vector3.forward * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad4))
                    {
                        cam.transform.position -= Vector3.right * ms * Time.deltaTime;
                    }
                    if (Input.GetKey(KeyCode.Keypad6))
                    {
                        cam.transform.position += Vector3.right * ms * Time.deltaTime;
                    }
                }
            }
        }
    }
}
