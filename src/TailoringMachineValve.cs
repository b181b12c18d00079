/*
 * Hooks an empty handler onto the interact event, then runs the base Start.
 */
using UnityEngine;

public class TailoringMachineValve : Interactable
{
  public override void Start()
  {
    OnInteract += TailoringMachineValve_OnInteract;
    base.Start();
  }
  void TailoringMachineValve_OnInteract(Interactable i)
  {
  }
  void Update()
  {
  }
}
