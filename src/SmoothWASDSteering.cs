using UnityEngine;

/// <summary>
/// WASD movement for the player in a semi-click to move manner.
///
/// This works by:
/// 1. When a WASD key is pressed, pick a point a few units ahead of the player
///    along the camera-relative input direction.
/// 2. Issue that as a normal Command_Move via Player.instance.commands.AddCommand.
/// 3. Between new issuances, turn Player.transform.rotation toward the steering
///    direction so the player feels responsive.
///
/// Just call DriveFromAxis(Vector3, bool) once per frame from a "WASD" input handler.
/// Call HardStop() when the player should snap to a full stop (e.g. release all keys).
/// </summary>
public class SmoothWASDSteering : MonoBehaviour {
  /// <summary>
  /// Distance in units ahead of the player at which each steering target is placed.
  /// </summary>
  [Header("Feel")]
  public float leadDistance = 3f;

  /// <summary>
  /// Minimum seconds between reissued move commands while steering.
  /// </summary>
  public float minIssueInterval = 0.09f;

  /// <summary>
  /// A new target is issued only if it moved at least this far from the last one; both this and the
  /// interval must pass.
  /// </summary>
  public float retargetDistanceThreshold = 0.5f;

  public float facingRotationSpeed = 1000f;

  /// <summary>
  /// Fraction of the way toward the desired facing used per frame before the degrees-per-second cap
  /// applies.
  /// </summary>
  [Range(0f, 1f)]
  public float facingBlend = 0.4f;

  [Header("Flags")]
  public bool overrideQueue = true;

  public bool disableMarkers = true;

  // Steering state
  Vector3 lastTarget;
  Vector3 desiredFacingDirection;
  float lastIssueTime;
  bool steering;

  /// <summary>
  /// Prefers the game camera controller, then Camera.main; null if neither exists, and callers then
  /// fall back to world axes.
  /// </summary>
  Transform CameraTransform {
    get {
      if (CBCameraController.instance != null)
        return CBCameraController.instance.transform;

      return Camera.main != null ? Camera.main.transform : null;
    }
  }

  /// <summary>
  /// Call every frame while the player is pressing a WASD key.
  /// axis should be the raw input: x = A/D (left/right), z = W/S (forward/back).
  ///
  /// Camera tilt is stripped off internally (we project to a flat yaw-only basis),
  /// so the steering target always lies on the player's horizontal plane even when
  /// the camera is angled downward.
  /// </summary>
  public void DriveFromAxis(Vector3 moveAxis, bool stopKeyDown) {
    if (Player.instance.inputs.disableInput) return;

    if (stopKeyDown) {
      HardStop();
      return;
    }

    // Flatten: we only care about horizontal (XZ) intent.
    Vector3 flat = new Vector3(moveAxis.x, 0f, moveAxis.z);
    // Axis input under 0.1 in length counts as released and stops any active steering.
    if (flat.sqrMagnitude < 0.01f) {
      if (steering)
        HardStop();
      return;
    }

    flat.Normalize();

    // Temporarily yaw-only the camera transform so forward/right used
    // for steering math are flat-ground versions (no pitch or bank). We rotate
    // back before exit so we don't visibly disturb the camera.
    Transform cam = CameraTransform;
    Quaternion originalCameraRot = cam != null ? cam.rotation : Quaternion.identity;
    // The camera is briefly set to yaw only so that forward and right lie flat; it is restored in
    // the same frame before anything renders.
    if (cam != null)
      cam.rotation = Quaternion.Euler(0f, originalCameraRot.eulerAngles.y, 0f);

    Vector3 playerPos = Player.instance.transform.position;

    Vector3 camForward = cam != null ? cam.forward : Vector3.forward;
    Vector3 camRight = cam != null ? cam.right : Vector3.right;

    // Build a ground-plane steering target ahead of the player along the camera direction
    Vector3 target = playerPos
      + camForward * flat.z * leadDistance
      + camRight * flat.x * leadDistance;

    // Store facing direction relative to the (flattened) player position
    desiredFacingDirection = target - playerPos;
    desiredFacingDirection.y = 0f;

    if (cam != null)
      cam.rotation = originalCameraRot;

    bool enoughTime = (Time.time - lastIssueTime) >= minIssueInterval;
    bool farEnough = Vector3.Distance(lastTarget, target) >= retargetDistanceThreshold;

    // The first press always issues a move; after that both the time and distance thresholds must
    // be met.
    if (!steering || (enoughTime && farEnough))
      IssueMove(target);
  }

  /// <summary>
  /// alwaysRun and disableMarkers together mark a command as a WASD move for IsCurrentWasdMove.
  /// </summary>
  void IssueMove(Vector3 target) {
    Player.instance.commands.AddCommand(new PlayerCommands.Command_Move {
      inputPosition = target,
      overrideQueue = overrideQueue,
      disableMarkers = disableMarkers,
      alwaysRun = true
    });

    lastTarget = target;
    lastIssueTime = Time.time;
    steering = true;
  }

  void LateUpdate() {
    // While steering, bend the player toward the WASD intent so the feeling stays
    // responsive even when the path follower is still settling into a new speed.
    if (!steering || !IsCurrentWasdMove())
      return;

    Vector3 flattenedFacing = desiredFacingDirection;
    flattenedFacing.y = 0f;

    if (flattenedFacing.sqrMagnitude <= 0.001f)
      return;

    Quaternion targetRot = Quaternion.LookRotation(flattenedFacing.normalized, Vector3.up);
    Quaternion blended = Quaternion.Slerp(Player.instance.transform.rotation, targetRot, facingBlend);
    Player.instance.transform.rotation = Quaternion.RotateTowards(
      Player.instance.transform.rotation,
      blended,
      facingRotationSpeed * Time.deltaTime
    );
  }

  /// <summary>
  /// Call on key/axis release to brake immediately and clear any in-flight WASD command.
  /// </summary>
  public void HardStop() {
    // Commands are cleared only if the current one is a WASD move, so stopping does not cancel a
    // click move or attack.
    if (IsCurrentWasdMove())
      Player.instance.commands.ClearCommands(null);

    steering = false;
    lastTarget = Vector3.zero;
    desiredFacingDirection = Vector3.zero;
    lastIssueTime = 0f;
  }

  bool IsCurrentWasdMove() {
    PlayerCommands.Command_Move move = Player.instance.commands.GetCurrentCommand() as PlayerCommands.Command_Move;
    // The 1 unit tolerance lets a move still count as ours even if its inputPosition was adjusted
    // slightly.
    return move != null && move.alwaysRun && move.disableMarkers && Vector3.Distance(move.inputPosition, lastTarget) <= 1.0f;
  }
}
