/*
 * Builds a character's visible model from resource prefabs: a gender-specific armature plus one
 * spawned object per equipment slot. Awake creates one slot entry for each SlotType value, then
 * calls ChangeGender. That call clears every slot, reloads the armature and loads the default
 * outfit and head. Load works out the prefab path from the slot name and id and destroys what the
 * slot held. It then either rebinds skinned meshes to the armature's reference bones or parents
 * rigid items to an attach point. The armature must exist before Load runs, because both paths
 * look up bones in it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBEQLoader : MonoBehaviour
{
    //Enum to keep track what object is where 
    public enum SlotType
    {
        Headgear,      //0
        Head,          //1
        Outfit,        //2
        Mainhand,      //3
        Offhand,       //4
        Hair,          //5
        Beard          //6
    }
    //Class for holding objects in the places defined by the SlotType enum
    [System.Serializable]
    public class EquipmentSlot
    {
        public SlotType slotType;           //Keep track of what object is in what equipmentslot
        public GameObject spawnedObject;    //The spawned object itself
        /// <summary>
        /// Id last loaded into the slot, stored after default substitution, so an Outfit loaded
        /// with 0 records defaultOutfit. UnloadAll and empty loads set it to 0.
        /// </summary>
        public int id;
    }
    //List of type "EquipmentSlot" to fill up with our EquipmentSlots for each gameobject we spawn
    public List<EquipmentSlot> equipmentSlots = new List<EquipmentSlot>();

    public Animator animator;
    public int gender;
    public bool isChild;
    /// <summary>
    /// Color takes 0..1 floats, so these byte colors are given as Color32 and converted.
    /// </summary>
    public Color skinColor = new Color32(128, 103, 61, 255);
    /// <summary>
    /// Applied to materials whose name starts with "Hair" on gender-matched skinned items;
    /// skinColor goes to "Skin" materials the same way.
    /// </summary>
    public Color hairColor = new Color32(65, 52, 39, 255);

    /// <summary>
    /// The current armature instance. LoadArmature destroys the old one before replacing it, and
    /// Load reads its ReferenceMesh bones and EQ_ attach points.
    /// </summary>
    public GameObject armature;
    /// <summary>
    /// When set, Load adds FadeInMesh to each spawned item and sets the alpha of all its renderers'
    /// materials to zero.
    /// </summary>
    public bool fadeItems;

    /// <summary>
    /// Ids used in place of 0 when Load is asked for the Head or Outfit slot.
    /// </summary>
    public int defaultHead = 1;
    public int defaultOutfit = 1;
    /// <summary>
    /// Hair id that is restored when headgear is cleared with id 0; 0 means no hair is reloaded.
    /// </summary>
    public int hairStyle;
    public int beardStyle;

    /// <summary>
    /// The slots must exist before ChangeGender, because Load gets them from GetSlot and would
    /// dereference null without them.
    /// </summary>
    public virtual void Awake()
    {
        foreach (SlotType s in System.Enum.GetValues(typeof(SlotType)))
        {
            equipmentSlots.Add(new EquipmentSlot() { slotType = s });
        }

        animator = GetComponent<Animator>();

        ChangeGender(gender);
    }

    /// <summary>
    /// Keeps the slot entries and the armature; only the spawned objects are destroyed and the ids
    /// zeroed.
    /// </summary>
    public void UnloadAll()
    {
        foreach(EquipmentSlot s in equipmentSlots)
        {
            Destroy(s.spawnedObject);
            s.id = 0;
        }
    }

    /// <summary>
    /// Spawned skinned items use the current armature's bones, so everything is unloaded before the
    /// armature is replaced. Only the default outfit and head come back; the other slots stay
    /// empty.
    /// </summary>
    public void ChangeGender(int i)
    {
        gender = i;
        UnloadAll();
        LoadArmature();
        Load(0, SlotType.Outfit);
        Load(0, SlotType.Head);
    }

    /// <summary>
    /// Same rebuild as ChangeGender; the child proportions are applied inside LoadArmature.
    /// </summary>
    public void ChangeIsChild(bool b)
    {
        isChild = b;
        UnloadAll();
        LoadArmature();
        Load(0, SlotType.Outfit);
        Load(0, SlotType.Head);
    }

    public void LoadArmature()
    {
        // Gender 0 gives "Equipment/M_Armature"; any other value loads the F armature.
        string resPath = "Equipment/" + (gender == 0 ? "M" : "F") + "_Armature";

        if (armature != null)
            Destroy(armature);

        GameObject g = Instantiate(Resources.Load<GameObject>(resPath));

        // SetParent keeps world scale and so rewrites local scale under a scaled parent. Restoring
        // the saved value keeps the prefab's own local scale.
        Vector3 defLocalScale = g.transform.localScale;

        // match gameobject to parent gameobject position and rotation
        g.transform.position = transform.position;
        g.transform.rotation = transform.rotation;
        g.transform.SetParent(transform);

        g.transform.localScale = defLocalScale;

        armature = g;

        // The armature's Animator only supplies its avatar. It is then removed so that the
        // character's Animator alone drives these bones.
        animator.avatar = armature.GetComponent<Animator>().avatar;

        Destroy(armature.GetComponent<Animator>());

        // For a child, the whole rig is scaled to 0.7, spine.006 is enlarged to about 1.34 by 1.21
        // by 1.21, and spine.003 is narrowed to 0.9 on x.
        if (isChild)
        {
            armature.transform.FindDeepChild("Root").transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            armature.transform.FindDeepChild("spine.006").transform.localScale = new Vector3(1.343898f, 1.207998f, 1.207998f);
            armature.transform.FindDeepChild("spine.003").transform.localScale = new Vector3(0.9f, 1f, 1f);
        }
    }

    /// <summary>
    /// Linear search that returns the first slot of the given type, or null if the list has none,
    /// as before Awake fills it.
    /// </summary>
    public EquipmentSlot GetSlot(SlotType t)
    {
        foreach(EquipmentSlot eqSlot in equipmentSlots)
        {
            if(eqSlot.slotType == t)
            {
                return eqSlot;
            }
        }
        return null;
    }

    /// <summary>
    /// Maps armor to Outfit, head to Headgear, weapon to Mainhand and shield to Offhand; any other
    /// item type loads nothing and returns null.
    /// </summary>
    public GameObject Load(int id, ItemHandler.ItemType itemType)
    {
        if(itemType == ItemHandler.ItemType.armor)
        {
            return Load(id, SlotType.Outfit);
        }
        if (itemType == ItemHandler.ItemType.head)
        {
            return Load(id, SlotType.Headgear);
        }
        if (itemType == ItemHandler.ItemType.weapon)
        {
            return Load(id, SlotType.Mainhand);
        }
        if (itemType == ItemHandler.ItemType.shield)
        {
            return Load(id, SlotType.Offhand);
        }

        return null;
    }

    public GameObject Load(int id, SlotType slotType)
    {
        EquipmentSlot eqSlot = GetSlot(slotType);

        // The old object is destroyed even if the new prefab later fails to load. A missing prefab
        // therefore leaves the slot empty while it keeps its previous id.
        if (eqSlot.spawnedObject != null)
        {
            Destroy(eqSlot.spawnedObject);
        }

        // Clearing headgear with id 0 first reloads the chosen hair style.
        if (id == 0 && slotType == SlotType.Headgear && hairStyle != 0)
        {
            Load(hairStyle, SlotType.Hair);
        }

        // Only Outfit and Head fall back to defaults; other slots given 0 go to the else branch
        // and are just emptied.
        if (id == 0)
        {
            if(slotType == SlotType.Outfit)
            {
                id = defaultOutfit;
            }
            if (slotType == SlotType.Head)
            {
                id = defaultHead;
            }
        }

        if (id != 0)
        {
            // Ids above 100000 are reduced by 100000, so 100005 and 5 both load
            // "Equipment/Mainhand/5" for that slot, but the unreduced id is the one stored in the
            // slot.
            GameObject g = Resources.Load<GameObject>("Equipment/" + slotType.ToString() + "/" + ((id > 100000 ? id - 100000 : id)));
            
            if (g == null)
                return null;

            GameObject spawnedObject = Instantiate(g);

            // match gameobject to parent gameobject position and rotation
            spawnedObject.transform.position = transform.position;
            spawnedObject.transform.rotation = transform.rotation;
            spawnedObject.transform.SetParent(transform);

            eqSlot.spawnedObject = spawnedObject;

            SkinnedMeshRenderer sk = spawnedObject.GetComponentInChildren<SkinnedMeshRenderer>();

            // An item is treated as skinned to the body only if some skinned child is named for
            // the current gender, that is F with gender 1 or M with gender 0.
            bool custom = false;

            if(sk != null)
            {
                foreach (SkinnedMeshRenderer s in spawnedObject.GetComponentsInChildren<SkinnedMeshRenderer>())
                {

                    if (s.gameObject.name.StartsWith("F") && gender == 1 || s.gameObject.name.StartsWith("M") && gender == 0)
                    {
                        custom = true;

                        break;
                    }
                }
            }

            if (custom)
            {
                foreach (SkinnedMeshRenderer s in spawnedObject.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    // Skinned children not named for the current gender are hidden, so a prefab
                    // holding both M and F meshes shows only the matching one.
                    if (!(s.gameObject.name.StartsWith("F") && gender == 1))
                    {
                        if (!(s.gameObject.name.StartsWith("M") && gender == 0))
                        {
                            s.gameObject.SetActive(false);
                        }
                    }

                    s.transform.localPosition = Vector3.zero;
                    s.transform.localScale = new Vector3(1, 1, 1);
                    s.transform.localRotation = Quaternion.identity;

                    // Renderer.materials returns per-renderer material instances, so this tint
                    // affects only this character.
                    foreach(Material m in s.materials)
                    {
                        if(m != null && m.name.StartsWith("Skin"))
                        {
                            m.color = skinColor;
                        }
                    }

                    foreach (Material m in s.materials)
                    {
                        if (m != null && m.name.StartsWith("Hair"))
                        {
                            m.color = hairColor;
                        }
                    }

                    // Taking the ReferenceMesh bone array makes the item deform with the armature;
                    // this relies on the item mesh using the same bone order.
                    s.bones = armature.transform.Find("ReferenceMesh").GetComponent<SkinnedMeshRenderer>().bones;

                    // Items in the head area use spine.006 as their root bone, and their bounds
                    // are re-centred on that bone with the same size.
                    if (slotType == SlotType.Head || slotType == SlotType.Headgear || slotType == SlotType.Beard || slotType == SlotType.Hair)
                    {
                        s.rootBone = armature.transform.FindDeepChild("spine.006");
                        s.localBounds = new Bounds(Vector3.zero, s.localBounds.size);
                    }
                }
            }
            else
            {
                // Rigid items go to a socket: right hand for Mainhand, head for Headgear, Hair and
                // Beard, left hand for Offhand. Other slots leave place null, which parents the
                // object to the scene root.
                Transform place = null;

                if (slotType == SlotType.Mainhand)
                {
                    place = armature.transform.FindDeepChild("EQ_HandR");
                }

                if (slotType == SlotType.Headgear || slotType == SlotType.Hair || slotType == SlotType.Beard)
                {
                    place = armature.transform.FindDeepChild("EQ_Head");
                }

                if (slotType == SlotType.Offhand)
                {
                    place = armature.transform.FindDeepChild("EQ_HandL");
                }

                spawnedObject.transform.SetParent(place);
                spawnedObject.transform.localPosition = Vector3.zero;
                spawnedObject.transform.localScale = new Vector3(1, 1, 1);
                spawnedObject.transform.localRotation = Quaternion.identity;
            }

            // Hair has no default, so loading it with 0 empties it; any headgear that loads
            // therefore removes the hair.
            if(slotType == SlotType.Headgear)
            {
                Load(0, SlotType.Hair);
            }

            if (fadeItems)
            {
                spawnedObject.AddComponent<FadeInMesh>();
                foreach (Renderer meshRenderer in spawnedObject.GetComponentsInChildren<Renderer>())
                {
                    foreach (Material m in meshRenderer.materials)
                    {
                        m.color = new Color(m.color.r, m.color.g, m.color.b, 0);
                    }
                }
            }

            eqSlot.id = id;

            return spawnedObject;
        }
        else
        {
            eqSlot.id = 0;

            return null;
        }
    }
}
