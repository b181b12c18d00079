/*
 * Turns damage amounts into floating hitsplat numbers colored by damage sign and target, for local
 * units and for the units of networked players. CreateUnitHitSplash handles local hits, honours
 * the option that hides damage numbers and forwards the amount over RPC when the unit is a network
 * player. CreateNetworkUnitHitSplash draws a received amount on the sender's unit with no sound
 * and no forwarding. Awake publishes the static instance that callers use.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitSplashHandler : MonoBehaviour
{
    public static HitSplashHandler instance;


    void Awake()
    {
        instance = this;       
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Only type 0 draws anything, a cyan Blocked! label; any other type is ignored.
    /// </summary>
    public void CreateSpecialHitsplash(Unit c, int type)
    {
        Color customColor = Color.cyan;
        if (type == 0)
        {
            UI_HitSplashes.instance.AddSpecialHitsplat(c.transform, "Blocked!", customColor);
        }
    }
    /// <summary>
    /// A null unit or the hide-damage option skips all output, including the zero-damage sound and
    /// the network forward.
    /// </summary>
    public void CreateUnitHitSplash(Unit c, int dmg, int hitsplashType)
    {
        if (c != null)
        {
            if (GameplayOptions.instance.options.hideDamageNumbers)
            {
                return;
            }


            // Type 0 picks a color by sign: zero is gray and plays one of nine random sounds at
            // the unit, positive is green, negative is amber for a player unit and red otherwise;
            // any other type is drawn blue.
            if (hitsplashType == 0)
            {
                // This initial red is always replaced, since the branches below cover every dmg
                // value.
                Color customColor = new Color(181f / 255f, 27f / 255f, 34f / 255f);
                if (dmg == 0)
                {
                    customColor = Color.gray;
                    AudioHandler.instance.PlaySound(Utils.PickRandomIntFromList(new List<int> { 667, 668, 669, 670, 671, 672, 673,674,675 }), c.transform.position,15);
                }
                else if (dmg > 0)
                {
                    customColor = new Color(102f / 255f, 178f / 255f, 89f / 255f);
                }
                else if (c.unitPlayer != null)
                {

                    customColor = new Color(1f, 190f / 255f, 61f / 255f);
                }
                else
                {
                    customColor = new Color(216f / 255f, 30 / 255f, 36 / 255f);
                }


                UI_HitSplashes.instance.AddHitsplat(c.transform, dmg, customColor);
                // Only the local path forwards over RPC; the network handler below never sends, so
                // a received splat is not sent back.
                if (c.isNetworkPlayer)
                {
                    RPCSender.instance.AddHitSplat(dmg);
                }

            }
            else
            {
                Color customColor = Utils.Color255(0, 125, 255);
                UI_HitSplashes.instance.AddHitsplat(c.transform, dmg, customColor);
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Repeats the local color rules, but does nothing if the actor id has no player or that player
    /// has no unit.
    /// </summary>
    internal void CreateNetworkUnitHitSplash(int senderActorId, int dmg)
    {
        NetworkPlayer nplayer = NetworkPlayersHandler.instance.GetPlayer(senderActorId);

        if (nplayer != null)
        {
            Unit c = nplayer.unit;
            if (c != null)
            {
                Color customColor = new Color(181f / 255f, 27f / 255f, 34f / 255f);
                if (dmg == 0)
                {
                    customColor = Color.gray;
                }
                else if (dmg > 0)
                {
                    customColor = new Color(102f / 255f, 178f / 255f, 89f / 255f);
                }
                else if (c.unitPlayer != null)
                {

                    customColor = new Color(1f, 190f / 255f, 61f / 255f);
                }
                else
                {
                    customColor = new Color(216 / 255f, 30 / 255f, 36 / 255f);
                }


                UI_HitSplashes.instance.AddHitsplat(c.transform, dmg, customColor);
            }
        }

    }
}
