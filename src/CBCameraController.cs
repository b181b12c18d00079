/*
 * Drives a third-person camera rig: this transform is the pivot, the child `desiredCameraPosition`
 * holds the ideal camera offset, and the child Camera usually copies that offset. Each frame,
 * Update picks one behaviour in priority order: cinematic, character creation, dialogue, then
 * normal play with collision pull-in. Update only does this once `eAnimator.animationFinished` is
 * true. CameraMovement then places the pivot itself. Zoom, rotation, shake and the sway timer are
 * fields shared by these paths. Dialogue camera points come from scene objects named after
 * dialogue ids.
 */
using Assets.Scripts.Handlers;
using LUI;
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CBCameraController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so a later instance replaces an earlier one; Start and SetBlur read it back
    /// through this field.
    /// </summary>
    public static CBCameraController instance;
    public Camera cam;

    /// <summary>
    /// Its local position and rotation are eased toward the offset computed from zoom; the camera
    /// copies it whenever the view is not obstructed.
    /// </summary>
    public Transform desiredCameraPosition;

    /// <summary>
    /// Captured from the camera in Start before any frame moves it.
    /// </summary>
    public Vector3 camLocalPosition;

    public Transform target;

    public float movementSpeed;

    public float rotationSpeedY;

    public float rotationSpeedX;

    /// <summary>
    /// Yaw in degrees, applied to the pivot in normal play and used as the base that sway
    /// oscillates around.
    /// </summary>
    public float rotationY;

    /// <summary>
    /// Pitch in degrees; every rotate method passes it through ClampRot.
    /// </summary>
    public float rotationX;

    public bool overrideViewDistance;

    public PostProcessingChanger postprocessing;

    public float mobileRotationSpeedY;

    public float mobileRotationSpeedX;

    /// <summary>
    /// Target distance chosen by scroll input; actualZoom chases it, so this is where the camera
    /// ends up, not where it is now.
    /// </summary>
    public float zoom;

    /// <summary>
    /// Distance actually used for the offset. It eases toward zoom, or is set to the hit distance
    /// while the view is obstructed.
    /// </summary>
    public float actualZoom;

    /// <summary>
    /// In locked mode the pivot only starts moving once it is farther than this from the target,
    /// which gives a small dead zone.
    /// </summary>
    public float moveCameraTreshhold = 3f;

    /// <summary>
    /// Zoom remembered when an obstruction starts.
    /// </summary>
    public float zoomToReturnToAfterCameraCollision;

    /// <summary>
    /// While above zero after an obstruction clears, actualZoom stays where the collision left it.
    /// </summary>
    public float zoomToReturnToAfterCameraCollisionTimer;

    public float zoomSpeed = 20f;

    /// <summary>
    /// Together with maxZoom, these are the inspector bounds for zoom; ApplyZoomInput may lower the
    /// upper bound further with a per-map cap.
    /// </summary>
    public int minZoom;

    public int maxZoom;

    public bool mobileMouse = true;

    public float viewDistance = 60f;

    /// <summary>
    /// Start overwrites both pitch limits with 90 and 45, so inspector values have no effect.
    /// </summary>
    public int maxXRot;

    public int minXRot;

    /// <summary>
    /// Saved by StartDialogue and restored by EndDialogue.
    /// </summary>
    public float zoomBeforeDialogue;

    public bool dialogueActive;

    /// <summary>
    /// Runs for 0.5 s after a dialogue ends. During that time scroll zoom is ignored and the
    /// obstruction check cannot fire, so the camera can pull back out freely.
    /// </summary>
    public float endDialogueTimer;

    public float viewDistanceMultiplier = 1f;

    /// <summary>
    /// Scales the locked follow speed. Teleport sets it to 10000 for two seconds so the follow lerp
    /// factor exceeds 1, which Slerp clamps, and the pivot snaps onto the target.
    /// </summary>
    private float speedMultiplier;

    private float speedUpTimer;

    public bool cameraShakeActive;

    public float cameraShakeIntensity;

    public float cameraShakeTimer;

    public float cameraShakeTime;

    /// <summary>
    /// Sampled at normalised time 0..1 over the shake and scaled by intensity.
    /// </summary>
    public AnimationCurve cameraShakeCurve;

    public float camerSwaySpeed = 1f;

    public float camerSwayIntensity = 1f;

    /// <summary>
    /// Eased toward camerSwaySpeed at 0.25 per second. Switching sway from 1 to 0 therefore fades
    /// over 4 seconds instead of cutting.
    /// </summary>
    private float actualcamerSwaySpeed = 1f;

    private float actualcamerSwayIntensity = 1f;

    public float shakeX;

    public float shakeY;

    public EasyAnimator eAnimator;

    /// <summary>
    /// This curve and the X curve are both sampled by cameraDialogueRotationTimer, which wraps at
    /// 10, so their useful keys lie in 0..10.
    /// </summary>
    public AnimationCurve cameraDialogueYRotation;

    public AnimationCurve cameraDialogueXRotation;

    public float cameraDialogueRotationTimer;

    public GameObject currentDialogueNpc;

    /// <summary>
    /// Extra locked-follow speed: it grows 0.3 per second while the target moves, falls 1 per
    /// second when it stands still, and is clamped to 0..2.
    /// </summary>
    private float movementSpeedBooster;

    private Vector3 previousTargetPosition;

    public bool characterCreationActive;

    public CameraMode cameraMode;

    /// <summary>
    /// Added to the target position in locked follow; its y minus 2 is also the desired camera's
    /// local height.
    /// </summary>
    public Vector3 lockedCameraOffset;

    public float manualCameraMovementSpeed = 20f;

    /// <summary>
    /// Set by a scroll so actualZoom eases at 20 per second instead of 0.5. It is cleared once the
    /// integer parts of actualZoom and zoom match.
    /// </summary>
    public bool scrollSpeedUpZoom;

    public bool cameraObstructed;

    /// <summary>
    /// True while a dialogue node uses an authored camera point. The first frame without one snaps
    /// the offset instead of easing, and CameraMovement clears it.
    /// </summary>
    private bool returningFromCustomCameraPosition;

    private void Awake()
    {
        // Assigned in Awake so Start, which reads CBCameraController.instance for the minimap
        // icon, finds it set.
        instance = this;
    }

    private void Start()
    {
        this.speedMultiplier = 1f;
        // Hard-coded pitch limits and zoom replace whatever the inspector held; ClampZoom below
        // then fits zoom 60 into minZoom..maxZoom.
        this.maxXRot = 90;
        this.minXRot = 45;
        this.zoom = 60f;
        this.cam = base.GetComponentInChildren<Camera>();
        this.cam.fieldOfView = 70f;
        this.postprocessing = this.cam.GetComponent<PostProcessingChanger>();
        this.ClampZoom();
        this.ClampRot();
        this.camLocalPosition = this.cam.gameObject.transform.localPosition;
        // Shares the camera transform with the static CBLOD field so that code can measure against
        // it.
        CBLOD.cam = this.cam.transform;
        LUI.CBUI.instance.SetMainCamera(this.cam);
        // Starts the two-second speed boost so the first frames snap onto the target rather than
        // gliding from the scene origin.
        this.Teleport();
        UI_Minimap.instance.AddMapIcon(CBCameraController.instance.transform, UI_Minimap.MapIconType.self, "");
        this.eAnimator.OnAnimationFinished += delegate ()
        {
            this.OnAnimationFinished();
        };
        // Low quality turns off both post-processing components. Update also reads lowQuality to
        // skip sphere casts and collision lines.
        if (CBDebug.instance.lowQuality)
        {
            this.cam.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>().enabled = false;
            this.cam.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>().enabled = false;
        }
    }

    /// <summary>
    /// Reads the child objects of the `dialogueId` entry under the DialogueCameraPositions object.
    /// A child named "npc=&lt;id&gt;" maps an NPC type to that transform. A name with "-" maps an
    /// inclusive node range, so "3-5" adds nodes 3, 4 and 5. Any other name is parsed as one node
    /// id. The node map is cleared first, so calling this again rebuilds it.
    /// </summary>
    public void AddDialogueCameraPositions(string dialogueId)
    {
        foreach (object obj in Utils.GetGameObjectInScene("DialogueCameraPositions", "DialogueCameraPositions").transform)
        {
            Transform transform = (Transform)obj;
            if (transform.gameObject.name == dialogueId)
            {
                DialogueHandler.Dialogue dialogue = DialogueHandler.instance.GetDialogue(transform.gameObject.name);
                dialogue.dialogueNodeIdCameraPositions.Clear();
                foreach (object obj2 in transform.transform)
                {
                    Transform transform2 = (Transform)obj2;
                    if (transform2.name.StartsWith("npc="))
                    {
                        // Takes the text after the first '=' as the NPC type id.
                        int key = Utils.StringToInt(transform2.name.Split('=', StringSplitOptions.None)[1]);
                        dialogue.dialogueNpcIdCameraPositions.Add(key, transform2);
                    }
                    else if (transform2.name.Contains("-"))
                    {
                        int num2 = Utils.StringToInt(transform2.name.Split('-', StringSplitOptions.None)[0]);
                        int num3 = Utils.StringToInt(transform2.name.Split('-', StringSplitOptions.None)[1]);
                        // The range is inclusive; when the first number exceeds the second, no
                        // node is added.
                        for (int i = num2; i <= num3; i++)
                        {
                            dialogue.dialogueNodeIdCameraPositions.Add(i, transform2);
                        }
                    }
                    else
                    {
                        dialogue.dialogueNodeIdCameraPositions.Add(Utils.StringToInt(transform2.gameObject.name), transform2);
                    }
                }
            }
        }
    }

    public void StartDialogue()
    {
        this.dialogueActive = true;
        // Zoom 5 is set directly without ClampZoom, so dialogue can sit closer than minZoom.
        this.zoomBeforeDialogue = this.zoom;
        this.zoom = 5f;
        this.cameraDialogueRotationTimer = 0f;
        // Runs after dialogueActive is set so the dialogue pitch rule (minXRot..80) applies.
        this.ClampRot();
    }

    public void EndDialogue()
    {
        this.dialogueActive = false;
        // Starts the 0.5 s window that blocks zoom input and collision pull-in, letting the
        // restored zoom ease back.
        this.endDialogueTimer = 0.5f;
        this.zoom = this.zoomBeforeDialogue;
    }

    public void Teleport()
    {
        // Two seconds of a 10000× follow multiplier makes the locked-mode Slerp land on the target
        // in one frame.
        this.speedUpTimer = 2f;
        this.speedMultiplier = 10000f;
        // Manual mode does not chase the target, so its pivot is placed directly.
        if (cameraMode == CameraMode.manual)
        {
            base.transform.position = this.target.transform.position;
        }
    }

    public void ShakeCamera()
    {
        this.ShakeCamera(2f, 3f);
    }

    /// <summary>
    /// Restarts the timer, so a new shake replaces one already running instead of stacking.
    /// </summary>
    public void ShakeCamera(float time, float intensity)
    {
        this.cameraShakeActive = true;
        this.cameraShakeTime = time;
        this.cameraShakeTimer = 0f;
        this.cameraShakeIntensity = intensity;
    }

    /// <summary>
    /// Looks up an authored camera point for the current dialogue. An entry for the node id comes
    /// first, then an entry for the current NPC's type id; otherwise it returns null. Update,
    /// CameraSway and CameraMovement all branch on whether this is null.
    /// </summary>
    public Transform GetDialogueCameraPosition(int nodeId)
    {
        DialogueHandler.Dialogue currentDialogue = DialogueHandler.instance.currentDialogue;
        if (currentDialogue.dialogueNodeIdCameraPositions.ContainsKey(nodeId))
        {
            return currentDialogue.dialogueNodeIdCameraPositions[nodeId];
        }
        if (DialogueHandler.instance.currentNpc != null && currentDialogue.dialogueNpcIdCameraPositions.ContainsKey(DialogueHandler.instance.currentNpc.npcTypeId))
        {
            return currentDialogue.dialogueNpcIdCameraPositions[DialogueHandler.instance.currentNpc.npcTypeId];
        }
        return null;
    }

    public void OnAnimationFinished()
    {
        Debug.Log("on anim finished");
        // Disables the Animator behind eAnimator, which was subscribed to this event in Start, so
        // the animation no longer moves the rig.
        this.eAnimator.animator.enabled = false;
    }

    private void Update()
    {
        // The sway values the curves actually use creep toward their settings at 0.25 per second.
        this.actualcamerSwayIntensity = Mathf.MoveTowards(this.actualcamerSwayIntensity, this.camerSwayIntensity, 0.25f * Time.deltaTime);
        this.actualcamerSwaySpeed = Mathf.MoveTowards(this.actualcamerSwaySpeed, this.camerSwaySpeed, 0.25f * Time.deltaTime);
        if (!CBDebug.instance.lowQuality)
        {
            // Casts a sphere of radius 1 from 1.5 above the player toward the camera, with
            // unlimited length. Anything hit that carries an ObjectHider, including objects beyond
            // the camera, is hidden.
            foreach (RaycastHit hit in Physics.SphereCastAll(Player.instance.transform.position + new Vector3(0f, 1.5f, 0f), 1f, cam.transform.position - Player.instance.transform.position, Mathf.Infinity))
            {
                ObjectHider objectHider = hit.collider.gameObject.GetComponent<ObjectHider>();
                if (objectHider != null)
                {
                    objectHider.Hide();
                }
            }
        }
        if (!this.overrideViewDistance)
        {
            // Far plane grows with distance behind the pivot. For example, viewDistance 60,
            // multiplier 1 and camera local z −12 give 60 + 3 = 63, clamped to 25..100. Low
            // quality ignores the multiplier and caps at 25.
            this.cam.farClipPlane = Mathf.Clamp(viewDistance * this.viewDistanceMultiplier + (-this.cam.transform.localPosition.z - 9f), 25f, 100f);
            if (CBDebug.instance.lowQuality)
            {
                this.cam.farClipPlane = Mathf.Clamp(viewDistance + (-this.cam.transform.localPosition.z - 9f), 1f, 25f);
            }
        }
        else
        {
            this.cam.farClipPlane = 1000f;
        }
        if (this.cameraShakeActive)
        {
            this.cameraShakeTimer += 1f * Time.deltaTime;
            // Both axes read the same curve value, so the shake moves them together.
            this.shakeX = this.cameraShakeCurve.Evaluate(this.cameraShakeTimer / this.cameraShakeTime) * this.cameraShakeIntensity;
            this.shakeY = this.cameraShakeCurve.Evaluate(this.cameraShakeTimer / this.cameraShakeTime) * this.cameraShakeIntensity;
            // When the shake ends, the offsets are zeroed so no residual tilt is left behind.
            if (this.cameraShakeTimer > this.cameraShakeTime)
            {
                this.cameraShakeActive = false;
                this.shakeX = 0f;
                this.shakeY = 0f;
            }
        }
        if (this.speedUpTimer > 0f)
        {
            this.speedUpTimer -= 1f * Time.deltaTime;
            // Once the teleport boost expires, follow speed returns to normal.
            if (this.speedUpTimer <= 0f)
            {
                this.speedMultiplier = 1f;
            }
        }
        // Until the Animator-driven intro reports it has finished, only CameraMovement runs.
        if (this.eAnimator.animationFinished)
        {
            if (CinematicMaster3000.instance.CinematicActive())
            {
                cam.transform.localPosition = new Vector3(0f, 0f, 0f);
                // The active cinematic phase can switch sway off; the camera is then held level on
                // the pivot.
                if (!CinematicMaster3000.instance.GetActiveCinematic().phases[CinematicMaster3000.instance.GetActiveCinematic().currentPhaseIndex].noCameraSway)
                {
                    CameraSway();
                }
                else
                {
                    cam.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                }
            }
            else if (characterCreationActive)
            {
                // Character creation runs the sway timer at half speed and rotates the pivot by
                // the raw curve values without the sway-intensity factor.
                this.cameraDialogueRotationTimer += 0.5f * Time.deltaTime;
                if (this.cameraDialogueRotationTimer > 10f)
                {
                    this.cameraDialogueRotationTimer = 0f;
                }
                base.transform.rotation = Quaternion.Euler(rotationX + this.cameraDialogueXRotation.Evaluate(this.cameraDialogueRotationTimer), rotationY + this.cameraDialogueYRotation.Evaluate(this.cameraDialogueRotationTimer), base.transform.rotation.eulerAngles.z);
                this.desiredCameraPosition.transform.localRotation = Quaternion.Slerp(this.desiredCameraPosition.transform.localRotation, Quaternion.Euler(0f + this.shakeX * 1f, 0f + this.shakeX * 0f, 0f), 10f * Time.deltaTime);
                // The camera copies desiredCameraPosition before that transform is eased below, so
                // it shows the previous frame's eased result.
                this.cam.transform.position = this.desiredCameraPosition.transform.position;
                this.cam.transform.rotation = this.desiredCameraPosition.transform.rotation;
                this.desiredCameraPosition.transform.localPosition = Vector3.Slerp(this.desiredCameraPosition.transform.localPosition, new Vector3(0f, this.lockedCameraOffset.y - 2f, -this.zoom), 10f * Time.deltaTime);
                this.desiredCameraPosition.transform.localRotation = Quaternion.Slerp(this.desiredCameraPosition.transform.localRotation, Quaternion.Euler(0f, 0f + this.shakeX * 0f, 0f), 10f * Time.deltaTime);
            }
            else if (this.dialogueActive)
            {
                // An authored point exists, so CameraMovement puts the pivot on it. The camera
                // sits at the pivot's origin, and only sway moves it.
                if (this.GetDialogueCameraPosition(DialogueHandler.instance.currentNode.nodeId) != null)
                {
                    this.currentDialogueNpc = DialogueHandler.instance.currentFocusObject;
                    if (this.currentDialogueNpc != null)
                    {
                        Player.instance.LookAtPositionSmooth(this.currentDialogueNpc.transform.position);
                    }
                    cam.transform.localPosition = new Vector3(0f, 0f, 0f);
                    cam.transform.localRotation = Quaternion.identity;
                    CameraSway();
                    returningFromCustomCameraPosition = true;
                }
                else
                {
                    // Without a focus object the player becomes the framing subject; otherwise the
                    // player turns toward the NPC.
                    this.currentDialogueNpc = DialogueHandler.instance.currentFocusObject;
                    if (this.currentDialogueNpc == null)
                    {
                        this.currentDialogueNpc = Player.instance.gameObject;
                    }
                    else
                    {
                        Player.instance.LookAtPositionSmooth(this.currentDialogueNpc.transform.position);
                    }
                    if (this.currentDialogueNpc != null)
                    {
                        CameraSway();
                        // Coming back from an authored shot, the offset is snapped so the camera
                        // doesn't sweep across the scene from the authored point.
                        if (returningFromCustomCameraPosition)
                        {
                            this.desiredCameraPosition.transform.localPosition = new Vector3(0f, this.lockedCameraOffset.y - 2f, -this.zoom);
                            this.desiredCameraPosition.transform.localRotation = Quaternion.Euler(0f, 0f + this.shakeX * 0f, 0f);
                            cam.transform.localPosition = this.desiredCameraPosition.transform.localPosition;
                            cam.transform.localRotation = this.desiredCameraPosition.transform.localRotation;
                        }
                        else
                        {
                            this.desiredCameraPosition.transform.localPosition = Vector3.Slerp(this.desiredCameraPosition.transform.localPosition, new Vector3(0f, this.lockedCameraOffset.y - 2f, -this.zoom), 10f * Time.deltaTime);
                            this.desiredCameraPosition.transform.localRotation = Quaternion.Slerp(this.desiredCameraPosition.transform.localRotation, Quaternion.Euler(0f, 0f + this.shakeX * 0f, 0f), 10f * Time.deltaTime);
                            cam.transform.localPosition = this.desiredCameraPosition.transform.localPosition;
                            cam.transform.localRotation = this.desiredCameraPosition.transform.localRotation;
                        }
                    }
                }
            }
            else
            {
                if (this.endDialogueTimer > 0f)
                {
                    this.endDialogueTimer -= 1f * Time.deltaTime;
                }
                // The flag marks states where collision hits still mark the view obstructed but
                // the camera is not pulled in.
                bool flag = false;
                if (CinematicMaster3000.instance.CinematicActive())
                {
                    flag = true;
                }
                if (this.dialogueActive && this.GetDialogueCameraPosition(DialogueHandler.instance.currentNode.nodeId) != null)
                {
                    flag = true;
                }
                if (Player.instance.commands.IsForceMoving())
                {
                    flag = true;
                }
                // Only these two layers can block the view.
                LayerMask layerMask = default(LayerMask);
                layerMask.value = LayerMask.GetMask(new string[]
                {
                    "CameraCollider",
                    "pf_walkable"
                });
                RaycastHit raycastHit = default(RaycastHit);
                bool flag2 = false;
                if (!CBDebug.instance.lowQuality)
                {
                    // Draws a line from 2 above the target to the desired camera spot. In low
                    // quality no line is cast, so the view never counts as obstructed.
                    flag2 = Physics.Linecast(target.transform.position + new Vector3(0f, 2f, 0f), desiredCameraPosition.transform.position, out raycastHit, layerMask.value);
                }
                // A hit counts only if it lies nearer the desired camera than the target (1 up)
                // does, and the post-dialogue window has expired.
                if (flag2 && Vector3.Distance(raycastHit.point, this.desiredCameraPosition.transform.position) < Vector3.Distance(this.target.transform.position + new Vector3(0f, 1f, 0f), this.desiredCameraPosition.position) && this.endDialogueTimer <= 0f)
                {
                    Debug.Log("hit " + raycastHit.collider.gameObject.name);
                    this.cameraObstructed = true;
                    if (!flag)
                    {
                        // Pitch from zoom is −(13 − actualZoom)·3, clamped to −25..−15. For
                        // example, actualZoom 10 gives −9, clamped to −15, and actualZoom 5 gives
                        // −24.
                        float num = Mathf.Clamp(-(13f - this.actualZoom) * 3f, -25f, -15f);
                        this.desiredCameraPosition.transform.localRotation = Quaternion.Slerp(this.desiredCameraPosition.transform.localRotation, Quaternion.Euler(num + this.shakeX * 1f, 0f + this.shakeX * 0f, 0f), 10f * Time.deltaTime);
                        this.desiredCameraPosition.transform.localPosition = Vector3.Slerp(this.desiredCameraPosition.transform.localPosition, new Vector3(0f, this.lockedCameraOffset.y - 2f, -this.actualZoom), 10f * Time.deltaTime);
                        // The camera jumps to the hit point in world space. actualZoom becomes
                        // that distance, clamped to min..max, so easing resumes from there once
                        // the view clears.
                        this.cam.transform.position = raycastHit.point;
                        float num2 = Vector3.Distance(raycastHit.point, this.target.transform.position + new Vector3(0f, 1f, 0f));
                        this.actualZoom = Mathf.Clamp(num2, (float)this.minZoom, (float)this.maxZoom);
                        this.cam.transform.localRotation = Quaternion.Euler(num + this.shakeX * 1f, 0f + this.shakeX * 0f, 0f);
                        // The pre-collision zoom is stored only when no obstruction timer is
                        // running; the timer is then held at 0.1 s for every obstructed frame.
                        if (this.zoomToReturnToAfterCameraCollisionTimer <= 0f)
                        {
                            this.zoomToReturnToAfterCameraCollision = this.zoom;
                            this.zoomToReturnToAfterCameraCollisionTimer = 1f;
                        }
                        this.zoomToReturnToAfterCameraCollisionTimer = 0.1f;
                    }
                }
                else
                {
                    if (this.cameraObstructed)
                    {
                        this.cameraObstructed = false;
                        // The desired spot starts from where the camera was pushed, so it eases
                        // outward instead of popping back.
                        this.desiredCameraPosition.transform.position = this.cam.transform.position;
                    }
                    if (this.zoomToReturnToAfterCameraCollisionTimer > 0f)
                    {
                        this.zoomToReturnToAfterCameraCollisionTimer -= Time.deltaTime;
                    }
                    else
                    {
                        if (this.scrollSpeedUpZoom)
                        {
                            this.actualZoom = Mathf.Lerp(this.actualZoom, this.zoom, 20f * Time.deltaTime);
                            // Compares truncated values. For example, 59.7 vs 60 keeps the fast
                            // ease, while 60.2 vs 60 ends it.
                            if ((int)this.actualZoom == (int)this.zoom)
                            {
                                this.scrollSpeedUpZoom = false;
                            }
                        }
                        else
                        {
                            this.actualZoom = Mathf.Lerp(this.actualZoom, this.zoom, 0.5f * Time.deltaTime);
                        }
                        float num3 = Mathf.Clamp(-(13f - this.actualZoom) * 3f, -25f, -15f);
                        this.desiredCameraPosition.transform.localRotation = Quaternion.Slerp(this.desiredCameraPosition.transform.localRotation, Quaternion.Euler(num3 + this.shakeX * 1f, 0f + this.shakeX * 0f, 0f), 10f * Time.deltaTime);
                        this.desiredCameraPosition.transform.localPosition = Vector3.Slerp(this.desiredCameraPosition.transform.localPosition, new Vector3(0f, this.lockedCameraOffset.y - 2f, -this.actualZoom), 10f * Time.deltaTime);
                        this.cam.transform.localPosition = this.desiredCameraPosition.transform.localPosition;
                        this.cam.transform.localRotation = this.desiredCameraPosition.transform.localRotation;
                    }
                }
                // Normal play resets the pivot to the plain yaw and pitch each frame, discarding
                // any sway rotation.
                base.transform.rotation = Quaternion.Euler(rotationX, rotationY, 0f);
                if (!this.cameraObstructed)
                {
                    // Scroll is read here only when unobstructed; ApplyZoomInput repeats the check
                    // for other callers.
                    this.ApplyZoomInput(Input.GetAxis("Mouse ScrollWheel"));
                }
            }
        }
        // Runs after every branch, including while the intro animation plays.
        this.CameraMovement();
    }

    private void CameraSway()
    {
        // Runs after Update's easing, so the effective intensity stays zero on every frame the
        // option is set.
        if (VideoOptions.instance.options.disableCameraSway)
        {
            this.actualcamerSwayIntensity = 0f;
        }
        // With an authored or cinematic shot, the camera itself drifts locally: yaw gets
        // curve·0.12 plus shakeX, and position x and y get curve·0.07 and curve·0.02, all scaled
        // by intensity.
        if (CinematicMaster3000.instance.CinematicActive() || this.GetDialogueCameraPosition(DialogueHandler.instance.currentNode.nodeId) != null)
        {
            this.cameraDialogueRotationTimer += 1f * Time.deltaTime * this.actualcamerSwaySpeed;
            if (this.cameraDialogueRotationTimer > 10f)
            {
                this.cameraDialogueRotationTimer = 0f;
            }
            cam.transform.localRotation = Quaternion.Euler(0f + this.shakeY, this.cameraDialogueYRotation.Evaluate(this.cameraDialogueRotationTimer) * 0.12f * this.actualcamerSwayIntensity + this.shakeX, 0f);
            cam.transform.localPosition = new Vector3(this.cameraDialogueXRotation.Evaluate(this.cameraDialogueRotationTimer) * 0.07f * this.actualcamerSwayIntensity, this.cameraDialogueYRotation.Evaluate(this.cameraDialogueRotationTimer) * 0.02f * this.actualcamerSwayIntensity, 0f);
        }
        else
        {
            this.cameraDialogueRotationTimer += 0.5f * Time.deltaTime;
            if (this.cameraDialogueRotationTimer > 10f)
            {
                this.cameraDialogueRotationTimer = 0f;
            }
            // Otherwise the whole pivot rotates around rotationX/Y at half timer speed, keeping
            // its current roll.
            base.transform.rotation = Quaternion.Euler(rotationX + this.cameraDialogueXRotation.Evaluate(this.cameraDialogueRotationTimer) * this.actualcamerSwayIntensity, rotationY + this.cameraDialogueYRotation.Evaluate(this.cameraDialogueRotationTimer) * this.actualcamerSwayIntensity, base.transform.rotation.eulerAngles.z);
        }
    }

    public void RotateJoystickCamera()
    {
        // Normalises to 60 fps. At 30 fps the factor is about 2, so rotation per second stays the
        // same.
        float dt = 60f * Time.deltaTime;
        this.rotationY += Input.GetAxis("Camera Horizontal") * this.rotationSpeedY * GameplayOptions.instance.options.cameraRotationSpeedMultiplier * dt;
        this.rotationX += Input.GetAxis("Camera Vertical") * this.rotationSpeedX * GameplayOptions.instance.options.cameraRotationSpeedMultiplier * dt;
        this.ClampRot();
    }

    public void RotateCamera()
    {
        // Mouse axes already report movement since the last frame, so no deltaTime factor is
        // applied.
        this.rotationY += Input.GetAxis("Mouse X") * this.rotationSpeedY * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        this.rotationX += Input.GetAxis("Mouse Y") * this.rotationSpeedX * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        this.ClampRot();
    }

    public void RotateCameraLeft()
    {
        // Key-driven rotation turns at 25 degrees per second times the speed and options
        // multiplier; Up lowers rotationX and Down raises it.
        rotationY -= 25 * Time.deltaTime * this.rotationSpeedY * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        ClampRot();
    }
    public void RotateCameraRight()
    {
        rotationY += 25 * Time.deltaTime * this.rotationSpeedY * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        ClampRot();
    }
    public void RotateCameraUp()
    {
        rotationX -= 25 * Time.deltaTime * this.rotationSpeedX * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        ClampRot();
    }
    public void RotateCameraDown()
    {
        rotationX += 25 * Time.deltaTime * this.rotationSpeedX * GameplayOptions.instance.options.cameraRotationSpeedMultiplier;
        ClampRot();
    }

    /// <summary>
    /// Building mode turns any scroll into a preview rotation of +1 or −1 instead of zoom. Over UI
    /// the input is ignored. For example, input 0.1 with zoomSpeed 20 lowers zoom by 2, which moves
    /// the camera closer.
    /// </summary>
    public void ApplyZoomInput(float zoomInput)
    {
        if (zoomInput == 0f)
        {
            return;
        }
        if (this.cameraObstructed)
        {
            return;
        }
        if (ConstructablesHandler.instance.isBuildingModeEnabled)
        {
            if (zoomInput > 0f)
            {
                ConstructablesHandler.instance.RotatePreviewPrefab(1);
                return;
            }
            ConstructablesHandler.instance.RotatePreviewPrefab(-1);
            return;
        }
        if (!CBUI.instance.HoveringOverUI())
        {
            // The fast-ease flag is set even while the post-dialogue timer blocks the zoom change
            // itself.
            this.scrollSpeedUpZoom = true;
            if (this.endDialogueTimer <= 0f)
            {
                this.zoom -= zoomInput * (float)this.zoomSpeed;
                this.ClampZoom();
                // A map cap applies only when the map sets a nonzero value.
                if (EnvironmentAreaHandler.instance.currentMap.maxCameraZoom != 0)
                {
                    this.zoom = Mathf.Clamp(this.zoom, (float)this.minZoom, (float)EnvironmentAreaHandler.instance.currentMap.maxCameraZoom);
                }
            }
        }
    }

    public void ZoomIn()
    {
    }

    public void ZoomOut()
    {
    }

    /// <summary>
    /// Stores the angles without ClampRot; clamping next happens on a rotate call or StartDialogue.
    /// </summary>
    public void SetCameraRotation(float y, float x)
    {
        rotationY = y;
        rotationX = x;
    }

    /// <summary>
    /// Places the pivot each frame. Cinematics leave it alone, character creation holds it 2 above
    /// the player, and dialogue uses the authored point or frames the NPC. Otherwise it follows the
    /// target in locked mode or edge-scrolls in manual mode.
    /// </summary>
    private void CameraMovement()
    {
        if (CinematicMaster3000.instance.CinematicActive())
        {
            return;
        }
        if (this.characterCreationActive)
        {
            base.transform.position = Player.instance.transform.position + new Vector3(0f, 2f, 0f);
            return;
        }
        if (this.dialogueActive)
        {
            Transform dialogueCameraPosition = this.GetDialogueCameraPosition(DialogueHandler.instance.currentNode.nodeId);
            if (dialogueCameraPosition != null)
            {
                base.transform.position = dialogueCameraPosition.position;
                base.transform.rotation = dialogueCameraPosition.rotation;
                return;
            }
            if (this.currentDialogueNpc != null)
            {
                if (returningFromCustomCameraPosition)
                {
                    returningFromCustomCameraPosition = false;
                    // Weights the NPC three times the player: (npc·1.5 + player·0.5)/2 plus 1 up.
                    // With the NPC at (4,0,0) and the player at the origin, this gives (3,1,0).
                    base.transform.position = new Vector3(0f, 1f, 0f) + (this.currentDialogueNpc.transform.position * 1.5f + Player.instance.transform.position * 0.5f) / 2f;
                }
                else if (Vector3.Distance(this.currentDialogueNpc.transform.position, Player.instance.transform.position) < 4f)
                {
                    base.transform.position = Vector3.Slerp(base.transform.position, new Vector3(0f, 1f, 0f) + (this.currentDialogueNpc.transform.position * 1.5f + Player.instance.transform.position * 0.5f) / 2f, 3f * Time.deltaTime);
                }
                else if (Vector3.Distance(this.currentDialogueNpc.transform.position, base.transform.position) < 8f)
                {
                    base.transform.position = Vector3.Slerp(base.transform.position, new Vector3(0f, 1f, 0f) + this.currentDialogueNpc.transform.position, 4f * Time.deltaTime);
                }
                else
                {
                    base.transform.position = this.currentDialogueNpc.transform.position;
                }
                return;
            }
        }
        else
        {
            if (this.cameraMode == CameraMode.locked)
            {
                // Follow only engages past the dead-zone threshold. The Slerp factor is
                // (movementSpeed + booster)·speedMultiplier·deltaTime, which Slerp clamps at 1.
                if (Vector3.Distance(base.transform.position, this.target.transform.position) > this.moveCameraTreshhold)
                {
                    base.transform.position = Vector3.Slerp(base.transform.position, this.target.position + lockedCameraOffset, (this.movementSpeed + this.movementSpeedBooster) * this.speedMultiplier *  Time.deltaTime);
                }
                if (previousTargetPosition != target.transform.position)
                {
                    movementSpeedBooster += 0.3f * Time.deltaTime;
                }
                else
                {
                    movementSpeedBooster -= 1f * Time.deltaTime;
                }
                movementSpeedBooster = Mathf.Clamp(movementSpeedBooster, 0f, 2f);
                previousTargetPosition = this.target.transform.position;
                return;
            }
            // Half-width of the square around the player that manual mode may roam.
            int num = 10;
            if (Input.GetKey(KeyCode.Space))
            {
                base.transform.position = Player.instance.transform.position;
            }
            else
            {
                float x = base.transform.localEulerAngles.x;
                // Pitch is zeroed while moving so forward edge scrolling stays horizontal, then it
                // is restored below.
                base.transform.rotation = Quaternion.Euler(0f, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
                // A 25-pixel screen border scrolls the view at manualCameraMovementSpeed units per
                // second.
                if (Input.mousePosition.x < 25f)
                {
                    base.transform.position -= base.transform.right * this.manualCameraMovementSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.x > (float)(Screen.width - 25))
                {
                    base.transform.position += base.transform.right * this.manualCameraMovementSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.y < 25f)
                {
                    base.transform.position -= base.transform.forward * this.manualCameraMovementSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.y > (float)(Screen.height - 25))
                {
                    base.transform.position += base.transform.forward * this.manualCameraMovementSpeed * Time.deltaTime;
                }
                base.transform.rotation = Quaternion.Euler(x, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
            }
            // Manual mode always keeps the pivot at the player's height.
            base.transform.position = new Vector3(base.transform.position.x, Player.instance.transform.position.y, base.transform.position.z);
            if (base.transform.position.x > this.target.transform.position.x + (float)num || base.transform.position.x < this.target.transform.position.x - (float)num || base.transform.position.z > this.target.transform.position.z + (float)num || base.transform.position.z < this.target.transform.position.z - (float)num)
            {
                // Clamps x and z into the ±10 box around the player; for example, x at player + 13
                // becomes player + 10.
                float x2 = Mathf.Clamp(base.transform.position.x, Player.instance.transform.position.x - (float)num, Player.instance.transform.position.x + (float)num);
                float z = Mathf.Clamp(base.transform.position.z, Player.instance.transform.position.z - (float)num, Player.instance.transform.position.z + (float)num);
                base.transform.position = new Vector3(x2, Player.instance.transform.position.y, z);
            }
        }
    }

    public void ClampZoom()
    {
        this.zoom = Mathf.Clamp(this.zoom, (float)this.minZoom, (float)this.maxZoom);
    }

    public void ClampRot()
    {
        // Character creation allows 15..80, dialogue allows minXRot..80, and normal play allows
        // minXRot..maxXRot, which is 45..90 after Start.
        if (this.characterCreationActive)
        {
            this.rotationX = Mathf.Clamp(this.rotationX, 15f, 80f);
            return;
        }
        if (this.dialogueActive)
        {
            this.rotationX = Mathf.Clamp(this.rotationX, (float)this.minXRot, 80f);
            return;
        }
        this.rotationX = Mathf.Clamp(this.rotationX, (float)this.minXRot, (float)this.maxXRot);
    }

    public void SetBlur(float amount)
    {
        PostProcessVolume component = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessVolume>();
        CBCameraController.instance.cam.gameObject.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
        DepthOfField setting = component.profile.GetSetting<DepthOfField>();
        if (amount > 0f)
        {
            // Focus distance drops as blur rises: amount 0.5 gives 1.5 and amount 1 gives 0. Any
            // amount of zero or less restores 50.
            setting.focusDistance.value = 3f - amount * 3f;
            return;
        }
        setting.focusDistance.value = 50f;
    }

    /// <summary>
    /// Locked follows the target with lag; manual lets the mouse edge-scroll within a box around
    /// the player.
    /// </summary>
    public enum CameraMode
    {
        locked,
        manual
    }
}
