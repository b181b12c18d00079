/*
 * NPC form of the equipment loader, with per-slot ids held in fields. Awake builds the slots and
 * armature but not the base default outfit, and decides whether distant NPCs fade their items in.
 * Start then loads all seven slots either at once or staggered through the shared
 * DelayedStartDelay.
 */
using UnityEngine;

public class CBNPCEQ : CBEQLoader
{
    public int headgear;
    public int outfit;
    public int mainhand;
    public int offhand;
    public int head;
    public int hair;
    public int beard;

    public static float DelayedStartDelay;
    
    [HideInInspector]
    public int refresh;
    private int oldGender;

    public override void Awake()
    {
        if(OpenWorldLoader.instance != null)
        {
            // Fading is used only when an OpenWorldLoader exists, the NPC is over 20 units from
            // the player, no cinematic runs, and the characterFade option is 2.
            if (Vector3.Distance(transform.position, OpenWorldLoader.instance.player.position) > 20 && CinematicMaster3000.instance.CinematicActive() == false)
            {
                fadeItems = VideoOptions.instance.options.characterFade == 2;
            }
        }

        foreach (SlotType s in System.Enum.GetValues(typeof(SlotType)))
        {
            equipmentSlots.Add(new EquipmentSlot() { slotType = s });
        }

        animator = GetComponent<Animator>();

        DelayedAwake();
    }

    public void DelayedAwake ()
    {
        UnloadAll();
        LoadArmature();
    }

    public void DelayedStart()
    {
        // Loading headgear clears or sets Hair by itself, so Hair is loaded later and the hair
        // field decides the final hair.
        Load(headgear, SlotType.Headgear);

        Load(outfit, SlotType.Outfit);

        Load(mainhand, SlotType.Mainhand);
        Load(offhand, SlotType.Offhand);

        Load(head, SlotType.Head);
        Load(hair, SlotType.Hair);
        Load(beard, SlotType.Beard);

        // Each delayed NPC adds 0.05 s to the shared delay when scheduled and takes it back when
        // loaded, floored at 0. Three fading NPCs started together load at 0, 0.05 and 0.10 s.
        DelayedStartDelay -= 0.05f;

        if(DelayedStartDelay < 0)
        {
            DelayedStartDelay = 0;
        }
    }

    public void Start()
    {
        if (fadeItems)
        {
            Invoke("DelayedStart", DelayedStartDelay);

            DelayedStartDelay += 0.05f;
        }
        else
        {
            DelayedStart();
        }
    }

    /// <summary>
    /// Setting refresh to 1 forces a rebuild over two frames: the first switches to the other
    /// gender, and the second restores the old gender and reloads all slots through Start.
    /// </summary>
    void Update()
    {
        if(refresh == 1)
        {
            oldGender = gender;
            ChangeGender(gender == 0 ? 1 : 0);
            refresh = 2;
        }
        else if(refresh == 2)
        {
            ChangeGender(oldGender);
            refresh = 0;
            Start();
        }
    }
}
