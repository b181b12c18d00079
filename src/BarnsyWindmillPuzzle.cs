/*
 * Runs a windmill pipe-repair puzzle in which each broken piece needs its matching item before the
 * lever does anything. Start subscribes to the interaction events of the lever and every piece,
 * and hides each piece's CorrectPipePiece and WrongPipePiece children. Using an item on a piece
 * either repairs it or reveals the wrong model. A repair shows the correct model, consumes the
 * item and hides the Smoke child. The lever reads quest 10's phase; in phase 4 with every piece
 * fixed, it starts cinematic 51.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarnsyWindmillPuzzle : MonoBehaviour {

    [System.Serializable]
    public class Piece {
        public int correctItemId;
        public Interactable interactable;
        public GameObject correctPiece;
        public GameObject wrongPiece;
        /// <summary>
        /// Set when the piece is repaired, or from the start when correctItemId is 0.
        /// </summary>
        public bool fixd;
    }
    public List<Piece> pieces = new List<Piece>();

    public Interactable lever;

    void Start() {
        lever.OnInteract += OnInteractLever;

        foreach (Piece p in pieces) {
            p.interactable.OnInteract += OnInteractPiece;
            p.interactable.OnUseItemInteract += UseItemOnPiece;

            if (p.interactable.transform.Find("CorrectPipePiece") != null) {
                p.correctPiece = p.interactable.transform.Find("CorrectPipePiece").gameObject;
                p.correctPiece.SetActive(false);
            }
            if (p.interactable.transform.Find("WrongPipePiece") != null) {
                p.wrongPiece = p.interactable.transform.Find("WrongPipePiece").gameObject;
                p.wrongPiece.SetActive(false);
            }

            if (p.correctItemId == 0) { // is already fixed
                p.fixd = true;
            }
        }
    }

    void OnInteractPiece(Interactable i) {
        if (GetPiece(i).fixd) {
            UI_NPCChatBubbles.instance.AddChatBubble("This pipe appears to be in order.", i.transform);
        } else {
            UI_NPCChatBubbles.instance.AddChatBubble("This pipe's broken.", i.transform);
        }
    }

    void OnInteractLever(Interactable i) {
        // In phase 5 the lever gives no response; in any phase other than 4 or 5 it shows a hint
        // instead.
        if (QuestHandler.instance.getQuestPhase(10) == 4) {
            if (AllFixed()) {
                CinematicMaster3000.instance.StartCinematic(51);
            } else {
                UI_NPCChatBubbles.instance.AddChatBubble("You pull the lever but nothing happens.", i.transform);
            }
        } else if (QuestHandler.instance.getQuestPhase(10) == 5) {

        } else {
            UI_NPCChatBubbles.instance.AddChatBubble("You should talk to Master Barnsmill before touching that.", i.transform);
        }
    }

    /// <summary>
    /// Matches through Equals against each piece's interactable and returns null for an
    /// interactable that belongs to no piece.
    /// </summary>
    Piece GetPiece(Interactable i) {
        foreach (Piece p in pieces) {
            if (i.Equals(p.interactable)) {
                return p;
            }
        }
        return null;
    }

    public void UseItemOnPiece(Interactable i, int itemId) {
        Piece p = GetPiece(i);
        // Only items 671 and 672 get a real response; any other item returns early without
        // touching the piece.
        if (itemId != 671 && itemId != 672) {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens", i.transform);
            return;
        }
        if (p.fixd) {
            UI_NPCChatBubbles.instance.AddChatBubble("It's fixed.", i.transform);
        } else {
            if (itemId == p.correctItemId) {
                UI_NPCChatBubbles.instance.AddChatBubble("You successfully replace the broken pipe.", i.transform);
                p.correctPiece.SetActive(true);
                p.wrongPiece.SetActive(false);
                p.fixd = true;
                // The item leaves the inventory only on a correct match; a wrong item stays with
                // the player.
                UI_Inventory.instance.RemoveItem(p.correctItemId);

                AudioHandler.instance.Play2DSound(708);
                i.transform.Find("Smoke").gameObject.SetActive(false);
            } else {
                if (p.wrongPiece != null) {
                    p.wrongPiece.SetActive(true);
                }
                AudioHandler.instance.Play2DSound(710);
                UI_NPCChatBubbles.instance.AddChatBubble("Hmm... That doesn't look right.", Player.instance.transform);
            }
        }
    }

    /// <summary>
    /// Scans every piece without early exit; an empty list counts as all fixed.
    /// </summary>
    public bool AllFixed() {
        bool fixd = true;
        foreach (Piece p in pieces) {
            if (!p.fixd) {
                fixd = false;
            }
        }
        return fixd;
    }

    void Update() {

    }
}
