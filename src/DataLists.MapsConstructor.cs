/*
 * Declares a public parameterless constructor for the nested Maps class, with an empty body.
 */
using UnityEngine;

public static partial class DataLists
{
  public partial class Maps
  {
    public Maps()
    {

    }
  }
}
