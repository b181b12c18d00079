/*
 * Handles a kickable ball. Interact kicks it along the player's facing by speed units and sends
 * the kick over the network. MoveTo snaps the landing point to the end of a grid path, shows the
 * flight as a local projectile, teleports the ball there, and hides it until kickTimer runs out.
 * Update then either bounces once more at reduced speed or resets speed for the next kick.
 */
using System.Collections.Generic;
using System.Linq;
using FenreTo;
using UnityEngine;

public class Football : MonoBehaviour
{
    public Interactable interactable;
    public Vector3 startPos;
    public bool bounce;

    public int speed = 8;

    /// <summary>
    /// Every ball adds itself in Start.
    /// </summary>
    public static List<Football> balls = new List<Football>();

    public float kickTimer;

    void Start()
    {
        balls.Add(this);
        interactable = GetComponent<Interactable>();
        interactable.OnInteract += Interact;
        // The floored start position is what each kick sends with SendBallPosition; it is set once
        // and never follows the ball.
        startPos = Utils.FloorV3(transform.position);
    }

    void Interact(Interactable i)
    {
        var newPos = transform.position + Player.instance.transform.forward * speed;
        MoveTo(newPos);
        AudioHandler.instance.PlaySound(722, transform.position);
        RPCSender.instance.SendBallPosition(startPos, newPos, speed);
        bounce = false;
        // A kick raises speed to at least 4, so a ball kicked right after a short bounce still
        // travels.
        if (speed < 4)
            speed = 4;
    }

    public void MoveTo(Vector3 newPos)
    {
        // Returns without moving when the grid has no node near the target.
        var startNode = RayCasterGrid.instance.FindNearestNode(newPos);
        if (startNode == null)
            return;
        // The ball lands on the last point of the computed path, lifted 0.5 units.
        newPos = RayCasterGrid.instance.CalculatePath(transform.position, newPos).Last() + new Vector3(0, 0.5f, 0);
        transform.LookAt(newPos);
        // Network sync is turned off only around this creation, so the projectile is a local
        // visual.
        ProjectileHandler.instance.disableNetworkSync = true;

        var proj2 = ProjectileHandler.instance.CreateSimpleProjectile(27, transform.position, newPos);
        proj2.heightCurveMultiplier = 3;
        ProjectileHandler.instance.disableNetworkSync = false;

        var dist = Vector3.Distance(transform.position, newPos);

        transform.position = newPos;
        GetComponent<Collider>().enabled = false;
        GetComponentInChildren<Renderer>().enabled = false;
        // The ball stays hidden 0.1 s per unit flown minus 0.03 s, e.g. 8 units gives 0.77 s;
        // distances of 0.3 units or less give 0.01 s.
        kickTimer = (dist * 0.1f) - 0.03f;
        if (kickTimer <= 0) kickTimer = 0.01f;
    }

    private void Update()
    {
        if(kickTimer > 0)
        {
            kickTimer -= Time.deltaTime;
            if(kickTimer <= 0)
            {
                GetComponent<Collider>().enabled = true;
                GetComponentInChildren<Renderer>().enabled = true;

                if (!bounce)
                {
                    bounce = true;
                    AudioHandler.instance.PlaySound(720, transform.position);
                    // Each bounce keeps three quarters of the speed and flies half of it, e.g. 8
                    // becomes 6 for a 3-unit bounce; the floor is 1.
                    speed = (int)(speed * 0.75f);
                    if (speed < 1)
                        speed = 1;
                    MoveTo(transform.position + transform.forward * speed * 0.5f);
                }
                else
                {
                    bounce = false;
                    // After the bounce lands the ball is ready for a full-speed kick again.
                    speed = 8;
                }
            }
        }
    }
}
